/*
 * Keeps a registry of window managers by id, drives page navigation through the main frame, and
 * saves and restores chosen page data as JSON strings so that edits can be undone. ViewPage tells
 * the current page it is leaving, starts a background snapshot when the new page lists tracked
 * property paths, hooks the page's Loaded event once to make it current and raise Navigating, and
 * then navigates. CreatePageHistory fills the page's container with serialized values read from
 * BM.PageData, UndoPageHistory writes them back and raises SetDataContext, and ClearPageHistory
 * empties the stored strings. Status flags mark the waiting, restoring and data-set states, and
 * every routed event is attached on MainWindow.
 */
using AlriDex.Common;
using AlriDex.WPF;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Web.Script.Serialization;
using Belnedex.CommonEntity;
using System.Xml.Serialization;
using Belnedex.Brarerex.AcLoad.Presentation.Content;
using Belnedex.Brarerex.AcLoad.Model;
using Belnedex.Brarerex.AcLoad.Common;

namespace Belnedex.Brarerex.AcLoad.Presentation
{
    /// <summary>
    /// AppWindowManager
    /// </summary>
    public class AppWindowManager : WindowManager
    {
        #region Logger

        /// <summary>
        /// logger
        /// </summary>
        private static log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        /// <summary>
        /// Shared by all instances and keyed by id; the constructor overwrites any entry with the
        /// same id, so the last manager built for an id is the one Get returns.
        /// </summary>
        public static Dictionary<string, AppWindowManager> WindowManagers = new Dictionary<string, AppWindowManager>();

        /// <summary>
        /// ページリスト
        /// </summary>
        public List<ContentPage> Pages { get; set; }

        /// <summary>
        /// 現在のページ
        /// </summary>
        public ContentPage NavigatedPage { get; set; }


        /// <summary>
        /// CreatePageHistory and UndoPageHistory both resolve their property paths against
        /// BM.PageData, so this must be set before either runs.
        /// </summary>
        public BindManager BM { get; set; }
        /// <summary>
        /// UndoPageHistory resets this to false once the restored data has been rebound.
        /// </summary>
        public bool IsViewPageDataContextChanged { get; set; }

