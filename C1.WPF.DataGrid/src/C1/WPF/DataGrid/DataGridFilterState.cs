using System.Collections.Generic;
using System.Linq;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Represents the state of filtering, such as the filtering settings like filter text and the filter type.
    /// </summary>
    public class DataGridFilterState
    {
        #region Tag
        private object tag;
        /// <summary>
        /// Gets or sets the tag, an additional property that can be used to associate any data with the C1DataGrid's column, such
        /// as a hashtable, list or conditional process.
        /// </summary>
        public object Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }
        #endregion

        private List<DataGridFilterInfo> filterInfo;

        /// <summary>
        /// Gets or sets a list of IDataGridFilterInfo. IDataGridFilterInfo object represents the state of the filtering like
        /// filtering settings such as filter text and filter type.
        /// </summary>
        public List<DataGridFilterInfo> FilterInfo
        {
            get { return filterInfo; }
            set { filterInfo = value; }
        }


        /// <summary>
        /// Determines whether the specified Object is equal to the current DataGridFilterState
        /// </summary>
        /// <param name="obj">The Object to compare with the current DataGridFilterState</param>
        /// <returns>Returns true if the specified object is equal to the current DataGridFilterState, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            // States with a null FilterInfo are never equal, not even to themselves. Infos are
            // compared in order, one by one.
            return obj is DataGridFilterState other &&
                   FilterInfo != null &&
                   other.FilterInfo != null &&
                   FilterInfo.SequenceEqual(other.FilterInfo);
        }

        /// <summary>
        /// Retrieves the hashcode of the current DataGridFilterState
        /// </summary>
        /// <returns>Returns an integer which serves as the hashcode</returns>
        public override int GetHashCode()
        {
            // A null FilterInfo gives zero. Otherwise the infos' hash codes are combined in order,
            // so equal states give equal hash codes.
            if (FilterInfo == null) return 0;
            return FilterInfo.Aggregate(17, (hash, info) => unchecked(hash * 31 + (info?.GetHashCode() ?? 0)));
        }
    }
}
