/*
 * Holds one text change for TextEdited handlers of C1TextEditableContentControl, which fills the
 * current and new text, and both selection starts, with equal values. A handler rewrites the
 * change through NewText and NewSelectionStart or undoes it by setting Cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace C1.WPF
{
    #region Event Args

    
    public class TextEditedEventArgs : EventArgs
    {
        /// <summary>
        /// Key recorded by the last PreviewKeyDown; ImeProcessed marks IME input, for which
        /// CurrentText omits the last character.
        /// </summary>
        private Key _lastKey;

        // gets the last Key pressed
        public Key LastKey
        {
            get
            {
                return _lastKey;
            }
            set
            {
                _lastKey = value;
            }
        }

        private string _currentText;
        public string CurrentText
        {
            get
            {
                return _currentText;
            }
            set
            {
                _currentText = value;
            }
        }
        private int _currentSelectionStart;
        public int CurrentSelectionStart
        {
            get
            {
                return _currentSelectionStart;
            }
            set
            {
                _currentSelectionStart = value;
            }
        }

        private string _newText;
        public string NewText
        {
            get
            {
                return _newText;
            }
            set
            {
                _newText = value;
            }
        }
        private int _newSelectionStart;
        public int NewSelectionStart
        {
            get
            {
                return _newSelectionStart;
            }
            set
            {
                _newSelectionStart = value;
            }
        }

        // gets the cancel value
        private bool _cancel;
        /// <summary>
        /// When true, the control restores the text and selection from before the change, except
        /// for IME input.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return _cancel;
            }
            set
            {
                _cancel = value;
            }
        }

    }
    #endregion
}
