/*
 * Holds one grouping request: the field to group by, the sort direction for that group and an
 * optional value converter, which DataConnection turns into a PropertyGroupDescription and a
 * leading sort description.
 */
using System;
using System.ComponentModel.DataAnnotations;

internal class GroupDescriptor
    {
        private string fieldName;
        private C1.WPF.DataGrid.DataGridSortDirection sortDirection;

        private System.Windows.Data.IValueConverter converter;

        public string FieldName
        {
            get
            {
                return this.fieldName;
            }
            set
            {
                this.fieldName = value;

            }

        }
        /// <summary>
        /// None means no sort description is inserted for this group.
        /// </summary>
        public C1.WPF.DataGrid.DataGridSortDirection SortDirection
        {
            get
            {
                return this.sortDirection;
            }
            set
            {
                this.sortDirection = value;
            }
        }

        /// <summary>
        /// When null a plain PropertyGroupDescription is built; otherwise this converts values
        /// before grouping.
        /// </summary>
        public System.Windows.Data.IValueConverter Converter
        {
            get
            {
                return this.converter;
            }
            set
            {
                this.converter = value;

            }

        }



    }
