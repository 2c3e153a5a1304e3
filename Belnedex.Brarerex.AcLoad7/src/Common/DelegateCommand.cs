/*
 * Adapts delegates to WPF's ICommand, taking either a parameterless pair or a pair that receives
 * the command parameter. The parameterless pair is checked first.
 */
using System;
using System.Windows.Input;

namespace Belnedex.Brarerex.AcLoad7.Common
{
    public class DelegateCommand : ICommand
    {
        private Func<bool> canExecuteHandler;
        private Action executeHandler;
        private Func<object, bool> canExecuteParaHandler;
        private Action<object> executeParaHandler;

        public DelegateCommand() { }

        public DelegateCommand(Func<bool> canExecuteHandler, Action executeHandler)
        {
            this.canExecuteHandler = canExecuteHandler;
            this.executeHandler = executeHandler;
        }

        public DelegateCommand(Func<object, bool> canExecuteHandler, Action<object> executeHandler)
        {
            this.canExecuteParaHandler = canExecuteHandler;
            this.executeParaHandler = executeHandler;
        }

        /// <summary>
        /// Forwarding to CommandManager.RequerySuggested makes WPF re-query CanExecute after its
        /// own input and focus changes, or after CommandManager.InvalidateRequerySuggested. This
        /// class has no method to raise the event for a single instance.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// With the parameterless constructor no handler is set, so CanExecute returns false and
        /// Execute does nothing.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            bool canExecute = false;
            if (this.canExecuteHandler != null)
            {
                canExecute = this.canExecuteHandler();
            }
            else if (this.canExecuteParaHandler != null)
            {
                canExecute = this.canExecuteParaHandler(parameter);
            }

            return canExecute;
        }

        public void Execute(object parameter)
        {
            if (this.executeHandler != null)
            {
                this.executeHandler();
            }
            else if (this.executeParaHandler != null)
            {
                this.executeParaHandler(parameter);
            }
        }
    }
}
