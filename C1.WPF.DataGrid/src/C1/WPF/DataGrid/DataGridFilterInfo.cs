using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Collections;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Represents information used to filter a value using an <see cref="DataGridFilterOperation"/>.
    /// </summary>
    public class DataGridFilterInfo
    {
        private DataGridFilterOperation _filterOperation;
        /// <summary>
        /// Gets or sets the operation that should be performed to filter the <see cref="DataGridFilterInfo.Value"/>.
        /// </summary>
        public DataGridFilterOperation FilterOperation
        {
            get { return _filterOperation; }
            set { _filterOperation = value; }
        }

        private DataGridFilterType _filterType;
        /// <summary>
        /// Gets or sets a value that identifies the type of this <see cref="DataGridFilterInfo"/>.
        /// </summary>
        public DataGridFilterType FilterType
        {
            get { return _filterType; }
            set { _filterType = value; }
        }

        /// <summary>
        /// Only the values after the first one are read. BuildExpressionBody applies them left to
        /// right, with no grouping, so mixing And and Or gives different results depending on
        /// order.
        /// </summary>
        private DataGridFilterCombination _filterCombination;
        /// <summary>
        /// Gets or sets a combination used to combine multiple <see cref="DataGridFilterInfo"/>.
        /// </summary>
        /// <remarks>Set the <see cref="DataGridFilterCombination.And"/> before the second and following 
        /// <see cref="DataGridFilterInfo"/> to combine the item with an AND operation. 
        /// Set the <see cref="DataGridFilterCombination.Or"/> before the second and following 
        /// <see cref="DataGridFilterInfo"/>s to combine the item with an OR operation. 
        /// All <see cref="DataGridFilterInfo"/>s of a column should have the same <see cref="DataGridFilterCombination"/>. 
        /// </remarks>
        public DataGridFilterCombination FilterCombination
        {
            get { return _filterCombination; }
            set { _filterCombination = value; }
        }

        /// <summary>
        /// Numeric and DateTime filtering can replace this value with a converted copy while the
        /// predicate is being built.
        /// </summary>
        private object _value;
        /// <summary>
        /// Gets or sets the value to compare to the cell value.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Compares a specified <see cref="DataGridFilterInfo"/> with the current <see cref="DataGridFilterInfo"/>.
        /// </summary>
        /// <param name="obj">The <see cref="DataGridFilterInfo"/> to compare with the current <see cref="DataGridFilterInfo"/>.</param>
        /// <returns>true if the specified object is equal to the current value; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj is DataGridFilterInfo)
            {
                if (this.FilterOperation.Equals(((DataGridFilterInfo)obj).FilterOperation))
                {
                    if (this.FilterType.Equals(((DataGridFilterInfo)obj).FilterType))
                    {
                        if (this.FilterCombination.Equals(((DataGridFilterInfo)obj).FilterCombination))
                        {
                            if (this.Value == null)
                                return ((DataGridFilterInfo)obj).Value == null;
                            else
                                return this.Value.Equals(((DataGridFilterInfo)obj).Value);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Calculates and returns the hash code of the current <see cref="DataGridFilterInfo"/>.
        /// </summary>
        /// <returns>The calculated hash code.</returns>
        public override int GetHashCode()
        {
            return this.FilterOperation.GetHashCode() ^ this.FilterType.GetHashCode() ^ this.FilterCombination.GetHashCode() ^ (this.Value != null ? this.Value.GetHashCode() : 0);
        }
    }

    /// <summary>
    /// Represents information used to filter a value using an <see cref="DataGridFilterOperation"/>.
    /// </summary>
    public class DataGridFilterTextInfo : DataGridFilterInfo, IFilterSource
    {
        private bool _matchCase;
        /// <summary>
        /// Gets or sets a value that identifies whether to filter with match case.
        /// </summary>
        public bool MatchCase
        {
            get { return _matchCase; }
            set { _matchCase = value; }
        }

        private bool _matchWholeWord;
        /// <summary>
        /// Gets or sets a value that identifies whether to filter with match whole word.
        /// </summary>
        public bool MatchWholeWord
        {
            get { return _matchWholeWord; }
            set { _matchWholeWord = value; }
        }

        private bool _treatSpacesAsAndOperator;
        /// <summary>
        /// Gets or sets a value that identifies whether to treat spaces as a and operator.
        /// </summary>
        public bool TreatSpacesAsAndOperator
        {
            get { return _treatSpacesAsAndOperator; }
            set { _treatSpacesAsAndOperator = value; }
        }

        /// <summary>
        /// Gets or sets a value that identifies the type of this <see cref="DataGridFilterTextInfo"/>.
        /// </summary>
        /// <remarks>
        /// Always <see cref="DataGridFilterType.Text"/>. So you cannot change this and no other value will make sense.
        /// </remarks>
        public new DataGridFilterType FilterType
        {
            get { return base.FilterType; }
            internal set { base.FilterType = value; }
        }

        private FilterSourceInfo _filterSource;
        /// <summary>
        /// Gets or sets a <see cref="FilterSourceInfo"/> used to filter the values.
        /// </summary>
        public FilterSourceInfo FilterSource
        {
            get { return _filterSource; }
            set { _filterSource = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridFilterTextInfo"/>.
        /// </summary>
        public DataGridFilterTextInfo()
        {
            // A text filter starts as Text, so building the expression takes the text branch.
            FilterType = DataGridFilterType.Text;
        }

        /// <summary>
        /// Compares a specified <see cref="DataGridFilterTextInfo"/> with the current <see cref="DataGridFilterInfo"/>.
        /// </summary>
        /// <param name="obj">The <see cref="DataGridFilterTextInfo"/> to compare with the current <see cref="DataGridFilterInfo"/>.</param>
        /// <returns>true if the specified object is equal to the current value; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (base.Equals(obj) && obj is DataGridFilterTextInfo)
            {
                if (this.MatchCase.Equals(((DataGridFilterTextInfo)obj).MatchCase))
                {
                    if (this.MatchWholeWord.Equals(((DataGridFilterTextInfo)obj).MatchWholeWord))
                    {
                        if (this.TreatSpacesAsAndOperator.Equals(((DataGridFilterTextInfo)obj).TreatSpacesAsAndOperator))
                        {
                            if (this.FilterSource == null)
                                return ((DataGridFilterTextInfo)obj).FilterSource == null;
                            else
                                return this.FilterSource.Equals(((DataGridFilterTextInfo)obj).FilterSource);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Calculates and returns the hash code of the current <see cref="DataGridFilterTextInfo"/>.
        /// </summary>
        /// <returns>The calculated hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes the same fields that Equals compares, which keeps the two consistent.
            return base.GetHashCode() ^ this.MatchCase.GetHashCode() ^ this.MatchWholeWord.GetHashCode() ^ this.TreatSpacesAsAndOperator.GetHashCode() ^ (this.FilterSource != null ? this.FilterSource.GetHashCode() : 0);
        }

    }

    /// <summary>
    /// Represents a source (<see cref="IEnumerable"/>) of values used for custom filtering on <see cref="DataGridColumn">DataGridColumn</see>.
    /// </summary>
    public class FilterSourceInfo
    {
        private IEnumerable _itemsSource;
        /// <summary>
        /// Gets or sets the <see cref="IEnumerable">IEnumerable</see> used as a source of values for filtering.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set { _itemsSource = value; }
        }

        private DataGridFilterOperation _filterOperation;
        /// <summary>
        /// Gets or sets a value that identifies the <see cref="DataGridFilterOperation"/> to use on the <see cref="ItemsSource"/>.
        /// </summary>
        public DataGridFilterOperation FilterOperation
        {
            get { return _filterOperation; }
            set { _filterOperation = value; }
        }

        private string _textMemberPath;
        /// <summary>
        /// Gets or sets a value that identifies a property on the <see cref="ItemsSource"/> to show 
        /// to the user when they choose a value for filtering. 
        /// </summary>
        public string TextMemberPath
        {
            get { return _textMemberPath; }
            set { _textMemberPath = value; }
        }

        private string _valueMemberPath;
        /// <summary>
        /// Gets or sets a value that identifies a property on the <see cref="ItemsSource"/>. The MemberPath 
        /// determines which value is used for filtering.
        /// </summary>
        /// <remarks>Setting only the MemberPath property will display the same value as selected by <see cref="C1.WPF.DataGrid.C1DataGridFilter.FilterMemberPath"/>, 
        /// which you normally don't want. Setting also the <see cref="TextMemberPath"/> will display a different
        /// value, which is the normal way to use <see cref="ItemsSource"/>.</remarks>
        public string ValueMemberPath
        {
            get { return _valueMemberPath; }
            set { _valueMemberPath = value; }
        }

        /// <summary>
        /// Compares a specified <see cref="FilterSourceInfo"/> with the current <see cref="FilterSourceInfo"/>.
        /// </summary>
        /// <param name="obj">The <see cref="FilterSourceInfo"/> to compare with the current <see cref="FilterSourceInfo"/>.</param>
        /// <returns>true if the specified object is equal to the current value; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            var filterSourceInfo = obj as FilterSourceInfo;
            if (filterSourceInfo != null)
            {
                if (this.FilterOperation.Equals(filterSourceInfo.FilterOperation))
                {
                    if (this.ItemsSource != null ? this.ItemsSource.Equals(filterSourceInfo.ItemsSource) : filterSourceInfo.ItemsSource == null)
                    {
                        if (this.TextMemberPath != null ? this.TextMemberPath.Equals(filterSourceInfo.TextMemberPath) : filterSourceInfo.TextMemberPath == null)
                        {
                            if (this.ValueMemberPath == null)
                                return filterSourceInfo.ValueMemberPath == null;
                            else
                                return this.ValueMemberPath.Equals(filterSourceInfo.ValueMemberPath);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Calculates and returns the hash code of the current <see cref="FilterSourceInfo"/>.
        /// </summary>
        /// <returns>The calculated hash code.</returns>
        public override int GetHashCode()
        {
            return this.FilterOperation.GetHashCode() ^ (this.ItemsSource != null ? this.ItemsSource.GetHashCode() : 0) ^ (this.TextMemberPath != null ? this.TextMemberPath.GetHashCode() : 0) ^ (this.ValueMemberPath != null ? this.ValueMemberPath.GetHashCode() : 0);
        }
    }
}
