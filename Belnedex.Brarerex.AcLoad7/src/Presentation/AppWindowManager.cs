/*
 * Coordinates a WPF main window and its content pages: it registers tunnelling routed events whose
 * handlers attach to MainWindow, keeps a static registry of managers keyed by id, and navigates
 * MainFrame to pages. Before a page with history settings is shown, selected PageData properties
 * are serialized to JSON strings on a background task. UndoPageHistory later deserializes them
 * back and raises SetDataContext so the page rebinds. Progress is reported through Status flags,
 * Notify messages and events. Error display and selection handling go through replaceable
 * delegates.
 */
using AlriDex.Common;
using AlriDex.WPF;
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Controls;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using AlriDex.Common.Notify.Controls;
using Belnedex.CommonEntity;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace Belnedex.Brarerex.AcLoad7.Presentation
{
    public class AppWindowManager : WindowManager
    {
        /// <summary>
        /// Each event accessor below adds or removes handlers on MainWindow, so MainWindow must
        /// exist before any subscription. With tunnelling routing, an event raised on a page inside
        /// the window passes MainWindow on its way down, so the window's handlers see it.
        /// </summary>
        public static readonly RoutedEvent InitEvent = EventManager.RegisterRoutedEvent("Init", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler Init
        {
            add { this.MainWindow.AddHandler(InitEvent, value); }
            remove { this.MainWindow.RemoveHandler(InitEvent, value); }
        }

        public static readonly RoutedEvent SetDataContextEvent = EventManager.RegisterRoutedEvent("SetDataContext", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler SetDataContext
        {
            add { this.MainWindow.AddHandler(SetDataContextEvent, value); }
            remove { this.MainWindow.RemoveHandler(SetDataContextEvent, value); }
        }

        public static readonly RoutedEvent NavigatingEvent = EventManager.RegisterRoutedEvent("Navigating", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler Navigating
        {
            add { this.MainWindow.AddHandler(NavigatingEvent, value); }
            remove { this.MainWindow.RemoveHandler(NavigatingEvent, value); }
        }

        public static readonly RoutedEvent UnNavigatingEvent = EventManager.RegisterRoutedEvent("UnNavigating", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler UnNavigating
        {
            add { this.MainWindow.AddHandler(UnNavigatingEvent, value); }
            remove { this.MainWindow.RemoveHandler(UnNavigatingEvent, value); }
        }

        public static readonly RoutedEvent HistoryCreatingEvent = EventManager.RegisterRoutedEvent("HistoryCreating", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler HistoryCreating
        {
            add { this.MainWindow.AddHandler(HistoryCreatingEvent, value); }
            remove { this.MainWindow.RemoveHandler(HistoryCreatingEvent, value); }
        }

        public static readonly RoutedEvent HistoryCreatedEvent = EventManager.RegisterRoutedEvent("HistoryCreated", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler HistoryCreated
        {
            add { this.MainWindow.AddHandler(HistoryCreatedEvent, value); }
            remove { this.MainWindow.RemoveHandler(HistoryCreatedEvent, value); }
        }

        public static readonly RoutedEvent HistoryResotoringEvent = EventManager.RegisterRoutedEvent("HistoryRestoring", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler HistoryRestoring
        {
            add { this.MainWindow.AddHandler(HistoryResotoringEvent, value); }
            remove { this.MainWindow.RemoveHandler(HistoryResotoringEvent, value); }
        }

        public static readonly RoutedEvent HistoryResotoredEvent = EventManager.RegisterRoutedEvent("HistoryResotored", RoutingStrategy.Tunnel, typeof(AppWindowManagerEventHandler), typeof(AppWindowManager));
        public event AppWindowManagerEventHandler HistoryResotored
        {
            add { this.MainWindow.AddHandler(HistoryResotoredEvent, value); }
            remove { this.MainWindow.RemoveHandler(HistoryResotoredEvent, value); }
        }

        /// <summary>
        /// Shared by all instances and filled by the constructor. A second manager built with the
        /// same id replaces the earlier entry, and the shown code never removes entries.
        /// </summary>
        public static Dictionary<string, AppWindowManager> WindowManagers = new Dictionary<string, AppWindowManager>();
        public List<ContentPage> Pages { get; set; }

        public ContentPage NavigatedPage { get; set; }

        public delegate void AppWindowManagerEventHandler(object sender, AppWindowManagerEventArgs e);

        public BindManager BM { get; set; }
        public bool IsViewPageDataContextChanged { get; set; }
        public bool IsDocumentDataChanged { get; set; }

        /// <summary>
        /// The base constructor always receives an empty string. The given id is stored afterwards
        /// and used as the registry key.
        /// </summary>
        public AppWindowManager(string id = "") : base("")
        {
            this.Id = id;
            AppWindowManager.WindowManagers[this.Id] = this;
        }

        /// <summary>
        /// Returns null for an unknown id. The default "" matches managers built with the default
        /// constructor.
        /// </summary>
        public static AppWindowManager Get(string id = "")
        {
            if (!AppWindowManager.WindowManagers.ContainsKey(id))
            {
                return null;
            }
            else
            {
                return AppWindowManager.WindowManagers[id];
            }
        }



        /// <summary>
        /// ページを表示します。
        /// </summary>
        /// <param name="page"></param>
        public void ViewPage(ContentPage page)
        {
            // A null page is ignored silently, with no navigation and no events.
            if (page == null)
            {
                return;
            }

            DevelopmentUtility.WatchElapsedMilliseconds("viewPage全体", () =>
            {
                try
                {
                    // The outgoing page is told first, before the new page's history is taken or
                    // navigation starts.
                    if (this.NavigatedPage != null)
                    {
                        this.NavigatedPage.RaiseEvent(new AppWindowManagerEventArgs(UnNavigatingEvent));
                    }

                    // A page with history keys is snapshotted each time it is viewed.
                    // CreatePageHistory only starts a task, so serialization can still be running
                    // while navigation proceeds.
                    if (page.HistoryDataContextContainer.Count != 0)
                    {
                        this.CreatePageHistory(page);
                    }

                    // Because of this flag the Loaded handler is attached once per page instance;
                    // without it, every revisit would add another handler and raise Navigating
                    // several times per load.
                    if (page.IsLoadedEventSetting == false)
                    {
                        // Navigatingイベントを発生させ、mainWindowの
                        // Statusを設定する。
                        RoutedEventHandler pageNavigatingHandler = (sender, e) =>
                        {
                            // NavigatedPage is set only when the page actually loads, not when
                            // ViewPage is called, so it tracks the displayed page.
                            if (e.Source is ContentPage view)
                            {
                                this.NavigatedPage = view;

                                this.NavigatedPage.RaiseEvent(new AppWindowManagerEventArgs(
                                    AppWindowManager.NavigatingEvent));
                                // Plain assignment replaces the whole flag set with BusyMenu, not
                                // just adding a flag.
                                base.Status = WindowStatus.BusyMenu;
                            }
                        };

                        page.Loaded += pageNavigatingHandler;
                        page.IsLoadedEventSetting = true;
                    }
                    base.MainFrame.Navigate(page);
                }
                catch (Exception ex)
                {
                    // Failures are shown to the user, handed to ExceptionUtility and logged, and
                    // are not rethrown to the caller.
                    string message = "ページ表示を行えませんでした。";
                    MessageBox.Show(ex.Message, message);
                    ExceptionUtility.ProcessException(ex, message);
                    logger.LogInformation(message);
                }
            });
        }

        /// <summary>
        /// ページの履歴を作成（バックアップ作成）
        /// </summary>
        /// <param name="page"></param>
        public void CreatePageHistory(ContentPage page)
        {

            if (page == null)
            {
                return;
            }

            page.ToString();
            DevelopmentUtility.WatchElapsedMilliseconds("タスク作成実行", () =>
            {
                // The snapshot runs on a separate task, so this method returns before any value is
                // stored. Exceptions inside it are handled in the task's own catch and never reach
                // the caller.
                var task = new System.Threading.Tasks.Task(() =>
                {

                    try
                    {
                        // Added as a flag so other status bits already set are kept.
                        base.Status |= WindowStatus.Backuping;

                        this.Notify(new AlriDex.Common.Notification() { Message = "ページの履歴を作成しています。", });

                        // The task is not on the UI thread, so routed events are raised through
                        // the window's Dispatcher. Invoke blocks the task until the handlers
                        // finish.
                        this.MainWindow.Dispatcher.Invoke(() =>
                        {
                            this.MainWindow.RaiseEvent(new AppWindowManagerEventArgs(AppWindowManager.HistoryCreatingEvent));
                        });

                        DevelopmentUtility.WatchElapsedMilliseconds("バックアップを作成", () =>
                        {
                            JavaScriptSerializer jss = new JavaScriptSerializer();
                            // Lifts the serializer's length limit so large page data is not
                            // rejected as too long.
                            jss.MaxJsonLength = Int32.MaxValue;
                            // Keys are copied first because the loop assigns dictionary values,
                            // and changing a dictionary while enumerating its Keys throws.
                            List<ContentPage.HistoryDataSettings> keys_hds = page.HistoryDataContextContainer.Keys.ToList();
                            // Each configured path is read and serialized in parallel, all sharing
                            // the single serializer created above.
                            keys_hds.AsParallel().ForAll((hds) =>
                            {
                                {
                                    DevelopmentUtility.WatchElapsedMilliseconds("バックアッププロパティ名 " + hds.Path, () =>
                                    {
                                        var val = this.BM.PageData.GetHierarchicalPropertyValue(hds.Path);
                                        // The stored value is a JSON string. Each key's
                                        // UseJavaScriptSerializer flag chooses between
                                        // JavaScriptSerializer and ReflectionUtility, and
                                        // UndoPageHistory must read it back with the same choice.
                                        page.HistoryDataContextContainer[hds] = hds.UseJavaScriptSerializer ? jss.Serialize(val) : ReflectionUtility.ObjectToJson(val);
                                    });
                                }
                            });

                        });

                        // Replaces the progress message with a single space once the snapshot is
                        // done.
                        this.Notify(new AlriDex.Common.Notification() { Message = " " });
                        this.MainWindow.Dispatcher.Invoke(() =>
                        {
                            this.MainWindow.RaiseEvent(new AppWindowManagerEventArgs(AppWindowManager.HistoryCreatedEvent));
                        });
                    }
                    catch (Exception ex)
                    {
                        string message = "ページの履歴を作成できませんでした。";
                        ExceptionUtility.ProcessException(ex, message);
                        logger.LogInformation(message);
                    }
                    finally
                    {
                        // The flag is subtracted only if present. For example, subtracting
                        // Backuping from a status that lacks it would change unrelated bits
                        // instead of clearing one.
                        if (this.Status.HasFlag(WindowStatus.Backuping))
                        {
                            this.Status -= WindowStatus.Backuping;
                        }
                    }
                });
                task.Start();
            });
        }

        /// <summary>
        /// ページの編集を取り消します。
        /// </summary>
        /// <param name="page"></param>
        public void UndoPageHistory(ContentPage page)
        {
            if (page == null)
            {
                return;
            }

            try
            {
                // Assignment replaces every other status flag with Undoing for the duration of the
                // restore.
                this.Status = WindowStatus.Undoing;
                this.Notify(new AlriDex.Common.Notification() { Message = "ページの編集を取り消しています。", Progress = new AlriDex.Common.ProgressSettings() { IsIndeterminate = true } });

                this.MainWindow.RaiseEvent(new AppWindowManagerEventArgs(AppWindowManager.HistoryResotoringEvent));

                DevelopmentUtility.WatchElapsedMilliseconds("UndoExecuted全体", () =>
                {
                    DevelopmentUtility.WatchElapsedMilliseconds("Deserialize", () =>
                    {
                        JavaScriptSerializer jss = new JavaScriptSerializer();
                        jss.MaxJsonLength = Int32.MaxValue;
                        // Entries are restored in parallel. Each value is deserialized to the
                        // runtime type of the property's current value, so that value must not be
                        // null; if it is, GetType throws and the outer catch reports the failure.
                        page.HistoryDataContextContainer.AsParallel().ForAll((item) =>
                        {
                            string propName = item.Key.Path;
                            DevelopmentUtility.WatchElapsedMilliseconds("復元 プロパティ名" + propName, () =>
                            {
                                var val = this.BM.PageData.GetHierarchicalPropertyValue(propName);
                                var res = item.Key.UseJavaScriptSerializer ? jss.Deserialize(item.Value, val.GetType()) : ReflectionUtility.JsonToObject(item.Value, val.GetType());
                                this.BM.PageData.SetHierarchicalPropertyValue(propName, res);
                            });
                        });
                    });

                // Adds CrossLinking and raises SetDataContext on the page with this manager as
                // Source, so the page rebinds to the restored PageData. After that the view is
                // treated as unchanged.
                System.Action<BindManager> bindAct = (binder) =>
                {
                    this.Status |= WindowStatus.CrossLinking;
                    page.RaiseEvent(new AppWindowManagerEventArgs(AppWindowManager.SetDataContextEvent, this, null, null));
                    this.IsViewPageDataContextChanged = false;
                };

                DevelopmentUtility.WatchElapsedMilliseconds("bindAct", () =>
                {
                    bindAct(this.BM);
                });

                    // IsHidden ends the indeterminate progress shown at the start of the undo.
                    this.Notify(new AlriDex.Common.Notification() { Message = "ページの編集が取り消されました。", Progress = new AlriDex.Common.ProgressSettings() { IsHidden = true } });

                    this.MainWindow.RaiseEvent(new AppWindowManagerEventArgs(AppWindowManager.HistoryResotoredEvent, this));
                });
            }
            catch (Exception ex)
            {
                string message = "ページの編集を取り消せませんでした。";
                MessageBox.Show(ex.Message, message);
                ExceptionUtility.ProcessException(ex, message);
                logger.LogInformation(message);
            }
            finally
            {
                // Whether the undo succeeds or fails, Status ends as BusyMenu only, which also
                // drops the CrossLinking flag added during rebinding.
                this.Status = WindowStatus.BusyMenu;
            }
        }

        public void ClearPageHistory(ContentPage page)
        {
            if (page == null)
            {
                return;
            }
            try
            {
                // Only the values are set to null; the keys stay, so the page's history count
                // stays non-zero and ViewPage will still take a new snapshot. Keys are copied to a
                // list because values are assigned while looping.
                page.HistoryDataContextContainer.Keys.ToList().ForEach(propName => page.HistoryDataContextContainer[propName] = null);
            }
            catch (Exception ex)
            {
                string message = "ページの履歴を消去できませんでした。";
                MessageBox.Show(ex.Message, message);
                ExceptionUtility.ProcessException(ex, message);
                logger.LogInformation(message);
            }
        }

        #region 定義
        /// <summary>
        /// Null by default, so ShowErrorMessage does nothing until a handler, such as
        /// ProcessExceptionDefault, is assigned.
        /// </summary>
        public static Action<Exception, string> ProcessExceptionAction { get; set; } = null;
        /// <summary>
        /// Clears notifications on the BindManager registered under "" before showing anything. It
        /// then adds the exception summary to the message, logs it, and shows a warning box.
        /// </summary>
        public static void ProcessExceptionDefault(Exception ex, string message = "申し訳ございません。エラーが発生しました。")
        {
            BindManager.Get("").SetNotifyClear();

            if (ex != null)
            {
                var s = ex.ToString().Split(new string[] { "System.Windows.RoutedEventHandlerInfo.InvokeHandler" }, StringSplitOptions.RemoveEmptyEntries).First();
                // The user sees the caller's message, the exception message and a note about the
                // log file. The full exception goes only to the log.
                message += Environment.NewLine + Environment.NewLine + "エラー概要：" + Environment.NewLine + ex.Message + Environment.NewLine + Environment.NewLine + "詳細はログファイルに記載されています。";

                logger.LogError(ex, message, ex.InnerException?.Message);
            }

            // Looks up the manager registered under the empty id, so one must have been created
            // with the default id.
            var win = AppWindowManager.Get().MainWindow;
            if (win != null)
            {
                // The window-owned overload is tried first; if it throws, win is cleared so the
                // ownerless overload below still shows the message.
                try
                {
                    MessageBox.Show(win, message, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                catch
                {
                    win = null;
                }
            }

            if (win == null)
            {
                MessageBox.Show(message, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// 設定されている例外処理を呼び出し、エラーメッセージを表示します。
        /// </summary>
        /// <param name="ex">発生した例外</param>
        /// <param name="message">表示するメッセージ</param>
        public static void ShowErrorMessage(Exception ex = null, string message = "申し訳ございません。エラーが発生しました。")
        {
            // Does nothing when no action is set; otherwise forwards the exception, which may be
            // null, with the message.
            ProcessExceptionAction?.Invoke(ex, message);
        }

        /// <summary>
        /// The logger is named after the declaring type, found by reflection from this initializer.
        /// </summary>
        private static ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
        #endregion


        #region ★SelectedChangedイベント★
        public event Belnedex.CommonEntity.EntityEventHandler SelectedChanged;
        public void DoEventSelectedChanged(object sender, Belnedex.CommonEntity.EntityEventArgs e)
        {
            this.SelectedChanged?.Invoke(sender, e);
        }
        /// <summary>
        /// Uses an "as" cast, so arguments of any other type reach SelectedChanged handlers as
        /// null.
        /// </summary>
        public void DoEventSelectedChanged(object sender, object e)
        {
            this.DoEventSelectedChanged(sender, e  as Belnedex.CommonEntity.EntityEventArgs);
        }

        /// <summary>
        /// 検索ペインからページを開く際に、選択action
        /// </summary>
        public Action<Object, Object> SelectAction { get; set; }
        /// <summary>
        /// A no-op until SelectAction is assigned. The overloads below all end here with a null
        /// sender.
        /// </summary>
        public void Select(object sender, Belnedex.CommonEntity.EntityEventArgs e)
        {
            if (SelectAction == null) { return; }
            SelectAction(sender, e);
        }

        public void Select(Belnedex.CommonEntity.EntityEventArgs e)
        {
            Select(null, e);
        }

        /// <summary>
        /// A single entity and a list are each wrapped in a new EntityEventArgs before being passed
        /// on.
        /// </summary>
        public void Select(EntityBase entity)
        {
            Select(null, new Belnedex.CommonEntity.EntityEventArgs(entity));
        }

        public void Select(IList<EntityBase> items)
        {
            Select(null, new Belnedex.CommonEntity.EntityEventArgs(items));
        }
        #endregion //★SelectedChangedイベント★

    }


    /// <summary>
    /// Carries the manager, BindManager and PageData with the routed events above. Every raise in
    /// AppWindowManager passes only the event and at most a source, so these properties stay null
    /// unless other callers set them.
    /// </summary>
    public class AppWindowManagerEventArgs : RoutedEventArgs
    {
        public BindManager BindManager { get; set; }
        public AppWindowManager AppWindowManager { get; set; }
        public PageDataContextContainer PageData { get; set; }

        public AppWindowManagerEventArgs(
            RoutedEvent routedEvent,
            object source = null,
            AppWindowManager awm = null,
            BindManager bm = null,
            PageDataContextContainer pageData = null)
        {
            // A null routedEvent leaves RoutedEvent unset instead of assigning null.
            if (routedEvent != null)
            {
                RoutedEvent = routedEvent;
            }

            // Source is set only when given, so otherwise WPF assigns the raising element as the
            // source when the event is raised.
            if (source != null)
            {
                Source = source;
            }

            this.AppWindowManager = awm;
            this.BindManager = bm;
            this.PageData = pageData;
        }
    }
}
