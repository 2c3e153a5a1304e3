using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CollectionChanged = System.Collections.Specialized.NotifyCollectionChangedEventHandler;
using System.Windows.Data;
using System.Windows.Media;
#if !TFS && !FM8 && !FM9 && !FM8_5 && WPF
using System.ComponentModel.DataAnnotations;
#endif
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Collections.Specialized;
using C1.WPF;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using C1.WPF.Icons;
using C1.WPF.Theming;
using System.Windows.Controls.Primitives;
using C1.WPF.DataGrid.Filters;
using C1.WPF.DateTimeEditors;
using System.Windows.Media.Animation;
using System.Globalization;
namespace C1.WPF.DataGrid
{
    [TemplatePart(Name = StartDateTimeElementName, Type = typeof(C1DateTimePicker))]
    [TemplatePart(Name = EndDateTimeElementName, Type = typeof(C1DateTimePicker))]
    public class DataGridDateTimeFilter : Control, IDataGridFilter, IDataGridFilterUnity, INotifyPropertyChanged
    {
        #region template parts
        internal bool _isLoaded;
        internal C1DateTimePicker _elementStartDateTime;
        internal const string StartDateTimeElementName = "StartDateTime";
        internal C1DateTimePicker _elementEndDateTime;
        internal const string EndDateTimeElementName = "EndDateTime";
        #endregion template parts

        #region .ctor

