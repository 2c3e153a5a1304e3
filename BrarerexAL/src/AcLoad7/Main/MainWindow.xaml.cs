/*
 * Code-behind for the ribbon main window: startup, document load and page setup, command handlers,
 * closing, and the locked-down UI for DataManagementSys.IsStartFrom mode. The constructor runs a
 * fixed chain of checks: plugin gate, App instance, duplicate file, product key. It then loads a
 * blank document, wires AppWindowManager (WM) to BindManager (BM), builds the pages through
 * SetPage and activates the license. A file from the command line is loaded later, in
 * MainWindow_Loaded, and an idle handler then closes the splash and may check for updates. Every
 * file change follows FileLoad then SetPage: FileLoad sets WindowStatus.NavigationLock and SetPage
 * clears it, rebinds all pages and resets the change flags. Most command CanExecute handlers go
 * through checkCmdCanExecute, which hides file operations in IsStartFrom mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;
using System.Globalization;
using Belnedex.Brarerex.AcLoad7.Common;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Presentation;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.About;
using Microsoft.Win32;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.UpdateCheck;
using Belnedex.Brarerex.AcLoad7.Model.Logic;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.CSV;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.Import;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.ZoneRegist;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck;
using System.Windows.Interop;
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.Option;
using System.Collections.ObjectModel;
using Belnedex.Brarerex.AcLoad7.Model.Logic.IO.UserSetting;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.Progress;
using AlriDex.WPF;
using System.Windows.Shell;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.Credit;

namespace Belnedex.Brarerex.AcLoad7.Main
{
  /// <summary>
  /// MainWindow.xaml の相互作用ロジック
  /// </summary>
  /// <remarks>
  /// ロガーを取得する際に、メソッド内でインスタンスを取得するのは避けてください。
  /// ロガーを取得するとき、プログラムファイルや関数が呼び出されるたびに自動でロガーが作成されパフォーマンスが低下するため、インスタンスを作成する場合は静的フィールドにすることを推奨します。
  /// </remarks>
  public partial class MainWindow : RibbonWindow
  {
    /// <summary>
    /// ロガー
    /// </summary>
    private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

    /// <summary>
    /// ウインドウマネージャ
    /// </summary>
    public AppWindowManager WM { get; set; } = new AppWindowManager(String.Empty);

    /// <summary>
    /// バインドマネージャ
    /// </summary>
    public BindManager BM { get; set; } = new BindManager(String.Empty);

    /// <summary>
    /// The last file name shown in the title, kept by SetWindowTitle. Calls without a name reuse
    /// it, including any read-only suffix.
    /// </summary>
    private string lstFileName;

    /// <summary>
    /// Document-行毎処理4で使用するオリジナルデータJosn
    /// </summary>
    public string OriginalDocDataJson { get; set; }

    /// <summary>
    /// Spalshウインドウ 
    /// </summary>
    public CreditWindow Splash { get; set; }

    /// <summary>
    /// コマンドライン引数のファイルパス
    /// </summary>
    protected string _commandLineFilePath;
    /// <summary>
    /// Set by the constructor only when the first command-line argument is an existing file.
    /// MainWindow_Loaded loads it and then clears it, so it is used once.
    /// </summary>
    public string CommandLineFilePath { get { return _commandLineFilePath; } set { _commandLineFilePath = value; } }

    /// <summary>
    /// The running App. The constructor stops with an error if Application.Current is not an App.
    /// </summary>
    protected App app;

    /// <summary>
    /// Read from the executing assembly in the constructor. Its product name appears in the startup
    /// log and in the product-key error box.
    /// </summary>
    private FileVersionInfo fileVersionInfo;

    /// <summary>
    /// Created only for Online licenses. UpdateCheck reads it, and the callers of UpdateCheck
    /// require a valid, non-trial license.
    /// </summary>
    private Belnedex.UpdateCheck.UpdateCheck updateCheck;


    /// <summary>
    /// メインウィンドウ
    /// </summary>
    public MainWindow()
    {
      // Each failed check shows its message, calls Close and returns before later steps run. This
      // includes the plugin gate, which returns before InitializeComponent.
      logger.LogInformation(LogUtility.GetStartLog(String.Empty));

      // プラグイン-MainWindow-前半
      if
      (!PluginManager.Current.CallCanExecute
        (MethodBase.GetCurrentMethod(), this))
      {
        logger.LogInformation(LogUtility.GetEndLog(String.Empty));
        return;
      }

      // App is needed for WM.App and for IsLastProcess in checkCmdCanExecute.
      app = Application.Current as App;
      if (app == null)
      {
        // アプリケーションクラス取得失敗
        // なんらかの原因で起動は正しく出来ません。
        MessageBox.Show(
          Splash,
          @"申し訳ございません、起動中にエラーが発生しました。読み込みファイルに異常が発生している可能性がございます。",
          Constant.AppTitle,
          MessageBoxButton.OK,
          MessageBoxImage.Hand);
        logger.LogDebug("アプリケーションクラス取得失敗 {0}", ReflectionUtility.GetCurrentMethodName());
        Close();
        return;
      }

      string commandLineFileName = null;
      string[] args = Environment.GetCommandLineArgs();

      // args[0] is the executable, so a file path can only be at index 1 or later. Only an
      // existing file is considered.
      if (args.Length >= 2 && File.Exists(args[1]))
      {
        commandLineFileName = args[1];

        // プロセスチェック
        Process[] p = Root.GetProcessesByWindowTitle(Path.GetFileName(commandLineFileName));
        // If any process already has a window whose title matches this file name, that window is
        // brought to the front and this instance closes, because two documents with the same name
        // cannot be open at once.
        if (p.Any())
        {
          // 同名ファイルを同時に開くことはできない
          // 引数でファイルが指定されているので起動できない
          MessageBox.Show(
            "'" + Path.GetFileName(commandLineFileName) + "'と同じ名前のファイルが既に開いています。" + Environment.NewLine +
            "既に開いているファイルを閉じるか、いずれかのファイルの名前を変更して下さい。",
            Constant.AppTitle,
            MessageBoxButton.OK,
            MessageBoxImage.Exclamation);

          // 既に開いているファイルを最前面にする処理
          Root.WakeupWindow(p[0].MainWindowHandle);

          logger.LogDebug("'" + Path.GetFileName(commandLineFileName) + "'と同じ名前のファイルが既に開いています。 {0}", ReflectionUtility.GetCurrentMethodName());
          Close();
          return;
        }
      }

      // 立ち上げ時のチェック
      Common.DataManagementSys.Judgment();
      // Judgment must run before IsStartFrom is read anywhere. In that mode the exit code starts
      // at -10000, and the close, save and failure paths later set other codes.
      if (Common.DataManagementSys.IsStartFrom)
      {
        Environment.ExitCode = -10000;
      }

      // プラグイン-MainWindow-スプラッシュ表示
      if (PluginManager.Current.CallCanExecute("SplashShow", this))
      {
        logger.LogDebug("プロセスチェック");
        // The splash appears only when no earlier process is running; later instances start
        // without it.
        if (Root.GetPreviousProcess() == null)
        {
          // \スプラッシュ表示
          this.Splash = new CreditWindow();
          this.Splash.Show();
          // /スプラッシュ表示
        }
      }

      // ウィンドウマネージャ初期化
      logger.LogDebug("WM初期処理");
      // Status stays Initialize until OnLoadedIdle sets Finalize. FileLoad and SetPage add and
      // remove NavigationLock in between.
      WM.Status = WindowStatus.Initialize;
      InitializeComponent();
      // Each border is the system resize border plus 2 px, the resize zone adds 2 more, and the
      // glass frame adds the caption height at the top. A system border of 4 gives a window border
      // of 6, a resize border of 8 and a top glass thickness of 8 plus CaptionHeight.
      var borderThicknessSmall = SystemParameters.WindowResizeBorderThickness;
      var captionHeightH = SystemParameters.WindowCaptionHeight;

      var frameThickness = new Thickness(0);
      var windowBorderThickness = new Thickness(borderThicknessSmall.Left + 2, borderThicknessSmall.Top + 2, borderThicknessSmall.Right + 2, borderThicknessSmall.Bottom + 2);
      var resizeBorderThickness = new Thickness(windowBorderThickness.Left + 2, windowBorderThickness.Top + 2, windowBorderThickness.Right + 2, windowBorderThickness.Bottom + 2);
      var captionThickness = new Thickness(windowBorderThickness.Left + 2, windowBorderThickness.Top + 2 + chrome.CaptionHeight, windowBorderThickness.Right + 2, windowBorderThickness.Bottom + 2);
      var nonframeedges = NonClientFrameEdges.None;

      this.BorderThickness = windowBorderThickness;
      chrome.ResizeBorderThickness = resizeBorderThickness;
      chrome.GlassFrameThickness = captionThickness;
      chrome.NonClientFrameEdges = nonframeedges;
      chrome.CornerRadius = new CornerRadius(0);

      // ステータスバーと通知クラスを関連付ける
      WM.Notificator = this.statusBar;
      // FileLoad and the save methods report progress through the status bar, so it must be set
      // before any of them run. It starts empty and hidden.
      WM.Notificator.Notify(new Notification { Message = " ", Progress = new ProgressSettings() { IsHidden = true } });

      // バージョン情報の取得
      Assembly assembly = Assembly.GetExecutingAssembly();
      fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);

      // logファイルにシステム情報を出力
      logger.LogInformation(LogUtility.GetSysmteInfometion());

      // logファイルにプロジェクト情報を出力
      logger.LogInformation(LogUtility.GetProjectInfometion(fileVersionInfo.ProductName, fileVersionInfo.FileVersion, ""));

      // A missing product key stops startup before any document loads. In IsStartFrom mode the
      // exit code 10001 is passed back to the launcher.
      if (!Root.LicenseManager.IsProductKey)
      {
        // 異常系の場合スプラッシュを先にとじる
        if (this.Splash != null)
        {
          this.Splash.Close();
        }

        // プロダクトキー取得失敗
        // インストールが正しく完了していない
        // うまくいっていないことも考えられる
        MessageBox.Show(@"インストールが正しく完了していない可能性があります。" + "\r\n" +
          @"プログラムを終了します。", fileVersionInfo.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
        logger.LogDebug("インストールが正しく完了していない可能性があります。 {0}", ReflectionUtility.GetCurrentMethodName());

        // 起動失敗時は10001をExitCodeとしてアプリに返す
        if (Common.DataManagementSys.IsStartFrom)
        {
          Environment.ExitCode = 10001;
        }

        Close();
        return;
      }

      _commandLineFilePath = null;
      if (args.Length >= 2 && File.Exists(args[1]))
      {
        // コマンドライン引数にファイルパスがあればそのファイルを開く
        _commandLineFilePath = args[1];
      }

      // FileLoad(null) skips all path checks and loads a new, empty document, so startup always
      // has data to bind. The command-line file replaces it later in MainWindow_Loaded.
      bool isFileLoad = false;

      // 通常起動
      isFileLoad = FileLoad(null);

      // A failed initial load closes the splash and the window.
      if (!isFileLoad)
      {
        if (this.Splash != null)
        {
          this.Splash.Close();
        }
        Close();
        logger.LogInformation(LogUtility.GetEndLog(String.Empty));
        return;
      }

      // Refresh on the frame is bound to a no-op, so it does not reload the current page.
      this.mainFrame.CommandBindings.Add(
        new CommandBinding(NavigationCommands.Refresh, this.doNothing));

      // WM keeps references to the window, the frame, the App and BM. Pages and SelectItems reach
      // the window through it, so this must happen before SetPage creates the pages.
      WM.MainWindow = this;
      WM.MainFrame = this.mainFrame;
      WM.App = this.app;
      WM.BM = this.BM;
      WM.SelectAction = SelectItems;

      // ナビゲーションボタンを非表示
      NavigationCommands.BrowseBack.InputGestures.Clear();
      // With no input gestures left, the keyboard and mouse shortcuts for back and forward no
      // longer move through the frame's journal.
      NavigationCommands.BrowseForward.InputGestures.Clear();

      // ドロップを許可する
      AllowDrop = true;

      // B-LOOPであれば禁止する
      if (Common.DataManagementSys.IsStartFrom)
      {
        // In IsStartFrom mode files cannot be dropped; the pages also turn AllowDrop off in
        // SetPage.
        this.AllowDrop = false;
        this.Drop -= this.mainWindow_Drop;
      }

      // ページナビゲート
      SetPage(isFileLoad, null);

      // ライセンス認証
      if (PluginManager.Current.CallCanExecute("LicenseCheck"))
      {
        // Activation blocks the UI thread, so the status text and wait cursor stay until it
        // returns.
        this.Cursor = Cursors.Wait;
        logger.LogDebug("ライセンス認証 開始");
        WM.Notificator.Notify(new Notification { Message = @"ライセンス認証中..." });
        Root.LicenseManager.TryActivate(LicenseManager.ActivatePointTypes.起動時);
        WM.Notificator.Notify(new Notification { Message = " " });
        this.Cursor = null;
        if (Root.LicenseManager.IsLicense)
        {
          // A valid license in connection-disorder mode still starts, but closes the splash first
          // so the warning is not hidden behind it.
          if (Root.LicenseManager.IsServerConnectionDisorderMode)
          {
            // 異常系なら先にスプラッシュをとじる
            if (this.Splash != null)
            {
              this.Splash.Close();
            }

            Root.LicenseManager.ShowMessageConnectionDisorderStarting();
          }
        }
        else
        {
          // 異常系なら先にスプラッシュをとじる
          if (this.Splash != null)
          {
            this.Splash.Close();
          }

          // ライセンス認証に失敗したらメッセージを表示して終了
          Root.LicenseManager.ShowMessageNonActivate();

          // 起動失敗時は10001をExitCodeとしてアプリに返す
          if (Common.DataManagementSys.IsStartFrom)
          {
            Environment.ExitCode = 10001;
          }

          logger.LogDebug("ライセンス認証 失敗");
          Close();
          return;
        }

        // The license label is filled only when this check ran and passed.
        setLicenseInfo();

        logger.LogDebug("ライセンス認証 終了");
      }
      else
      {
        // When a plugin skips the license check, the drop and Loaded handlers are removed.
        // MainWindow_Loaded then never runs: no command-line load, no IsStartFrom UI setup, no
        // idle handler.
        this.Drop -= this.mainWindow_Drop;
        this.Loaded -= this.MainWindow_Loaded;
      }

      // ライセンスのタイプで起動時更新チェックを制御
      if (Root.LicenseManager.LicenseType == LicenseManager.LicenseTypes.Online)
      {
        // Only Online licenses get an update checker. Its arguments include the running assembly's
        // version and the license registry key.
        this.updateCheck = new Belnedex.UpdateCheck.UpdateCheck("Sal_Online_x64", "https://downloads.example/updater/updateinfo.xml", assembly.GetName().Version, Constant.LicenseRegKey);
      }

      // AppWindowManagerの例外処理を登録
      AppWindowManager.ProcessExceptionAction = AppWindowManager.ProcessExceptionDefault;

      // プラグイン-MainWindow-統計
      PluginManager.Current.CallMethod("MainWindowCreated", new object[] { this });

      logger.LogInformation(LogUtility.GetEndLog(String.Empty));
    }

    /// <summary>
    /// ファイルのロード
    /// </summary>
    /// <param name="filePath">ファイルのパス</param>
    /// <returns>ファイルのロードに成功したならばtrue、失敗ならばfalseを返します。</returns>
    public bool FileLoad(string filePath = null)
    {
      // Checks a given path (extension, existence, not open in another process) and then calls
      // BM.TryLoad. A null path skips the checks. NavigationLock is set here and cleared by
      // SetPage, so callers always call SetPage next with the result.
      logger.LogInformation(LogUtility.GetStartLog("filePath:{0}", filePath));
      bool isFileLoad = false;

      // ファイルロードを行うので、ユーザ操作の禁止
      WM.Status = WM.Status | WindowStatus.NavigationLock;

      if (filePath != null)
      {
        // Path.GetExtension returns the extension as written and != compares ordinally, so the
        // extension must match Constant.AppExtension exactly, including letter case.
        if (Path.GetExtension(filePath) != Constant.AppExtension)
        {
          // 登録されていない拡張子
          var errMsg = "'" + filePath + "' は" + Constant.AppTitle + "で作成したファイルではありません。";
          MessageBox.Show(this, errMsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
          logger.LogDebug(errMsg, ReflectionUtility.GetCurrentMethodName());
          return isFileLoad;
        }

        if (!File.Exists(filePath))
        {
          var errMsg = filePath + "は見つかりません。";
          MessageBox.Show(this, errMsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
          logger.LogDebug(errMsg, ReflectionUtility.GetCurrentMethodName());
          return isFileLoad;
        }


        // プロセスチェック
        int count = Root.GetProcessesByWindowTitle(Path.GetFileName(filePath) + " ").Count();

        // The search string is the file name followed by a space, which lines up with the " - "
        // separator SetWindowTitle puts after the file name.
        if (count > 0)
        {
          // 同名ファイルを同時に開くことはできない
          var errMsg = "'" + Path.GetFileName(filePath) + "'と同じ名前のファイルが既に開いています。" + Environment.NewLine +
          "既に開いているファイルを閉じるか、いずれかのファイルの名前を変更して下さい。";
          MessageBox.Show(this, errMsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
          logger.LogDebug(errMsg, ReflectionUtility.GetCurrentMethodName());
          return isFileLoad;
        }
      }

      // 実行ステータス
      WM.Notificator.Notify(new Notification { Message = @"物件ファイル読み込み中...", Progress = new ProgressSettings() { IsIndeterminate = true } });
      // Lets the dispatcher paint the status message before the load blocks the UI thread.
      WPFUtility.DoEvents();

      isFileLoad = BM.TryLoad(filePath);

      // 異常系の場合スプラッシュを先にとじる
      if (isFileLoad && BM.IsReadonly && BM.LockResult == DocumentModel.LockFileResult.Busy)
      {
        // A file locked by another editor (LockResult Busy) still loads, but read-only. The splash
        // closes first so the notice shows in front.
        if (this.Splash != null)
        {
          this.Splash.Close();
        }

        var errMsg = "'" + Path.GetFileName(BM.FilePath) + @"' は編集のためロックされています。" + "\r\n" + @"読み取り専用で開きます。";
        MessageBox.Show(this, errMsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }

      // 実行ステータス
      WM.Notificator.Notify(new Notification { Message = " ", Progress = new ProgressSettings() { IsHidden = true } });
      logger.LogInformation(LogUtility.GetEndLog("filePath:{0}", filePath));
      return isFileLoad;
    }

    /// <summary>
    /// ページのセット処理
    /// </summary>
    /// <param name="filePath">ファイルパス</param>
    public void SetPage(bool isFileLoad, string filePath = null)
    {
      // Rebinds every page to BM, clears page histories, shows the design-condition page, updates
      // the title and history, and resets the change flags. Called after each FileLoad and from
      // the constructor.
      logger.LogInformation(LogUtility.GetStartLog("isFileLoad:{0} - filePath:{1}", isFileLoad, filePath));

      // プラグイン-MainWindow-ページビュー作成
      if (!PluginManager.Current.CallCanExecute("SetPage", this))
      {
        // A plugin veto still removes NavigationLock, so the UI does not stay locked.
        if (WM.Status.HasFlag(WindowStatus.NavigationLock))
        {
          // WindowStatus is used as flags, and -= subtracts the value. HasFlag guards it so only a
          // set bit is removed, e.g. NavigationLock|Load minus NavigationLock leaves Load.
          WM.Status -= WindowStatus.NavigationLock;
        }

        return;
      }

      // The seven pages are built once per window. Later calls reuse them and only rebind data, so
      // the event handlers below are never added twice.
      if (WM.Pages == null)
      {
        WM.Pages = new List<Belnedex.Brarerex.AcLoad7.Presentation.Content.ContentPage>()
        {
          new DesignConditionPage(WM),
          new DistrictDataPage(WM),
          new IndoorDataPage(WM),
          new GlassStructurePage(WM),
          new RoomRegistPage(WM),
          new ZoneRegistPage(WM),
          new LoadCheckPage(WM),
        };

        var events = PresentationUtility.CreateGeneralEventDefinitions(this.WM);
        WM.Pages.ForEach(page =>
        {
          // ページコンテンツに共通定義のコントロールに対して共通イベントを設定
          WPFUtility.AddAllAssignableEventForControls(page, events);

          // Loaded resets the page-edit flag and any binding SourceUpdated sets it. UndoCanExecute
          // and TryFileSave read that flag.
          page.Loaded += (sender, e) =>
          {
            WM.IsViewPageDataContextChanged = false;
          };

          page.SourceUpdated += (sender, e) =>
          {
            WM.IsViewPageDataContextChanged = true;
          };

          // Only the room page gets the grid selection link, which leads to SelectItems through
          // WM.
          if (page is RoomRegistPage)
          {
            addLinkageEvent(page as RoomRegistPage);
          }

          if (Common.DataManagementSys.IsStartFrom)
          {
            page.AllowDrop = false;
          }
        });
      }

      // Each load rebinds every page to BM and clears its undo history, so undo cannot reach data
      // from the previous document.
      WM.Pages.ForEach(page =>
      {
        page.SetDataContext(BM);
        WM.ClearPageHistory(page);
      });

      string pageTitle = Constant.DefaultFileName;
      // The non-short-circuit & needs both a path and a successful load. The subject and title
      // then come from the file name, e.g. "C:\a\plan.ext" gives subject "plan" and title
      // "plan.ext".
      if (!String.IsNullOrWhiteSpace(filePath) & isFileLoad)
      {
        BM.DocData.Information.Subject = Path.GetFileNameWithoutExtension(filePath);
        pageTitle = Path.GetFileName(filePath);
      }

      if (WM.Status.HasFlag(WindowStatus.NavigationLock))
      {
        WM.Status -= WindowStatus.NavigationLock;
      }

      // 設計条件ページの取得
      var page0 = this.WM.Pages.OfType<DesignConditionPage>().First();

      // プラグイン-MainWindow-ViewPage
      if (PluginManager.Current.CallCanExecute("ViewPage", this))
      {
        // The design page is always the first one shown after a load, unless a plugin blocks it.
        WM.ViewPage(page0);
      }

      // フォーカス処理の初期動作
      IInputElement focusedElement = FocusManager.GetFocusedElement(page0);

      // If the design page already has a focused TextBox, its text is selected so typing replaces
      // it.
      if (focusedElement != null && focusedElement is TextBox)
      {
        (focusedElement as TextBox).SelectAll();
      }

      // BM.FilePath is set only on success, so a failed load keeps the previous path for
      // overwrite.
      if (isFileLoad)
      {
        // フィルパスの設定
        BM.FilePath = filePath;

        // タイトルバーの設定
        if (Common.DataManagementSys.IsStartFrom)
        {
          // B-LOOPの時は表示しない
          SetWindowTitle(null, page0);
        }
        else
        {
          SetWindowTitle(pageTitle, page0);
        }

        // フラグを初期化
        WM.IsDocumentDataChanged = false;
      }

      // Resets the ribbon to the design page: its radio button is checked and every page-specific
      // group is collapsed, matching navigatePage.
      this.designButton.IsChecked = true;
      this.RibbonMenu.grpStructure.Visibility = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.grpRoom.Visibility = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.grpRoomList.Visibility = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.grpRoomStructure.Visibility = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.grpMessageSetting.Visibility = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.grpZone.Visibility = System.Windows.Visibility.Collapsed;

      // A file opened from a path goes to the top of the recent list. A new empty document (null
      // path) is not recorded.
      if (!String.IsNullOrWhiteSpace(filePath) & isFileLoad)
      {
        UpdHistry(filePath);
      }

      // Cleared after navigation and binding, so setting up the page does not count as a user
      // edit.
      WM.IsViewPageDataContextChanged = false;

      // プラグイン-MainWindow-FileOpened
      PluginManager.Current.CallMethod("MainWindowFileOpened", new object[] { this });

      // 現在のフォーカスの位置
      IInputElement focusedMainWindownElement = FocusManager.GetFocusedElement(this);

      // Runs the same focus cycle as after a save: clear keyboard focus and return it to the
      // element that had it.
      if (focusedMainWindownElement != null)
      {
        // フォーカスを外す
        Keyboard.ClearFocus();

        // 取得していたフォーカスを戻す
        focusedMainWindownElement.Focus();
      }

      logger.LogInformation(LogUtility.GetEndLog("isFileLoad:{0} - filePath:{1}", isFileLoad, filePath));
    }

    /// <summary>
    /// 更新チェック
    /// </summary>
    /// <returns>
    /// 更新データがあった場合にtrue、無かった場合にfalseを返す
    /// </returns>
    public bool UpdateCheck()
    {
      // Returns true only when the checker found update information and its dialog was shown. The
      // user's start-up check choice from the dialog is then written back to settings and to the
      // ribbon check box.
      logger.LogInformation(LogUtility.GetStartLog(String.Empty));

      // The start-up check setting is passed to the checker first, so its dialog opens with the
      // current choice.
      bool hasNewUpdate = false;

      // 起動時更新チェックの設定を渡す
      this.updateCheck.StartingUpdateChecked = BM.Settings.SettingInfo.IsStartingUpdateCheck;

      // 更新チェック
      if (this.updateCheck.CheckStart(false) && this.updateCheck.UpdateInfo != null)
      {
        // 更新チェックダイアログを表示
        this.updateCheck.ShowUpdateInfoDialog(null, Constant.AppTitle);

        // ダイアログで設定された起動時更新チェックの値を保存してメインメニューと同期
        BM.Settings.SettingInfo.IsStartingUpdateCheck = this.updateCheck.StartingUpdateChecked;
        // The ribbon check box follows the dialog, so both show the same setting.
        this.RibbonMenu.chkCheckVersion.IsChecked = this.updateCheck.StartingUpdateChecked;

        // 設定を保存
        BM.SaveSettings();

        hasNewUpdate = true;
      }

      logger.LogInformation(LogUtility.GetEndLog(String.Empty));
      return hasNewUpdate;
    }

    #region ウィンドウイベント

    /// <summary>
    /// ウインドウソース初期化イベント
    /// </summary>
    private void MainWindow_SourceInitialized(object sender, EventArgs e)
    {
      // ウインドウのレイアウト情報を復元
      PresentationUtility.RestoreFromAppearanceInfo(this, String.Empty);
      // The stored layout is applied first, then checked. If the restored rectangle is not on any
      // screen, the window is shrunk to the work area if needed and centred.
      var ai = PresentationUtility.GetAppearanceInfo(this, String.Empty);
      if (ai == null)
      {
        return;
      }

      // 画面に表示されない場合は、デフォルトの場所へ表示する
      if (!PresentationUtility.IsOnScreen(new System.Drawing.Rectangle((int)ai.Left, (int)ai.Top, (int)ai.Width, (int)ai.Height)))
      {
        var workspace = SystemParameters.WorkArea;
        if (this.Width > workspace.Width)
        {
          this.Width = workspace.Width;
        }

        if (this.Height > workspace.Height)
        {
          this.Height = workspace.Height;
        }

        // Centring example: a 1920×1040 work area at 0,0 and a 1000×700 window give Left 460 and
        // Top 170.
        this.Left = workspace.Left + ((workspace.Width - this.Width) / 2);
        this.Top = workspace.Top + ((workspace.Height - this.Height) / 2);
      }
    }

    /// <summary>
    /// Mainウインドウ起動時イベント
    /// </summary>
    public void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
      // プラグイン-MainWindow-起動後
      PluginManager.Current.CallMethod("MainWindow_Loaded", this, sender, e);

      // Runs here and not in the constructor because it looks up pages that SetPage created there.
      // It returns at once unless IsStartFrom is set.
      InitDataManagementSys();

      bool isFileLoad = false;
      // コマンドライン引数にファイルパスがあれば立ち上げ
      if (!String.IsNullOrEmpty(_commandLineFilePath))
      {
        // 通常起動
        isFileLoad = FileLoad(_commandLineFilePath);
        // Status is replaced, not combined, so Initialize is dropped and NavigationLock|Load is
        // set. SetPage then removes NavigationLock.
        WM.Status = WindowStatus.NavigationLock | WindowStatus.Load;
        SetPage(isFileLoad, _commandLineFilePath);
        // Cleared so the command-line file is handled only once.
        _commandLineFilePath = null;
      }

      // Waits for the first idle moment after loading. The handler removes itself, so it runs only
      // once; -= with a new delegate works because delegates compare by target and method.
      ComponentDispatcher.ThreadIdle += new System.EventHandler(OnLoadedIdle);
    }

    /// <summary>
    /// アイドル状態になった時の処理
    /// </summary>
    private void OnLoadedIdle(object sender, EventArgs e)
    {
      // アイドルタイミングのイベント解除
      ComponentDispatcher.ThreadIdle -= new System.EventHandler(OnLoadedIdle);

      // スプラッシュを閉じる
      if (this.Splash != null)
      {
        this.Splash.Close();
      }
      // Marks the end of startup.
      WM.Status = WindowStatus.Finalize;

      // With the start-up update check off, the method returns here and the startup log line below
      // is not written.
      if (!BM.Settings.SettingInfo.IsStartingUpdateCheck)
      {
        return;
      }

      // ライセンス契約が切れていたら終了
      if (Root.LicenseManager != null && !Root.LicenseManager.IsTrialUser && !Root.LicenseManager.IsNoLimitTrialUser && Root.LicenseManager.IsLicense && Root.LicenseManager.ContractRemainderDays >= 0)
      {
        // 起動時に最新かどうか調べる
        this.UpdateCheck();
      }

      // Reached only when the start-up update check is enabled.
      logger.LogInformation("[起動]メインウィンドウ");
    }

    /// <summary>
    /// Mainウインドウにドラッグ＆ドロップ時イベント
    /// </summary>
    /// <param name="sender">
    /// sender
    /// </param>
    /// <param name="e">
    /// DargEventArgs
    /// </param>
    private void mainWindow_Drop(object sender, DragEventArgs e)
    {
      // The pattern match ignores drops that are not a file list. Only the first dropped file is
      // opened, and only after the save prompt allows it.
      if (!(e.Data.GetData(DataFormats.FileDrop) is string[] fileNames))
      {
        return;
      }

      // アクティベート
      this.Activate();

      // ファイル保存の確認
      if (!TryFileSave())
      {
        return;
      }

      string filePath = fileNames[0];

      // 新規起動
      bool isFileLoad = FileLoad(filePath);

      SetPage(isFileLoad, filePath);
    }

    /// <summary>
    /// A holder for the notification list, exposed as an ObservableCollection so bound item
    /// controls see items being added and removed.
    /// </summary>
    public class TempInfomationPnlDataContext
    {
      public ObservableCollection<Notification> NotificationItemsSource { get; set; } = new ObservableCollection<Notification>();
    }

    public TempInfomationPnlDataContext notificationitemsource = new TempInfomationPnlDataContext();

    /// <summary>
    /// ウィンドウクロージングイベント
    /// </summary>
    public void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // プラグイン-MainWindow-終了
      if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), sender, e)) { return; }

      // A plugin can veto the closing steps below.
      logger.LogInformation(LogUtility.GetStartLog(String.Empty));

      // Without a valid license the save prompt is skipped and the window closes without saving.
      bool isLicenseCheck = false;
      if (Root.LicenseManager.IsLicense)
      {
        isLicenseCheck = true;
      }

      if (isLicenseCheck)
      {
        // B-LOOP時はファイル保存確認のメッセージ内容を変える
        if (Common.DataManagementSys.IsStartFrom)
        {
          string MessageBoxText = "";
          // In IsStartFrom mode the question depends on IsDataLinkMode: in data-link mode it asks
          // whether to send the edits to the server.
          if (Common.DataManagementSys.IsDataLinkMode)
          {
            MessageBoxText = "編集内容をサーバーへ反映してよろしいですか？";
          }
          else
          {
            MessageBoxText = "変更を保存しますか？";
          }
          switch (MessageBox.Show(MessageBoxText, Constant.AppTitle, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation))
          {
            // Yes saves through doFileSave and sets exit code 10000 only if that save worked.
            case MessageBoxResult.Yes:
              if (this.doFileSave())
              {
                // ExitCode-保存して終わる時も正常終了なので10000をアプリ起動確認用プロセスへ送る
                Environment.ExitCode = 10000;
              }
              break;

            // No gives exit code 10002. Outside data-link mode an earlier 10000 from a successful
            // save is kept, so a document saved and then closed without more changes still reports
            // normal end.
            case MessageBoxResult.No:
              if (Common.DataManagementSys.IsDataLinkMode)
              {
                Environment.ExitCode = 10002;
              }
              else
              {
                // 直前のExitCodeが10000ならば維持する
                if (Environment.ExitCode != 10000)
                {
                  Environment.ExitCode = 10002;
                }
              }
              break;

            // Cancel, or closing the message box, cancels the window close.
            default:
              e.Cancel = true;
              logger.LogInformation(LogUtility.GetEndLog(String.Empty));
              return;
          }
        }
        else if (!TryFileSave())
        {
          // Outside IsStartFrom mode the normal prompt is used; a cancel or a failed save keeps
          // the window open.
          e.Cancel = true;
          logger.LogInformation(LogUtility.GetEndLog(String.Empty));
          return;
        }
      }

      // プラグイン-MainWindow-セティングセーブ
      if (PluginManager.Current.CallCanExecute("SaveSettings"))
      {
        // ウインドウのレイアウト情報を保存
        PresentationUtility.SaveToAppearanceInfo(this, String.Empty);

        // 各種データの保存
        BM.SaveSettings();
      }

      // ロックファイル削除
      BM.UnlockFile();

      // Layout and settings are saved only if the plugin allows; the document's lock file is then
      // released.
      logger.LogInformation(LogUtility.GetEndLog("[終了]メインウィンドウ"));
    }
    #endregion

    /// <summary>
    /// 何もしないコマンド処理
    /// </summary>
    private void doNothing(object sender, ExecutedRoutedEventArgs e)
    {
    }
    #region IExecuteメソッド

    /// <summary>
    /// 新規作成
    /// </summary>
    private void newExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Replaces the document with an empty one after the save prompt, through the same FileLoad
      // then SetPage path as a file open.
      if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), target, e)) { return; }
      // ファイル保存の確認
      if (!TryFileSave())
      {
        return;
      }

      // 新規起動
      bool isFileLoad = FileLoad(null);

      SetPage(isFileLoad, null);
    }

    /// <summary>
    /// 新規作成_CanExecute
    /// </summary>
    private void newCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// ファイルを開く
    /// </summary>
    private void openExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Asks about saving before showing the open dialog, so cancelling the prompt leaves the
      // current document untouched.
      if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), target, e)) { return; }
      // ファイル保存の確認
      if (!TryFileSave())
      {
        return;
      }

      OpenFileDialog dialog = new OpenFileDialog();
      dialog.Title = @"ファイルを開く";

      // The dialog also allows "all files", so files with other extensions can be picked; FileLoad
      // then rejects them with a message.
      dialog.Filter = Constant.AppTitle + "ファイル | *" + Constant.AppExtension + "| すべてのファイル | *.*";
      dialog.InitialDirectory = PresentationUtility.GetCurrentDocumentFolder();

      // A true result means a file was chosen. Its path goes through FileLoad's checks and then
      // SetPage.
      if (dialog.ShowDialog().Value)
      {
        var masterdatafile = Path.Combine(Path.GetDirectoryName(dialog.FileName), Constant.MasterFileName);

        var filePath = dialog.FileName;

        bool isFileLoad = FileLoad(filePath);
        SetPage(isFileLoad, filePath);
      }
    }

    /// <summary>
    /// ファイルを開く_CanExecute
    /// </summary>
    private void openCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// 上書き保存
    /// </summary>
    public void SaveExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Overwrite save. After a successful save, IsStartFrom mode outside data-link mode sets exit
      // code 10000, the plugin is notified, and the license is activated again where its type
      // needs it.
      PresentationUtility.TextUpdateSource();

      // ファイル保存処理
      if (doFileSave())
      {
        if (Common.DataManagementSys.IsStartFrom && !Common.DataManagementSys.IsDataLinkMode)
        {
          // 正常終了時のみExitCodeを10000
          Environment.ExitCode = 10000;
        }

        // プラグイン-MainWindow-ファイル保存後処理
        PluginManager.Current.CallMethod("MainWindowFileSaved", this);

        // ライセンス再認証処理
        this.tryActivateAfterSave();
      }
    }

    /// <summary>
    /// 上書き保存_CanExecute
    /// </summary>
    private void saveCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// 名前を付けて保存
    /// </summary>
    private void saveAsExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Save-as for the current launch mode. The handler stores the save result in e.Handled, so a
      // cancelled or failed save leaves it false and skips the steps after it.
      if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), target, e)) { return; }
      PresentationUtility.TextUpdateSource();

      // B-LOOPの時と、通常時で保存処理を分ける
      if (Common.DataManagementSys.IsStartFrom)
      {
        e.Handled = SaveNewFileBLoop();
      }
      else
      {
        e.Handled = SaveNewFile();
      }

      // ファイル保存が終わったら
      if (e.Handled)
      {
        // プラグイン-MainWindow-ファイル保存後処理
        PluginManager.Current.CallMethod("MainWindowFileSaved", this);

        // ライセンス再認証処理
        this.tryActivateAfterSave();
      }
    }

    /// <summary>
    /// 名前を付けて保存_CanExecute
    /// </summary>
    private void saveAsCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// 編集を戻す
    /// </summary>
    private void UndoExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // Answering No stops here. Otherwise the current page goes back to its state from when it
      // was navigated to.
      if (MessageBox.Show("本ページ遷移時の状態に全て戻します。よろしいですか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) ==
          MessageBoxResult.No)
      {
        return;
      }

      logger.LogInformation(LogUtility.GetStartLog("[編集を取り消す]実行"));

      this.Cursor = Cursors.Wait;
      WM.UndoPageHistory(WM.NavigatedPage);
      this.Cursor = null;

      logger.LogInformation(LogUtility.GetEndLog("[編集を取り消す]実行"));
    }

    /// <summary>
    /// 編集を戻す_CanExecute
    /// </summary>
    private void UndoCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // Undo is available only after an edit since the page loaded.
      e.CanExecute = WM.IsViewPageDataContextChanged;
    }

    /// <summary>
    /// Exit
    /// </summary>
    private void closeExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Goes through MainWindow_Closing, so the save prompt and exit-code handling apply.
      this.Close();
    }

    /// <summary>
    /// Exit_CanExecute
    /// </summary>
    private void closeCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// CSVデータのインポート
    /// </summary>
    private void importExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // 室選択の際、系統登録から室登録に移った際に未反映データが登録されないように、強制的にnullにする
      ZoneRegist.SetRoomRegistZone(null);
      
      // ファイル保存の確認
      if (!TryFileSave())
      {
        return;
      }

      // Navigation stays locked while the modal import window is open and is released whatever the
      // result.
      WM.Status = WM.Status | WindowStatus.NavigationLock;

      Window importWindow = new ImportWindow();
      importWindow.Owner = this;
      bool? retVal = importWindow.ShowDialog();
      // Pages are rebound and their histories cleared only when the import window returns true.
      if (retVal == true)
      {
        WM.Pages.ForEach(page =>
        {
          page.SetDataContext(BM);
          WM.ClearPageHistory(page);
        });
      }

      if (WM.Status.HasFlag(WindowStatus.NavigationLock))
      {
        WM.Status -= WindowStatus.NavigationLock;
      }

      // インポートが成功した場合のみ処理する
      if (retVal == true)
      {
        // After an import the design page, title and ribbon are reset as SetPage does, but the
        // file path, history and document change flag stay as they are.
        var designConditionPage = this.WM.Pages.OfType<DesignConditionPage>().First();
        WM.ViewPage(designConditionPage);

        SetWindowTitle(null, designConditionPage);

        this.designButton.IsChecked = true;
        this.RibbonMenu.grpStructure.Visibility = System.Windows.Visibility.Collapsed;
        this.RibbonMenu.grpRoom.Visibility = System.Windows.Visibility.Collapsed;
        this.RibbonMenu.grpRoomList.Visibility = System.Windows.Visibility.Collapsed;
        this.RibbonMenu.grpRoomStructure.Visibility = System.Windows.Visibility.Collapsed;
        this.RibbonMenu.grpMessageSetting.Visibility = System.Windows.Visibility.Collapsed;
        this.RibbonMenu.grpZone.Visibility = System.Windows.Visibility.Collapsed;

        IInputElement focusedElement = FocusManager.GetFocusedElement(designConditionPage);

        if (focusedElement != null)
        {
          focusedElement.Focus();

          if (focusedElement is TextBox)
          {
            (focusedElement as TextBox).SelectAll();
          }
        }

        // フラグを初期化
        WM.IsViewPageDataContextChanged = false;
      }
    }

    /// <summary>
    /// CSVデータのインポート_CanExecute
    /// </summary>
    private void importCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// 設定ファイルのインポート
    /// </summary>
    private void ImportUserSettingExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // まだ反映していないデータを記録してインポートを行うため、入力確定を行う
      PresentationUtility.TextUpdateSource();
      // Commits pending edits before importing; IsLastProcess in checkCmdCanExecute limits when
      // this command runs.
      UserSettingDataLogic.UserSettingDataImport(this);
    }

    /// <summary>
    /// 設定ファイルのインポート_CanExecute
    /// </summary>
    private void ImportUserSettingCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// 諸元CSV・TSVデータのインポート
    /// </summary>
    private void textDataImportExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // まだ反映していないデータを記録してインポートを行うため、入力確定を行う
      PresentationUtility.TextUpdateSource();

      // A null BM.ImportDirectory makes the dialog start in the documents folder; later imports
      // start in the folder of the last chosen file.
      OpenFileDialog ofd = new OpenFileDialog()
      {
        Title = "諸元CSV・TSVファイルのインポート", // ファイルダイアログのタイトル
        InitialDirectory = BM.ImportDirectory ?? $@"{PresentationUtility.GetCurrentDocumentFolder()}", // 初期表示するフォルダ
        DefaultExt = Constant.CsvExtensionName, // 初期表示する拡張子名
        Filter = $@"すべてのテキスト(*{Constant.CsvExtensionName};*{Constant.TsvExtensionName})|*{Constant.CsvExtensionName};*{Constant.TsvExtensionName}|CSVファイル(*{Constant.CsvExtensionName})|*{Constant.CsvExtensionName}|TSVファイル(*{Constant.TsvExtensionName})|*{Constant.TsvExtensionName}|すべてのファイル(*.*)|*.*", // ファイルフィルタ
        FilterIndex = 0, // 初期表示するファイルフィルタのインデックス
      };

      if (ofd.ShowDialog().Value == true)
      {
        // Remembered even if the import below fails.
        BM.ImportDirectory = Path.GetDirectoryName(ofd.FileName);

        // 諸元CSVを一時ファイルにコピー
        string tempPath = Path.GetTempFileName();
        try
        {
          // The chosen file is copied over an empty temp file, and the import window gets both
          // paths. The copy's timestamps are then set to now.
          File.Copy(ofd.FileName, tempPath, true);

          // 作成日時、更新日時、アクセス日時を現在日時にする
          File.SetCreationTime(tempPath, DateTime.Now);
          File.SetLastWriteTime(tempPath, DateTime.Now);
          File.SetLastAccessTime(tempPath, DateTime.Now);


          Window win = new TextDataImportWindow(
            ofd.FileName,
            tempPath);
          win.Owner = this;
          win.ShowDialog();

          // インポートが成功し、現在のページが RoomRegistPage ならば一覧を再描画する
          if (win.DialogResult.GetValueOrDefault() && WM.NavigatedPage.GetType() == typeof(RoomRegistPage))
          {
            // C1FlexGridを再検出
            var gridName = Constant.C1FlexGridName(InvalidateGrid.室登録画面);
            // Only when the import succeeded and the room page is showing: every C1FlexGrid under
            // the named room grid is redrawn so the new values show.
            var selectedGrid = WM.NavigatedPage.FindName(gridName) as Grid;
            var c1Grids = PresentationUtility.FindVisualChildren<C1FlexGrid>(selectedGrid);
            foreach (var c1Grid in c1Grids)
            {
              c1Grid.Invalidate();
            }
          }
        }
        catch (Exception ex)
        {
          // Any exception from the copy or the import window ends the import with a message; the
          // exception is logged.
          MessageBox.Show(@"インポート処理で問題が発生しました。処理を中止します。", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Hand);
          logger.LogError(ex, ex.Message, ex.InnerException?.Message);
        }
        finally
        {
          // 一時ファイルを削除
          try
          {
            // The temp file is deleted in finally, whatever the result. A failed delete is ignored
            // so it cannot replace the original outcome.
            if (File.Exists(tempPath))
            {
              File.Delete(tempPath);
            }
          }
          catch
          {
          }
        }
      }
    }

    /// <summary>
    /// 諸元CSV・TSVデータのインポート_CanExecute
    /// </summary>
    private void textDataImportCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// 印刷
    /// </summary>
    private void printExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Commits pending edits so the print window uses current values.
      PresentationUtility.TextUpdateSource();

      Window printWindow = new PrintWindow();
      printWindow.Owner = this;
      printWindow.ShowDialog();
    }

    /// <summary>
    /// 印刷_CanExecute
    /// </summary>
    private void printCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// CSV出力
    /// </summary>
    private void outputCsvExecuted(object target, ExecutedRoutedEventArgs e)
    {
      PresentationUtility.TextUpdateSource();

      // A cancelled dialog returns null and nothing is written.
      string csvFilePath = this.getCsvFilePath();
      if (string.IsNullOrWhiteSpace(csvFilePath))
      {
        return;
      }

      this.Cursor = Cursors.Wait;

      // プラグイン-MainWindow-プリントUI集計処理
      PluginManager.Current.CallMethod("preUpdateLayout");
      // The plugin's preUpdateLayout and postUpdateLayout calls surround the layout update and the
      // CSV output.
      this.UpdateLayout();

      // CSVファイルの出力
      bool isOutput = CSVManager.TryOutputCSVFile(this, false, csvFilePath);
      // Asks whether to open the file only after a successful write; Yes opens it in Notepad, with
      // the path quoted to allow spaces.
      if (isOutput && MessageBox.Show(
        "CSVファイルを出力しました。" +
        Environment.NewLine +
        Environment.NewLine +
        "出力したCSVファイルを表示しますか？", Constant.AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
      {
        Process.Start("notepad.exe", "\"" + csvFilePath + "\"");
      }

      // プラグイン-MainWindow-プリントUI集計処理
      PluginManager.Current.CallMethod("postUpdateLayout");

      this.Cursor = null;
    }

    /// <summary>
    /// CSV出力_CanExecute
    /// </summary>
    private void outputCsvCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// デフォルトのファイル名でCSVファイルのパスを取得します。
    /// </summary>
    /// <returns>
    /// CSVファイルのパス
    /// </returns>
    private string getCsvFilePath()
    {
      // デフォルトのファイル名の取得
      var FileName = getDefaultName() + ".csv";

      // The suggested name is getDefaultName plus ".csv", in the current documents folder.
      SaveFileDialog dialog = new SaveFileDialog();
      dialog.Title = @"CSVファイルの保存";
      dialog.InitialDirectory = PresentationUtility.GetCurrentDocumentFolder();

      dialog.Filter = @"CSV (コンマ区切り) | *.csv";

      dialog.FileName = FileName;

      bool? result = dialog.ShowDialog();
      // GetValueOrDefault turns a null result into false, so only a confirmed dialog returns a
      // path.
      if (result.GetValueOrDefault())
      {
        return dialog.FileName;
      }

      return null;
    }

    /// <summary>
    /// ファイルダイアログのデフォルト名の取得
    /// </summary>
    private string getDefaultName()
    {
      // In input-lock mode the building-info subject names the file; otherwise the document
      // subject does. Either falls back to the default name when null.
      string defaultFileName = "";
      if (Common.DataManagementSys.IsInputLock)
      {
        defaultFileName = BM.DocData.BuildingInfo.Subject;
      }
      else
      {
        defaultFileName = BM.DocData.Information.Subject;
      }
      defaultFileName = defaultFileName ?? Constant.DefaultFileName;
      return defaultFileName;
    }

    /// <summary>
    /// 設定ファイルのエクスポート
    /// </summary>
    private void OutputUserSettingExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // まだ反映していないデータを記録してエクスポートを行うため、入力確定を行う
      PresentationUtility.TextUpdateSource();

      // Commits pending edits before export; as with import, checkCmdCanExecute allows it only in
      // the last process.
      UserSettingDataLogic.UserSettingDataExport();
    }

    /// <summary>
    /// 設定ファイルのエクスポート_CanExecute
    /// </summary>
    private void OutputUserSettingCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// オプション
    /// </summary>
    private void optionExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // The dialog edits a reflection copy of SettingInfo, so a cancel leaves the live settings
      // unchanged. On OK the copy replaces them and is saved.
      var window = new OptionWindow();
      window.Owner = this;
      var option = new Belnedex.Brarerex.AcLoad7.Presentation.Content.Option.Option();

      // BM is taken again from BindManager under the empty key, the same key its initial instance
      // was built with.
      BM = BindManager.Get(string.Empty);
      option = ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad7.Presentation.Content.Option.Option>(BM.Settings.SettingInfo, true);
      window.DataContext = option;
      if (window.ShowDialog().Value)
      {
        BM.Settings.SettingInfo = ReflectionUtility.CopyInstance<SettingInfo>(option, true);
        BM.SaveSettings();
      }
      // Runs on both OK and cancel: the file history list is taken from the option copy either
      // way.
      BM.Settings.SettingInfo.FileHistrys = option.FileHistrys;
    }

    /// <summary>
    /// オプション_CanExecute
    /// </summary>
    private void optionCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// バージョン情報
    /// </summary>
    private void versionExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Opens the About window modally, owned by this window.
      Window win = new AboutWindow(new Belnedex.Brarerex.AcLoad7.Main.Presentation.Content.About());
      win.Owner = this;
      win.ShowDialog();
    }

    /// <summary>
    /// バージョン情報_CanExecute
    /// </summary>
    private void versionCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      checkCmdCanExecute(e);
    }

    /// <summary>
    /// 一括変更軸表示メッセージ表示/非表示
    /// </summary>
    private void showBulkChangeMessageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // The ribbon check box is copied into settings; settings are saved on close.
      BM.Settings.SettingInfo.IsBulkChangeStructure = RibbonMenu.chkBulkChange.IsChecked.Value;
    }

    /// <summary>
    /// 一括変更軸表示メッセージ表示/非表示_CanExecute
    /// </summary>
    private void showBulkChangeMessageCommandCanExcecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    /// <summary>
    /// 操作マニュアル
    /// </summary>
    private void manualExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Manual and calculation-method documents are .url files in the Documents folder under the
      // assembly directory, opened through ProcessLogic.RunApplication.
      ProcessLogic.RunApplication(this.getOperationManualFilePath());
    }

    /// <summary>
    /// 操作マニュアル_CanExecute
    /// </summary>
    private void manualCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // The command is enabled only when the .url file exists. An empty path, when AssemblyDirPath
      // is empty, also disables it.
      e.CanExecute = File.Exists(this.getOperationManualFilePath());
    }

    /// <summary>
    /// 操作マニュアルファイルパスの取得
    /// </summary>
    /// <returns>操作マニュアルファイルパス</returns>
    private string getOperationManualFilePath()
    {
      // Stays empty when AssemblyDirPath is empty, so File.Exists returns false for it.
      string filePath = "";
      if (!string.IsNullOrEmpty(Constant.AssemblyDirPath))
      {
        filePath = Path.Combine(Constant.AssemblyDirPath, @"Documents\BRAREREX 負荷計算 R6 操作マニュアル.url");
      }

      return filePath;
    }

    /// <summary>
    /// 熱負荷計算法
    /// </summary>
    private void calcMethodExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Same pattern as the manual: run when the command is chosen, enabled only while the file
      // exists.
      ProcessLogic.RunApplication(this.getCalcMethodFilePath());
    }

    /// <summary>
    /// 熱負荷計算法_CanExecute
    /// </summary>
    private void calcMethodCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = File.Exists(this.getCalcMethodFilePath());
    }

    /// <summary>
    /// 熱負荷計算法ファイルパスの取得
    /// </summary>
    /// <returns>熱負荷計算法ファイルパス</returns>
    private string getCalcMethodFilePath()
    {
      string filePath = "";
      if (!string.IsNullOrEmpty(Constant.AssemblyDirPath))
      {
        filePath = Path.Combine(Constant.AssemblyDirPath, @"Documents\BRAREREX 負荷計算 R6 熱負荷計算法.url");
      }

      return filePath;
    }

    /// <summary>
    /// サンプルデータフォルダ
    /// </summary>
    private void openSampleFolderExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // If the shell cannot open the folder, a message is shown and the error logged, so a missing
      // or inaccessible folder does not crash the window.
      string filePath = getSampleFolderPath();
      try
      {
        Process.Start(filePath);
      }
      catch (Exception ex)
      {
        MessageBox.Show("'" + filePath + "' フォルダを開くことができませんでした。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        logger.LogDebug(ex.Message + "(" + filePath + ") {0}", ReflectionUtility.GetCurrentMethodName());
      }
    }

    /// <summary>
    /// サンプルデータフォルダ_CanExecute
    /// </summary>
    private void openSampleFolderCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // Directory.Exists on the empty path returned when there is no Application.Current is false,
      // which disables the command.
      e.CanExecute = Directory.Exists(getSampleFolderPath()) ? true : false;
    }

    /// <summary>
    /// サンプルデータフォルダパスの取得
    /// </summary>
    /// <returns>サンプルデータフォルダパス</returns>
    private string getSampleFolderPath()
    {
      // The sample folder is Constant.SampleDirectory under Constant.AppPath.
      string filePath = "";
      if (Application.Current != null)
      {
        filePath = Path.Combine(Constant.AppPath, Constant.SampleDirectory);
      }

      return filePath;
    }

    /// <summary>
    /// オンラインサポート
    /// </summary>
    private void onlineSupportExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Only runs inside the App; otherwise does nothing.
      if (!(Application.Current is App))
      {
        return;
      }

      try
      {
        string url = @"https://support.example/UserLogin.cgi";

        LicenseManager lm = Root.LicenseManager;
        // The product key is split on '-' and each segment goes into its own query parameter.
        // Segments the key lacks become empty strings, so a short key still builds a URL.
        string[] items = lm.ProductKey.Split('-');

        // Only Online licenses get the support page. Other types see a message that support is
        // unavailable.
        if (lm.LicenseType == LicenseManager.LicenseTypes.Online)
        {
          url += "?mode=online";
          url += "&XP1=" + (items.Length >= 5 ? items[4] : "");
          url += "&XP2=" + (items.Length >= 2 ? items[1] : "");
          url += "&XP3=" + "<APP_ID_1>";
          url += "&XP4=" + "2";
          url += "&XP5=" + "0";
          url += "&XP6=" + "<APP_ID_2>";
          // The date parameter is now plus the remaining contract days, formatted yyyyMMdd with
          // the invariant culture.
          url += "&XP7=" + DateTime.Now.AddDays(lm.ContractRemainderDays).ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo);
          url += "&XP8=" + (items.Length >= 6 ? items[5] : "");
          url += "&XP9=" + (items.Length >= 1 ? items[0] : "");
          url += "&XPA=" + "1";
          url += "&XPB=" + "<APP_ID_3>";
          url += "&XPC=" + "0";
          url += "&XPD=" + (items.Length >= 3 ? items[2] : "");
          url += "&XPE=" + lm.UserNumber.ToString();
          url += "&XPF=" + lm.AppNumberOfUniversal.ToString();
          url += "&XPG=" + (items.Length >= 4 ? items[3] : "");

          Process.Start(url);
        }
        else
        {
          MessageBox.Show("オンラインサポートはご利用いただけません。", "オンラインサポート", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show("オンラインサポートページを表示出来ませんでした。", "オンラインサポート", MessageBoxButton.OK, MessageBoxImage.Warning);
        ExceptionUtility.DebugException(ex);
      }
    }

    /// <summary>
    /// オンラインサポート_CanExecute
    /// </summary>
    private void onlineSupportCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    /// <summary>
    /// メーカー ホームページ
    /// </summary>
    private void belnedexHomePageExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Opens the home page through the shell.
      Process.Start(@"https://home.example/");
    }

    /// <summary>
    /// メーカー ホームページ_CanExecute
    /// </summary>
    private void belnedexHomePageCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    /// <summary>
    /// サポート情報送信
    /// </summary>
    private void sendSupportInfoExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Support information is sent through App.SendSupportInfo; enabled only while the log folder
      // exists.
      App.SendSupportInfo(null);
    }

    /// <summary>
    /// サポート情報送信_CanExecute
    /// </summary>
    private void sendSupportInfoCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = Directory.Exists(this.getLogFolderPath()) ? true : false;
    }

    /// <summary>
    /// 最新版か確認
    /// </summary>
    private void updateCheckExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // A manual check shows a message when nothing new is found. When updates exist, UpdateCheck
      // has already shown its dialog.
      if (!this.UpdateCheck())
      {
        MessageBox.Show("新しい更新プログラムはありません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }
    }

    /// <summary>
    /// 最新版か確認_CanExecute
    /// </summary>
    private void updateCheckCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // ライセンス契約が切れていたら「入力不可」
      bool isLicenseValid = false;
      // Enabled only for a licensed, non-trial, non-unlimited-trial user with zero or more
      // remaining days, the same condition OnLoadedIdle uses.
      if (Root.LicenseManager != null && !Root.LicenseManager.IsTrialUser && !Root.LicenseManager.IsNoLimitTrialUser && Root.LicenseManager.IsLicense && Root.LicenseManager.ContractRemainderDays >= 0)
      {
        isLicenseValid = true;
      }

      e.CanExecute = isLicenseValid;
    }

    /// <summary>
    /// 起動時更新チェック
    /// </summary>
    private void startUpCheckExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Copies the ribbon check box into settings; UpdateCheck and OnLoadedIdle read it.
      BM.Settings.SettingInfo.IsStartingUpdateCheck = this.RibbonMenu.chkCheckVersion.IsChecked.Value;
    }

    /// <summary>
    /// 起動時更新チェック_CanExecute
    /// </summary>
    private void startUpCheckCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // ライセンス契約が切れていたら「入力不可」
      bool isLicenseValid = false;
      if (Root.LicenseManager != null && !Root.LicenseManager.IsTrialUser && !Root.LicenseManager.IsNoLimitTrialUser && Root.LicenseManager.IsLicense && Root.LicenseManager.ContractRemainderDays >= 0)
      {
        isLicenseValid = true;
      }

      e.CanExecute = isLicenseValid;
    }

    /// <summary>
    /// 更新履歴表示
    /// </summary>
    private void showUpdateHistoryExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Opens the update history for the running version.
      ProcessLogic.RunApplication(getUpdateHistoryFilePath());
    }

    /// <summary>
    /// 更新履歴表示_CanExecute
    /// </summary>
    private void showUpdateHistoryCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    /// <summary>
    /// 更新履歴ファイルパスの取得
    /// </summary>
    /// <returns>更新履歴ファイルパス</returns>
    private static string getUpdateHistoryFilePath()
    {
      // The page name comes from the assembly version, e.g. version 7.2.3 gives update_7_2_3.html.
      Version ver = Constant.AssemblyName.Version;
      return string.Format(@"https://downloads.example/update_{0}_{1}_{2}.html", ver.Major, ver.Minor, ver.Build);
    }

    /// <summary>
    /// ログを表示
    /// </summary>
    private void openLogFolderExecuted(object target, ExecutedRoutedEventArgs e)
    {
      // Same error handling as the sample folder: failures become a message and a log entry.
      string filePath = getLogFolderPath();
      try
      {
        Process.Start(filePath);
      }
      catch (Exception ex)
      {
        MessageBox.Show("'" + filePath + "' フォルダを開くことができませんでした。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        logger.LogDebug(ex.Message + "(" + filePath + ") {0}", ReflectionUtility.GetCurrentMethodName());
      }
    }

    /// <summary>
    /// ログを表示_CanExecute
    /// </summary>
    private void openLogFolderCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = Directory.Exists(this.getLogFolderPath()) ? true : false;
    }

    /// <summary>
    /// ログフォルダパスの取得
    /// </summary>
    /// <returns>ログフォルダパス</returns>
    private string getLogFolderPath()
    {
      // Empty when there is no Application.Current, which makes the log and support commands
      // disabled.
      string logPath = "";
      if (Application.Current != null)
      {
        logPath = Root.LogsDirPath;
      }

      return logPath;
    }

    #endregion
    #region ボタンクリックメソッド

    /// <summary>
    /// 選択されたボタンに対応する画面へ画面遷移する
    /// </summary>
    /// <param name="sender">イベント発行者</param>
    /// <param name="e">イベント引数</param>
    private void navigatePage(object sender, RoutedEventArgs e)
    {
      // Maps the clicked ribbon button to its page. Any sender that is not one of the first six
      // buttons opens the load-check page.
      ContentPage page;
      if (sender == this.designButton)
      {
        page = this.WM.Pages.OfType<DesignConditionPage>().First();
      }
      else if (sender == this.districtButton)
      {
        page = this.WM.Pages.OfType<DistrictDataPage>().First();
      }
      else if (sender == this.indoorButton)
      {
        page = this.WM.Pages.OfType<IndoorDataPage>().First();
      }
      else if (sender == this.structureButton)
      {
        page = this.WM.Pages.OfType<GlassStructurePage>().First();
      }
      else if (sender == this.roomButton)
      {
        page = this.WM.Pages.OfType<RoomRegistPage>().First();
      }
      else if (sender == this.systemButton)
      {
        page = this.WM.Pages.OfType<ZoneRegistPage>().First();
      }
      else
      {
        page = this.WM.Pages.OfType<LoadCheckPage>().First();
      }

      // Checks the radio button itself, so a call from code (SelectItems) also moves the ribbon
      // selection.
      if (sender is RadioButton)
      {
        (sender as RadioButton).IsChecked = true;
      }

      // Clicking the page already shown changes nothing else.
      if (this.WM.NavigatedPage == page)
      {
        return;
      }

      WM.ViewPage(page);

      // Every page-specific ribbon group is collapsed first, then only the groups for the new page
      // are shown: structure for glass/structure, four groups for room registration, zone for zone
      // registration.
      this.RibbonMenu.grpStructure.Visibility = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.grpRoom.Visibility = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.grpRoomList.Visibility = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.grpRoomStructure.Visibility = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.grpMessageSetting.Visibility = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.grpZone.Visibility = System.Windows.Visibility.Collapsed;
      if (page is GlassStructurePage)
      {
        this.RibbonMenu.grpStructure.Visibility = System.Windows.Visibility.Visible;
      }
      else if (page is RoomRegistPage)
      {
        this.RibbonMenu.grpMessageSetting.Visibility = System.Windows.Visibility.Visible;
        this.RibbonMenu.grpRoomStructure.Visibility = System.Windows.Visibility.Visible;
        this.RibbonMenu.grpRoomList.Visibility = System.Windows.Visibility.Visible;
        this.RibbonMenu.grpRoom.Visibility = System.Windows.Visibility.Visible;
      }
      else if (page is ZoneRegistPage)
      {
        this.RibbonMenu.grpZone.Visibility = System.Windows.Visibility.Visible;
      }

      // Updates the page part of the title and keeps the stored file name.
      SetWindowTitle(null, page);
    }


    #endregion

    #region データバインドのためのメソッド
    /// <summary>
    /// C1FlexGridのセルの選択状態が変わったときに、MainWindowに通知して、WindowManager経由で各ページ上で番号選択して室一覧追加しようとするときイベントを発火させる -前半
    /// </summary>
    private void addLinkageEvent(RoomRegistPage page)
    {

      // Selection changes on both room grids go to c1grdSelectedChanged, throttled to 100 ms so
      // quick selection changes do not flood it.
      EventDefinition eventDefinition = new EventDefinition
      {
        ThrottleDueMilliseconds = 100,
        ExecuteAction = this.c1grdSelectedChanged,
        EventName = "SelectionChanged",
        TargetType = typeof(C1.WPF.FlexGrid.C1FlexGrid)
      };

      // Both grids are looked up by name on the room page when the pages are first created.
      EventUtility.AddEvent(page.FindChild<C1.WPF.FlexGrid.C1FlexGrid>("c1grdRoomSheet"), eventDefinition);
      EventUtility.AddEvent(page.FindChild<C1.WPF.FlexGrid.C1FlexGrid>("c1grdStructure"), eventDefinition);
    }

    /// <summary>
    /// C1FlexGridのセルの選択状態が変わったときに、MainWindowに通知して、WindowManager経由で各ページ上で番号選択して室一覧追加しようとするときイベントを発火させる -後半
    /// </summary>
    private void c1grdSelectedChanged(object sender, object e)
    {
      // Ignores selection changes while the window is inactive, so changes made from another
      // window are not forwarded.
      if (!this.IsActive)
      {
        return;
      }

      C1.WPF.FlexGrid.C1FlexGrid grid = sender as C1.WPF.FlexGrid.C1FlexGrid;
      if (grid == null)
      {
        return;
      }

      // Collects each selected row's DataItem as an EntityBase. Items that are not EntityBase
      // become null entries.
      List<EntityBase> items = new List<EntityBase>();
      grid.Rows.Selected.ForEach(
        x =>
        {
          items.Add(x.DataItem as EntityBase);
        });

      // An empty selection is not forwarded.
      if (items.Count == 0)
      {
        return;
      }

      // WM passes the selection on to its SelectAction, which the constructor sets to SelectItems.
      WM.DoEventSelectedChanged(sender, new EntityEventArgs(items));
    }

    /// <summary>
    /// 室表の内部要素を選択する
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">イベント情報</param>
    public void SelectItems(object sender, object e)
    {
      // A null or empty entity list does nothing.
      EntityEventArgs ez = e as EntityEventArgs;
      if (ez.EntityList == null || ez.EntityList.Count <= 0)
      {
        return;
      }

      logger.LogInformation(LogUtility.GetStartLog(String.Empty));
      // Switches to the room page through navigatePage so the ribbon and title follow.
      this.navigatePage(this.roomButton, null);

      // ページの取得
      var page = this.WM.Pages.OfType<RoomRegistPage>().First();
      if (page == null)
      {
        return;
      }

      // Entities are split into rooms and room structures, and both lists go to the named Room
      // control for selection.
      var rooms = ez.EntityList.OfType<Belnedex.Brarerex.AcLoad7.Model.Entity.Room>().ToList();
      var structures = ez.EntityList.OfType<RoomStructure>().ToList();
      page.FindChild<Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist.Room>("Room").SelectRoomStructure(rooms, structures);
      logger.LogInformation(LogUtility.GetEndLog(String.Empty));
    }

    /// <summary>
    /// B-LOOP起動時/編集ロック中のウインドウ設定
    /// </summary>
    private void InitDataManagementSys()
    {
      // Applies only in IsStartFrom mode: file menu items for new, open and save-as are hidden or
      // disabled, imports and setting export are disabled, and the save labels are changed.
      // Controls on the pages are locked only when IsInputLock is also set.
      if (!Common.DataManagementSys.IsStartFrom) { return; }

      #region アプリケーションメニュー

      // Quick-access and application-menu items are hidden, and save uses the label from
      // Constant.BLoopFileMenuTempSaved.
      this.RibbonMenu.rbnQBtnNew.Visibility      = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.rbnQBtnOpen.Visibility     = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.rbnQBtnSave.ToolTip        = Common.Constant.BLoopFileMenuTempSaved;
      this.RibbonMenu.rbnMenuNew.Visibility      = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.rbnMenuOpen.Visibility     = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.rbnMenuSaveAs.Visibility   = System.Windows.Visibility.Collapsed;
      this.RibbonMenu.rbnMenuSaveAs.IsEnabled    = false;
      this.RibbonMenu.rbnMenuOutputUserSetting.IsEnabled = false;
      this.RibbonMenu.rbnImport.IsEnabled        = false;
      this.RibbonMenu.rbnTextDataImport.IsEnabled = false;
      this.RibbonMenu.rbnImportUserSetting.IsEnabled = false;
      this.RibbonMenu.rbnMenuSave.Header         = Common.Constant.BLoopFileMenuTempSaved;

      // ギャラリーを非表示
      this.RibbonMenu.rbnGalley.Visibility       = System.Windows.Visibility.Collapsed;
      #endregion

      // 編集ロック中の時はリボン内ボタンも制御
      if (Common.DataManagementSys.IsInputLock)
      {
        // 系統操作系のボタン
        this.RibbonMenu.rdbZoneRegistNew.IsEnabled = false;
        // Zone buttons for new, rename, delete and level move are disabled in input-lock mode.
        this.RibbonMenu.rdbZoneRegistRename.IsEnabled = false;
        this.RibbonMenu.rdbZoneRegistDelete.IsEnabled = false;
        this.RibbonMenu.rdbZoneRegistMoveStratum.IsEnabled = false;

        // 設計条件・地区データ・屋内データ
        var designpage = WM.Pages.OfType<DesignConditionPage>().FirstOrDefault();
        // Maps each control type to the named controls of that type; setBLoopControl chooses how
        // to lock by type. The TextBoxes become read-only, the CheckBoxes and the orientation
        // Slider are disabled.
        Dictionary<Type, BLoopControl[]> designControlDic =
          new Dictionary<Type, BLoopControl[]>
          {
            {
              typeof(TextBox), 
              new BLoopControl[] { 
                BLoopControl.設計条件_件名,
                BLoopControl.設計条件_所在地,
                BLoopControl.設計条件_建物名称,
                BLoopControl.設計条件_建物用途,
                BLoopControl.設計条件_階数_地上,
                BLoopControl.設計条件_階数_地下,
                BLoopControl.設計条件_延床面積,
                BLoopControl.設計条件_建物方位,
              }
            },
            {
              typeof(CheckBox), 
              new BLoopControl[] { 
                BLoopControl.設計条件_鉄筋コンクリート造,
                BLoopControl.設計条件_鉄骨鉄筋コンクリート造,
                BLoopControl.設計条件_鉄骨造,
                BLoopControl.設計条件_木造,
                BLoopControl.設計条件_その他,
              }
            },
            {
              typeof(Slider), 
              new BLoopControl[] { 
                BLoopControl.設計条件_建物方位_スライダー
              }
            },
          };
        // Pages are found with FirstOrDefault, and setBLoopControls returns at once for a null
        // page.
        this.setBLoopControls(designpage, designControlDic);


        // 構造体・窓
        var structurepage = WM.Pages.OfType<GlassStructurePage>().FirstOrDefault();

        // リンク情報のテキストを修正
        foreach (Label label in structurepage.FindChildren<Label>(Constant.BLoopControlName(BLoopControl.構造体_BLoopメッセージ)))
        {
          // Each label with this name gets the lock message in red and is made visible.
          label.Content = Constant.BLoopStructureMessage;
          label.Foreground = System.Windows.Media.Brushes.Red;
          label.Padding = new System.Windows.Thickness(4, 0, 0, 0);
          label.Visibility = Visibility.Visible;
        }

        // On the structure page, symbol-name TextBoxes become read-only; the listed buttons, the
        // default canopy and louver ComboBoxes and the direct K-value CheckBox are locked.
        Dictionary<Type, BLoopControl[]> structureControlDic =
          new Dictionary<Type, BLoopControl[]>
          {
            {
              typeof(TextBox),
              new BLoopControl[] {
                BLoopControl.構造体_記号名,
              }
            },
            {
              typeof(Button),
              new BLoopControl[] { 
                BLoopControl.構造体_新規作成,
                BLoopControl.構造体_ガラス種類の登録,
                BLoopControl.構造体_構造体材料の登録,
                BLoopControl.構造体_ユーザーデータ読込,
                BLoopControl.構造体_ユーザーデータ登録,
              }
            },
            {
              typeof(ComboBox),
              new BLoopControl[] {
                BLoopControl.構造体_既定のひさし,
                BLoopControl.構造体_既定のルーバー,
              }
            },
            {
              typeof(CheckBox),
              new BLoopControl[] {
                BLoopControl.構造体_熱通過率Kを直接入力,
              }
            },
          };
        this.setBLoopControls(structurepage, structureControlDic);

        // 窓一覧（全て読取専用）
        Dictionary<BLoopControl, int[]> structureGridControlDic =
          new Dictionary<BLoopControl, int[]>
          {
            {
              BLoopControl.構造体_記号一覧,
              null
            },
            {
              BLoopControl.構造体_ガラス種類_遮へい係数,
              null
            },
            {
              BLoopControl.構造体_構成材料,
              null
            },
            {
              BLoopControl.構造体_熱通過率,
              null
            },
          };
        // A null column list makes every column of each matching grid read-only.
        this.setBLoopGridControls(structurepage, structureGridControlDic);

        // 操作系コマンド制御(structure)
        Dictionary<BLoopControl, string[]> structureGridControlCommandDic =
          new Dictionary<BLoopControl, string[]>
          {
            {
              BLoopControl.構造体_記号一覧,
              new string[] {  "Paste", "RowDelete", "RowInsert", "RowPaste", "CellEdit" }
            },
            {
              BLoopControl.構造体_ガラス種類_遮へい係数,
              new string[] { "Delete", "Cut", "Paste", "CellEdit" }
            },
              {
              BLoopControl.構造体_構成材料,
              new string[] { "Delete", "Cut", "Paste","RowDelete", "RowInsert", "RowPaste", "CellEdit"}
            },
            {
              BLoopControl.構造体_熱通過率,
              new string[] { "Delete", "Cut", "Paste", "CellEdit"}
            },
          };
        // Each grid loses the listed command bindings (paste, row operations, cell edit and so
        // on), so those actions no longer run on the locked grids.
        this.removeBLoopCommandBinding(structurepage, structureGridControlCommandDic);

        // 室登録
        var roomRegistPage = WM.Pages.OfType<RoomRegistPage>().FirstOrDefault();

        // 室一括変更ウィンドウ起動を禁止
        this.RibbonMenu.chkBulkChange.IsEnabled = false;

        // 一覧
        Dictionary<BLoopControl, int[]> roomGridControlDic =
          new Dictionary<BLoopControl, int[]>
          {
            {
              BLoopControl.室一覧_シート,
              new int[] { 0, 9 }
            },
            {
              BLoopControl.室一覧_室情報,
              new int[] { 0, 8 }
            },
            {
              BLoopControl.室一覧_室構造体,
              new int[] { 1, 2, 3, 4, 5, 6, 7 }
            },
          };
        // Only the listed columns become read-only: 0 and 9 on the sheet, 0 and 8 on room info, 1
        // to 7 on room structure. The other columns stay editable.
        this.setBLoopGridControls(roomRegistPage, roomGridControlDic);

        // 操作系コマンド制御(room)
        Dictionary<BLoopControl, string[]> roomGridControlCommandDic =
          new Dictionary<BLoopControl, string[]>
          {
            {
              BLoopControl.室一覧_シート,
              new string[] { "RowDelete", "RowInsert", "RowPaste"}
            },
            {
              BLoopControl.室一覧_室構造体,
              new string[] { "RowDelete", "RowInsert", "RowPaste" }
            },
          };
        // Row delete, insert and paste are removed from the sheet and room-structure grids, so
        // rows cannot be added or removed.
        this.removeBLoopCommandBinding(roomRegistPage, roomGridControlCommandDic);

        // 室登録の非表示項目
        Dictionary<Type, BLoopControl[]> roomControlDic =
          new Dictionary<Type, BLoopControl[]>
          {
            {
              typeof(StackPanel),
              new BLoopControl[] {
                BLoopControl.室一覧_窓面積更新ボタン,
              }
            },
          };
        // The window-area update button's panel is collapsed in input-lock mode.
        this.setBLoopControls(roomRegistPage, roomControlDic);

        // 系統登録
        var systemPage = WM.Pages.OfType<ZoneRegistPage>().FirstOrDefault();
        // On the zone page, the name TextBox becomes read-only and the tree's context menu is
        // hidden.
        Dictionary<Type, BLoopControl[]> systemControlDic =
          new Dictionary<Type, BLoopControl[]>
          {
            {
              typeof(TextBox),
              new BLoopControl[] { 
                BLoopControl.系統_名称,
              }
            },
            {
              typeof(TreeView),
              new BLoopControl[] { 
                BLoopControl.系統_ツリー,
              }
            },
          };
        this.setBLoopControls(systemPage, systemControlDic);

      }
    }

    /// <summary>
    /// B-LOOP操作のページにコントロールを設定
    /// </summary>
    /// <param name="page">コントロールを探すページ</param>
    /// <param name="controlsDic">型とコントロール</param>
    private void setBLoopControls(ContentPage page, Dictionary<Type, BLoopControl[]> controlsDic)
    {
      // Goes through every type and name pair and resolves each name through
      // Constant.BLoopControlName.
      if (page == null) { return; }

      foreach (var controlDic in controlsDic)
      {
        foreach (var control in controlDic.Value)
        {
          this.setBLoopControl(page, controlDic.Key, Constant.BLoopControlName(control));
        }
      }
    }

    /// <summary>
    /// B-LOOP操作のページにコントロールを設定
    /// </summary>
    /// <param name="page">コントロールを探すページ</param>
    /// <param name="type">コントロールの型</param>
    /// <param name="name">コントロール名</param>
    private void setBLoopControl(ContentPage page, Type type, string name)
    {
      // Chooses the locking style from the type name: read-only for TextBox and ComboBox, disabled
      // for CheckBox, Button and Slider, a hidden context menu for TreeView, and collapsed for
      // StackPanel. Other types are ignored.
      switch (type.Name)
      {
        case "TextBox": // 入力ができないように読み取り専用

          var textboxs = page.FindChildren<TextBox>(name);

          /// 軸記号のテキストボックスは対象外
          if (page.GetType().Equals(typeof(GlassStructurePage)) && name == Constant.BLoopControlName(BLoopControl.構造体_記号名))
          {
            // On the glass/structure page, TextBoxes whose DataContext is WindowRoofSymbolNameDc
            // are left out and stay editable.
            textboxs = textboxs.Where(item => !item.DataContext.GetType().Equals(typeof(WindowRoofSymbolNameDc))).ToList();
          }

          // TextBoxes are read-only but stay enabled, so text can still be selected and copied.
          // They are taken out of the tab order.
          readonlyControls(textboxs, true, true);

          break;
        case "ComboBox":

          var combobox = page.FindChildren<ComboBox>(name);

          // ComboBoxes get enabledControl's default, so they end up disabled as well as read-only.
          readonlyControls(combobox, true);
          break;
        case "CheckBox":

          var checkbox = page.FindChildren<CheckBox>(name);

          /// 軸記号のチェックボックスは対象外
          if (page.GetType().Equals(typeof(GlassStructurePage)) && name == Constant.BLoopControlName(BLoopControl.構造体_熱通過率Kを直接入力))
          {
            checkbox = checkbox.Where(item => !item.DataContext.GetType().Equals(typeof(WindowRoofSymbolNameDc))).ToList();
          }

          // CheckBoxes are disabled; on the glass/structure page the direct-input ones bound to
          // WindowRoofSymbolNameDc are left out.
          enabledControls(checkbox);
          break;

        case "Button":

          var button = page.FindChildren<Button>(name);

          /// 軸記号のボタンは対象外
          if (page.GetType().Equals(typeof(GlassStructurePage)) && name == Constant.BLoopControlName(BLoopControl.構造体_新規作成))
          {
            button = button.Where(item => !item.DataContext.GetType().Equals(typeof(WindowRoofSymbolNameDc))).ToList();
          }

          enabledControls(button);
          break;

        case "Slider":

          var slider = page.FindChildren<Slider>(name);

          enabledControls(slider);
          break;

        case "TreeView":

          // FindChild returns a single TreeView by name. Its context menu is hidden, not removed.
          var treeView = page.FindChild<TreeView>(name);

          // コンテキストメニューを非表示に
          treeView.ContextMenu.Visibility = Visibility.Hidden;
          break;

        case "StackPanel":
          // The panel is collapsed, so it also takes up no layout space.
          var stackpanel = page.FindChild<StackPanel>(name);

          // 非表示
          stackpanel.Visibility = Visibility.Collapsed;
          break;
      }
    }

    /// <summary>
    /// コントロールを非活性
    /// </summary>
    /// <param name="control">コントロール</param>
    /// <param name="isEnabled">活性/非活性</param>
    private void enabledControl(Control control, bool isEnabled = false)
    {
      // IsTabStop follows IsEnabled, so a disabled control is also skipped by Tab.
      control.IsEnabled = isEnabled;

      // タブで移動不可
      control.IsTabStop = isEnabled;
    }

    /// <summary>
    /// コントロールを非活性
    /// </summary>
    /// <param name="control">コントロール</param>
    /// <param name="isEnabled">活性/非活性</param>
    private void enabledControls(IEnumerable<Control> controls, bool isEnabled = false)
    {
      // A null list does nothing. Each control goes through enabledControl with its default and
      // ends up disabled and out of the tab order.
      if (controls == null) { return; }
      foreach (var control in controls)
      {
        enabledControl(control);
      }
    }

    /// <summary>
    /// コントロールを非活性
    /// </summary>
    /// <param name="controls">コントロール</param>
    /// <param name="isReadonly">true:(既定値)Readonly/false:入力可</param>
    /// <param name="isEnabled">true:あり/false:(既定値)なし</param>
    private void readonlyControls(IEnumerable<TextBox> controls, bool isReadonly = true, bool isEnabled = false)
    {
      // Order matters: enabledControl sets IsTabStop from isEnabled, then the line below sets it
      // from isReadonly, so read-only controls always leave the tab order.
      if (controls == null) { return; }
      foreach (var control in controls)
      {
        enabledControl(control, isEnabled);
        control.IsReadOnly = isReadonly;
        control.IsTabStop = !isReadonly;
      }
    }

    /// <summary>
    /// コントロールを非活性
    /// </summary>
    /// <param name="controls">コントロール</param>
    /// <param name="isReadonly">true:(既定値)Readonly/false:入力可</param>
    /// <param name="isEnabled">true:あり/false:(既定値)なし</param>
    private void readonlyControls(IEnumerable<ComboBox> controls, bool isReadonly = true, bool isEnabled = false)
    {
      // Same steps as the TextBox overload, for ComboBox.IsReadOnly.
      if (controls == null) { return; }
      foreach (var control in controls)
      {
        enabledControl(control, isEnabled);
        control.IsReadOnly = isReadonly;
        control.IsTabStop = !isReadonly;
      }
    }

    /// <summary>
    /// B-LOOP操作のページからグリッドを取得
    /// </summary>
    /// <param name="page">コントロールを探すページ</param>
    /// <param name="name">コントロール名</param>
    private IEnumerable<C1FlexGrid> getBLoopGridControl(ContentPage page, string name)
    {
      /// コントロールを取得
      var C1FlexGrids = page.FindChildren<C1FlexGrid>(name);

      /// 軸記号のグリッドは対象外
      if (page.GetType().Equals(typeof(GlassStructurePage)) && name == Constant.BLoopControlName(BLoopControl.構造体_記号一覧))
      {
        // On the glass/structure page, symbol-list grids whose ItemType is WindowRoofSymbolNameDc
        // are left out and stay editable.
        return C1FlexGrids.Where(item => !item.ItemType.Equals(typeof(WindowRoofSymbolNameDc))).ToList();
      }

      return C1FlexGrids;
    }

    /// <summary>
    /// B-LOOP操作のページにコントロールを設定
    /// </summary>
    /// <param name="page">コントロールを探すページ</param>
    /// <param name="controlsDic">型とコントロール</param>
    private void setBLoopGridControls(ContentPage page, Dictionary<BLoopControl, int[]> controlsDic)
    {
      // For each named grid, either all columns or only the listed column indices become
      // read-only.
      if (page == null) { return; }

      foreach (var controlDic in controlsDic)
      {
        var controlName = Constant.BLoopControlName(controlDic.Key);
        foreach (var control in getBLoopGridControl(page, controlName))
        {
          // A null or empty index array means every column.
          if (controlDic.Value == null || controlDic.Value.Count() == 0)
          {
            // 全て読取専用
            readonlyGridAll(control, true);
          }
          else
          {
            readonlyGrid(control, controlDic.Value, true);
          }
          // All locked grids leave the tab order except the symbol list, which stays in it.
          if (controlDic.Key != BLoopControl.構造体_記号一覧)
          {
            // フォーカスを外す
            control.IsTabStop = false;
          }
        }
      }
    }

    /// <summary>
    /// DataGridの全てを読み取りだけに
    /// </summary>
    /// <param name="grid">DataGrid</param>
    /// <param name="isReadOnly">読取専用</param>
    private void readonlyGridAll(C1FlexGrid grid, bool isReadOnly = true)
    {
      // Sets each column's IsReadOnly, so a grid with no columns is left as it is.
      foreach (var column in grid.Columns)
      {
        column.IsReadOnly = isReadOnly;
      }
    }

    /// <summary>
    /// DataGridの指定列を読み取りだけに
    /// </summary>
    /// <param name="grid">DataGrid</param>
    /// <param name="isReadOnly">読取専用</param>
    private void readonlyGrid(C1FlexGrid grid, int[] index, bool isReadOnly = true)
    {
      // Each index must exist in grid.Columns; the indices come from the fixed tables in
      // InitDataManagementSys.
      foreach (int item in index)
      {
        grid.Columns[item].IsReadOnly = isReadOnly;
      }
    }

    /// <summary>
    /// Bloop操作のページにコントロール設定 (操作系)
    /// </summary>
    /// <param name="page">コントロールを探すページ</param>
    /// <param name="controlsDic">型とコントロール</param>
    private void removeBLoopCommandBinding(ContentPage page, Dictionary<BLoopControl, string[]> controlsDic)
    {
      // A null page does nothing; each named grid then loses the command bindings listed for it.
      if (page == null) { return; }

      foreach (var controlDic in controlsDic)
      {
        var controlName = Constant.BLoopControlName(controlDic.Key);
        foreach (var control in getBLoopGridControl(page, controlName))
        {
          removeCommandBinding(control, controlDic.Value);
        }
      }
    }

    /// <summary>
    /// 指定した名前のコマンドバインディングを削除
    /// </summary>
    /// <param name="grid">DataGrid</param>
    /// <param name="commandName">コマンドの名前</param>
    private void removeCommandBinding(C1.WPF.FlexGrid.C1FlexGrid grid, params string[] commandName)
    {
      // Matching bindings are collected first and removed afterwards, because removing items from
      // the collection while enumerating it would throw.
      List<System.Windows.Input.CommandBinding> removelist = new List<System.Windows.Input.CommandBinding>();
      foreach (var item in grid.CommandBindings)
      {
        var cb = item as System.Windows.Input.CommandBinding;
        // Matches on the command's Name, so each binding's command is expected to be a
        // RoutedCommand.
        if (commandName.Any(name => name == ((RoutedCommand)cb.Command).Name))
        {
          removelist.Add(cb);
        }
      }

      // Each collected binding is removed once.
      for (int i = 0; i < removelist.Count(); i++)
      {
        grid.CommandBindings.Remove(removelist[i]);
      }
    }
    #endregion

    #region プライベートメソッド

    /// <summary>
    /// スタートから使用の可否を判断する
    /// </summary>
    /// <param name="e"></param>
    ///
    private void checkCmdCanExecute(CanExecuteRoutedEventArgs e)
    {
      // Shared CanExecute rule for most commands; everything is enabled unless one of the rules
      // below turns it off.
      var routedCommand = (RoutedCommand)e.Command;

      // BLoopでは以下の通り制御
      bool isEnabled = true;
      // In IsStartFrom mode, New, Open, Import and TextDataImport are disabled.
      if (DataManagementSys.IsStartFrom == true)
      {
        if (routedCommand.Name == "New" ||
        routedCommand.Name == "Open" ||
        routedCommand.Name == "Import" ||
        routedCommand.Name == "TextDataImport")
        {
          isEnabled = false;
        }
      }

      // BLoopと通常時では以下の通り制御
      if (routedCommand.Name == "OutputUserSetting" ||
          routedCommand.Name == "ImportUserSetting")
      {
        // 上記機能は最後のプロセスの時のみ実行できる
        if (!(Application.Current as App).IsLastProcess())
        {
          // In any mode, importing and exporting user settings need App.IsLastProcess to return
          // true.
          isEnabled = false;
        }
      }

      e.CanExecute = isEnabled;
    }
    #endregion

    #region Win32 API

    /// <summary>
    /// OnSourceInitialized
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      // The window handle exists only from here on, so the message hook is added after
      // base.OnSourceInitialized.
      HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
      hwndSource.AddHook(HookProc);
    }

    /// <summary>
    /// Looks only at WM_NCHITTEST and returns zero for every message.
    /// </summary>
    private IntPtr HookProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      switch (msg)
      {
        case 0x0084: // WM_NCHITTEST
          try
          {
            // On 64-bit, ToInt32 throws OverflowException when lParam does not fit in 32 bits. In
            // that case the message is marked handled and returns zero, so WPF's own hit testing
            // does not see that lParam.
            int x = lParam.ToInt32();
          }
          catch (OverflowException) // out of range
          {
            handled = true;
          }
          break;
      }

      return IntPtr.Zero;
    }
    #endregion
  }
}
