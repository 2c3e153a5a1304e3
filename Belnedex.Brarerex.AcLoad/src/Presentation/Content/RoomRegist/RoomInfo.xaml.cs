/*
 * Drives a room-list grid and holds shared room-numbering state. RoomInfo sets up the grid's
 * two-line column headers, the rule deciding which cells can be edited, and the Enter-key
 * behaviour on the last column. RoomRegist keeps static counters that hand out room and
 * room-structure IDs, and its constructor resets both counters. ViewItemDc takes its display name
 * from its item type rather than storing one.
 */
using C1.WPF.FlexGrid;
using Belnedex.CommonEntity;
using Belnedex.ExBook.AS;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Dto;
using Belnedex.Brarerex.AcLoad6.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist
{
    /// <summary>
    /// RoomInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class RoomInfo : ContentUserControl, IComponentConnector
    {
        #region InitializeComponent
        /// <summary>
        /// Chains to the other constructor with a null window manager. InitializeComponent and Init
        /// run here only inside the designer; at runtime this constructor calls neither.
        /// </summary>
        public RoomInfo()
            : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }
        #endregion
        /// <summary>
        /// One logger per class, taken from the declaring type through reflection.
        /// </summary>
        log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);
        public RoomInfo(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        /// <summary>
        /// Builds the headers and read-only rules, then attaches the key handler. Each call to Init
        /// adds one more PreviewKeyDown subscription.
        /// </summary>
        public override void Init()
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog(""));

            base.Init();

            makeHeader();

            c1grdRoomInfo.PreviewKeyDown += C1grdRoomInfo_PreviewKeyDown;

            logger.Info(AlriDex.Common.LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// Acts only on a plain Enter pressed in the last column. It sends Tab twice and then Home,
        /// and marks the key handled so the grid does not also process Enter. Other keys, modifier
        /// combinations and other columns fall through untouched.
        /// </summary>
        private void C1grdRoomInfo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var grid = sender as C1FlexGrid;
            if (grid == null) return;

            //最終列のエンター
            if (grid.Selection.Column != grid.Columns.Count - 1) return;

            if (Keyboard.Modifiers == ModifierKeys.None && e.Key == Key.Return)
            {
                PresentationUtility.SendKey(Key.Tab);
                PresentationUtility.SendKey(Key.Tab);
                PresentationUtility.SendKey(Key.Home);
                e.Handled = true;
                return;
            }
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
            // コンテキストに対する紐付けは必要ない
        }
        /// <summary>
        /// Member order matches the grid column indices 0 to 8 set in makeHeader. IsReadOnlyCell
        /// casts these members to compare with column indices, so reordering them shifts both the
        /// header text and the edit rules.
        /// </summary>
        public enum ColItem
        {
            階      ,
            室番号    ,
            室名     ,
            床面積式   ,
            床面積    ,
            階高     ,
            天井高    ,
            室容積    ,
            室数
        }
        private void makeHeader()
        {
            var header = c1grdRoomInfo.ColumnHeaders;
            var row = 0;

            // Doubles the row height so that headers with a unit line below the name fit.
            header.Rows[row].Height = header.Rows[row].ActualHeight * 2;
            var i = 0;
            header[row, i++] = ColItem.階.ToString();
            header[row, i++] = ColItem.室番号.ToString();
            header[row, i++] = ColItem.室名.ToString();
            header[row, i++] = ColItem.床面積式.ToString() + Environment.NewLine + "[m²]";
            header[row, i++] = ColItem.床面積.ToString() + Environment.NewLine + "[m²]";
            header[row, i++] = ColItem.階高.ToString() + Environment.NewLine + "[m]";
            header[row, i++] = ColItem.天井高.ToString() + Environment.NewLine + "[m]";
            header[row, i++] = ColItem.室容積.ToString() + Environment.NewLine + "[m³]";
            header[row, i++] = ColItem.室数.ToString();

            var exGrid = new C1FlexGridEx(this.c1grdRoomInfo);
            var grid = this.c1grdRoomInfo;
            // A row without a RoomDc is read-only. If the room name is blank, only columns 0 to 2
            // (階, 室番号, 室名) are editable. Otherwise 床面積 is always read-only, 階高 and 天井高 lock while
            // DataManagementSys.IsInputLock is set, and the rest stay editable. For example, a
            // blank name with cIdx 3 returns true.
            exGrid.IsReadOnlyCell = (rIdx, cIdx) =>
            {
                var r = grid.Rows[rIdx].DataItem as RoomDc;
                if (r == null) return true;

                if (string.IsNullOrWhiteSpace(r.Name))
                {
                    if (cIdx <= (int)ColItem.室名) return false;
                    return true;
                }

                switch (cIdx)
                {
                    case (int)ColItem.床面積:
                        return true;

                    case (int)ColItem.階高:
                    case (int)ColItem.天井高:
                        {
                            if (DataManagementSys.IsInputLock) return true;
                            return false;
                        }
                }
                return false;
            };
            // Runs after the predicate is assigned, so the wrapper has it when initialising.
            exGrid.Initialize();
        }
    }

    /// <summary>
    /// RoomRegist
    /// </summary>
    public class RoomRegist
    {
        /// <summary>
        /// The counters are static, so creating any RoomRegist restarts numbering for every
        /// instance.
        /// </summary>
        public RoomRegist()
        {
            ClearRoomID();
            ClearRoomStructureID();
        }

        [DataMember]
        public List<ViewItemDc> ViewItemItemSource { get; set; } = new List<ViewItemDc>();

        [DataMember]
        public RoomListDc Room { get; set; } = new RoomListDc();

        /// <summary>
        /// 室IDを初期化する
        /// </summary>
        public static void ClearRoomID()
        {
            MaxRoomID = 0;
        }

        /// <summary>
        /// Increments before returning. After ClearRoomID the calls yield 1, then 2, and so on.
        /// </summary>
        public static int GetNewRoomID()
        {
            MaxRoomID++;

            return MaxRoomID;
        }

        /// <summary>
        /// 室構造IDを初期化する
        /// </summary>
        public static void ClearRoomStructureID()
        {
            MaxRoomStructureID = 0;
        }

        public static int GetNewRoomStructureID()
        {
            MaxRoomStructureID++;

            return MaxRoomStructureID;
        }

        /// <summary>
        /// Static fields, shared by all instances and reset only through the Clear methods or the
        /// constructor.
        /// </summary>
        public static bool DoCheck = true;
        public static int MaxRoomID = 0;
        public static int MaxRoomStructureID = 0;

        /// <summary>
        /// Returns true if any value equals name exactly (case-sensitive). An empty dictionary
        /// gives false.
        /// </summary>
        public static bool isExistName(Dictionary<int, string> dct, string name)
        {
            //存在していなければ次
            var equals = dct.Where(x => x.Value == name).ToList();
            if (equals.Count == 0) return false;

            return true;
        }
    }

    /// <summary>
    /// 表示項目データ
    /// </summary>
    public class ViewItemDc
    {
        /// <summary>
        /// [Get/Set] 名称
        /// </summary>
        [ScriptIgnore]
        [IgnoreDataMember]
        [DataMember]
        public string Name
        {
            // The name is always derived from RoomRegistViewItemType. The setter discards its
            // value, so an assigned or deserialised name never sticks.
            get { return Common.Constant.RoomRegistViewItemName(this.RoomRegistViewItemType); }
            set { }
        }

        /// <summary>
        /// [Get/Set] 表示項目種別
        /// </summary>
        [DataMember]
        public RoomRegistViewItemType RoomRegistViewItemType { get; set; }
    }
}