        static DataGridDateTimeFilter()
        {
            MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(DataGridDateTimeFilter), null);
            PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(DataGridDateTimeFilter), null);
            InputBackgroundProperty = DependencyProperty.Register("InputBackground", typeof(Brush), typeof(DataGridDateTimeFilter), null);
            InputForegroundProperty = DependencyProperty.Register("InputForeground", typeof(Brush), typeof(DataGridDateTimeFilter), null);
            SelectedBackgroundProperty = DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(DataGridDateTimeFilter), null);
            FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(DataGridDateTimeFilter), null);

            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridDateTimeFilter), new FrameworkPropertyMetadata(typeof(DataGridDateTimeFilter)));
        }
        #endregion .ctor

        #region template
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();
            _isLoaded = true;
            _elementStartDateTime = GetTemplatePart<C1DateTimePicker>(StartDateTimeElementName, true, ref errors);
            _elementEndDateTime = GetTemplatePart<C1DateTimePicker>(EndDateTimeElementName, true, ref errors);
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                if (Template == null)
                {
                    return;
                }
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to DataGridDateTimeFilter.\nDetails: {0}", errors));
                }
            }
            else
            {
                OnBindingProperties();
            }
        }

        private T GetTemplatePart<T>(string name, bool isRequired, ref string errors) where T : class
        {
            DependencyObject child = GetTemplateChild(name);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, child, isRequired, ref errors);
            return child as T;
        }
        #endregion template

        #region implementation
        private void OnBindingProperties()
        {
            _firstDay = C1TimeEditor.GetCurrentDateTimeFormat(this).FirstDayOfWeek;
            _elementStartDateTime.SetBinding(C1DateTimePicker.DateTimeProperty, new System.Windows.Data.Binding() { Mode = BindingMode.TwoWay }.From(this, x => x.StartDate));
            _elementStartDateTime.SetBinding(C1DateTimePicker.DateFormatProperty, new System.Windows.Data.Binding().From(this, x => x.DateFormat));
            _elementStartDateTime.SetBinding(C1DateTimePicker.TimeFormatProperty, new System.Windows.Data.Binding().From(this, x => x.TimeFormat));
            _elementStartDateTime.SetBinding(C1DateTimePicker.FirstDayOfWeekProperty, new System.Windows.Data.Binding().From(this, x => x.FirstDayOfWeek));
            _elementStartDateTime.SetBinding(C1DateTimePicker.EditModeProperty, new System.Windows.Data.Binding().From(this, x => x.EditMode));

            _elementEndDateTime.SetBinding(C1DateTimePicker.DateTimeProperty, new System.Windows.Data.Binding() { Mode = BindingMode.TwoWay }.From(this, x => x.EndDate));
            _elementEndDateTime.SetBinding(C1DateTimePicker.DateFormatProperty, new System.Windows.Data.Binding().From(this, x => x.DateFormat));
            _elementEndDateTime.SetBinding(C1DateTimePicker.TimeFormatProperty, new System.Windows.Data.Binding().From(this, x => x.TimeFormat));
            _elementEndDateTime.SetBinding(C1DateTimePicker.FirstDayOfWeekProperty, new System.Windows.Data.Binding().From(this, x => x.FirstDayOfWeek));
            _elementEndDateTime.SetBinding(C1DateTimePicker.EditModeProperty, new System.Windows.Data.Binding().From(this, x => x.EditMode));

        }
        #endregion implementation
        #region public properties
        /// <summary>
        ///  Gets or sets the date format.
        /// </summary>
        /// <remarks>
        /// When you use the Right to Left (FlowDirection) property, you need to set the DateFormat property to C1DatePickerFormat.LongDate.
        /// </remarks>
        public C1DatePickerFormat DateFormat
        {
            get => _dateFormat;
            set
            {
                _dateFormat = value;
                RaisePropertyChanged(nameof(DateFormat));
            }
        }
        private C1DatePickerFormat _dateFormat = C1DatePickerFormat.ShortDate;

        /// <summary>
        /// Gets or sets the time format.
        /// </summary>
        public C1TimeEditorFormat TimeFormat
        {
            get => _timeFormat;
            set
            {
                _timeFormat = value;
                RaisePropertyChanged(nameof(TimeFormat));
            }
        }
        private C1TimeEditorFormat _timeFormat;

        /// <summary>
        /// Gets or sets the edit mode. 
        /// </summary>
        public C1DateTimePickerEditMode EditMode
        {
            get => _editMode;
            set
            {
                _editMode = value;
                RaisePropertyChanged(nameof(EditMode));
            }
        }
        private C1DateTimePickerEditMode _editMode = C1DateTimePickerEditMode.Date;

        /// <summary>
        /// Gets or sets the first day of the week.
        /// </summary>
        public DayOfWeek FirstDayOfWeek
        {
            get => _firstDay;
            set
            {
                _firstDay = value;
                RaisePropertyChanged(nameof(FirstDayOfWeek));
            }
        }
        private DayOfWeek _firstDay;

        /// <summary>
        /// Gets or sets the start DateTime to perform filtering.
        /// </summary>
        public DateTime? StartDate
        {
            get => _dt1;
            set
            {
                _dt1 = value;
                _filterState = GetFilter();
                RaisePropertyChanged(nameof(StartDate));
                RaisePropertyChanged(nameof(Filter));
            }
        }
        private DateTime? _dt1;

        /// <summary>
        /// Gets or sets the end DateTime to perform filtering.
        /// </summary>
        public Nullable<DateTime> EndDate
        {
            get => _dt2;
            set
            {
                _dt2 = value;
                _filterState = GetFilter();
                RaisePropertyChanged(nameof(EndDate));
                RaisePropertyChanged(nameof(Filter));
            }
        }
        private DateTime? _dt2;
        #endregion public properties

        #region DataGridFilterState and INotifyPropertyChanged
        private DataGridFilterState _filterState;

        public DataGridFilterState Filter
        {
            get
            {
                return _filterState;
            }
            set
            {
                _filterState = value;
                SetFilter(_filterState);
                RaisePropertyChanged(nameof(Filter));
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region IDataGridFilter

        public event EventHandler<PropertyChangedEventArgs<DataGridFilterState>> FilterChanged;

        /// <summary>
        /// Clear all criteria of the filter. 
        /// </summary>
        public void Clear()
        {
            if (_isLoaded)
            {
                _elementStartDateTime.DateTime = null;
                _elementEndDateTime.DateTime = null;
                DataGridFilterState oldState = _filterState;
                DataGridFilterState newState = _filterState = null;
                if (FilterChanged != null)
                {
                    FilterChanged(this, new PropertyChangedEventArgs<DataGridFilterState>()
                    {
                        OldValue = oldState,
                        NewValue = newState,
                    });
                }
            }
        }
        /// <summary>
        /// Forces the filter to create a new state and pass it to the parent DataGridColumnFloatingHeader object.
        /// </summary>
        public void Create()
        {
            DataGridFilterState oldState = _filterState;
            DataGridFilterState newState = GetFilter();
            _filterState = newState;
            if (FilterChanged != null)
            {
                FilterChanged(this, new PropertyChangedEventArgs<DataGridFilterState>()
                {
                    OldValue = oldState,
                    NewValue = newState,
                });
            }
        }

        /// <summary>
        /// Set filter info to the date timepicker.
        /// </summary>
        /// <param name="filterState"></param>
        public void Load(DataGridFilterState filterState)
        {
            SetFilter(filterState);
        }


        protected virtual void SetFilter(DataGridFilterState filterState)
        {
            _dt1 = null;
            _dt2 = null;
            _filterState = null;
            if (filterState != null && filterState.FilterInfo != null && filterState.FilterInfo.Count > 0)
            {
                if (filterState.FilterInfo[0].FilterType == DataGridFilterType.DateTime)
                {
                    Nullable<DateTime> value = ToDateTime(filterState.FilterInfo[0].Value);
                    if (filterState.FilterInfo[0].FilterOperation == DataGridFilterOperation.LessThanOrEqual)
                    {
                        _dt2 = value;
                    }
                    else if (filterState.FilterInfo[0].FilterOperation == DataGridFilterOperation.GreaterThanOrEqual)
                    {
                        _dt1 = value;
                    }

                    if (filterState.FilterInfo.Count > 1 && filterState.FilterInfo[1].FilterType == DataGridFilterType.DateTime)
                    {
                        value = ToDateTime(filterState.FilterInfo[1].Value);
                        if (filterState.FilterInfo[1].FilterOperation == DataGridFilterOperation.LessThanOrEqual)
                        {
                            _dt2 = value;
                        }
                        else if (filterState.FilterInfo[1].FilterOperation == DataGridFilterOperation.GreaterThanOrEqual)
                        {
                            _dt1 = value;
                        }
                    }
                }
            }
            _filterState = GetFilter();
            RaisePropertyChanged(nameof(StartDate));
            RaisePropertyChanged(nameof(EndDate));
            RaisePropertyChanged(nameof(Filter));
        }

        static Nullable<DateTime> ToDateTime(object value)
        {
            Nullable<DateTime> result = null;
            if (value is Nullable<DateTime>)
            {
                result = value as DateTime?;
            }
            else if (value is Nullable<TimeSpan>)
            {
                Nullable<TimeSpan> ts = (TimeSpan?)(value);
                if (ts.HasValue)
                {
                    result = DateTime.Today.Add(ts.Value);
                }
            }
            return result;
        }

        protected virtual DataGridFilterState GetFilter()
        {
            if (_dt1.HasValue || _dt2.HasValue)
            {
                List<DataGridFilterInfo> criteria = new List<DataGridFilterInfo>(2);
                if (_dt1.HasValue)
                {
                    DataGridFilterInfo filterInfo = new DataGridFilterInfo();
                    filterInfo.FilterOperation = DataGridFilterOperation.GreaterThanOrEqual;
                    filterInfo.FilterCombination = DataGridFilterCombination.None;
                    filterInfo.FilterType = DataGridFilterType.DateTime;
                    if (EditMode == C1DateTimePickerEditMode.Time)
                    {
                        filterInfo.Value = ((DateTime)_dt1).TimeOfDay;
                    }
                    else
                    {
                        filterInfo.Value = _dt1.Value;
                    }
                    criteria.Add(filterInfo);
                }

                if (_dt2.HasValue)
                {
                    DataGridFilterInfo filterInfo = new DataGridFilterInfo();
                    filterInfo.FilterOperation = DataGridFilterOperation.LessThanOrEqual;
                    filterInfo.FilterCombination = _dt1.HasValue ? DataGridFilterCombination.And : DataGridFilterCombination.None;
                    filterInfo.FilterType = DataGridFilterType.DateTime;
                    if (EditMode == C1DateTimePickerEditMode.Time)
                    {
                        filterInfo.Value = ((DateTime)_dt2).TimeOfDay;
                    }
                    else
                    {
                        filterInfo.Value = _dt2.Value;
                    }
                    criteria.Add(filterInfo);
                }

                return new DataGridFilterState()
                {
                    FilterInfo = criteria
                };
            }
            return null;
        }
        #endregion IDataGridFilter

        #region custom filter brush
        /// <summary>
        /// Gets or sets a brush that describes the border background of a control when the mouse pointer hovers over it.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets a brush that describes the border background of a control that is currently pressed.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }

        public Brush InputBackground
        {
            get { return (Brush)GetValue(InputBackgroundProperty); }
            set { SetValue(InputBackgroundProperty, value); }
        }

        public Brush InputForeground
        {
            get { return (Brush)GetValue(InputForegroundProperty); }
            set { SetValue(InputForegroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets a brush that describes the border background of a control that is currently selected with the keyboard.
        /// </summary>
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets a brush that describes the border background of a control that has the focus.
        /// </summary>
        public Brush FocusBrush
        {
            get { return (Brush)GetValue(FocusBrushProperty); }
            set { SetValue(FocusBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="MouseOverBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty;

        /// <summary>
        /// Identifies the <see cref="PressedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty;

        /// <summary>
        /// Identifies the <see cref="InputBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InputBackgroundProperty;

        /// <summary>
        /// Identifies the <see cref="InputForeground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InputForegroundProperty;
        /// <summary>
        /// Identifies the <see cref="SelectedBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedBackgroundProperty;

        /// <summary>
        /// Identifies the <see cref="FocusBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusBrushProperty;
        #endregion
    }
}
