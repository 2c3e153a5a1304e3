using System.Reflection;
using System.Windows;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace AlriDex.Common
{
    /// <summary>
    /// メッセージボックス関連のユーティリティ
    /// </summary>
    public static class MessageBoxUtility
    {
        /// <summary>
        /// ロガー
        /// </summary>
        private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// メッセージボックスを表示する
        /// </summary>
        /// <param name="messageBoxText">メッセージ</param>
        /// <param name="caption">タイトル</param>
        /// <param name="button">ボタン</param>
        /// <param name="icon">アイコン</param>
        /// <returns>押されたボタン</returns>
        public static MessageBoxResult MessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(messageBoxText, caption, button, icon);
        }

        /// <summary>
        /// エラーメッセージボックスを表示する(内容はログにも残す)
        /// </summary>
        /// <param name="messageBoxText">メッセージ</param>
        /// <param name="caption">タイトル</param>
        /// <param name="button">ボタン</param>
        /// <param name="icon">アイコン</param>
        /// <returns>押されたボタン</returns>
        public static MessageBoxResult ErrorMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            logger.LogInformation("{0}:{1}", caption, messageBoxText);
            return MessageBox(messageBoxText, caption, button, icon);
        }
    }
}
