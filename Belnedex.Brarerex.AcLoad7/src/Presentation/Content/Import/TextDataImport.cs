/*
 * Backs a dialog that previews a CSV or TSV file as a grid of string rows, lets the user map each
 * column to a room attribute, and saves these read settings as named presets; on OK it turns the
 * data rows into room records and merges them into the room list. Changing the encoding,
 * delimiter, line ending or preset rereads the temporary file through ReadFile, which rebuilds
 * ReadItemList with a caption row of mapped names at index 0 followed by at most 5000 data rows.
 * Any change to a saved preset's settings inserts an unsaved copy with an empty Uid at index 0 of
 * the preset list, and switching or registering presets removes it again. OK runs three checks in
 * order, builds ImportRoomInfoList, and hands it to UpdateRoom, which splits rooms into overwrites
 * and additions by the chosen match rule and copies only the mapped fields.
 */
using C1.WPF;
using C1.WPF.FlexGrid;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.IndoorData;
using Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.Import
{
    /// <summary>
    /// テキストデータのインポート
    /// </summary>
    public class TextDataImport : INotifyPropertyChanged
    {
        #region フィールド

        /// <summary>
        /// プリセット名の最大長
        /// </summary>
        private const int MaxPresetNameLength = 40;

        /// <summary>
        /// プリセット最大登録数
        /// </summary>
        private const int MaxPresetCount = 20;

        /// <summary>
        /// シフトJISコード
        /// </summary>
        private const string EncodeSJIS = "shift_jis";

        /// <summary>
        /// プリセット名のデフォルト値
        /// </summary>
        private const string DefaultPresetName = "プリセット{0}";

        /// <summary>
        /// 「室面積」最大値
        /// </summary>
        private const double MaxRoomArea = 9999.99;

        /// <summary>
        /// 小数点桁数（0桁）
        /// </summary>
        private const int DigitsZero = 0;

        /// <summary>
        /// 小数点桁数（1桁）
        /// </summary>
        private const int DigitsOne = 1;

        /// <summary>
        /// 小数点桁数（2桁）
        /// </summary>
        private const int DigitsTwo = 2;

        /// <summary>
        /// 小数点桁数（3桁）
        /// </summary>
        private const int DigitsThree = 3;

        /// <summary>
        /// 「床高さ」最大値
        /// </summary>
        private const double MaxFloorHeight = 99.999;

        /// <summary>
        /// 「天井高さ」最大値
        /// </summary>
        private const double MaxCeilingHeight = 99.999;

        /// <summary>
        /// 「室容積」最大値
        /// </summary>
        private const double MaxRoomVolume = 999999.99;

        /// <summary>
        /// 「室内条件（空調時間）」（D.B）最大値
        /// </summary>
        private const double MaxIndoorConditionDB = 99.9;

        /// <summary>
        /// 「室内条件（空調時間）」（D.B）最小値
        /// </summary>
        private const double MinIndoorConditionDB = -99.9;

        /// <summary>
        /// 「室内条件（空調時間）」（R.H）最大値
        /// </summary>
        private const double MaxIndoorConditionRH = 100;

        /// <summary>
        /// 「照明器具消費電力値（個当り）」最大値
        /// </summary>
        private const double MaxPowerConsumptionPerUnit = 9999;

        /// <summary>
        /// 「照明器具個数」最大値
        /// </summary>
        private const double MaxUnitCount = 9999;

        /// <summary>
        /// 「標準照度」最大値
        /// </summary>
        private const double MaxStandardIllumination = 999;

        /// <summary>
        /// 「照度補正係数」最大値
        /// </summary>
        private const double MaxCorrectedIllumination = 99.99;

        /// <summary>
        /// 「照明器具消費電力」最大値
        /// </summary>
        private const double MaxPowerConsumptionPerSquareMeter = 999.9;

        /// <summary>
        /// 「照明器具消費電力」最大値
        /// </summary>
        private const double MaxPowerConsumptionPerRoom = 999999;

        /// <summary>
        /// 「人員密度」最大値
        /// </summary>
        private const double MaxPeopleDensity = 9.99;

        /// <summary>
        /// 「人員」最大値
        /// </summary>
        private const double MaxPeopleCount = 99999;

        /// <summary>
        /// 「発熱量（LH/SH）」最大値
        /// </summary>
        private const double MaxLhSh = 999;

        /// <summary>
        /// 「機器（OA機器消費電力値×負荷率）」最大値
        /// </summary>
        private const double MaxOAPowerConsumption = 999;

        /// <summary>
        /// 「負荷率」最大値
        /// </summary>
        private const double MaxLoadRate = 9.99;

        /// <summary>
        /// 「機器（大型機器消費電力）」最大値
        /// </summary>
        private const double MaxLargePowerConsumption = 999999;

        /// <summary>
        /// その他発熱のLh・Sh」最大値
        /// </summary>
        private const double MaxOtherLoadLhSh = 999999;

        /// <summary>
        /// 「外気取入量（人当たり）」最大値
        /// </summary>
        private const double MaxPeopleAirVolume = 9999;

        /// <summary>
        /// 「外気取入回数」最大値
        /// </summary>
        private const double MaxVentilationCount = 99.9;

        /// <summary>
        /// 「外気取入量（設計風量）」最大値
        /// </summary>
        private const double MaxDesignVentilationVolume = 999999999;

        /// <summary>
        /// 「外気負荷率（夏期・冬期）」最大値
        /// </summary>
        private const double MaxOutdoorAirRate = 999.9;

        /// <summary>
        /// 「顕熱負荷補正係数」最大値
        /// </summary>
        private const double MaxSHLoadCorrectionCoef = 9.99;

        /// <summary>
        /// 「直入力法の補正係数」最大値
        /// </summary>
        private const double MaxCeilingTempCorrectionCoefDirect = 9.99;

        /// <summary>
        /// 「冬期の室内負荷率」最大値
        /// </summary>
        private const double MaxWinterInnerLoadRate = 999;

        /// <summary>
        /// 取込最大行数
        /// </summary>
        private const int CsvMaxRowCount = 5000;

        /// <summary>
        /// ファイル読込可否フラグ
        /// </summary>
        private bool isReadFile = true;

        /// <summary>
        /// 一時ファイルパス
        /// </summary>
        private readonly string tempFilePath;

        /// <summary>
        /// 文字コード
        /// </summary>
        private TextDataImportPreset.CharacterCodes? selectedCharacterCode;

        /// <summary>
        /// 区切り文字
        /// </summary>
        private TextDataImportPreset.Delimiters? selectedDelimiter;

        /// <summary>
        /// 改行コード
        /// </summary>
        private TextDataImportPreset.NewLineCodes? selectedNewLineCode;

        /// <summary>
        /// ヘッダ行数
        /// </summary>
        private int selectedHeaderRowCount;

        /// <summary>
        /// 選択中プリセット
        /// </summary>
        private TextDataImportPreset selectedPreset;

        /// <summary>
        /// 取り込み先
        /// </summary>
        private TextDataImportPreset.ImportTeams selectedImportTeams;

        /// <summary>
        /// 選択中室情報取込項目リスト
        /// </summary>
        private List<ImportRoomCols> selectedRoomColList;

        /// <summary>
        /// 室内条件の無日射時空調条件で、「なし扱い」とする文字列リスト
        /// </summary>
        private readonly string[] AllTimeAircon = new string[] {
                                                   "False",
                                                   "\"False\"",
                                                   "FALSE",
                                                   "\"FALSE\"",
                                                   "false",
                                                   "\"false\"",
                                                   "0",
                                                   "\"0\"",
                                                   "０",          // 全角
                                                   "\"０\"",      // 全角
                                                   "×",          // 全角
                                                   "\"×\"",      // 全角
                                                   "なし",       // 全角
                                                   "\"なし\"",    // 全角
                                                   "無し",       // 全角
                                                   "\"無し\"",    // 全角
                                                   "無",         // 全角
                                                   "\"無\"",      // 全角
                                                   "しない",      // 全角
                                                   "\"しない\""};  // 全角

        /// <summary>
        /// Assigned once from BindManager.Get(""); presets in user data, the remembered preset Uid
        /// in settings, and the room list and master tables in page data are all read and written
        /// through this instance.
        /// </summary>
        public BindManager BM { get; set; } = BindManager.Get("");
        /// <summary>
        /// Fetched again from AppWindowManager.Get("") on every access; it supplies the owner
        /// window for the name dialog and the room registration page whose grid receives added
        /// rows.
        /// </summary>
        public AppWindowManager WM => AppWindowManager.Get("");
        /// <summary>
        /// The logger is named after the declaring type found by reflection; only the catch blocks
        /// in ReadFile write to it.
        /// </summary>
        private readonly ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
        #endregion

        #region コマンド

        /// <summary>
        /// ヘッダー行数を+1するコマンド
        /// </summary>
        public DelegateCommand IncrementCommand { get; }

        /// <summary>
        /// ヘッダー行数を-1するコマンド
        /// </summary>
        public DelegateCommand DecrementCommand { get; }

        /// <summary>
        /// プリセット登録コマンド
        /// </summary>
        public ICommand PresetRegistCommand { get; }

        /// <summary>
        /// プリセット削除コマンド
        /// </summary>
        public ICommand PresetDeleteCommand { get; }

        /// <summary>
        /// プリセット名編集コマンド
        /// </summary>
        public ICommand PresetNameEditCommand { get; }

        /// <summary>
        /// 決定コマンド
        /// </summary>
        public ICommand OkCommand { get; }

        /// <summary>
        /// キャンセルコマンド
        /// </summary>
        public ICommand CancelCommand { get; }
        #endregion

        #region コンテンツプロパティ

        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// プリセットコンテナ
        /// </summary>
        public TextDataImportPresetContainer PresetContainer { get; set; }

        /// <summary>
        /// 行の集まり
        /// </summary>
        public ObservableCollection<Room> ReadItemList { get; set; }

        /// <summary>
        /// 読込室情報リスト
        /// </summary>
        public List<ImportRoomInfo> ImportRoomInfoList { get; set; }
        #endregion

        /// <summary>
        /// 文字コード
        /// </summary>
        public List<NameValuePair<TextDataImportPreset.CharacterCodes>> CharacterCodeList { get; } = new List<NameValuePair<TextDataImportPreset.CharacterCodes>>
                                                                                                             {
                                                                                                                new NameValuePair<TextDataImportPreset.CharacterCodes>(TextDataImportPreset.CharacterCodes.シフトJIS.DisplayName(), TextDataImportPreset.CharacterCodes.シフトJIS),
                                                                                                                new NameValuePair<TextDataImportPreset.CharacterCodes>(TextDataImportPreset.CharacterCodes.UTF8.DisplayName(), TextDataImportPreset.CharacterCodes.UTF8)
                                                                                                             };

        /// <summary>
        /// 区切り文字リスト
        /// </summary>
        public List<NameValuePair<TextDataImportPreset.Delimiters>> DelimiterList { get; } = new List<NameValuePair<TextDataImportPreset.Delimiters>>
                                                                                                       {
                                                                                                            new NameValuePair<TextDataImportPreset.Delimiters>(TextDataImportPreset.Delimiters.カンマ.DisplayName(), TextDataImportPreset.Delimiters.カンマ),
                                                                                                            new NameValuePair<TextDataImportPreset.Delimiters>(TextDataImportPreset.Delimiters.タブ.DisplayName(), TextDataImportPreset.Delimiters.タブ)
                                                                                                       };

        /// <summary>
        /// 改行コードリスト
        /// </summary>
        public List<NameValuePair<TextDataImportPreset.NewLineCodes>> NewLineCodeList { get; } = new List<NameValuePair<TextDataImportPreset.NewLineCodes>>
                                                                                                            {
                                                                                                                new NameValuePair<TextDataImportPreset.NewLineCodes>(TextDataImportPreset.NewLineCodes.CRLF.DisplayName(), TextDataImportPreset.NewLineCodes.CRLF),
                                                                                                                new NameValuePair<TextDataImportPreset.NewLineCodes>(TextDataImportPreset.NewLineCodes.LF.DisplayName(), TextDataImportPreset.NewLineCodes.LF),
                                                                                                                new NameValuePair<TextDataImportPreset.NewLineCodes>(TextDataImportPreset.NewLineCodes.CR.DisplayName(), TextDataImportPreset.NewLineCodes.CR)
                                                                                                            };

        /// <summary>
        /// 取込先リスト
        /// </summary>
        public List<NameValuePair<TextDataImportPreset.ImportTeams>> ImportTeamsList { get; } = new List<NameValuePair<TextDataImportPreset.ImportTeams>>
                                                                                                          {
                                                                                                             new NameValuePair<TextDataImportPreset.ImportTeams>(TextDataImportPreset.ImportTeams.すべて追加.DisplayName(), TextDataImportPreset.ImportTeams.すべて追加),
                                                                                                             new NameValuePair<TextDataImportPreset.ImportTeams>(TextDataImportPreset.ImportTeams.階_番号_室名_上書き.DisplayName(), TextDataImportPreset.ImportTeams.階_番号_室名_上書き),
                                                                                                             new NameValuePair<TextDataImportPreset.ImportTeams>(TextDataImportPreset.ImportTeams.階_番号_上書き.DisplayName(), TextDataImportPreset.ImportTeams.階_番号_上書き),
                                                                                                             new NameValuePair<TextDataImportPreset.ImportTeams>(TextDataImportPreset.ImportTeams.階_室名_上書き.DisplayName(), TextDataImportPreset.ImportTeams.階_室名_上書き)
                                                                                                          };

        #region プロパティ変更通知イベント
        /// <summary>
        /// プロパティ変更通知イベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ウィンドウのクローズ要求イベント
        /// </summary>
        public event EventHandler RequestClose;
        #endregion

        #region 通知プロパティ
        public const string ChangeGridColumnWidth = "ChangeGridColumnWidth";
        /// <summary>
        /// Raised after the selected preset changes without going through the SelectedPreset
        /// setter, that is from the constructor and from UpdatePreset, so a listener can refresh
        /// its preset selection even though the backing field was assigned directly.
        /// </summary>
        public const string ChangePreset = "ChangePreset";
        #endregion

        #region プロパティ

        /// <summary>
        /// 文字コード
        /// </summary>
        public TextDataImportPreset.CharacterCodes? SelectedCharacterCode
        {
            get
            {
                return this.selectedCharacterCode;
            }
            set
            {
                // Acts only on a real change, so choosing the same code again neither creates an
                // editing copy of the preset nor rereads the file.
                if (this.selectedCharacterCode != value)
                {
                    this.selectedCharacterCode = value;
                    // SetEditPreset runs after the field is updated, so the editing copy it
                    // creates already carries the new character code together with the preset's
                    // other settings.
                    this.SetEditPreset();
                    // Changes arriving through this setter always reread the file; ReadFile only
                    // skips the work while ChangePresetItems has isReadFile set to false.
                    this.ReadFile();
                }
            }
        }

        /// <summary>
        /// 区切り文字
        /// </summary>
        public TextDataImportPreset.Delimiters? SelectedDelimiter
        {
            get
            {
                return this.selectedDelimiter;
            }
            set
            {
                // Same guard as the character code: an unchanged delimiter causes no copy and no
                // reread.
                if (this.selectedDelimiter != value)
                {
                    this.selectedDelimiter = value;
                    this.SetEditPreset();
                    // ReadFile turns the comma choice into "," and anything else into a tab, so
                    // rereading can change the column count and therefore the caption row and the
                    // rebuilt column mapping.
                    this.ReadFile();
                }
            }
        }

        /// <summary>
        /// 改行コード
        /// </summary>
        public TextDataImportPreset.NewLineCodes? SelectedNewLineCode
        {
            get
            {
                return this.selectedNewLineCode;
            }
            set
            {
                // Same guard as the other read settings.
                if (this.selectedNewLineCode != value)
                {
                    this.selectedNewLineCode = value;
                    this.SetEditPreset();
                    // ReadFile maps CRLF to "\r\n", CR to "\r" and any other value to "\n" before
                    // splitting the records again.
                    this.ReadFile();
                }
            }
        }

        /// <summary>
        /// ヘッダ行数
        /// </summary>
        public string SelectedHeaderRowCount
        {
            get
            {
                // Exposed as text for the input box; the setter turns the text back into an int
                // with ConvertUtility.ToInt.
                return this.selectedHeaderRowCount.ToString();
            }
            set
            {
                // The typed value is converted before any clamping, so the comparison below is
                // made against the raw request and an unchanged request does nothing.
                int headerRowCount = ConvertUtility.ToInt(value);

                if (this.selectedHeaderRowCount != headerRowCount)
                {
                    // With no preview list the count is forced to zero.
                    if (this.ReadItemList == null)
                    {
                        headerRowCount = DigitsZero;
                    }
                    else
                    {
                        // Keeps at least two rows beyond the header count: the caption row at
                        // index 0 and one data row. With 5 rows in ReadItemList, asking for 3
                        // gives 5 <= 5 and stays 3, asking for 4 is cut to 3, and asking for 2
                        // passes unchanged.
                        if (this.ReadItemList.Count <= headerRowCount + DigitsTwo)
                        {
                            headerRowCount = this.ReadItemList.Count - DigitsTwo;
                        }

                        // 上限・下限処理
                        if (headerRowCount > 10)
                        {
                            headerRowCount = 10;
                        }
                        else if (headerRowCount < DigitsZero)
                        {
                            headerRowCount = DigitsZero;
                        }
                    }

                    // The clamped value is stored before SetEditPreset so the editing copy records
                    // it, and the notification makes the box show the clamped number in place of
                    // what was typed.
                    this.selectedHeaderRowCount = headerRowCount;
                    this.SetEditPreset();
                    OnPropertyChanged("SelectedHeaderRowCount");
                }
            }
        }

        /// <summary>
        /// 選択中プリセット
        /// </summary>
        public TextDataImportPreset SelectedPreset
        {
            get
            {
                return this.selectedPreset;
            }
            set
            {
                // Null assignments and re-selecting the current preset are ignored.
                if (this.selectedPreset != value
                    && value != null)
                {
                    this.selectedPreset = value;
                    // IndexOf is evaluated on the newly chosen preset, so picking the editing copy
                    // itself, which sits at index 0, keeps it; choosing any other preset while the
                    // first entry is an editing copy discards the copy and persists the shortened
                    // list before the new settings are applied.
                    if (this.PresetContainer.Items.IndexOf(this.selectedPreset) != 0
                        && this.PresetContainer.Items[0].IsEdit)
                    {
                        // 編集データは一つしか置いておかないので先頭データはモデルから削除する。
                        // 繰り返し処理の関係でここでセーブする
                        this.PresetContainer.Items.RemoveAt(0);
                        this.SavePreset();
                    }

                    // ChangePresetItems copies every setting with reading suppressed, then a
                    // single ReadFile applies them together rather than rereading once per
                    // setting.
                    ChangePresetItems(value);
                    this.ReadFile();
                }
            }
        }

        /// <summary>
        /// 取込先
        /// </summary>
        public TextDataImportPreset.ImportTeams SelectedImportTeams
        {
            get
            {
                return this.selectedImportTeams;
            }
            set
            {
                if (this.selectedImportTeams != value)
                {
                    // Only stores the rule; no reread or preset copy follows, and the rule is not
                    // passed when presets are created or updated here. It is consulted when OK is
                    // pressed, by IsBrarerexItemCheck and GetMatchRooms.
                    this.selectedImportTeams = value;
                }
            }
        }

        /// <summary>
        /// 選択中の項目リスト
        /// </summary>
        public List<ImportRoomCols> SelectedRoomColList
        {
            get
            {
                return this.selectedRoomColList;
            }
            set
            {
                // SequenceEqual compares entry by entry, so assigning a new list with the same
                // mappings does not count as an edit; the current list must already be non-null
                // when this runs.
                if (!this.selectedRoomColList.SequenceEqual(value))
                {
                    this.selectedRoomColList = value;
                    // Only the preset copy is updated; the preview is not reread because the
                    // mapping does not affect how the file is split into cells.
                    this.SetEditPreset();
                }
            }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">取込ファイルパス</param>
        /// <param name="tempFilePath">一時ファイルパス</param>
        public TextDataImport(string filePath, string tempFilePath)
        {
            // Only the file name is kept for display; all reading goes through tempFilePath.
            this.FileName = Path.GetFileName(filePath);
            // ReadFile opens this path every time a read setting changes, so the file must stay in
            // place while the dialog is open.
            this.tempFilePath = tempFilePath;

            // Created before the preset is selected, because selecting a preset triggers the first
            // ReadFile, which fills this collection.
            this.ReadItemList = new ObservableCollection<TextDataImport.Room>();
            this.PresetContainer = new TextDataImportPresetContainer();

            // The presets come from the user data container; SavePreset later assigns this
            // container back to user data before saving it.
            this.PresetContainer.Items = this.BM.UserData.TextDataImportPresetContainer.Items;
            this.PresetContainer.SetInitPreset();

            // 前回選択したプリセットを取得する
            TextDataImportPreset updatePreset = null;

            // The Uid remembered by OkExecute or CloseView when the dialog last closed; Guid.Empty
            // means nothing usable was stored.
            Guid LastSelectdPresetUid = this.BM.Settings.SettingInfo.TextDataImportPresetUid;

            if (!LastSelectdPresetUid.Equals(Guid.Empty))
            {
                updatePreset = this.PresetContainer.Items.FirstOrDefault(item => item.Uid.Equals(LastSelectdPresetUid));
            }

            // When nothing was stored, or the stored preset no longer exists, the first preset in
            // the list is used.
            if (updatePreset == null)
            {
                updatePreset = this.PresetContainer.Items.FirstOrDefault();
            }

            // Assigning through the setter rather than the field applies the preset's settings and
            // performs the first read of the file; a null preset, which occurs only with an empty
            // list, is ignored by the setter.
            this.SelectedPreset = updatePreset;
            // The setter does not raise this notification itself, so it is raised here for the
            // view.
            this.OnPropertyChanged(ChangePreset);

            // The match rule is not remembered between openings and always starts as add-all.
            this.SelectedImportTeams = TextDataImportPreset.ImportTeams.すべて追加;

            // Both header commands decide availability from ReadItemList and
            // selectedHeaderRowCount, which the first read has just set.
            this.IncrementCommand = new DelegateCommand(this.HeaderRowCountUpCanExecute, this.HeaderRowCountUpExecute);
            this.DecrementCommand = new DelegateCommand(this.HeaderRowCountDownCanExecute, this.HeaderRowCountDownExecute);

            this.PresetRegistCommand = new DelegateCommand(this.PresetRegistCanExecute, this.PresetRegistExecute);
            this.PresetDeleteCommand = new DelegateCommand(this.PresetDeleteCanExecute, this.PresetDeleteExecute);
            this.PresetNameEditCommand = new DelegateCommand(this.PresetNameEditCanExecute, this.PresetNameEditExecute);

            // OK and Cancel are always enabled; OkExecute performs the checks itself and shows a
            // message for the first one that fails.
            this.OkCommand = new DelegateCommand(() => { return true; }, this.OkExecute);
            this.CancelCommand = new DelegateCommand(() => { return true; }, this.CloseView);
        }

        #endregion

        #region 通知メソッド
        /// <summary>
        /// プロパティ変更通知メソッド
        /// </summary>
        /// <param name="name">変更されたプロパティの名前</param>
        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region コマンド制御メソッド

        /// <summary>
        /// 上昇コマンド実行可否メソッド
        /// </summary>
        private bool HeaderRowCountUpCanExecute()
        {
            // Tests the count one above the current value against the ten-row and available-row
            // limits in CanChangeUpHeaderRowCount.
            return this.CanChangeUpHeaderRowCount(this.selectedHeaderRowCount + 1);
        }

        /// <summary>
        /// 上昇コマンド実行メソッド
        /// </summary>
        private void HeaderRowCountUpExecute()
        {
            // Going through the string setter applies the clamping and the editing-copy logic; the
            // explicit notification refreshes the box even when the setter found the value
            // unchanged and raised nothing.
            this.SelectedHeaderRowCount = (this.selectedHeaderRowCount + 1).ToString();
            this.OnPropertyChanged("SelectedHeaderRowCount");
        }

        /// <summary>
        /// 下降コマンド実行可否メソッド
        /// </summary>
        private bool HeaderRowCountDownCanExecute()
        {
            // Decreasing is allowed while the result stays at zero or above.
            return this.CanChangeDownHeaderRowCount(this.selectedHeaderRowCount - 1);
        }

        /// <summary>
        /// 下降コマンド実行メソッド
        /// </summary>
        private void HeaderRowCountDownExecute()
        {
            // Same path as increasing, through the setter so the editing copy records the new
            // count.
            this.SelectedHeaderRowCount = (this.selectedHeaderRowCount - 1).ToString();
            this.OnPropertyChanged("SelectedHeaderRowCount");
        }

        /// <summary>
        /// 登録ボタン実行可否メソッド
        /// </summary>
        public bool PresetRegistCanExecute()
        {
            // Registering is always available, including for the unsaved editing copy and for a
            // preset whose Uid is empty.
            return true;
        }
        /// <summary>
        /// 登録ボタン実行メソッド
        /// </summary>
        private void PresetRegistExecute()
        {
            PresetRegist();
        }

        /// <summary>
        /// 削除ボタン実行可否メソッド
        /// </summary>
        public bool PresetDeleteCanExecute()
        {
            // Presets whose Uid is Guid.Empty cannot be deleted; this includes the editing copy
            // that SetEditPreset creates.
            return !this.SelectedPreset.Uid.Equals(Guid.Empty);
        }

        /// <summary>
        /// 削除ボタン実行メソッド
        /// </summary>
        public void PresetDeleteExecute()
        {
            PresetDelete();
        }

        /// <summary>
        /// 名前変更ボタン実行可否メソッド
        /// </summary>
        private bool PresetNameEditCanExecute()
        {
            // Renaming follows the same rule as deleting: an empty Uid disables it.
            return !this.SelectedPreset.Uid.Equals(Guid.Empty);
        }

        /// <summary>
        /// 名前編集ボタン実行
        /// </summary>
        private void PresetNameEditExecute()
        {
            // The current name is prefilled in the dialog.
            PresetNameEdit(this.SelectedPreset.Name);
        }

        /// <summary>
        /// OKボタン実行メソッド
        /// </summary>
        private void OkExecute()
        {
            // The checks run in this order and the first failure stops OK with its own warning;
            // the data check comes first because the later checks index the caption row.
            if (!IsImportDataCheck())
            {
                return;
            }

            if (!IsBrarerexItemCheck())
            {
                return;
            }

            if (!IsValidationCheck())
            {
                return;
            }

            // The wait cursor is set before the confirmation box and the previous cursor is
            // restored on both the confirm and cancel paths.
            Cursor cursorReserve = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            // Choosing Cancel here leaves the dialog open with the room list and presets
            // untouched.
            if (MessageBox.Show("データを更新します。よろしいですか?", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
            {
                // ImportRoomInfoList must be built before UpdateRoom, which reads it to decide
                // which rooms to overwrite and which to add.
                CreateImportRoomInfoList();
                UpdateRoom();

                // 編集型が指定されている場合のみ、情報をモデルに保存する
                if (this.SelectedPreset.IsEdit)
                {
                    // The editing copy has an empty Uid, so this lookup returns the first entry
                    // with an empty Uid, which is the copy at index 0; Update writes the current
                    // settings into it and the list is saved with the copy still in it.
                    TextDataImportPreset item = this.PresetContainer.Items.FirstOrDefault(item => item.Uid.Equals(this.SelectedPreset.Uid));
                    if (item != null)
                    {
                        item.Update(this.SelectedCharacterCode, this.SelectedDelimiter, this.SelectedNewLineCode, this.SelectedHeaderRowCount, this.SelectedRoomColList);
                    }
                    this.SavePreset();
                }

                // 選択したプリセットを記憶する
                BM.Settings.SettingInfo.TextDataImportPresetUid = this.selectedPreset.Uid;

                // The view is expected to close the window on this event; the cursor is restored
                // after raising it.
                this.RequestClose?.Invoke(this, EventArgs.Empty);
                Mouse.OverrideCursor = cursorReserve;
                return;
            }

            // Reached only when the confirmation was cancelled.
            Mouse.OverrideCursor = cursorReserve;
        }

        /// <summary>
        /// ウィンドウをクローズします
        /// </summary>
        private void CloseView()
        {
            // 選択したプリセットを記憶する
            BM.Settings.SettingInfo.TextDataImportPresetUid = this.selectedPreset.Uid;
            // Cancel also remembers the selected preset; when the editing copy is selected the
            // stored value is Guid.Empty, which the constructor treats as no stored preset.
            this.RequestClose?.Invoke(this, EventArgs.Empty);
            return;
        }
        #endregion
   
        #region メソッド

        /// <summary>
        /// プリセットを編集用に設定する
        /// </summary>
        private void SetEditPreset()
        {
            // Only a saved preset spawns a copy; while the copy itself is selected its Uid is
            // empty, so further edits just change this class's fields, and the copy receives them
            // when OK or registration calls Update.
            if (!this.SelectedPreset.Uid.Equals(Guid.Empty))
            {
                // 元の情報を残す
                TextDataImportPreset latestPreset = new TextDataImportPreset(this.SelectedPreset.Name, this.SelectedCharacterCode, this.SelectedDelimiter, this.SelectedNewLineCode, this.SelectedHeaderRowCount, this.SelectedRoomColList);
                // The empty Uid marks the preset as unsaved, which disables delete and rename,
                // while BeforeEditUid records the source preset for PresetRegist.
                latestPreset.Uid = Guid.Empty;
                latestPreset.BeforeEditUid = this.SelectedPreset.Uid;
                latestPreset.IsEdit = true;
                // Index 0 is the slot that the SelectedPreset setter and PresetRegist check for
                // the editing copy.
                this.PresetContainer.Items.Insert(0, latestPreset);
                // Selecting the copy through UpdatePreset sets only the backing field, so the
                // setter's copy removal and reread do not run; the lookup by Guid.Empty finds the
                // copy because it was just placed first.
                this.UpdatePreset(this.PresetContainer.Items[0].Uid);
            }
        }

        /// <summary>
        /// プリセット情報を変更する
        /// </summary>
        private void ChangePresetItems(TextDataImportPreset preset)
        {
            // The fields below are assigned directly, so no setter creates an editing copy;
            // isReadFile additionally makes ReadFile return at once while the notifications below
            // are raised.
            this.isReadFile = false;
            // Missing settings fall back to Shift JIS, comma and CRLF.
            this.selectedCharacterCode = preset.CharacterCode ?? TextDataImportPreset.CharacterCodes.シフトJIS;
            this.selectedDelimiter = preset.Delimiter ?? TextDataImportPreset.Delimiters.カンマ;
            this.selectedNewLineCode = preset.NewLineCode ?? TextDataImportPreset.NewLineCodes.CRLF;
            // The header count and column mapping are taken as stored; the header clamping applies
            // only when the value is set through SelectedHeaderRowCount.
            this.selectedHeaderRowCount = preset.HeaderRowCount;
            this.selectedRoomColList = preset.RoomColList;

            // Notifications are raised before reading is re-enabled, so a view reacting to them
            // cannot start a read with half-applied settings.
            this.OnPropertyChanged("SelectedCharacterCode");
            this.OnPropertyChanged("SelectedDelimiter");
            this.OnPropertyChanged("SelectedNewLineCode");
            this.OnPropertyChanged("SelectedHeaderRowCount");
            this.isReadFile = true;
        }

        /// <summary>
        /// プリセットを更新する
        /// </summary>
        private void UpdatePreset(Guid uid)
        {
            // Only the backing field changes, so the setter's side effects are skipped; the first
            // entry with the given Uid wins, and null results when none exists.
            this.selectedPreset = this.PresetContainer.Items.FirstOrDefault(item => item.Uid.Equals(uid));
            this.OnPropertyChanged(ChangePreset);
        }

        /// <summary>
        /// プリセットを保存する
        /// </summary>
        private void SavePreset()
        {
            // Puts the container whose Items this class edits back into user data and then
            // persists the whole user data.
            this.BM.UserData.TextDataImportPresetContainer = this.PresetContainer;
            this.BM.SaveUserData();
        }

        /// <summary>
        /// ファイルを読み込む
        /// </summary>
        public void ReadFile()
        {
            // Skips reading while ChangePresetItems is copying a preset's settings.
            if (!this.isReadFile)
            {
                return;
            }

            Cursor cursorReserve = Mouse.OverrideCursor;

            // The wait cursor is restored in the finally block whatever the outcome.
            Mouse.OverrideCursor = Cursors.Wait;

            // Cleared before reading, so a failed read leaves an empty preview and
            // IsImportDataCheck then refuses OK.
            this.ReadItemList.Clear();
            try
            {
                // Shift JIS is fetched by name through Encoding.GetEncoding; any other choice
                // reads as UTF-8.
                Encoding encoding = this.SelectedCharacterCode == TextDataImportPreset.CharacterCodes.シフトJIS ? Encoding.GetEncoding(EncodeSJIS) : Encoding.UTF8;
                // Anything other than comma, including no choice at all, splits on tab.
                string delimiter = this.SelectedDelimiter == TextDataImportPreset.Delimiters.カンマ ? "," : "\t";
                // CRLF maps to "\r\n", CR to "\r", and every other value, including null, to "\n".
                string newLine = this.SelectedNewLineCode == TextDataImportPreset.NewLineCodes.CRLF ? "\r\n" : this.SelectedNewLineCode == TextDataImportPreset.NewLineCodes.CR ? "\r" : "\n";

                var temp = new ObservableCollection<TextDataImport.Room>();

                // 最終的に判明する列数と、最終行番号を受け取る箱
                var finalMaxCols = 0;
                // Receives the last row number from the reader's callback; zero means the file
                // produced no records.
                long lastRow = 0;

                // Each record comes back as an array of fields; the callback reports the widest
                // record's column count and the last row number, and the loop below sizes every
                // row with finalMaxCols, so it depends on that value being reported by then.
                var raw = CsvRawReader.ReadRecordsAsFields(this.tempFilePath, encoding, delimiter, newLine, false,
                                              (maxColsReported, row) =>
                {
                    finalMaxCols = maxColsReported; // 最終的に判明する列数
                    lastRow = row; // 最終行番号
                });

                _ = finalMaxCols;

                foreach (var arr in raw)
                {
                    // Every row is padded to finalMaxCols cells so column i means the same thing
                    // in every row; with a widest record of 5 fields, a 3-field record gets two
                    // empty cells appended.
                    var room = new Room() { Values = new List<string>(finalMaxCols) };

                    for (int j = 0; j < finalMaxCols; j++)
                    {
                        string cell = j < arr.Length ? arr[j] : string.Empty;

                        // Line breaks and tabs inside a field become spaces so each cell displays
                        // on one line; "\r\n" is replaced first so a CRLF turns into one space
                        // rather than two.
                        if (!string.IsNullOrEmpty(cell))
                        {
                            cell = cell.Replace("\r\n", " ");
                            cell = cell.Replace("\r", " ");
                            cell = cell.Replace("\n", " ");
                            cell = cell.Replace('\t', ' ');
                        }

                        room.Values.Add(cell);
                    }
                    temp.Add(room);
                }

                // With no records nothing is added, not even the caption row, so ReadItemList
                // stays empty.
                if (lastRow > 0)
                {
                    // 先頭行に取込項目名を設定する
                    var cols = new Room();

                    // The caption row holds one cell per column with the display name of the
                    // mapped item; columns beyond the preset's mapping show the display name of
                    // ImportRoomCols.なし.
                    for (int i = 0; i < finalMaxCols; i++)
                    {
                        if (this.SelectedRoomColList.Count > i)
                        {
                            cols.Values.Add(EnumHelper.GetDisplayName(this.SelectedRoomColList[i]));
                        }
                        else
                        {
                            // 項目が選択されてない場合、「(なし)」をセットする
                            cols.Values.Add(EnumHelper.GetDisplayName(ImportRoomCols.なし));
                        }
                    }

                    // The caption row sits at index 0; every other method treats index 0 as the
                    // mapping row and the header and data rows as starting at index 1.
                    this.ReadItemList.Add(cols);
                    // The mapping is rebuilt from the caption texts, so its length now equals the
                    // column count; a preset mapping 6 columns applied to a 4-column file becomes
                    // a 4-entry list and the extra entries are dropped.
                    this.selectedRoomColList = this.GetRoomColList();

                    int readLines = 0;

                    foreach (var item in temp)
                    {
                        // At most 5000 data rows enter the preview, and therefore the import;
                        // later records are read but discarded.
                        if (readLines == CsvMaxRowCount)
                        {
                            break;
                        }
                        this.ReadItemList.Add(item);
                        readLines++;
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                // An ArgumentNullException is reported as a missing file path.
                MessageBox.Show("ファイルが指定されていません。", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Error);
                logger.LogError(ex, "ファイルが指定されていません。");
            }
            catch (FileNotFoundException ex)
            {
                // The exception's FileName may be empty, in which case a placeholder is shown in
                // its place.
                string path = string.IsNullOrEmpty(ex.FileName) ? "(パス不明)" : ex.FileName;
                MessageBox.Show($"ファイルが見つかりません。パスを確認してください。\n{"パス"}: {path}", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Error);
                logger.LogError(ex, $"ファイルが見つかりません。パスを確認してください。\n{"パス"}: {path}");
            }
            catch (UnauthorizedAccessException ex)
            {
                // Permission problems and locked files are reported separately from other I/O
                // failures.
                MessageBox.Show("ファイルにアクセスできません。権限やロック状態を確認してください。", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Error);
                logger.LogError(ex, "ファイルにアクセスできません。権限やロック状態を確認してください。");
            }
            catch (IOException ex)
            {
                // その他の入出力エラー
                MessageBox.Show("ファイル読み込みに失敗しました。", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Error);
                // Other I/O failures end up here because the more specific I/O exceptions are
                // caught above; exceptions of any other type are not caught and propagate to the
                // caller.
                logger.LogError(ex, ex.Message, ex.InnerException?.Message);
            }
            finally
            {
                // The preview is announced even after a failure so the grid shows the cleared
                // list, and the cursor saved at the start is put back.
                this.OnPropertyChanged(nameof(this.ReadItemList));
                Mouse.OverrideCursor = cursorReserve;
            }
        }

        /// <summary>
        /// 行数を変更できるか
        /// </summary>
        private bool CanChangeUpHeaderRowCount(int headerRowCount)
        {
            // Allows a candidate count of at most ten that still leaves the caption row and one
            // data row after it; with 4 preview rows the count may go up to 2.
            return this.ReadItemList != null
                   && headerRowCount <= 10
                   && this.ReadItemList.Count >= headerRowCount + DigitsTwo ;
        }

        /// <summary>
        /// 行数を変更できるか
        /// </summary>
        private bool CanChangeDownHeaderRowCount(int headerRowCount)
        {
            // The count must stay at zero or above; the row-based limits apply only when raising
            // it.
            return headerRowCount >= DigitsZero;
        }

        /// <summary>
        /// 取込先選択項目の有効性確認
        /// </summary>
        public void ChangeBrarerexItem(int column, string value)
        {
            // 選択中の項目がない場合、または選択中の項目と引数の項目が一致しない場合、選択中のリストを更新
            if (this.SelectedRoomColList.Count == 0
                || this.SelectedRoomColList[column].DisplayName() != value)
            {
                // 選択項目を更新する
                this.SelectedRoomColList = this.GetRoomColList();
            }
        }

        /// <summary>
        /// 室情報取込項目リストを取得する
        /// </summary>
        private List<ImportRoomCols> GetRoomColList()
        {
            List<ImportRoomCols> roomColsItems = new List<ImportRoomCols>();

            if (this.ReadItemList != null
                && this.ReadItemList.Count > 0)
            {
                // Each caption cell is compared by display name with every ImportRoomCols value;
                // the first match wins and text without a match maps to なし, so the result has
                // exactly one entry per caption cell.
                for (int i = 0; i < this.ReadItemList[0].Values.Count; i++)
                {
                    ImportRoomCols importRoomCols = ImportRoomCols.なし;
                    Array allColumns = Enum.GetValues(typeof(ImportRoomCols));
                    string value = ConvertUtility.ConvertToString(this.ReadItemList[0].Values[i]);

                    foreach (ImportRoomCols item in allColumns)
                    {
                        if (item.DisplayName() == value)
                        {
                            importRoomCols = item;
                            break;
                        }
                    }
                    roomColsItems.Add(importRoomCols);
                }
            }
            return roomColsItems;
        }

        /// <summary>
        /// プリセット登録メソッド
        /// </summary>
        private void PresetRegist()
        {
            // An editing copy keeps its source's name, which lets PresetRegist write the settings
            // back to the source when the name is left unchanged.
            if (this.SelectedPreset.IsEdit)
            {
                // 編集中の場合、編集時点の名前で固定する
                PresetRegist(this.SelectedPreset.Name);
            }
            else
            {
                string name = "";

                // A preset with an empty Uid that is not an editing copy gets a suggested name
                // using the lowest free number: with プリセット1 and プリセット3 present, the dialog offers
                // プリセット2.
                if (this.SelectedPreset.Uid.Equals(Guid.Empty))
                {
                    // 初期化時の名前を、空いてる番号を使ってデフォルト
                    for (int i = 1; ; i++)
                    {
                        name = string.Format(DefaultPresetName, i);
                        if (!this.PresetContainer.Items.Any(item => item.Name == name))
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // A saved preset offers its own name, so confirming it unchanged does nothing.
                    name = this.SelectedPreset.Name;
                }

                PresetRegist(name);
            }
        }

        /// <summary>
        /// プリセット登録(上書き用)メソッド
        /// </summary>
        private void PresetRegist(string name)
        {
            // The dialog returns null on cancel, so cancelling and entering a blank name both end
            // registration.
            string newName = this.ShowTextInputDialogView("プリセットの登録", name, MaxPresetNameLength, true);

            if (string.IsNullOrWhiteSpace(newName))
            {
                return;
            }

            // The reserved text "(なし)" is refused and the dialog opens again by recursion with the
            // rejected name prefilled; every retry path below works the same way.
            if (newName == "(なし)")
            {
                MessageBox.Show("プリセット名に'(なし)'は登録できません。", "プリセットの登録", MessageBoxButton.OK, MessageBoxImage.Warning);
                PresetRegist(newName);
                return;
            }

            TextDataImportPreset updatePreset = null;

            // Keeping the selected preset's name either writes the editing copy back to its source
            // preset or, for a saved preset, changes nothing.
            if (this.SelectedPreset.Name == newName)
            {
                // 編集中のプリセットは編集元を更新して保存する
                if (this.SelectedPreset.Uid.Equals(Guid.Empty))
                {
                    // The source is found through BeforeEditUid; if it no longer exists,
                    // updatePreset stays null and nothing below runs, so the copy remains
                    // selected.
                    updatePreset = this.PresetContainer.Items.FirstOrDefault(item => item.Uid.Equals(this.SelectedPreset.BeforeEditUid));
                    if (updatePreset != null)
                    {
                        updatePreset.Update(this.SelectedCharacterCode, this.SelectedDelimiter, this.SelectedNewLineCode, this.SelectedHeaderRowCount, this.SelectedRoomColList);
                    }
                }
                else
                {
                    // 変更がない場合
                    return;
                }
            }
            else
            {
                // 名前解決
                updatePreset = this.PresetContainer.Items.FirstOrDefault(item => item.Name == newName);

                if (updatePreset == null)
                {
                    // Only presets with a non-empty Uid count toward the limit; with 20 already
                    // saved, 20 + 1 > 20 refuses the new one and the dialog opens again.
                    if (this.PresetContainer.Items.Count(item => !item.Uid.Equals(Guid.Empty)) + DigitsOne > MaxPresetCount)
                    {
                        MessageBox.Show($"プリセット数の上限を超えるため登録できません。 (上限: {MaxPresetCount})", "プリセットの登録", MessageBoxButton.OK, MessageBoxImage.Warning);
                        PresetRegist(newName);
                        return;
                    }

                    // A new preset is built from the current settings and appended after the
                    // existing entries.
                    updatePreset = new TextDataImportPreset(newName, this.SelectedCharacterCode, this.SelectedDelimiter, this.SelectedNewLineCode, this.SelectedHeaderRowCount, this.SelectedRoomColList);
                    this.PresetContainer.Items.Add(updatePreset);
                }
                else if (MessageBox.Show("同名のプリセットが存在します。上書きしますか?", "プリセットの登録", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    updatePreset.Update(this.SelectedCharacterCode, this.SelectedDelimiter, this.SelectedNewLineCode, this.SelectedHeaderRowCount, this.SelectedRoomColList);
                }
                else
                {
                    PresetRegist(newName);
                    return;
                }
            }

            if (updatePreset != null)
            {
                // 編集中で、かつ登録に使われたものがある場合は削除する
                if (this.SelectedPreset.IsEdit)
                {
                    this.PresetContainer.Items.RemoveAt(0);
                }

                this.SavePreset();
                this.UpdatePreset(updatePreset.Uid);
            }
        }

        /// <summary>
        /// プリセット削除メソッド
        /// </summary>
        private void PresetDelete()
        {
            if (MessageBox.Show($"'{this.SelectedPreset.Name}'を削除します。", "プリセットの削除", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                // The preset to remove is found by name, and the first entry with that name in
                // list order is removed.
                TextDataImportPreset removePreset = this.PresetContainer.Items.FirstOrDefault(item => item.Name == this.SelectedPreset.Name);
                if (removePreset != null)
                {
                    int index = this.PresetContainer.Items.IndexOf(removePreset);
                    this.PresetContainer.Items.Remove(removePreset);
                    this.SavePreset();

                    // After removal the entry that preceded the deleted one is selected: deleting
                    // the preset at index 3 selects the one formerly at index 2. Its settings are
                    // applied with reading suppressed, it is selected through the backing field,
                    // and a single reread follows.
                    TextDataImportPreset item = this.PresetContainer.Items[index - 1];
                    ChangePresetItems(item);
                    UpdatePreset(item.Uid);
                    ReadFile();
                }
            }
        }

        /// <summary>
        /// プリセット名を変更する
        /// </summary>
        private void PresetNameEdit(string name)
        {
            // Same dialog as registration, with the current name prefilled.
            string newName = ShowTextInputDialogView("プリセット名の変更", name, MaxPresetNameLength, true);

            // Cancel, a blank name or the unchanged name ends the rename without saving.
            if (string.IsNullOrWhiteSpace(newName) || this.SelectedPreset.Name == newName)
            {
                return;
            }

            if (newName == "(なし)")
            {
                MessageBox.Show("プリセット名に'(なし)'は登録できません。", "プリセット名の変更", MessageBoxButton.OK, MessageBoxImage.Warning);
                PresetNameEdit(newName);
                return;
            }

            // Names must be unique across the whole list, including any editing copy.
            if (this.PresetContainer.Items.Any(item => item.Name == newName))
            {
                MessageBox.Show("既に同じプリセット名が登録されているため変更できません。", "プリセット名の変更", MessageBoxButton.OK, MessageBoxImage.Warning);
                PresetNameEdit(newName);
                return;
            }

            // The preset to rename is found by Uid; renaming is disabled for empty Uids, so the
            // editing copy is never renamed.
            TextDataImportPreset item = this.PresetContainer.Items.FirstOrDefault(item => item.Uid.Equals(this.SelectedPreset.Uid));

            if (item != null)
            {
                // The new name is saved at once and the preset is selected again through
                // UpdatePreset so the view's preset list refreshes.
                item.Name = newName;
                this.SavePreset();
                this.UpdatePreset(item.Uid);
            }
        }

        /// <summary>
        /// テキスト入力ダイアログに情報を設定する
        /// </summary>
        private string ShowTextInputDialogView(string title, string name, int maxLength = 255, bool isEnabled = true)
        {
            // maxLength and isEnabled are handed to the view; the dialog is modal and owned by the
            // main window.
            TextInputView view = new TextInputView(maxLength, isEnabled);
            TextInput content = new TextInput(title, name);
            view.DataContext = content;
            view.Owner = WM.MainWindow;
            view.ShowDialog();

            // Only a dialog result of true returns the edited name; closing or cancelling returns
            // null, which every caller treats as cancel.
            if (view.DialogResult == true)
            {
                return content.Name;
            }

            return null;
        }

        /// <summary>
        /// インポートデータのチェック
        /// </summary>
        private bool IsImportDataCheck()
        {
            // Refuses when the preview holds no more rows than the header count; with a header
            // count of 2 and only 2 rows, OK stops here.
            if (this.ReadItemList == null
                || this.ReadItemList.Count <= this.selectedHeaderRowCount)
            {
                MessageBox.Show("インポートするデータがありません。ファイルや設定を確認してください。", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // At least one column must map to something other than なし.
            if (this.SelectedRoomColList == null
                || this.SelectedRoomColList.All(x => x == ImportRoomCols.なし))
            {
                MessageBox.Show("STABRO項目が1件も選択されていません。", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// stabro項目のチェック
        /// </summary>
        private bool IsBrarerexItemCheck()
        {
            bool isBrarerexItemCheck = true;
            bool existFloorName = this.SelectedRoomColList.Contains(ImportRoomCols.階);
            bool existNumber = this.SelectedRoomColList.Contains(ImportRoomCols.室番号);
            bool existName = this.SelectedRoomColList.Contains(ImportRoomCols.室名);

            // The columns that GetMatchRooms compares for the chosen rule must be mapped; add-all
            // only needs a room name, because room names are what identify new rows. A rule
            // outside these four cases passes unchecked.
            switch (this.selectedImportTeams)
            {
                case TextDataImportPreset.ImportTeams.すべて追加:
                    isBrarerexItemCheck = existName;

                    if (!isBrarerexItemCheck)
                    {
                        MessageBox.Show("STABRO項目に室名を選択してください。", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    break;
                case TextDataImportPreset.ImportTeams.階_番号_室名_上書き:
                    isBrarerexItemCheck = existFloorName && existNumber && existName;

                    if (!isBrarerexItemCheck)
                    {
                        MessageBox.Show("STABRO項目に階、室番号、室名が選択されていません。", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    break;
                case TextDataImportPreset.ImportTeams.階_番号_上書き:
                    isBrarerexItemCheck = existFloorName && existNumber;

                    if (!isBrarerexItemCheck)
                    {
                        MessageBox.Show("STABRO項目に階、室番号が選択されていません。", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    break;
                case TextDataImportPreset.ImportTeams.階_室名_上書き:
                    isBrarerexItemCheck = existFloorName && existName;

                    if (!isBrarerexItemCheck)
                    {
                        MessageBox.Show("STABRO項目に階、室名が選択されていません。", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    break;
            }
            return isBrarerexItemCheck;
        }

        /// <summary>
        /// バリデーションチェック
        /// </summary>
        private bool IsValidationCheck()
        {
            List<int> errorCols = new();
            string value;
            ImportRoomCols col;

            // IsImportDataCheck has already run, so the caption row exists; ReadFile padded every
            // row to the caption's width, so indexing column i is valid for every row.
            for (int i = 0; i < this.ReadItemList[0].Values.Count; i++)
            {
                // Data rows start after the caption row and the header rows: with one header row,
                // checking starts at index 2.
                for (int j = this.selectedHeaderRowCount + 1; j < this.ReadItemList.Count; j++)
                {
                    value = ReadItemList[j].Values[i];
                    // Columns beyond the mapping resolve to なし and are skipped.
                    col = this.GetRoomCol(i);

                    switch (col)
                    {
                        // 数値変換しない項目
                        case ImportRoomCols.なし:
                        // Text-valued columns are mapped by content later and are never reported
                        // as conversion errors.
                        case ImportRoomCols.空調負荷区分:
                        case ImportRoomCols.天井高暖房設計用屋内温度補正条件:
                        case ImportRoomCols.常時空調:
                            continue;
                        // decimal?
                        case ImportRoomCols.面積:
                        case ImportRoomCols.階高:
                        case ImportRoomCols.天井高:
                        case ImportRoomCols.室容積:
                        case ImportRoomCols.夏期乾球温度:
                        case ImportRoomCols.夏期相対湿度:
                        case ImportRoomCols.冬期乾球温度:
                        case ImportRoomCols.冬期相対湿度:
                        case ImportRoomCols.消費電力_台:
                        case ImportRoomCols.設計照度:
                        case ImportRoomCols.消費電力_平米:
                        case ImportRoomCols.照明負荷補正:
                        case ImportRoomCols.照明負荷_平米:
                        case ImportRoomCols.照明負荷_室:
                        case ImportRoomCols.人員密度:
                        case ImportRoomCols.人員:
                        case ImportRoomCols.人体潜熱:
                        case ImportRoomCols.人体顕熱:
                        case ImportRoomCols.事務機器_消費電力:
                        case ImportRoomCols.事務機器_負荷率:
                        case ImportRoomCols.大形事務機器_消費電力:
                        case ImportRoomCols.大形事務機器_負荷率:
                        case ImportRoomCols.その他_潜熱LH:
                        case ImportRoomCols.その他_顕熱SH:
                        case ImportRoomCols.一人当たりの外気量:
                        case ImportRoomCols.換気回数:
                        case ImportRoomCols.設計外気量:
                        case ImportRoomCols.夏期全熱交換効率:
                        case ImportRoomCols.冬期全熱交換効率:
                        case ImportRoomCols.夏期ダクト損失係数:
                        case ImportRoomCols.夏期間欠運転係数:
                        case ImportRoomCols.夏期送風機負荷係数:
                        case ImportRoomCols.冬期ダクト損失係数:
                        case ImportRoomCols.冬期間欠運転係数:
                        case ImportRoomCols.天井高暖房設計用屋内温度補正係数:
                        case ImportRoomCols.冬期照明負荷率:
                        case ImportRoomCols.冬期人体負荷率:
                        case ImportRoomCols.冬期その他負荷率機器:
                        case ImportRoomCols.冬期その他負荷率その他:
                            // Blank cells are accepted; anything that decimal.TryParse, using the
                            // current culture, cannot read marks the column, and each column is
                            // recorded only once however many of its cells fail.
                            if (string.IsNullOrWhiteSpace(value) || decimal.TryParse(value, out _))
                            {
                                continue;
                            }
                            value = null;
                            if (!errorCols.Contains(i))
                            {
                                errorCols.Add(i);
                            }
                            continue;
                        // int?
                        case ImportRoomCols.台数:
                            // The unit count must parse as an int, so "12.0" is reported here even
                            // though it is a valid decimal.
                            if (!string.IsNullOrWhiteSpace(value)
                                && !int.TryParse(value, out _))
                            {
                                value = null;
                                if (!errorCols.Contains(i))
                                {
                                    errorCols.Add(i);
                                }
                            }
                            continue;
                    }
                }
            }

            // Columns are listed 1-based and joined with "、": failures in columns with indexes 2
            // and 5 show as "3列目、6列目". Cancel stops OK; confirming continues with the import.
            if (errorCols.Any())
            {
                string errors = string.Empty;
                foreach (int item in errorCols)
                {
                    errors += (item + DigitsOne) + "列目、";
                }
                errors = errors.TrimEnd('、');

                if (MessageBox.Show($"{errors}に変換できない項目があります。\r\n空欄に変換してインポートします。", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 読込室情報リストを作成する
        /// </summary>
        private void CreateImportRoomInfoList()
        {
            // Rebuilt from scratch on every OK, in file order.
            this.ImportRoomInfoList = new List<ImportRoomInfo>();
            // Starts after the caption and header rows, the same range that IsValidationCheck
            // examined.
            for (int i = this.selectedHeaderRowCount + 1; i < this.ReadItemList.Count; i++)
            {
                // Rows whose cells are all blank produce no room.
                if (!this.ReadItemList[i].Values.All(x => string.IsNullOrWhiteSpace(x)))
                {
                    // Written fully qualified because the nested Room preview class hides the
                    // entity type of the same name.
                    Belnedex.Brarerex.AcLoad7.Model.Entity.Room room = new Belnedex.Brarerex.AcLoad7.Model.Entity.Room();
                    for (int columnIndex = 0; columnIndex < this.ReadItemList[i].Values.Count; columnIndex++)
                    {
                        string value = ReadItemList[i].Values[columnIndex];
                        ImportRoomCols col = GetRoomCol(columnIndex);
                        decimal? number, floorHeight, ceilingHeight, volume, powerPerUnit;
                        int? unitCount;
                        decimal? illumination, powerPerSquareMeter, correctionCoef, lightingPerSquareMeter, lightingPerRoom, peopleDensity, peopleCount, humanLH, humanSH, oaPowerConsumption, oaLoadRate, largePowerConsumption, largeLoadRate, otherLH, otherSH, airPerPerson, ventilationTimes, designAirVolume, summerExchangeRate, winterExchangeRate, summerMarginCoef, summerIntermittentCoef, summerFanCoef, winterMarginCoef, winterValue;
                        switch (col)
                        {
                            case ImportRoomCols.なし:
                                break;
                            case ImportRoomCols.階:
                                // Text fields go through PresentationUtility.ValidateString with a
                                // limit of 255.
                                room.FloorName = PresentationUtility.ValidateString(value, 255);
                                break;
                            case ImportRoomCols.室番号:
                                room.Number = PresentationUtility.ValidateString(value, 255);
                                break;
                            case ImportRoomCols.室名:
                                room.Name = PresentationUtility.ValidateString(value, 255);
                                break;
                            case ImportRoomCols.面積:
                                // Numeric fields mostly follow one pattern: parse, pass through
                                // MathTools.GetEffectiveRangeValue with the field's maximum and a
                                // minimum of 0, round with ConvertUtility.RoundUp to the given
                                // digits, and store only a positive result, so zero, negative and
                                // unreadable cells leave the entity field unset. Area alone is
                                // stored as text.
                                number = GetConvertNullableDecimalRoundUp(value, DigitsTwo, MaxRoomArea);
                                if (number != null && number > 0)
                                {
                                    room.AreaExpression = ConvertUtility.ConvertToString(number);
                                }
                                break;
                            case ImportRoomCols.階高:
                                floorHeight = GetConvertNullableDecimalRoundUp(value, DigitsThree, MaxFloorHeight);
                                if (floorHeight != null && floorHeight > 0)
                                {
                                    room.FloorHeight = floorHeight;
                                }
                                break;
                            case ImportRoomCols.天井高:
                                ceilingHeight = GetConvertNullableDecimalRoundUp(value, DigitsThree, MaxCeilingHeight);
                                if (ceilingHeight != null && ceilingHeight > 0)
                                {
                                    room.CeilingHeight = ceilingHeight;
                                }
                                break;
                            case ImportRoomCols.室容積:
                                volume = GetConvertNullableDecimalRoundUp(value, DigitsTwo, MaxRoomVolume);
                                if (volume != null && volume > 0)
                                {
                                    room.Volume = volume;
                                }
                                break;
                            case ImportRoomCols.夏期乾球温度:
                                // Dry-bulb temperatures use a range of -99.9 to 99.9,
                                // GetConvertNullableDecimalRound with one digit, and are stored
                                // without a positivity test, so zero and negative temperatures are
                                // kept.
                                room.IndoorConditionSummerDB = GetConvertNullableDecimalRound(value, DigitsOne, MaxIndoorConditionDB, MinIndoorConditionDB);
                                break;
                            case ImportRoomCols.夏期相対湿度:
                                // Relative humidity is limited to 0–100, rounded to whole numbers
                                // and stored even when zero.
                                room.IndoorConditionSummerRH = GetConvertNullableDecimalRound(value, DigitsZero, MaxIndoorConditionRH);
                                break;
                            case ImportRoomCols.冬期乾球温度:
                                room.IndoorConditionWinterDB = GetConvertNullableDecimalRound(value, DigitsOne, MaxIndoorConditionDB, MinIndoorConditionDB);
                                break;
                            case ImportRoomCols.冬期相対湿度:
                                room.IndoorConditionWinterRH = GetConvertNullableDecimalRound(value, DigitsZero, MaxIndoorConditionRH);
                                break;
                            case ImportRoomCols.消費電力_台:
                                powerPerUnit = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxPowerConsumptionPerUnit);
                                if (powerPerUnit != null && powerPerUnit > 0)
                                {
                                    room.LightingLoadPowerConsumptionPerUnit = powerPerUnit;
                                }
                                break;
                            case ImportRoomCols.台数:
                                // The count passes through the decimal helper with zero digits and
                                // is then turned into an int with ConvertUtility.ToInt.
                                unitCount = ConvertUtility.ToInt(GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxUnitCount));
                                if (unitCount != null && unitCount > 0)
                                {
                                    room.LightingLoadUnitCount = unitCount;
                                }
                                break;
                            case ImportRoomCols.設計照度:
                                illumination = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxStandardIllumination);
                                if (illumination != null && illumination > 0)
                                {
                                    room.LightingLoadStandardIllumination = illumination;
                                }
                                break;
                            case ImportRoomCols.消費電力_平米:
                                powerPerSquareMeter = GetConvertNullableDecimalRoundUp(value, DigitsOne, MaxPowerConsumptionPerSquareMeter);
                                if (powerPerSquareMeter != null && powerPerSquareMeter > 0)
                                {
                                    room.LightingLoadPowerConsumption = powerPerSquareMeter;
                                }
                                break;
                            case ImportRoomCols.照明負荷補正:
                                correctionCoef = GetConvertNullableDecimalRoundUp(value, DigitsTwo, MaxCorrectedIllumination);
                                if (correctionCoef != null && correctionCoef > 0)
                                {
                                    room.LightingLoadcorrectionCoef = correctionCoef;
                                }
                                break;
                            case ImportRoomCols.照明負荷_平米:
                                lightingPerSquareMeter = GetConvertNullableDecimalRoundUp(value, DigitsOne, MaxPowerConsumptionPerSquareMeter);
                                if (lightingPerSquareMeter != null && lightingPerSquareMeter > 0)
                                {
                                    room.LightingLoadPowerConsumptionPerSquareMeter = lightingPerSquareMeter;
                                }
                                break;
                            case ImportRoomCols.照明負荷_室:
                                lightingPerRoom = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxPowerConsumptionPerRoom);
                                if (lightingPerRoom != null && lightingPerRoom > 0)
                                {
                                    room.LightingLoadPowerConsumptionPerRoom = lightingPerRoom;
                                }
                                break;
                            case ImportRoomCols.人員密度:
                                peopleDensity = GetConvertNullableDecimalRoundUp(value, DigitsTwo, MaxPeopleDensity);
                                if (peopleDensity != null && peopleDensity > 0)
                                {
                                    room.HumanLoadPeopleDensity = peopleDensity;
                                }
                                break;
                            case ImportRoomCols.人員:
                                peopleCount = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxPeopleCount);
                                if (peopleCount != null && peopleCount > 0)
                                {
                                    room.HumanLoadPeopleCount = peopleCount;
                                }
                                break;
                            case ImportRoomCols.人体潜熱:
                                humanLH = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxLhSh);
                                if (humanLH != null && humanLH > 0)
                                {
                                    room.HumanLoadLH = humanLH;
                                }
                                break;
                            case ImportRoomCols.人体顕熱:
                                humanSH = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxLhSh);
                                if (humanSH != null && humanSH > 0)
                                {
                                    room.HumanLoadSH = humanSH;
                                }
                                break;
                            case ImportRoomCols.事務機器_消費電力:
                                oaPowerConsumption = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxOAPowerConsumption);
                                if (oaPowerConsumption != null && oaPowerConsumption > 0)
                                {
                                    room.OtherLoadOAPowerConsumption = oaPowerConsumption;
                                }
                                break;
                            case ImportRoomCols.事務機器_負荷率:
                                oaLoadRate = GetConvertNullableDecimalRoundUp(value, DigitsTwo, MaxLoadRate);
                                if (oaLoadRate != null && oaLoadRate > 0)
                                {
                                    room.OtherLoadOALoadRate = oaLoadRate;
                                }
                                break;
                            case ImportRoomCols.大形事務機器_消費電力:
                                largePowerConsumption = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxLargePowerConsumption);
                                if (largePowerConsumption != null && largePowerConsumption > 0)
                                {
                                    room.OtherLoadLargePowerConsumption = largePowerConsumption;
                                }
                                break;
                            case ImportRoomCols.大形事務機器_負荷率:
                                largeLoadRate = GetConvertNullableDecimalRoundUp(value, DigitsTwo, MaxLoadRate);
                                if (largeLoadRate != null && largeLoadRate > 0)
                                {
                                    room.OtherLoadLargeLoadRate = largeLoadRate;
                                }
                                break;
                            case ImportRoomCols.その他_潜熱LH:
                                otherLH = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxOtherLoadLhSh);
                                if (otherLH != null && otherLH > 0)
                                {
                                    room.OtherLoadLH = otherLH;
                                }
                                break;
                            case ImportRoomCols.その他_顕熱SH:
                                otherSH = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxOtherLoadLhSh);
                                if (otherSH != null && otherSH > 0)
                                {
                                    room.OtherLoadSH = otherSH;
                                }
                                break;
                            case ImportRoomCols.一人当たりの外気量:
                                airPerPerson = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxPeopleAirVolume);
                                if (airPerPerson != null && airPerPerson > 0)
                                {
                                    room.OutdoorAirPerPpeople = airPerPerson;
                                }
                                break;
                            case ImportRoomCols.換気回数:
                                ventilationTimes = GetConvertNullableDecimalRoundUp(value, DigitsOne, MaxVentilationCount);
                                if (ventilationTimes != null && ventilationTimes > 0)
                                {
                                    room.OutdoorAirTimes = ventilationTimes;
                                }
                                break;
                            case ImportRoomCols.設計外気量:
                                designAirVolume = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxDesignVentilationVolume);
                                if (designAirVolume != null && designAirVolume > 0)
                                {
                                    // A positive design air volume also switches the room to
                                    // direct input of the outdoor air volume.
                                    room.OutdoorAirDesignIsDirect = true;
                                    room.OutdoorAirDesign = designAirVolume;
                                }
                                break;
                            case ImportRoomCols.夏期全熱交換効率:
                                summerExchangeRate = GetConvertNullableDecimalRoundUp(value, DigitsOne, MaxOutdoorAirRate);
                                if (summerExchangeRate != null && summerExchangeRate > 0)
                                {
                                    room.OutdoorAirSummerRate = summerExchangeRate;
                                }
                                break;
                            case ImportRoomCols.冬期全熱交換効率:
                                winterExchangeRate = GetConvertNullableDecimalRoundUp(value, DigitsOne, MaxOutdoorAirRate);
                                if (winterExchangeRate != null && winterExchangeRate > 0)
                                {
                                    room.OutdoorAirWinterRate = winterExchangeRate;
                                }
                                break;
                            case ImportRoomCols.空調負荷区分:
                                // Text starting with 冷房 selects cooling load only and text
                                // starting with 暖房 heating load only; anything else, blank
                                // included, selects both.
                                if (value.StartsWith("冷房"))
                                {
                                    room.AirconCalcType = AirconCalcType.冷房負荷のみ;
                                }
                                else if (value.StartsWith("暖房"))
                                {
                                    room.AirconCalcType = AirconCalcType.暖房負荷のみ;
                                }
                                else
                                {
                                    room.AirconCalcType = AirconCalcType.冷暖房負荷;
                                }
                                break;
                            case ImportRoomCols.夏期ダクト損失係数:
                                summerMarginCoef = GetConvertNullableDecimalRoundUp(value, DigitsTwo, MaxSHLoadCorrectionCoef);
                                if (summerMarginCoef != null && summerMarginCoef > 0)
                                {
                                    room.SHLoadCorrectionCoefSummarMargin = summerMarginCoef;
                                }
                                break;
                            case ImportRoomCols.夏期間欠運転係数:
                                summerIntermittentCoef = GetConvertNullableDecimalRoundUp(value, DigitsTwo, MaxSHLoadCorrectionCoef);
                                if (summerIntermittentCoef != null && summerIntermittentCoef > 0)
                                {
                                    room.SHLoadCorrectionCoefSummarIntermittent = summerIntermittentCoef;
                                }
                                break;
                            case ImportRoomCols.夏期送風機負荷係数:
                                summerFanCoef = GetConvertNullableDecimalRoundUp(value, DigitsTwo, MaxSHLoadCorrectionCoef);
                                if (summerFanCoef != null && summerFanCoef > 0)
                                {
                                    room.SHLoadCorrectionCoefSummerFun = summerFanCoef;
                                }
                                break;
                            case ImportRoomCols.冬期ダクト損失係数:
                                winterMarginCoef = GetConvertNullableDecimalRoundUp(value, DigitsTwo, MaxSHLoadCorrectionCoef);
                                if (winterMarginCoef != null && winterMarginCoef > 0)
                                {
                                    room.SHLoadCorrectionCoefWinterMargin = winterMarginCoef;
                                }
                                break;
                            case ImportRoomCols.冬期間欠運転係数:
                                winterValue = GetConvertNullableDecimalRoundUp(value, DigitsTwo, MaxSHLoadCorrectionCoef);
                                if (winterValue != null && winterValue > 0)
                                {
                                    room.SHLoadCorrectionCoefWinterIntermittent = winterValue;
                                }
                                break;
                            case ImportRoomCols.天井高暖房設計用屋内温度補正条件:
                                // Text containing 温水 or 蒸気 selects the matching correction; other
                                // text leaves the entity's condition unset.
                                if (value.Contains("温水"))
                                {
                                    room.CeilingTempCorrectionCondition = CeilingTempCorrectionConditionType.温水暖房補正;
                                }
                                else if (value.Contains("蒸気"))
                                {
                                    room.CeilingTempCorrectionCondition = CeilingTempCorrectionConditionType.蒸気暖房補正;
                                }
                                break;
                            case ImportRoomCols.天井高暖房設計用屋内温度補正係数:
                                number = GetConvertNullableDecimalRoundUp(value, DigitsTwo, MaxCeilingTempCorrectionCoefDirect);
                                if (number != null && number > 0)
                                {
                                    room.CeilingTempCorrectionCoefDirectInput = number;
                                }
                                break;
                            case ImportRoomCols.常時空調:
                                // Any non-blank cell that does not exactly equal one of the
                                // AllTimeAircon entries turns the calculation on: "TRUE" and "No"
                                // turn it on, while "false" and "\"なし\"" leave it off. The
                                // comparison is case-sensitive, which is why each spelling appears
                                // in the list with and without quotes.
                                if (!string.IsNullOrWhiteSpace(value) && !IsAllTimeAirConditionMatch(value, this.AllTimeAircon))
                                {
                                    room.AllTimeAirconIsCalc = true;
                                }
                                break;
                            case ImportRoomCols.冬期照明負荷率:
                                // The four winter load rates share one helper call shape: zero
                                // digits, a maximum of 999, and only positive values stored.
                                winterValue = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxWinterInnerLoadRate);
                                if (winterValue != null && winterValue > 0)
                                {
                                    room.WinterInnerLightingLoadRate = winterValue;
                                }
                                break;
                            case ImportRoomCols.冬期人体負荷率:
                                winterValue = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxWinterInnerLoadRate);
                                if (winterValue != null && winterValue > 0)
                                {
                                    room.WinterInnerHumanLoadRate = winterValue;
                                }
                                break;
                            case ImportRoomCols.冬期その他負荷率機器:
                                winterValue = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxWinterInnerLoadRate);
                                if (winterValue != null && winterValue > 0)
                                {
                                    room.WinterInnerOtherLoadAppliance = winterValue;
                                }
                                break;
                            case ImportRoomCols.冬期その他負荷率その他:
                                winterValue = GetConvertNullableDecimalRoundUp(value, DigitsZero, MaxWinterInnerLoadRate);
                                if (winterValue != null && winterValue > 0)
                                {
                                    room.WinterInnerOtherLoadOther = winterValue;
                                }
                                break;
                        }
                    }
                    // One ImportRoomInfo is added per non-blank row, keeping file order.
                    ImportRoomInfo importRoomiInfo = new ImportRoomInfo(room);
                    this.ImportRoomInfoList.Add(importRoomiInfo);
                }
            }
        }

        /// <summary>
        /// 列に対応する室情報項目を取得するメソッド
        /// </summary>
        private ImportRoomCols GetRoomCol(int column)
        {
            // A column beyond the mapping counts as なし.
            if (this.SelectedRoomColList.Count <= column)
            {
                return ImportRoomCols.なし;
            }

            return this.SelectedRoomColList[column];
        }

        /// <summary>
        /// 室内条件のIDを取得する
        /// </summary>
        private int GetIndoorConditionRoomID(decimal? summerDB, decimal? summerRH, decimal? winterDB, decimal? winterRH)
        {
            // Returns the ID of the first indoor-condition master row equal in all four values, or
            // 0 when none matches; UpdateIndoorCondition treats 0 as a custom setting.
            var item = from x in BM.PageData.IndoorData.IndoorConditionItemsSource
                       where x.SummerDB == summerDB &&
                             x.SummerRH == summerRH &&
                             x.WinterDB == winterDB &&
                             x.WinterRH == winterRH
                       select x;

            IndoorConditionDc indoorConditionDc = item.FirstOrDefault();
            if (indoorConditionDc != null)
            {
                return indoorConditionDc.ID;
            }
            return 0;
        }

        /// <summary>
        /// 照明負荷IDを取得する
        /// </summary>
        private int GetLightingLoadRoomID(decimal? standardIllumination)
        {
            // Matches the master table on illumination alone; 0 means no row has that
            // illumination.
            var item = from x in BM.PageData.IndoorData.LightingPowerConsumptionItemsSource
                       where x.StandardIllumination == standardIllumination
                       select x;

            LightingPowerConsumptionDc lightingPowerConsumptionDc = item.FirstOrDefault();
            if (lightingPowerConsumptionDc != null)
            {
                return lightingPowerConsumptionDc.ID;
            }
            return 0;
        }

        /// <summary>
        /// 照明負荷タイプを取得する
        /// </summary>
        private LightingLoadType? GetLightingLoadType(decimal? standardIllumination, decimal? powerConsumption)
        {
            // Finds the master row for the illumination and compares the power with the five
            // lamp-type columns in a fixed order; the first equal column decides the type, and
            // null means no row or no equal value.
            var items = from x in BM.PageData.IndoorData.LightingPowerConsumptionItemsSource
                        where x.StandardIllumination == standardIllumination
                        select x;

            LightingPowerConsumptionDc lightingPowerConsumptionDc = items.FirstOrDefault();

            if (lightingPowerConsumptionDc != null)
            {
                if (powerConsumption == lightingPowerConsumptionDc.FluorescentUnderOpenPowerConsumption)
                {
                    return LightingLoadType.下面開放形;
                }
                if (powerConsumption == lightingPowerConsumptionDc.FluorescentLouverPowerConsumption)
                {
                    return LightingLoadType.ルーバー有;
                }
                if (powerConsumption == lightingPowerConsumptionDc.FluorescentAcrylicCoverPowerConsumption)
                {
                    return LightingLoadType.アクリルカバー有;
                }
                if (powerConsumption == lightingPowerConsumptionDc.LedUnderOpenPowerConsumption)
                {
                    return LightingLoadType.LED下面開放形;
                }
                if (powerConsumption == lightingPowerConsumptionDc.LedLouverPowerConsumption)
                {
                    return LightingLoadType.LEDルーバー有;
                }
            }

            return null;
        }

        /// <summary>
        /// 人体発熱IDを取得する
        /// </summary>
        private int GetHumanLoadRoomID(decimal? density, decimal? count, decimal? lh, decimal? sh)
        {
            // Matches density, count, latent and sensible heat all at once; leaving one of them
            // different from every master row yields 0.
            var item = from x in BM.PageData.IndoorData.HumanCalorificValueItemsSource
                       where x.PeopleDensity == density &&
                             x.PeopleCount == count &&
                             x.LH == lh &&
                             x.SH == sh
                       select x;

            HumanCalorificValueDc humanCalorificValueDc = item.FirstOrDefault();
            if (humanCalorificValueDc != null)
            {
                return humanCalorificValueDc.ID;
            }
            return 0;
        }

        /// <summary>
        /// その他発熱のIDを取得する
        /// </summary>
        private int GetOtheLoadRoomID(decimal? powerConsumption)
        {
            // Matches office equipment power alone; 0 means no master row has that value.
            var item = from x in BM.PageData.IndoorData.OfficeMachinePowerConsumptionItemsSource
                       where x.PowerConsumption == powerConsumption
                       select x;

            OfficeMachinePowerConsumptionDc officeMachinePowerConsumptionDc = item.FirstOrDefault();
            if (officeMachinePowerConsumptionDc != null)
            {
                return officeMachinePowerConsumptionDc.ID;
            }
            return 0;
        }

        /// <summary>
        ///  条件のいずれかと一致するか
        /// </summary>
        /// <param name="value"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        private bool IsAllTimeAirConditionMatch(string value, params string[] values)
        {
            // String == compares ordinally, so full-width and half-width forms and different
            // letter cases count as different values.
            return values.Any(item => item == value);
        }

        /// <summary>
        /// 文字列をdecimal(null許容)に変換し、範囲内に収めて指定の桁数で丸める処理
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digits"></param>
        /// <param name="maxValue"></param>
        /// <param name="minValue"></param>
        /// <returns></returns>
        private decimal? GetConvertNullableDecimalRoundUp(string value, int digits, double maxValue, double minValue = 0)
        {
            // 最大値・最小値の範囲内に収める
            return ConvertUtility.RoundUp(MathTools.GetEffectiveRangeValue(ConvertUtility.ToNullableDecimal(value), maxValue, minValue), digits);
        }

        /// <summary>
        /// 文字列をdecimal(null許容)に変換し、丸める
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private decimal? GetConvertNullableDecimalRound(string value, int digits, double maxValue, double minValue = 0)
        {
            // Unlike the RoundUp variant, this one rounds with Math.Round on a double.
            decimal? result = ConvertUtility.ToNullableDecimal(value);

            // 最大値・最小値の範囲内に収める
            result = MathTools.GetEffectiveRangeValue(result, maxValue, minValue);

            if (result != null)
            {
                // Math.Round(double, int) rounds midpoints to even, so 22.25 with one digit
                // becomes 22.2, not 22.3.
                return ConvertUtility.ToNullableDecimal(Math.Round(ConvertUtility.ToDouble(result), digits));
            }

            return result;
        }

        /// <summary>
        /// 文字列をint(null許容)に変換し、丸める
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int? GetConvertNullableIntRound(string value, int digits, double maxValue, double minValue = 0)
        {
            int? result = ConvertUtility.ToNullableInt(value);

            // 最大値・最小値の範囲内に収める
            result = MathTools.GetEffectiveRangeValue(result, maxValue, minValue);

            if (result != null)
            {
                return ConvertUtility.ToNullableInt(Math.Round(ConvertUtility.ToDouble(result), digits));
            }

            return result;
        }

        /// <summary>
        /// 室情報を更新する
        /// </summary>
        private void UpdateRoom()
        {
            // The page's room list is edited in place; the grids are bound to this same list.
            List<RoomDc> roomItemsSources = BM.PageData.RoomRegist.Room.RoomItemSource;

            // GetMatchRooms decides for every imported room whether it overwrites existing rooms
            // or is added.
            var (existRooms, noneRooms) = GetMatchRooms(this.ImportRoomInfoList, roomItemsSources, this.SelectedImportTeams);

            foreach (var overwriteRoom in existRooms)
            {
                // 上書き処理
                RoomDc room = roomItemsSources.FirstOrDefault(x => x.ID == overwriteRoom.Room.ID);
                if (room != null)
                {
                    // 室情報
                    UpdateRoomInfo(overwriteRoom, room);
                    // 室内条件
                    UpdateIndoorCondition(overwriteRoom, room);
                    // 計算条件
                    UpdateCalcCondition(overwriteRoom, room);
                }
            }

            if (noneRooms.Any())
            {
                // 追加処理
                RoomRegistPage roomRegistPage = WM.Pages.OfType<RoomRegistPage>().FirstOrDefault();
                // Additions need the room registration page and both of its grids; returning early
                // here also skips the outdoor-air recalculation at the end, although overwrites
                // have already been applied.
                if (roomRegistPage == null)
                {
                    return;
                }
                string flexGridName = Constant.C1FlexGridName(InvalidateGrid.室一覧_シート);
                C1FlexGrid flexGrid = PresentationUtility.GetFlexGridControl(roomRegistPage, flexGridName).FirstOrDefault();
                if (flexGrid == null)
                {
                    return;
                }

                ICollectionView collectionView = flexGrid.CollectionView;

                // 追加行
                string flexGridNameScope = Constant.C1FlexGridName(InvalidateGrid.室一覧_構造体);
                C1FlexGrid roomScopeFlexGrid = PresentationUtility.GetFlexGridControl(roomRegistPage, flexGridNameScope).FirstOrDefault();
                if (roomScopeFlexGrid == null)
                {
                    return;
                }

                // This is only a warning; the insertion loop itself stops once MaxRoomCount rooms
                // exist.
                if ((roomItemsSources.Count + noneRooms.Count()) > Constant.MaxRoomCount)
                {
                    MessageBox.Show("最大登録数(5000室)を超えるため、5000行までインポートします。", "諸元CSV・TSVファイルのインポート", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                IEditableCollectionView ecv = flexGrid.CollectionView as IEditableCollectionView;
                if (ecv == null)
                {
                    return;
                }

                if (ecv.IsEditingItem)
                {
                    // A pending grid edit is committed before the underlying list is changed.
                    ecv.CommitEdit();
                }

                // Sorting is cleared so that inserting by index puts rows where the list order
                // says.
                collectionView.SortDescriptions.Clear();
                // Entries with ID 0, which are not counted as rooms anywhere below, are removed so
                // the list holds only existing rooms before padding is rebuilt.
                roomItemsSources.RemoveAll(x => x.ID == 0);

                // Index of the last existing room; new rooms are inserted one after another right
                // behind it.
                int maxAddRow = roomItemsSources.Count - 1; // 最後の行
                int sortIndex = roomItemsSources.Count; // 並び順
                // Starts beyond all existing and new rooms so the blank rows added next sort after
                // them: with 10 rooms and 3 new ones it starts at 13 and the blanks get 14, 15 and
                // so on.
                int addRow = roomItemsSources.Count + noneRooms.Count();
                int setRows = Constant.DefaultRoomRowCount;

                // Blank padding fills the list up to DefaultRoomRowCount rows; once existing rooms
                // already reach that, a single extra blank row is added, and the total never
                // exceeds MaxRoomCount.
                if (roomItemsSources.Count >= Constant.DefaultRoomRowCount )
                {
                    setRows = roomItemsSources.Count + DigitsOne;
                }
                if (setRows >  Constant.MaxRoomCount)
                {
                    setRows = Constant.MaxRoomCount;
                }

                for (int i = roomItemsSources.Count; i < setRows; i++)
                {
                    // Each blank row gets MaxRoomStructureCount structure entries.
                    roomItemsSources.Add(new RoomDc { SortIndex = ++addRow });
                    for (int structureIndex = 0; structureIndex < Constant.MaxRoomStructureCount; structureIndex++)
                    {
                        roomItemsSources[i].StructureItemsSource.Add(new StructureDc(roomItemsSources[i].ID));
                    }
                }

                foreach (var importRoomInfo in noneRooms)
                {
                    // Stops adding once the number of rooms with a positive ID reaches
                    // MaxRoomCount.
                    if (roomItemsSources.Count(x => x.ID > 0) == Constant.MaxRoomCount)
                    {
                        break;
                    }

                    // Continues the sort order right after the existing rooms.
                    RoomDc newroom = new RoomDc { SortIndex = ++sortIndex };
                    this.BM.PageData.RoomRegist.Room.SelectedIndex = 0;

                    // 室情報
                    UpdateRoomInfo(importRoomInfo, newroom);
                    // 室内条件
                    UpdateIndoorCondition(importRoomInfo, newroom);
                    // 計算条件
                    UpdateCalcCondition(importRoomInfo, newroom);

                    // Tops up the new room's structure entries to MaxRoomStructureCount.
                    for (int structureIndex = newroom.StructureItemsSource.Count; structureIndex < Constant.MaxRoomStructureCount; structureIndex++)
                    {
                        newroom.StructureItemsSource.Add(new StructureDc(newroom.ID));
                    }

                    // The list and the grid rows are changed at the same index so they stay
                    // aligned.
                    maxAddRow = maxAddRow + DigitsOne;
                    roomItemsSources.Insert(maxAddRow, newroom);
                    flexGrid.Rows.Insert(maxAddRow, new BoundRow(newroom));

                    // 空行を削除して行数を保つ
                    if (roomItemsSources.Count(x => x.ID > 0) < Constant.DefaultRoomRowCount)
                    {
                        ((System.Collections.IList)flexGrid.ItemsSource).RemoveAt(Constant.DefaultRoomRowCount);
                        flexGrid.Rows.RemoveAt(Constant.DefaultRoomRowCount);
                    }
                    else
                    {
                        if (maxAddRow + DigitsOne == Constant.MaxRoomCount)
                        {
                            ((System.Collections.IList)flexGrid.ItemsSource).RemoveAt(Constant.MaxRoomCount);
                            flexGrid.Rows.RemoveAt(Constant.MaxRoomCount);
                        }
                    }
                }
                // 並び順を再設定(ここで指定しないと、既存行の編集で順序が入れ替わる)
                RoomListDc.SetViewOrder(roomItemsSources.Where(x => x.ID > 0), false);
                // Sorting by SortIndex is applied and then cleared again when the list is shown in
                // registration order, where the list's own order is used.
                collectionView.SortDescriptions.Add(new SortDescription("SortIndex", ListSortDirection.Ascending));
                if (RoomListDc.SortKind == SortType.登録順)
                {
                    collectionView.SortDescriptions.Clear();
                }
            }

            // 外気計算を再処理しておく
            RoomListDc.RecalcOutdoorAir();
            // Signals that page data changed so views bound to it refresh.
            this.WM.IsViewPageDataContextChanged = true;
        }

        /// <summary>
        /// アプリに登録されている室データと、室場所が一致するものを抽出する
        /// </summary>
        /// <param name="ImportRooms"></param>
        /// <param name="roomItemsSources"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static (List<ImportRoomInfo> existRooms, List<ImportRoomInfo> noneRooms) GetMatchRooms(List<ImportRoomInfo> ImportRooms, List<RoomDc> roomItemsSources, TextDataImportPreset.ImportTeams condition)
        {
            // Static and free of instance state; the caller supplies the rooms, the existing list
            // and the rule.
            List<ImportRoomInfo> existRooms = new();
            List<ImportRoomInfo> noneRooms = new();

            switch (condition)
            {
                // Add-all never compares with existing rooms, whatever columns are mapped.
                case TextDataImportPreset.ImportTeams.すべて追加:
                    // 「新規」はどの列が存在してもデータ追加しかしない
                    noneRooms.AddRange(ImportRooms);
                    return (existRooms, noneRooms);
            }

            // Only existing rooms with a positive ID can be overwritten; null entries and blank
            // rows are skipped.
            var workRooms = roomItemsSources.Where(x => x != null && x.ID > 0).ToList();

            foreach (var imp in ImportRooms)
            {
                // Comparison is plain string equality on the entity values; imported text went
                // through ValidateString, existing values are compared as stored.
                var isMatch = workRooms.Where(x =>
                {
                    switch (condition)
                    {
                        // 階・室番号・室名がすべて一致
                        case TextDataImportPreset.ImportTeams.階_番号_室名_上書き:
                            return imp.Room.FloorName == x.FloorName
                                  && imp.Room.Number == x.Number
                                  && imp.Room.Name == x.Name;

                        // 階・室番号が一致
                        case TextDataImportPreset.ImportTeams.階_番号_上書き:
                            return imp.Room.FloorName == x.FloorName
                                  && imp.Room.Number == x.Number;

                        // 階・室名が一致
                        case TextDataImportPreset.ImportTeams.階_室名_上書き:
                            return imp.Room.FloorName == x.FloorName
                                 && imp.Room.Name == x.Name;
                        default:
                            return false;
                    }
                });

                // An imported row that matches no existing room is added as new.
                if (!isMatch.Any())
                {
                    // 新規追加の場合
                    noneRooms.Add(imp);
                }
                else
                {
                    // 上書きの場合
                    foreach (var item in isMatch)
                    {
                        ImportRoomInfo importRoomInfo = new ImportRoomInfo();
                        // A copy made by ReflectionUtility.CopyInstance is used so each overwrite
                        // can carry its own ID without changing the imported record.
                        importRoomInfo.Room = ReflectionUtility.CopyInstance<Belnedex.Brarerex.AcLoad7.Model.Entity.Room>(imp.Room, true);
                        importRoomInfo.Room.ID = item.ID;
                        existRooms.Add(importRoomInfo);
                    }
                }
            }

            return (existRooms, noneRooms);
        }

        /// <summary>
        /// 室情報を更新する
        /// </summary>
        /// <param name="importRoomiInfo"></param>
        /// <param name="room"></param>
        private void UpdateRoomInfo(ImportRoomInfo importRoomiInfo, RoomDc room)
        {
            // Each field is copied only when its column is mapped, so unmapped columns keep the
            // existing room's values; a mapped but blank or rejected cell copies whatever the
            // entity holds, including an unset value.
            if (IsExistImportRoomCols(ImportRoomCols.室名))
            {
                room.Name = importRoomiInfo.Room.Name;
            }

            // Copied only when a column is mapped to it.
            if (IsExistImportRoomCols(ImportRoomCols.室番号))
            {
                room.Number = importRoomiInfo.Room.Number;
            }

            if (IsExistImportRoomCols(ImportRoomCols.階))
            {
                room.FloorName = importRoomiInfo.Room.FloorName;
            }

            if (IsExistImportRoomCols(ImportRoomCols.面積))
            {
                room.AreaExpression = importRoomiInfo.Room.AreaExpression;
            }

            if (IsExistImportRoomCols(ImportRoomCols.階高))
            {
                room.FloorHeight = importRoomiInfo.Room.FloorHeight;
            }

            if (IsExistImportRoomCols(ImportRoomCols.天井高))
            {
                room.CeilingHeight = importRoomiInfo.Room.CeilingHeight;
            }

            if (IsExistImportRoomCols(ImportRoomCols.室容積))
            {
                room.Volume = importRoomiInfo.Room.Volume;
            }
        }

        /// <summary>
        /// 室内条件を更新する
        /// </summary>
        /// <param name="importRoomiInfo"></param>
        /// <param name="room"></param>
        private void UpdateIndoorCondition(ImportRoomInfo importRoomiInfo, RoomDc room)
        {
            // =============================
            // 室内条件の項目がひとつでもあったら、マスタから引き当てる
            // =============================

            bool isUpdate = false;

            // Any mapped indoor-condition column triggers the master lookup below, which uses the
            // room's merged values, imported and existing together.
            if (IsExistImportRoomCols(ImportRoomCols.夏期乾球温度))
            {
                isUpdate = true;
                room.IndoorConditionSummerDB = importRoomiInfo.Room.IndoorConditionSummerDB;
            }

            if (IsExistImportRoomCols(ImportRoomCols.夏期相対湿度))
            {
                isUpdate = true;
                room.IndoorConditionSummerRH = importRoomiInfo.Room.IndoorConditionSummerRH;
            }

            if (IsExistImportRoomCols(ImportRoomCols.冬期乾球温度))
            {
                isUpdate = true;
                room.IndoorConditionWinterDB = importRoomiInfo.Room.IndoorConditionWinterDB;
            }

            if (IsExistImportRoomCols(ImportRoomCols.冬期相対湿度))
            {
                isUpdate = true;
                room.IndoorConditionWinterRH = importRoomiInfo.Room.IndoorConditionWinterRH;
            }

            if(isUpdate)
            {
                // 「0」はカスタムマスタ選択とみなす
                room.IndoorConditionRoomID = this.GetIndoorConditionRoomID(room.IndoorConditionSummerDB, room.IndoorConditionSummerRH, room.IndoorConditionWinterDB, room.IndoorConditionWinterRH);
            }

            // =============================
            // 照明消費電力の初期化
            // =============================
            if (importRoomiInfo.Room.LightingLoadPowerConsumptionPerUnit != null
                && importRoomiInfo.Room.LightingLoadUnitCount != null)
            {
                // Having both per-unit power and unit count switches the room to
                // Constant.RoomLightShohi; this is set first so the illumination handling below
                // cannot reset it.
                room.LightingLoadRoomID = Constant.RoomLightShohi;
            }
            
            if (IsExistImportRoomCols(ImportRoomCols.消費電力_台))
            {
                room.LightingLoadPowerConsumptionPerUnit = importRoomiInfo.Room.LightingLoadPowerConsumptionPerUnit;
            }

            if (IsExistImportRoomCols(ImportRoomCols.台数))
            {
                room.LightingLoadUnitCount = importRoomiInfo.Room.LightingLoadUnitCount;
            }

            if (IsExistImportRoomCols(ImportRoomCols.設計照度))
            {
                decimal? illumination = importRoomiInfo.Room.LightingLoadStandardIllumination;
                int roomid = GetLightingLoadRoomID(illumination);

                // An illumination absent from the master clears the ID to 0 unless the per-unit
                // method was chosen above.
                if (roomid == 0)
                {
                    // 標準照度が異常値の場合
                    if (room.LightingLoadRoomID != Constant.RoomLightShohi)
                    {
                        room.LightingLoadRoomID = roomid;
                    }
                }
                else
                {
                    // 正常な値の場合
                    room.LightingLoadRoomID = roomid;
                    // A known illumination sets both the standard and corrected illumination to
                    // the imported value.
                    room.LightingLoadStandardIllumination = illumination;
                    room.LightingLoadCorrectedIllumination = illumination;
                }
            }

            if (IsExistImportRoomCols(ImportRoomCols.消費電力_平米))
            {
                room.LightingLoadPowerConsumption = importRoomiInfo.Room.LightingLoadPowerConsumption;
            }

            // The lamp type is derived only when the room has both an illumination and a power per
            // square metre after merging.
            bool existLightingValues = room.LightingLoadStandardIllumination != null && room.LightingLoadPowerConsumption != null;

            if (existLightingValues)
            {
                room.LightingLoadType = GetLightingLoadType(room.LightingLoadStandardIllumination, room.LightingLoadPowerConsumption);
            }

            // Without a derivable lamp type the ID falls back to 0, the custom setting, unless the
            // per-unit method is in use.
            if (!(existLightingValues && room.LightingLoadType != null) && room.LightingLoadRoomID != Constant.RoomLightShohi)
            {
                room.LightingLoadRoomID = 0;
            }

            if (room.LightingLoadRoomID == 0)
            {
                // A custom setting clears the per-room consumption first; a mapped per-room value
                // below can set it again.
                room.PowerConsumptionPerRoom = null;
            }

            if (IsExistImportRoomCols(ImportRoomCols.照明負荷補正))
            {
                room.LightingLoadcorrectionCoef = importRoomiInfo.Room.LightingLoadcorrectionCoef;
            }

            // Explicit per-square-metre and per-room values are copied only when present, so a
            // blank cell keeps the room's current value.
            if (IsExistImportRoomCols(ImportRoomCols.照明負荷_平米)
                && importRoomiInfo.Room.LightingLoadPowerConsumptionPerSquareMeter != null)
            {
                room.PowerConsumptionPerSquareMeter = importRoomiInfo.Room.LightingLoadPowerConsumptionPerSquareMeter;
            }

            if (IsExistImportRoomCols(ImportRoomCols.照明負荷_室)
                && importRoomiInfo.Room.LightingLoadPowerConsumptionPerRoom != null)
            {
                room.PowerConsumptionPerRoom = importRoomiInfo.Room.LightingLoadPowerConsumptionPerRoom;
            }

            // 個別カスタムを指定していない場合は、消費電力に補正係数を掛けた値を反映する
            if (room.LightingLoadRoomID == 0
                && importRoomiInfo.Room.LightingLoadPowerConsumption != null
                && importRoomiInfo.Room.LightingLoadcorrectionCoef != null
                && importRoomiInfo.Room.LightingLoadPowerConsumptionPerSquareMeter == null
                && importRoomiInfo.Room.LightingLoadPowerConsumptionPerRoom == null)
            {
                // With a custom setting and no explicit per-square-metre or per-room value, the
                // value is power times coefficient passed to RoundUp with one digit: a power of
                // 12.5 and a coefficient of 1.2 give 15.0.
                room.PowerConsumptionPerSquareMeter =
                    ConvertUtility.RoundUp(
                        importRoomiInfo.Room.LightingLoadPowerConsumption
                        * importRoomiInfo.Room.LightingLoadcorrectionCoef
                        , DigitsOne);
            }

            // =============================
            // 人体発熱の初期化
            // =============================
            isUpdate = false;

            // Any mapped human-load column triggers the master lookup below on the merged values.
            if (IsExistImportRoomCols(ImportRoomCols.人員密度))
            {
                isUpdate = true;
                room.HumanLoadPeopleDensity = importRoomiInfo.Room.HumanLoadPeopleDensity;
            }

            if (IsExistImportRoomCols(ImportRoomCols.人員))
            {
                isUpdate = true;
                room.HumanLoadPeopleCount = importRoomiInfo.Room.HumanLoadPeopleCount;

                if (importRoomiInfo.Room.HumanLoadPeopleCount != null)
                {
                    // An imported headcount replaces density, so the two are not both set.
                    room.HumanLoadPeopleDensity = null;
                }
            }

            if ( IsExistImportRoomCols(ImportRoomCols.人体潜熱))
            {
                isUpdate = true;
                room.HumanLoadLH = importRoomiInfo.Room.HumanLoadLH;
            }

            if (IsExistImportRoomCols(ImportRoomCols.人体顕熱))
            {
                isUpdate = true;
                room.HumanLoadSH = importRoomiInfo.Room.HumanLoadSH;
            }
            if(isUpdate)
            {
                room.HumanLoadRoomID = this.GetHumanLoadRoomID(room.HumanLoadPeopleDensity, room.HumanLoadPeopleCount, room.HumanLoadLH, room.HumanLoadSH);
            }

            // =============================
            // その他発熱の初期化
            // =============================
            if (IsExistImportRoomCols(ImportRoomCols.事務機器_消費電力))
            {
                // The master ID is looked up from the imported office equipment power before the
                // power itself is copied.
                room.OtherLoadRoomID = this.GetOtheLoadRoomID(importRoomiInfo.Room.OtherLoadOAPowerConsumption);
                room.OtherLoadOAPowerConsumption = importRoomiInfo.Room.OtherLoadOAPowerConsumption;
            }

            if (IsExistImportRoomCols(ImportRoomCols.事務機器_負荷率))
            {
                room.OtherLoadOALoadRate = importRoomiInfo.Room.OtherLoadOALoadRate;
            }

            if (IsExistImportRoomCols(ImportRoomCols.大形事務機器_消費電力))
            {
                room.OtherLoadLargePowerConsumption = importRoomiInfo.Room.OtherLoadLargePowerConsumption;
            }

            if (IsExistImportRoomCols(ImportRoomCols.大形事務機器_負荷率))
            {
                room.OtherLoadLargeLoadRate = importRoomiInfo.Room.OtherLoadLargeLoadRate;
            }

            if (IsExistImportRoomCols(ImportRoomCols.その他_潜熱LH))
            {
                room.OtherLoadLH = importRoomiInfo.Room.OtherLoadLH;
            }

            if (IsExistImportRoomCols(ImportRoomCols.その他_顕熱SH))
            {
                room.OtherLoadSH = importRoomiInfo.Room.OtherLoadSH;
            }

            // =============================
            // 外気負荷の初期化
            // =============================
            if (IsExistImportRoomCols(ImportRoomCols.一人当たりの外気量))
            {
                room.OutdoorAirPerPpeople = importRoomiInfo.Room.OutdoorAirPerPpeople;
            }

            // Copied only when a column is mapped to it.
            if (IsExistImportRoomCols(ImportRoomCols.換気回数))
            {
                room.OutdoorAirTimes = importRoomiInfo.Room.OutdoorAirTimes;
            }

            if (IsExistImportRoomCols(ImportRoomCols.設計外気量))
            {
                room.OutdoorAirDesignIsDirect = importRoomiInfo.Room.OutdoorAirDesignIsDirect;
                room.OutdoorAirDesign = importRoomiInfo.Room.OutdoorAirDesign;
            }

            // Runs for every room: a non-null exchange rate in either season turns the outdoor air
            // calculation on with a passing rate of 100, and otherwise it is switched off and the
            // rate cleared, even when neither column is mapped.
            bool existOutdorType = false;
            if (IsExistImportRoomCols(ImportRoomCols.夏期全熱交換効率))
            {
                room.OutdoorAirSummerRate = importRoomiInfo.Room.OutdoorAirSummerRate;
                if (room.OutdoorAirSummerRate != null)
                {
                    existOutdorType = true;
                }
            }

            if (IsExistImportRoomCols(ImportRoomCols.冬期全熱交換効率))
            {
                room.OutdoorAirWinterRate = importRoomiInfo.Room.OutdoorAirWinterRate;
                if (room.OutdoorAirWinterRate != null)
                {
                    existOutdorType = true;
                }
            }

            // 外気負荷発生形態と通過風量率を設定する
            if(existOutdorType)
            {
                room.OutdoorAirIsCalc = true;
                room.OutdoorAirPassingRate = 100;
            }
            else
            {
                room.OutdoorAirIsCalc = false;
                room.OutdoorAirPassingRate = null;
            }
        }

        /// <summary>
        /// 計算条件を更新する
        /// </summary>
        /// <param name="importRoomiInfo"></param>
        /// <param name="room"></param>
        private void UpdateCalcCondition(ImportRoomInfo importRoomiInfo, RoomDc room)
        {
            // A coefficient of 1 is treated as the neutral value that does not call for direct
            // input.
            int ceilingTempCorrectionCoefDirectInput = 1;

            if (IsExistImportRoomCols(ImportRoomCols.空調負荷区分))
            {
                room.AirconCalcType = importRoomiInfo.Room.AirconCalcType;
            }

            if (IsExistImportRoomCols(ImportRoomCols.夏期ダクト損失係数))
            {
                room.SHLoadCorrectionCoefSummarMargin = importRoomiInfo.Room.SHLoadCorrectionCoefSummarMargin;
            }

            if (IsExistImportRoomCols(ImportRoomCols.夏期間欠運転係数))
            {
                room.SHLoadCorrectionCoefSummarIntermittent = importRoomiInfo.Room.SHLoadCorrectionCoefSummarIntermittent;
            }

            if (IsExistImportRoomCols(ImportRoomCols.夏期送風機負荷係数))
            {
                room.SHLoadCorrectionCoefSummerFun = importRoomiInfo.Room.SHLoadCorrectionCoefSummerFun;
            }

            if (IsExistImportRoomCols(ImportRoomCols.冬期ダクト損失係数))
            {
                room.SHLoadCorrectionCoefWinterMargin = importRoomiInfo.Room.SHLoadCorrectionCoefWinterMargin;
            }

            if (IsExistImportRoomCols(ImportRoomCols.冬期間欠運転係数))
            {
                room.SHLoadCorrectionCoefWinterIntermittent = importRoomiInfo.Room.SHLoadCorrectionCoefWinterIntermittent;
            }

            // =============================
            // 天井補正温度差の初期化
            // =============================
            if (IsExistImportRoomCols(ImportRoomCols.天井高暖房設計用屋内温度補正条件))
            {
                room.CeilingTempCorrectionCondition = importRoomiInfo.Room.CeilingTempCorrectionCondition;
            }

            if (IsExistImportRoomCols(ImportRoomCols.天井高暖房設計用屋内温度補正係数))
            {
                room.CeilingTempCorrectionCoefDirectInput = importRoomiInfo.Room.CeilingTempCorrectionCoefDirectInput;

                // A coefficient that is not null, 0 or 1 switches a room set to no correction into
                // direct-input mode, so 1.15 selects direct input while 1 leaves the condition as
                // it is.
                if (room.CeilingTempCorrectionCondition == CeilingTempCorrectionConditionType.補正しない
                    && room.CeilingTempCorrectionCoefDirectInput != null
                    && room.CeilingTempCorrectionCoefDirectInput != 0
                    && room.CeilingTempCorrectionCoefDirectInput != ceilingTempCorrectionCoefDirectInput)
                {
                    room.CeilingTempCorrectionCondition = CeilingTempCorrectionConditionType.補正値直接入力;
                }
            }

            // =============================
            // 無日射時空調条件の初期化
            // =============================
            room.AllTimeAirconIsCalc = importRoomiInfo.Room.AllTimeAirconIsCalc;

            // =============================
            // 冬期の室内負荷率の初期化
            // =============================
            if (importRoomiInfo.Room.WinterInnerLightingLoadRate != null
                || importRoomiInfo.Room.WinterInnerHumanLoadRate != null
                || importRoomiInfo.Room.WinterInnerOtherLoadAppliance != null
                || importRoomiInfo.Room.WinterInnerOtherLoadOther != null)
            {
                // The winter load flag and the four rates below are set for every room, mapped or
                // not, so a room ends up with its winter rates cleared and the flag off when none
                // of the four columns has a value.
                room.WinterInnerIsCalc = true;
            }
            else
            {
                room.WinterInnerIsCalc = false;
            }

            room.WinterInnerLightingLoadRate = importRoomiInfo.Room.WinterInnerLightingLoadRate;
            room.WinterInnerHumanLoadRate = importRoomiInfo.Room.WinterInnerHumanLoadRate;
            room.WinterInnerOtherLoadAppliance = importRoomiInfo.Room.WinterInnerOtherLoadAppliance;
            room.WinterInnerOtherLoadOther = importRoomiInfo.Room.WinterInnerOtherLoadOther;
        }

        /// <summary>
        /// 取込項目が存在するか
        /// </summary>
        /// <param name="importRoomCols"></param>
        /// <returns></returns>
        public bool IsExistImportRoomCols(ImportRoomCols importRoomCols)
        {
            // A linear scan of the current mapping; the import is driven by which items are
            // mapped, not by the values present.
            return this.SelectedRoomColList.Any(item => item == importRoomCols);
        }
        #endregion

        #region クラス
        /// <summary>
        /// One preview row: the caption row at index 0 holds mapped item names, and the rows after
        /// it hold raw cell text.
        /// </summary>
        public class Room
        {
            /// <summary>
            /// ReadFile fills every row to the same number of cells.
            /// </summary>
            public List<string> Values { get; set; } = new List<string>();
        }
        #endregion
    }
}