        public bool IsDocumentDataChanged { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AppWindowManager(String id = "") : base("")
        {
            // The base constructor always receives "", and the registry key is this id; the
            // default "" is also the key that ProcessExceptionDefault looks up.
            this.Id = id;
            WindowManagers[this.Id] = this;
        }

        /// <summary>
        /// AppWindowManagerを取得
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static AppWindowManager Get(string id = "")
        {
            // Returns null instead of throwing when no manager was registered under the id.
            return WindowManagers.ContainsKey(id) ? WindowManagers[id] : null;
        }

        public delegate void AppWindowManagerEventHandler(object sender, AppWindowManagerEventArgs e);
        /// <summary>
        /// Tunnel routing runs from the root down to the element that raised the event, so handlers
        /// attached on MainWindow see events raised on a page inside it.
        /// </summary>
        public static readonly RoutedEvent InitEvent = EventManager.RegisterRoutedEvent("Init", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler Init
        {
            // Handlers are stored on MainWindow rather than on this object, so MainWindow must
            // already be set when anyone subscribes, and removal needs the same delegate.
            add { MainWindow.AddHandler(InitEvent, value); }
            remove { MainWindow.RemoveHandler(InitEvent, value); }
        }

        public static readonly RoutedEvent SetDataContextEvent = EventManager.RegisterRoutedEvent("SetDataContext", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler SetDataContext
        {
            add { MainWindow.AddHandler(SetDataContextEvent, value); }
            remove { MainWindow.RemoveHandler(SetDataContextEvent, value); }
        }

        public static readonly RoutedEvent NavigatingEvent = EventManager.RegisterRoutedEvent("Navigating", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler Navigating
        {
            add { MainWindow.AddHandler(NavigatingEvent, value); }
            remove { MainWindow.RemoveHandler(NavigatingEvent, value); }
        }

        public static readonly RoutedEvent UnNavigatingEvent = EventManager.RegisterRoutedEvent("UnNavigating", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler UnNavigating
        {
            add { MainWindow.AddHandler(UnNavigatingEvent, value); }
            remove { MainWindow.RemoveHandler(UnNavigatingEvent, value); }
        }

        public static readonly RoutedEvent HistoryCreatingEvent = EventManager.RegisterRoutedEvent("HistoryCreating", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler HistoryCreating
        {
            add { MainWindow.AddHandler(HistoryCreatingEvent, value); }
            remove { MainWindow.RemoveHandler(HistoryCreatingEvent, value); }
        }

        public static readonly RoutedEvent HistoryCreatedEvent = EventManager.RegisterRoutedEvent("HistoryCreated", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler HistoryCreated
        {
            add { MainWindow.AddHandler(HistoryCreatedEvent, value); }
            remove { MainWindow.RemoveHandler(HistoryCreatedEvent, value); }
        }

        public static readonly RoutedEvent HistoryResotoringEvent = EventManager.RegisterRoutedEvent("HistoryRestoring", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler HistoryRestoring
        {
            add { MainWindow.AddHandler(HistoryResotoringEvent, value); }
            remove { MainWindow.RemoveHandler(HistoryResotoringEvent, value); }
        }

        public static readonly RoutedEvent HistoryResotoredEvent = EventManager.RegisterRoutedEvent("HistoryResotored", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler HistoryResotored
        {
            add { MainWindow.AddHandler(HistoryResotoredEvent, value); }
            remove { MainWindow.RemoveHandler(HistoryResotoredEvent, value); }
        }

        /// <summary>
        /// ページを表示
        /// </summary>
        /// <param name="page"></param>
        public void ViewPage(ContentPage page)
        {
            // A null page is ignored and nothing is logged.
            if (page == null) return;

            // Exceptions are caught inside the timed block, so they are shown and logged here
            // rather than passed to the caller.
            DevelopmentUtility.WatchElapsedMilliseconds("viewPage全体", () =>
            {
                try
                {
                    logger.Info(LogUtility.GetStartLog("page:{0}", page.ToString()));

                    //現在表示されているページをアンナビゲートにする
                    if (NavigatedPage != null)
                    {
                        // The old page is notified before the history is taken and before the
                        // frame moves away.
                        NavigatedPage.RaiseEvent(new AppWindowManagerEventArgs(AppWindowManager.UnNavigatingEvent));
                    }

                    //履歴を作る
                    if (page.HistoryDataContextContainer.Count != 0) CreatePageHistory(page);

                    // The flag makes sure each page instance gets only one Loaded handler; without
                    // it, showing the same page again would add another handler and raise
                    // Navigating more than once.
                    if (!page.IsLoadedEventSetting)
                    {
                        // NavigatedPage changes only when the page actually loads, so between
                        // Navigate and Loaded it still refers to the old page.
                        page.Loaded += new RoutedEventHandler(
                        (object sender, RoutedEventArgs e) =>
                        {
                            //ビューのロードを行う
                            ContentPage p = e.Source as ContentPage;
                            if (p != null)
                            {
                                NavigatedPage = p;

                                NavigatedPage.RaiseEvent(new AppWindowManagerEventArgs(NavigatingEvent));

                                // Plain assignment replaces every other status flag with DataSet.
                                this.Status = WindowStatus.DataSet;
                            }

                        }
                        );

                        page.IsLoadedEventSetting = true;
                    }

                    // 新しいページへ遷移
                    MainFrame.Navigate(page);

                    // This end log is written when Navigate returns, which can be before the
                    // Loaded handler has run.
                    logger.Info(LogUtility.GetEndLog("page:{0}", page.ToString()));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "ページ表示を行えませんでした。");
                    ExceptionUtility.ProcessException(ex, "ページ表示を行えませんでした。", true);
                }
            });
        }

        /// <summary>
        /// ページの履歴を作成する(アプリケーションが使用するスレッドで実行する)
        /// </summary>
        public void CreatePageHistory(ContentPage page)
        {
            // A null page is ignored.
            if (page == null) return;

            // The name is read once here so that the start and end log lines inside the task use
            // the same text.
            string pageName = page.ToString();

            DevelopmentUtility.WatchElapsedMilliseconds("タスク作成実行", () =>
            {

                // The task is created cold and started at the end, so this method returns before
                // the snapshot is complete; that is why events are raised through the Dispatcher
                // below.
                Task run = new Task(() =>
                {
                    try
                    {
                        logger.Info(LogUtility.GetStartLog("page:{0}", pageName));

                        // Wait is added with OR so that the other flags are kept; the finally
                        // block removes it again.
                        this.Status |= WindowStatus.Wait;

                        this.Notify(new Notification() { Message = "ページの履歴を作成しています。" });

                        // Invoke blocks the task until the UI-thread handlers for HistoryCreating
                        // have finished.
                        MainWindow.Dispatcher.Invoke(() => MainWindow.RaiseEvent(new AppWindowManagerEventArgs(AppWindowManager.HistoryCreatingEvent)));

                        DevelopmentUtility.WatchElapsedMilliseconds("バックアップを作成", () =>
                        {
                            // MaxJsonLength is raised to int.MaxValue so that large property
                            // graphs do not exceed the serializer's default length limit.
                            JavaScriptSerializer jss = new JavaScriptSerializer();
                            jss.MaxJsonLength = int.MaxValue;

                            // The keys are copied to a list first because the loop assigns new
                            // values to the same dictionary.
                            page.HistoryDataContextContainer.Keys.ToList().AsParallel().ForAll(hds =>
                            {
                                DevelopmentUtility.WatchElapsedMilliseconds("バックアッププロパティ名 " + hds.Path, () =>
                                {
                                    // Reads the current value at the key's path from BM.PageData;
                                    // this is the value the undo will later restore.
                                    object obj = ReflectionUtility.GetHierarchicalPropertyValue(BM.PageData, hds.Path);

                                    // The key's flag picks the serializer, and UndoPageHistory
                                    // reads the same flag to pick the matching deserializer.
                                    if (hds.UseJavaScriptSerializer)
                                        page.HistoryDataContextContainer[hds] = jss.Serialize(obj);
                                    else
                                        page.HistoryDataContextContainer[hds] = ReflectionUtility.ObjectToJson(obj);
                                });
                            });
                        });

                        // A single-space message replaces the "creating history" text.
                        this.Notify(new Notification() { Message = " " });

                        MainWindow.Dispatcher.Invoke(() => MainWindow.RaiseEvent(new AppWindowManagerEventArgs(AppWindowManager.HistoryCreatedEvent)));

                        logger.Info(LogUtility.GetEndLog("page:{0}", pageName));
                    }
                    catch (Exception ex)
                    {
                        // On failure the dialog is shown from the background task's thread and not
                        // through the Dispatcher.
                        MessageBox.Show(ex.Message, "ページの履歴を作成できませんでした。");
                        ExceptionUtility.ProcessException(ex, "ページの履歴を作成できませんでした。", true);
                    }
                    finally
                    {
                        // Wait is removed only when it is present; subtracting a flag that is
                        // absent would alter the other bits, whereas DataSet|Wait minus Wait
                        // leaves DataSet.
                        if (this.Status.HasFlag(WindowStatus.Wait))
                            this.Status -= WindowStatus.Wait;
                    }
                }
                );
                run.Start();
            });
        }

        /// <summary>
        /// ページの履歴に戻る(アプリケーションが使用するスレッドで実行する)
        /// </summary>
        public void UndoPageHistory(ContentPage page)
        {
            // A null page is ignored.
            if (page == null) return;

            try
            {
                logger.Info(LogUtility.GetStartLog("page:{0}", page.ToString()));

                // Assignment replaces all flags with the restoring state; the finally block sets
                // DataSet whether the undo succeeds or fails.
                this.Status = WindowStatus.Resotoring;

                // The indeterminate progress bar is hidden again only on the success path.
                this.Notify(new Notification() { Message = "ページの編集を取り消しています。", Progress = new ProgressSettings() { IsIndeterminate = true } });
                // Raised directly on MainWindow, so this method has to run on the UI thread.
                MainWindow.RaiseEvent(new AppWindowManagerEventArgs(AppWindowManager.HistoryResotoringEvent));

                DevelopmentUtility.WatchElapsedMilliseconds("UndoExecuted全体", () =>
                {
                    DevelopmentUtility.WatchElapsedMilliseconds("Deserialize", () =>
                    {
                        JavaScriptSerializer jss = new JavaScriptSerializer();
                        jss.MaxJsonLength = int.MaxValue;

                        // Each stored string is turned back into an object of the same runtime
                        // type as the value now held at its path, so that value must not be null;
                        // an error in any worker lands in the catch below.
                        page.HistoryDataContextContainer.AsParallel().ForAll(item =>
                        {
                            string propName = item.Key.Path;
                            DevelopmentUtility.WatchElapsedMilliseconds("復元 プロパティ名" + propName, () =>
                            {
                                object value = ReflectionUtility.GetHierarchicalPropertyValue(BM.PageData, propName);
                                // Uses value.GetType(), the runtime type, not the declared one; if
                                // the property holds a derived list type, that derived type is
                                // rebuilt.
                                object res = item.Key.UseJavaScriptSerializer
                                    ? jss.Deserialize(item.Value, value.GetType())
                                    : ReflectionUtility.JsonToObject(item.Value, value.GetType());
                                // A new object replaces the old instance at the path, which is why
                                // the page is asked to set its data context again afterwards.
                                ReflectionUtility.SetHierarchicalPropertyValue(BM.PageData, propName, res);
                            });
                        });
                    });

                    Action<BindManager> bindAct = (binder) =>
                    {
                        //ページのデータコンテクストを元に戻す
                        this.Status |= WindowStatus.DataContextSet;

                        // SetDataContext is raised on the page with this manager as the event
                        // source.
                        page.RaiseEvent(new AppWindowManagerEventArgs(AppWindowManager.SetDataContextEvent, this));

                        this.IsViewPageDataContextChanged = false;
                    };
                    DevelopmentUtility.WatchElapsedMilliseconds("bindAct", () => bindAct(BM));

                    this.Notify(new Notification() { Message = "ページの編集が取り消されました。", Progress = new ProgressSettings() { IsHidden = true } });
                    // HistoryRestored is raised only after the data has been rebound.
                    MainWindow.RaiseEvent(new AppWindowManagerEventArgs(AppWindowManager.HistoryResotoredEvent, this));

                });

                logger.Info(LogUtility.GetEndLog("page:{0}", page.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ページの編集を取り消せませんでした。");
                ExceptionUtility.ProcessException(ex, "ページの編集を取り消せません。", true);
                // The return still runs the finally block, so the status goes back to DataSet
                // after a failure too.
                return;
            }
            finally
            {
                this.Status = WindowStatus.DataSet;
            }
        }

        /// <summary>
        /// ページの履歴をクリアする
        /// </summary>
        public void ClearPageHistory(ContentPage page)
        {
            // A null page is ignored.
            if (page == null) return;

            try
            {
                logger.Info(LogUtility.GetStartLog("page:{0}", page.ToString()));

                // Only the stored strings are set to null; the tracked paths stay as keys, so
                // Count is unchanged and the next ViewPage still creates a history.
                page.HistoryDataContextContainer.Keys.ToList().ForEach(propName => page.HistoryDataContextContainer[propName] = null);

                logger.Info(LogUtility.GetEndLog("page:{0}", page.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ページの履歴を消去できませんでした。");
                ExceptionUtility.ProcessException(ex, "ページの履歴を消去できませんでした。", true);
            }
        }

        #region IEntitySelected のメソッド

        public event EntityEventHandler SelectedChanged;

        /// <summary>
        /// Invokes subscribers synchronously and does nothing when there are none.
        /// </summary>
        public void DoEventSelectedChanged(object sender, EntityEventArgs e)
        {
            if (SelectedChanged != null)
                SelectedChanged(sender, e);
        }

        /// <summary>
        /// The as-cast gives null for any other argument type, and that null is passed on to
        /// subscribers.
        /// </summary>
        public void DoEventSelectedChanged(object sender, object e)
        {
            DoEventSelectedChanged(sender, e as Belnedex.CommonEntity.EntityEventArgs);
        }

        public Action<object, object> SelectAction { get; set; }

        /// <summary>
        /// 選択ロジック(SelectActionを用意しているのが前提)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Select(object sender, EntityEventArgs e)
        {
            // Without a SelectAction every Select overload does nothing.
            if (SelectAction == null) return;

            SelectAction(sender, e);
        }

        /// <summary>
        /// The three overloads below pass a null sender.
        /// </summary>
        public void Select(EntityEventArgs e)
        {
            Select(null, e);
        }

        /// <summary>
        /// 選択ロジック(SelectActionを用意しているのが前提)
        /// </summary>
        /// <param name="entity"></param>
        public void Select(EntityBase entity)
        {
            // Wraps the single entity, or the list in the next overload, in new event args before
            // calling SelectAction.
            Select(null, new EntityEventArgs(entity));
        }

        public void Select(IList<EntityBase> items)
        {
            Select(null, new EntityEventArgs(items));
        }

        #endregion

        #region  処理のエラーを行った時の共通処理

        /// <summary>
        /// メッセージボックスの表示処理   
        /// </summary>
        public static Action<Exception, string> ProcessExceptionAction { get; set; }


        /// <summary>
        /// Runs the shared error routine: it clears notifications, adds the exception summary to
        /// the message, logs it, and shows a warning dialog.
        /// </summary>
        public static void ProcessExceptionDefault(Exception ex, string message = "申し訳ございません。エラーが発生しました。")
        {
            Belnedex.Brarerex.AcLoad.Presentation.Content.BindManager.Get("").SetNotifyClear();

            if (ex != null)
            {

                string tmpString = ex.ToString().Split(
                    new string[] { "System.Windows.RoutedEventHandlerInfo.InvokeHandler" },
                    System.StringSplitOptions.RemoveEmptyEntries
                    ).First();

                // Only when an exception is given is the message extended with its text and a note
                // about the log, and then logged; with no exception the message is shown unchanged
                // and nothing is logged.
                message = message + Environment.NewLine +
                    Environment.NewLine +
                    "エラー概要：" + Environment.NewLine +
                    ex.Message + Environment.NewLine +
                    Environment.NewLine +
                    "詳細はログファイルに記載されています。";
                logger.Error(message, ex);
            }


            // The dialog's owner is the MainWindow of the manager registered under the "" id.
            Window mainWindow = AppWindowManager.Get("").MainWindow;
            if (mainWindow != null)
            {
                // If showing the dialog with that owner fails, mainWindow is cleared so the
                // ownerless dialog below is shown instead.
                try
                {
                    MessageBox.Show(mainWindow, message, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                catch
                {
                    mainWindow = null;
                }
            }

            if (mainWindow == null)
            {
                MessageBox.Show(message, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Forwards to ProcessExceptionAction and does nothing when none is assigned, so
        /// ProcessExceptionDefault runs only if it has been assigned there.
        /// </summary>
        public static void ShowErrorMessage(Exception ex = null, string message = "申し訳ございません。エラーが発生しました。")
        {
            if (ProcessExceptionAction != null)
                ProcessExceptionAction(ex, message);
        }

        #endregion
    }
}
