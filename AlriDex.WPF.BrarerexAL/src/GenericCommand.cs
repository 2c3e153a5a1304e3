/*
 * Adapts two delegates to WPF's ICommand: CanExecute calls the predicate and Execute calls the
 * action, and both ignore the command parameter.
 */
using System;
using System.Windows.Input;

namespace AlriDex.WPF
{
    /// <summary>
    /// 実行可否と処理をデリゲートで受け取るコマンド
    /// </summary>
    public class GenericCommand : ICommand
    {
        private readonly Func<bool> canExecute;
        private readonly Action execute;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="canExecute">実行可否(nullの場合は常に実行可)</param>
        /// <param name="execute">処理</param>
        public GenericCommand(Func<bool> canExecute, Action execute)
        {
            this.canExecute = canExecute;
            this.execute = execute;
        }

        /// <summary>
        /// 実行可否が変わった可能性がある場合に発生する
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers go to CommandManager.RequerySuggested, so WPF asks CanExecute again
            // whenever it suggests a requery, such as after input or a focus change. This class
            // has no method to raise the event itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// 実行可否
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute();
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void Execute(object parameter)
        {
            // A null action makes Execute do nothing.
            this.execute?.Invoke();
        }
    }
}
