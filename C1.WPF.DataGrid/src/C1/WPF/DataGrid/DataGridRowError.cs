using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Represents a validation error on one or multiple columns located in a certain row.
    /// </summary>
    public class DataGridRowError
    {
        private string _message;
        private List<string> _columnNames;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridRowError"/> class.
        /// </summary>
        public DataGridRowError()
        {
            Message = "";
            // Empty message and empty list keep both properties non-null for a default instance.
            ColumnNames = new List<string>();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridRowError"/> class.
        /// </summary>
        /// <param name="message">message of the error.</param>
        public DataGridRowError(string message)
        {
            Message = message;
            // Starts with an empty list so callers can add column names without a null check.
            ColumnNames = new List<string>();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridRowError"/> class.
        /// </summary>
        /// <param name="message">message of the error.</param>
        /// <param name="members">Collection of column names involved in the error.</param>
        public DataGridRowError(string message, IEnumerable<string> members)
        {
            Message = message;
            // A null member list becomes an empty list, so ColumnNames is never null after this
            // constructor; ToList copies the names, so later changes to the source sequence do not
            // show here.
            ColumnNames = members != null ? members.ToList() : new List<string>();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridRowError"/> class.
        /// </summary>
        /// <param name="validationResult">validation error result.</param>
        public DataGridRowError(ValidationResult validationResult)
        {
            Message = validationResult.ErrorMessage;
            // MemberNames is copied into a new list; unlike the constructor above, no null check
            // is made on the result or its names.
            ColumnNames = validationResult.MemberNames.ToList();
        }

        /// <summary>
        /// Gets or sets a message to be display when validation error.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        /// <summary>
        /// List of column names involved in the error.
        /// </summary>
        [TypeConverter(typeof(StringListConverter))]
        public List<string> ColumnNames
        {
            get { return _columnNames; }
            // The setter accepts any value, including null, so readers of ColumnNames cannot rely
            // on it being non-null.
            set { _columnNames = value; }
        }
    }
}
