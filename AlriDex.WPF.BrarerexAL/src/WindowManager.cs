using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AlriDex.Common;
using AlriDex.Common.Notify.Controls;

namespace AlriDex.WPF
{
    /// <summary>
    /// 画面(メインウィンドウ・フレーム・通知先・状態)の管理。
    /// IDごとに1つ登録され、Getで取得できる。
    /// </summary>
    public class WindowManager
    {
        /// <summary>
        /// 登録済みの画面管理(IDごと)。同じIDで作成すると後のものに置き換わる。
        /// </summary>
        private static readonly Dictionary<string, WindowManager> windowManagers = new Dictionary<string, WindowManager>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">ID</param>
        public WindowManager(string id = "")
        {
            this.Id = id;
            windowManagers[id ?? ""] = this;
        }

        /// <summary>
        /// 登録済みの画面管理を取得する(未登録の場合はnull)
        /// </summary>
        /// <param name="id">ID</param>
        public static WindowManager Get(string id = "")
        {
            WindowManager wm;
            return windowManagers.TryGetValue(id ?? "", out wm) ? wm : null;
        }

        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 画面の状態
        /// </summary>
        public WindowStatus Status { get; set; } = WindowStatus.Idle;

        // The window, frame and application are held as object, so the manager and its Status
        // load where WPF is absent (the tests under Mono).
        private object mainWindow, mainFrame, app;

        /// <summary>
        /// メインウィンドウ
        /// </summary>
        public Window MainWindow { get { return (Window)mainWindow; } set { mainWindow = value; } }

        /// <summary>
        /// ページを表示するフレーム
        /// </summary>
        public Frame MainFrame { get { return (Frame)mainFrame; } set { mainFrame = value; } }

        /// <summary>
        /// アプリケーション
        /// </summary>
        public Application App { get { return (Application)app; } set { app = value; } }

        /// <summary>
        /// 通知の表示先(ステータスバー等)
        /// </summary>
        public INotificator Notificator { get; set; }

        /// <summary>
        /// 通知を表示先へ渡す(表示先が無い場合は何もしない)。
        /// 別スレッドから呼ばれた場合は表示先のスレッドで実行する。
        /// </summary>
        /// <param name="notification">通知内容</param>
        public void Notify(Notification notification)
        {
            var notificator = this.Notificator;
            if (notificator == null) { return; }

            if (notificator is DispatcherObject dispatcherObject && !dispatcherObject.CheckAccess())
            {
                dispatcherObject.Dispatcher.Invoke(() => notificator.Notify(notification));
                return;
            }
            notificator.Notify(notification);
        }
    }
}
