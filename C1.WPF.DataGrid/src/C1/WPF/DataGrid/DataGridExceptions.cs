using System;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Exception thrown when filtering fails.
    /// </summary>
    public class DataGridFilterException : Exception
    {
        /// <summary>
        /// Both constructors just pass through to Exception; a distinct type lets callers catch
        /// filter failures apart from sort or group failures.
        /// </summary>
        public DataGridFilterException(string message)
            : base(message)
        {
        }

        public DataGridFilterException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Exception thrown when editing cannot be finalized.
    /// </summary>
    public class DataGridFinalizeEditingException : Exception
    {
        /// <summary>
        /// Only a message constructor exists here, so no inner exception can be attached.
        /// </summary>
        public DataGridFinalizeEditingException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Exception thrown when grouping fails.
    /// </summary>
    public class DataGridGroupException : Exception
    {
        public DataGridGroupException(string message)
            : base(message)
        {
        }

        public DataGridGroupException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Exception thrown when sorting fails.
    /// </summary>
    public class DataGridSortException : Exception
    {
        public DataGridSortException(string message)
            : base(message)
        {
        }

        public DataGridSortException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
