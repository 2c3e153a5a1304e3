/*
 * Handles the save side of the main window: asking whether to keep edits, overwriting or saving
 * under a new name, keeping the recent-file list, and building the window title and license label.
 * Overwrite, save-as and the prompt all meet in doFileSave, which overwrites only an existing,
 * writable file and otherwise hands off to SaveNewFile, or to SaveNewFileBLoop when
 * DataManagementSys.IsStartFrom is set. Each successful save clears
 * WM.IsViewPageDataContextChanged and WM.IsDocumentDataChanged, the two flags TryFileSave reads.
 * Only SaveNewFile and SaveNewFileWithoutSettings also update the history, the title and
 * BM.FilePath. SetWindowTitle keeps the last file name in lstFileName so later calls can leave it
 * out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Media;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Presentation;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using AlriDex.Common;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using AlriDex.WPF;
using Microsoft.Win32;

namespace Belnedex.Brarerex.AcLoad7.Main
{
  /// <summary>
  /// MainWindow のファイル保存・タイトル・ライセンス表示処理
  /// </summary>
  public partial class MainWindow : RibbonWindow
  {
    /// <summary>
    /// Called before an action that would replace or close the document. Returns true when the
    /// caller may go on: nothing changed, the user chose No, or the save worked. Returns false on
    /// Cancel or when the save fails, so the caller can stop.
    /// </summary>
    public bool TryFileSave()
    {
      bool isSave = true;

      // Text box edits are pushed into their bindings first, so the change flags below include
      // typing the user has not yet committed.
      PresentationUtility.TextUpdateSource();

      // The non-short-circuit | reads both flags; an edit on the current page or a change to the
      // document data is enough to ask.
      if (WM.IsViewPageDataContextChanged | WM.IsDocumentDataChanged)
      {
        // The prompt names the document as its Subject plus the app extension, or as the default
        // file name when no subject is set.
        string title = BM.DocData.Information.Subject != null ? BM.DocData.Information.Subject + Constant.AppExtension : Constant.DefaultFileName;
        var ret = MessageBox.Show("'" + title + "' の内容が変更されています。" + "\r\n\r\n" + "変更を保存しますか？",
          Constant.AppTitle, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
        if (ret == MessageBoxResult.Cancel)
        {
          isSave = false;
        }
        else if (ret == MessageBoxResult.Yes)
        {
          // doFileSave may fall through to a save-as dialog, so cancelling that dialog also
          // returns false here and stops the caller.
          isSave = doFileSave();
        }
      }

      return isSave;
    }

    /// <summary>
    /// 新規保存(名前を付けて保存)
    /// </summary>
    public bool SaveNewFile(string filePath = null)
    {
      // When filePath is null or empty, a save dialog chooses the target; otherwise the path is
      // used as given. Returns false if the dialog is cancelled, cannot open, or the save fails.
      PresentationUtility.TextUpdateSource();

      string fileName = filePath;
      if (String.IsNullOrEmpty(fileName))
      {
        var sfd = new SaveFileDialog();
        sfd.Title = "名前を付けて保存";

        // A document that was never saved opens the dialog in the current documents folder;
        // otherwise it opens in the folder of the current file.
        if (String.IsNullOrWhiteSpace(BM.FilePath))
        {
          sfd.InitialDirectory = PresentationUtility.GetCurrentDocumentFolder();
        }
        else
        {
          sfd.InitialDirectory = Path.GetDirectoryName(BM.FilePath);
        }

        sfd.Filter = Constant.AppTitle + "ファイル | *" + Constant.AppExtension;
        sfd.FilterIndex = 0;

        // The suggested name comes from getDialogFileName, e.g. Subject "plan" gives "plan" plus
        // the app extension.
        sfd.FileName = getDialogFileName();
        // FileTools.ShowDialog reports a dialog that could not open through ex. A plain cancel
        // leaves ex null. Both return false, but only the failure is shown and logged.
        var ret = FileTools.ShowDialog(sfd, out Exception ex);
        if (ret == true)
        {
          fileName = sfd.FileName;
        }
        else
        {
          if (ex != null)
          {
            var errMsg = "ファイルダイアログが開けませんでした。";
            MessageBox.Show(errMsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            logger.LogDebug(errMsg, ReflectionUtility.GetCurrentMethodName());
            return false;
          }
          return false;
        }

      }

      // 実行ステータス
      WM.Notificator.Notify(new Notification { Message = @"物件ファイル保存中...", Progress = new ProgressSettings() { IsIndeterminate = true } });

      // History, flags, title and BM.FilePath change only after a successful save, so a failed
      // save-as keeps the old path for later overwrites.
      bool isSaved = BM.TrySave(fileName);
      if (isSaved)
      {
        UpdHistry(fileName);
        WM.IsViewPageDataContextChanged = false;
        WM.IsDocumentDataChanged = false;

        // アプリタイトル－→ファイル名-アプリタイトル
        SetWindowTitle(Path.GetFileName(fileName), null);

        // SetWindowTitle above takes the name passed to it, not BM.FilePath, so the order of these
        // two steps does not matter to the title.
        BM.FilePath = fileName;
      }

      // Keyboard.ClearFocus raises lost-focus on the focused element and Focus gives it focus
      // back. The element goes through one lost/got focus cycle after the save and stays where it
      // was.
      IInputElement focusedMainWindownElement = FocusManager.GetFocusedElement(this);

      if (focusedMainWindownElement != null)
      {
        // フォーカスを外す
        Keyboard.ClearFocus();

        // 取得していたフォーカスを戻す
        focusedMainWindownElement.Focus();
      }

      // 実行ステータス
      WM.Notificator.Notify(new Notification { Message = " ", Progress = new ProgressSettings() { IsHidden = true } });

      return isSaved;
    }

    /// <summary>
    /// 保存ダイアログ無しで新規保存(名前を付けて保存)
    /// </summary>
    public bool SaveNewFileWithoutSettings(string filePath = null)
    {
      // Does the same steps after a save as SaveNewFile, but shows no dialog and no status
      // message, and calls BM.TrySaveWithoutSettings. filePath is passed on unchecked, so callers
      // must supply the target.
      PresentationUtility.TextUpdateSource();

      string fileName = filePath;
      bool isSaved = BM.TrySaveWithoutSettings(fileName);
      if (isSaved)
      {
        UpdHistry(fileName);
        WM.IsViewPageDataContextChanged = false;
        WM.IsDocumentDataChanged = false;

        // アプリタイトル－→ファイル名-アプリタイトル
        SetWindowTitle(Path.GetFileName(fileName), null);

        BM.FilePath = fileName;
      }

      IInputElement focusedMainWindownElement = FocusManager.GetFocusedElement(this);

      if (focusedMainWindownElement != null)
      {
        // フォーカスを外す
        Keyboard.ClearFocus();

        // 取得していたフォーカスを戻す
        focusedMainWindownElement.Focus();
      }

      return isSaved;
    }

    /// <summary>
    /// B-LOOPサービスの保存ダイアログ
    /// </summary>
    public bool SaveNewFileBLoop()
    {
      // Save-as used when DataManagementSys.IsStartFrom is set. After the warning it always opens
      // in the user's Personal folder. On success it only clears the change flags and leaves
      // history, title and BM.FilePath as they were.
      PresentationUtility.TextUpdateSource();

      MessageBox.Show("ローカルデータに保存します。\r\n保存したデータはB-LOOPサービスから切り離されます。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
      // Holds the suggested name for the dialog and is replaced by the chosen path only when the
      // dialog returns true.
      string fileName = getDialogFileName();

      var sfd = new SaveFileDialog();
      sfd.Title = "名前を付けて保存";
      sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      sfd.Filter = Constant.AppTitle + "ファイル | *" + Constant.AppExtension;
      sfd.FilterIndex = 0;

      sfd.FileName = fileName;
      var ret = FileTools.ShowDialog(sfd, out var ex);
      if (ret == true)
      {
        fileName = sfd.FileName;
      }
      else
      {
        if (ex != null)
        {
          var errMsg = "ファイルダイアログが開けませんでした。";
          MessageBox.Show(errMsg, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
          logger.LogDebug(errMsg, ReflectionUtility.GetCurrentMethodName());
          return false;
        }
        return false;
      }

      // 実行ステータス
      WM.Notificator.Notify(new Notification { Message = @"物件ファイル保存中...", Progress = new ProgressSettings() { IsIndeterminate = true } });

      bool isSaved = BM.TrySave(fileName);
      if (isSaved)
      {
        WM.IsViewPageDataContextChanged = false;
        WM.IsDocumentDataChanged = false;
      }

      IInputElement focusedMainWindownElement = FocusManager.GetFocusedElement(this);

      if (focusedMainWindownElement != null)
      {
        // フォーカスを外す
        Keyboard.ClearFocus();

        // 取得していたフォーカスを戻す
        focusedMainWindownElement.Focus();
      }

      // 実行ステータス
      WM.Notificator.Notify(new Notification { Message = " ", Progress = new ProgressSettings() { IsHidden = true } });

      return isSaved;
    }

    /// <summary>
    /// 最近使ったファイルリスト更新
    /// </summary>
    /// <param name="filePath">追加するファイルパス</param>
    public void UpdHistry(string filePath)
    {
      // A plugin can veto the update. In DataManagementSys.IsStartFrom mode nothing is recorded.
      if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), this)) { return; }

      // B-LOOPサービスでは登録しない
      if (DataManagementSys.IsStartFrom)
      {
        return;
      }

      // Moves filePath to the front of the list: a new path is inserted at index 0, and an
      // existing one is removed and inserted again at 0, so the list holds no duplicates. The
      // match is exact string equality, so paths that differ only in letter case count as
      // different entries.
      string fileHistry = BM.Settings.SettingInfo.FileHistrys.Where(fh => fh == filePath).FirstOrDefault();
      if (fileHistry == null)
      {
        BM.Settings.SettingInfo.FileHistrys.Insert(0, filePath);
      }
      else
      {
        BM.Settings.SettingInfo.FileHistrys.Remove(fileHistry);
        BM.Settings.SettingInfo.FileHistrys.Insert(0, filePath);
      }

      // 上限を超えているファイル履歴の削除
      for (int i = BM.Settings.SettingInfo.FileHistrys.Count - 1; i >= Constant.MaxFileHistryCount; i--)
      {
        // Removes entries from the end until MaxFileHistryCount remain. If the limit were 10 and
        // the insert made 11 entries, only index 10, the oldest, is removed.
        BM.Settings.SettingInfo.FileHistrys.RemoveAt(i);
      }

      // Settings are written on every call, so the reordered list is kept across restarts.
      BM.SaveSettings();
    }

    /// <summary>
    /// ウインドウタイトルを設定
    /// </summary>
    /// <param name="fileName">
    /// 物件名(無しでよいのは、保存された後でページを切り替える時)
    /// </param>
    /// <param name="currentPage">
    /// 現在ページ(無しでよいのは、現在ページに切り替えた時)
    /// </param>
    public void SetWindowTitle(
      string fileName = null,
      ContentPage currentPage = null)
    {
      // The title joins up to three parts with " - " and drops empty ones, e.g. file name, app
      // title and page name become "a - title - page". In DataManagementSys.IsStartFrom mode the
      // file name part is left out.
      List<string> titleElements = new List<string>();

      // B-LOOPでは表示しない
      if (!DataManagementSys.IsStartFrom)
      {
        // 物件名
        if (String.IsNullOrWhiteSpace(fileName))
        {
          // With no name passed, the name from the previous call is used again, so a page switch
          // keeps the shown file name.
          fileName = lstFileName;
        }

        // Read-only documents get ReadOnlyString appended. The Contains check stops the suffix
        // from being added twice when the stored name is reused.
        if (BM.IsReadonly && !fileName.Contains(Constant.ReadOnlyString))
        {
          fileName += Constant.ReadOnlyString;
        }

        // Saved for later calls that pass no file name; it includes any read-only suffix.
        lstFileName = fileName;
        titleElements.Add(fileName);
      }

      // アプリケーションタイトル
      titleElements.Add(Constant.AppTitle);
      // ページ名
      var selectedPage = currentPage ?? WM?.NavigatedPage;
      // The page is the one passed in, or else WM.NavigatedPage. A page type that
      // getCurrentPageName does not know gives null, which the Where filter drops.
      string pageName = this.getCurrentPageName(selectedPage);
      titleElements.Add(pageName);
      this.Title =
        string.Join(" - ", titleElements.Where(x => !string.IsNullOrWhiteSpace(x)));
    }

    /// <summary>
    /// ライセンス情報の設定
    /// </summary>
    private void setLicenseInfo()
    {
      // Text and colour come from ContractRemainderDays: below 0 gives only the no-contract text
      // in blue, 0 to 30 gives red, and more than 30 gives blue.
      string contentText = "";
      var licenseRemainderDayColor = new SolidColorBrush(Colors.Blue);
      if (Root.LicenseManager.ContractRemainderDays < 0)
      {
        contentText = "契約なし";
      }
      else
      {
        if (Root.LicenseManager.ContractRemainderDays <= 30)
        {
          licenseRemainderDayColor = new SolidColorBrush(Colors.Red);
        }
        // The end date is today plus the remaining days. With 12 days the label shows 12 days left
        // and the date 12 days from today as yyyy/MM/dd, formatted with the invariant culture so
        // the separators do not depend on locale.
        DateTime date = DateTime.Today.AddDays(Root.LicenseManager.ContractRemainderDays);
        contentText += "ライセンス期間:";
        contentText += Environment.NewLine;
        contentText += "残り" + Root.LicenseManager.ContractRemainderDays.ToString() + "日";
        contentText += Environment.NewLine;
        contentText += "(" + date.ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo) + "まで)";
      }

      this.lblLicense.Content = contentText;
      this.lblLicense.Foreground = licenseRemainderDayColor;
    }

    /// <summary>
    /// ファイル保存処理
    /// </summary>
    /// <returns>保存出来たらtrue、失敗ならfalse</returns>
    private bool doFileSave()
    {
      // Returns the save result, or the save-as result when it falls through to a dialog.
      bool isSave = false;
      // Overwrites only when BM.FilePath names an existing file and the document is not read-only.
      // A document never saved (its path does not exist) or a read-only one goes to the save-as
      // branch instead.
      if (File.Exists(BM.FilePath) && !BM.IsReadonly)
      {
        // 実行ステータス
        WM.Notificator.Notify(new Notification { Message = @"物件ファイル保存中...", Progress = new ProgressSettings() { IsIndeterminate = true } });

        PresentationUtility.TextUpdateSource();

        // Saves to the current path. The change flags are cleared only on success, so a failed
        // save keeps the prompt in TryFileSave active.
        bool isSaved = BM.TrySave(BM.FilePath);

        if (isSaved)
        {
          WM.IsViewPageDataContextChanged = false;
          WM.IsDocumentDataChanged = false;
        }

        IInputElement focusedMainWindownElement = FocusManager.GetFocusedElement(this);

        if (focusedMainWindownElement != null)
        {
          // フォーカスを外す
          Keyboard.ClearFocus();

          // 取得していたフォーカスを戻す
          focusedMainWindownElement.Focus();
        }

        isSave = isSaved;

        // 実行ステータス
        WM.Notificator.Notify(new Notification { Message = " ", Progress = new ProgressSettings() { IsHidden = true } });
      }
      else
      {
        // An existing file reaches here only when it is read-only, so only that case gets the
        // warning. A new document goes straight to the dialog.
        if (File.Exists(BM.FilePath))
        {
          MessageBox.Show("'" + BM.FilePath + "' は読み取り専用のため、上書き保存できません。" + "\r\n名前を付けて保存してください。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        // Save-as goes to the variant that matches the launch mode. Either one may return false if
        // the user cancels.
        if (DataManagementSys.IsStartFrom)
        {
          isSave = SaveNewFileBLoop();
        }
        else
        {
          isSave = SaveNewFile();
        }
      }

      return isSave;
    }

    /// <summary>
    /// ファイル保存後に再ライセンス認証する
    /// </summary>
    private void tryActivateAfterSave()
    {
      // Runs after each successful save from SaveExecuted and saveAsExecuted.
      logger.LogInformation(LogUtility.GetStartLog(String.Empty));

      bool isConnectionDisorderMode = Root.LicenseManager.IsServerConnectionDisorderMode;
      // Online licenses with a working server connection skip activation here. Other license
      // types, or Online in connection-disorder mode, try to activate again.
      if (Root.LicenseManager.LicenseType == LicenseManager.LicenseTypes.Online && !isConnectionDisorderMode)
      {
        logger.LogInformation(LogUtility.GetEndLog(String.Empty));
        return;
      }

      this.Cursor = Cursors.Wait;
      // Activation runs on the UI thread, so the wait cursor stays until it returns.
      Root.LicenseManager.TryActivate(LicenseManager.ActivatePointTypes.保存後);
      this.Cursor = null;

      if (Root.LicenseManager.IsLicense)
      {
        // Detects recovery: the server was unreachable before this call and is reachable after it.
        if (isConnectionDisorderMode && !Root.LicenseManager.IsServerConnectionDisorderMode)
        {
          Root.LicenseManager.ShowMessageConnectionRecoveryActivate();
        }
      }
      else
      {
        // ライセンス認証に失敗したらメッセージを表示して終了
        Root.LicenseManager.ShowMessageNonActivateAfterSave();
        // A failed activation closes the main window, which raises MainWindow_Closing.
        this.Close();
      }
      logger.LogInformation(LogUtility.GetEndLog(String.Empty));
    }

    /// <summary>
    /// 現在のページ名を取得します
    /// </summary>
    /// <returns>ページ名</returns>
    private string getCurrentPageName(ContentPage page)
    {
      // Matches on the runtime type name as a string, so renaming a page class makes its title
      // part disappear silently. A null page or an unknown type returns null.
      string name = page?.GetType().Name;
      if (name == null) { return null; }
      switch (name)
      {
        case "DesignConditionPage":
          return "設計条件";
        case "DistrictDataPage":
          return "地区データ";
        case "IndoorDataPage":
          return "屋内データ";
        case "GlassStructurePage":
          return "窓ガラス・構造体";
        case "RoomRegistPage":
          return "室登録";
        case "ZoneRegistPage":
          return "系統登録";
        case "LoadCheckPage":
          return "負荷確認";
        default:
          return null;
      }
    }

    /// <summary>
    /// ファイルダイアログのデフォルト名の取得
    /// </summary>
    private string getDialogFileName()
    {
      // Uses Information.Subject when it is set. Otherwise it uses the design-condition subject,
      // or the default name when that is blank. The app extension is always appended.
      string defaultName = BM.DocData.Information.Subject;
      if (defaultName == null)
      {
        if (!string.IsNullOrEmpty(BM.PageData.DesignCondition.Property.Subject) && !string.IsNullOrWhiteSpace(BM.PageData.DesignCondition.Property.Subject))
        {
          defaultName = BM.PageData.DesignCondition.Property.Subject;
          // Cuts at the last occurrence of the extension and drops any directory part. A subject
          // of "dir\plan" plus the extension becomes "plan", and the extension is added again
          // below.
          int startIndex = defaultName.LastIndexOf(Constant.AppExtension);
          if (startIndex > -1)
          {
            defaultName = Path.GetFileName(defaultName.Remove(startIndex));
          }
        }
        else
        {
          defaultName = Constant.DefaultFileName;
        }
      }
      return defaultName + Constant.AppExtension;
    }
  }
}
