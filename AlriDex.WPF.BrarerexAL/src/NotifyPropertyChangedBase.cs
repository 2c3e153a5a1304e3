/*
 * Base for view models that raise PropertyChanged by calling OnPropertyChanged from a property
 * setter.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlriDex.WPF
{
    /// <summary>
    /// プロパティ変更通知の基底クラス
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        /// <summary>
        /// プロパティが変更された
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ変更を通知する
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling property's name; a null or empty name tells
            // bindings that every property changed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
