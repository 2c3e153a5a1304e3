/*
 * Holds one structure symbol (wall, roof, floor and similar build-ups) for the editing screen. It
 * wraps StructureInfo and raises PropertyChanged whenever a setter really changes a value. The
 * kind-taking constructor builds a fixed-length grid of empty material rows, the four heat-value
 * rows and the image list. ID and StructureKind are copied down to every material row, so the rows
 * stay tied to their parent symbol. CopyUserData replaces the values and rows from a stored
 * structure, rebuilds the display rows and image list, and only then calls
 * RecalcGlassStructure.RecalcWallValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// 構造体記号（外壁・屋根・ピロティ・内壁・天井床・地中壁・地盤面床）
    /// </summary>
    public class SymbolNameDc : StructureInfo, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters call this with no argument, so CallerMemberName supplies their own property
        /// name; list refreshes elsewhere pass nameof explicitly.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Leaves WallMaterialItemsSource, WallValueItemsSource and ImageList empty, so the value
        /// rows must be built by InitializeWallValue before anything indexes them.
        /// </summary>
        public SymbolNameDc()
        {
        }

        /// <summary>
        /// 指定の構造体種別の空の記号
        /// </summary>
        public SymbolNameDc(ComponentTypes structureKind)
        {
            // Writes the base property directly, so the overriding setter's loop over material
            // rows and its notification are skipped; each new row gets the kind through its own
            // initializer instead.
            base.StructureKind = structureKind;
            // One empty row per allowed layer, so the grid always shows Constant.MaxMaterialCount
            // rows even before any material is chosen.
            for (int i = 0; i < Constant.MaxMaterialCount; i++)
            {
                WallMaterialItemsSource.Add(new WallMaterialDc() { StructureKind = structureKind });
            }
            InitializeWallValue(structureKind);
            // None of the new rows has an ID yet, so this leaves ImageList empty; it also assigns
            // a fresh list instance and raises a notification.
            SetImageList();
        }

        #region 表示データ

        /// <summary>
        /// 構成材料
        /// </summary>
        [DataMember]
        public List<WallMaterialDc> WallMaterialItemsSource { get; set; } = new List<WallMaterialDc>();

        /// <summary>
        /// 熱貫流率の計算値（0:室外側表面熱伝達率 1:室内側表面熱伝達率 2:総熱抵抗 3:熱貫流率）
        /// </summary>
        [DataMember]
        public List<WallValueDc> WallValueItemsSource { get; set; } = new List<WallValueDc>();

        private List<string> imageList = new List<string>();
        /// <summary>
        /// 構成材料の材料図（室外側から順）
        /// </summary>
        [IgnoreDataMember, ScriptIgnore]
        public List<string> ImageList
        {
            get { return imageList; }
            set
            {
                // The whole list is replaced and then announced, because List<string> raises no
                // change events of its own when edited in place.
                imageList = value;
                NotifyPropertyChanged();
            }
        }

        #endregion

        #region 基本情報

        [DataMember]
        public override int ID
        {
            get { return base.ID; }
            set
            {
                // Returning early on an unchanged value also skips re-stamping every material row.
                if (base.ID == value) return;
                base.ID = value;
                // 採番の最大値を追従させる（窓ガラスと同じ番号空間）
                if (GlassStructure.MaxGlassStructureID < base.ID) GlassStructure.MaxGlassStructureID = value;
                // The list property is publicly settable and may be null, so the rows are only
                // touched when a list is present.
                if (WallMaterialItemsSource != null)
                {
                    // Each row's WallID follows the parent ID, including the ID assigned inside
                    // the Name setter below.
                    foreach (var material in WallMaterialItemsSource)
                        material.WallID = value;
                }
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (base.Name == value) return;
                // The checks run only while GlassStructure.DoCheck is set; otherwise any value,
                // including a duplicate, is stored as given.
                if (GlassStructure.DoCheck)
                {
                    // The order matters: a name rejected by CheckNullName is dropped, a change
                    // from one blank value to another blank value returns without storing, and a
                    // name already used within the same StructureKind aborts. A non-blank name on
                    // a symbol whose ID is 0 first draws a new ID, which also stamps the material
                    // rows.
                    if (!PresentationUtility.CheckNullName("記号", base.Name, value)) return;

                    //null（未入力）と、whiteSpace（空白）の場合は通過させる
                    if (string.IsNullOrWhiteSpace(base.Name) && string.IsNullOrWhiteSpace(value)) return;

                    //記号名がすでに存在していた場合はアボート
                    if (GlassStructure.IsNameExists(StructureKind, value)) return;

                    //記号が空白以外の場合でID指定されていなければID取得
                    if (!string.IsNullOrWhiteSpace(value) && ID == 0)
                        ID = GlassStructure.GetNewGlassStructureID();
                }
                // Reached only when every check above passed, or when DoCheck is off.
                base.Name = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override ComponentTypes StructureKind
        {
            get { return base.StructureKind; }
            set
            {
                if (base.StructureKind == value) return;
                base.StructureKind = value;
                // Rows need the kind because WallMaterialDc skips its wall recalculation for a row
                // whose kind is None.
                if (WallMaterialItemsSource != null)
                {
                    foreach (var material in WallMaterialItemsSource)
                        material.StructureKind = value;
                }
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override int DefaultWindowRoofID
        {
            get { return base.DefaultWindowRoofID; }
            set
            {
                // Equals compares the boxed values, so null equals null, and for the decimal
                // properties below, numerically equal values such as 1.0 and 1.00 count as
                // unchanged and raise no notification.
                if (Equals(base.DefaultWindowRoofID, value)) return;
                base.DefaultWindowRoofID = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override int DefaultLouverID
        {
            get { return base.DefaultLouverID; }
            set
            {
                if (Equals(base.DefaultLouverID, value)) return;
                base.DefaultLouverID = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override ETDWallType ETDWallType
        {
            get { return base.ETDWallType; }
            set
            {
                if (Equals(base.ETDWallType, value)) return;
                base.ETDWallType = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? SummerK
        {
            get { return base.SummerK; }
            set
            {
                if (Equals(base.SummerK, value)) return;
                base.SummerK = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? WinterK
        {
            get { return base.WinterK; }
            set
            {
                if (Equals(base.WinterK, value)) return;
                base.WinterK = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override bool DirectInputK
        {
            get { return base.DirectInputK; }
            set
            {
                if (Equals(base.DirectInputK, value)) return;
                base.DirectInputK = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override OrientationType PictureOrientation
        {
            get { return base.PictureOrientation; }
            set
            {
                if (Equals(base.PictureOrientation, value)) return;
                base.PictureOrientation = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override string Note
        {
            get { return base.Note; }
            set
            {
                if (Equals(base.Note, value)) return;
                base.Note = value;
                NotifyPropertyChanged();
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 構成材料の材料図の一覧を作り直す
        /// </summary>
        public void SetImageList()
        {
            // Keeps rows that have an ID, including 0 for a user-defined layer, and a non-blank
            // file name, in row order. For example, rows [ID 5 with a file, ID null, ID 0 with a
            // blank file name] give a one-entry list.
            ImageList = (WallMaterialItemsSource ?? new List<WallMaterialDc>())
                .Where(x => x.ID.HasValue && !string.IsNullOrWhiteSpace(x.FileName))
                .Select(x => x.FileName)
                .ToList();
        }

        /// <summary>
        /// 熱貫流率の表示行（4行）を構造体種別に合わせて作る
        /// </summary>
        public void InitializeWallValue(ComponentTypes structureKind)
        {
            // Only the first row's label depends on the kind: ground kinds use the soil side,
            // inner kinds the adjacent-room side, and all others the outdoor side. The list is
            // replaced with four new rows whose values are null, and CopyUserData fills them by
            // index 0 to 3.
            bool isGround = structureKind == ComponentTypes.地中壁 || structureKind == ComponentTypes.土間床;
            bool isInner = structureKind == ComponentTypes.内壁 || structureKind == ComponentTypes.天井_床;
            WallValueItemsSource = new List<WallValueDc>()
            {
                new WallValueDc() { Name = isGround ? "土壌側表面熱伝達率 [W/m²K]" : isInner ? "隣室側表面熱伝達率 [W/m²K]" : "室外側表面熱伝達率 [W/m²K]" },
                new WallValueDc() { Name = "室内側表面熱伝達率 [W/m²K]" },
                new WallValueDc() { Name = "熱貫流抵抗 [m²K/W]" },
                new WallValueDc() { Name = "熱貫流率 [W/m²K]" },
            };
        }

        /// <summary>
        /// ユーザーデータの構造体の値と構成材料を、この記号へ読み込む（ID・記号・種別はそのまま）
        /// </summary>
        /// <param name="structure">ユーザーデータの構造体</param>
        /// <param name="materials">その構成材料</param>
        public void CopyUserData(StructureInfo structure, List<StructureMaterial> materials)
        {
            // With a null structure nothing changes, not even the material rows; ID, Name and
            // StructureKind are never copied from the structure.
            if (structure == null) return;

            // The properties overridden in this class go through their setters, so each one that
            // changes raises its own notification.
            ETDWallType = structure.ETDWallType;
            DirectInputK = structure.DirectInputK;
            PictureOrientation = structure.PictureOrientation;
            SummerAlphaO = structure.SummerAlphaO;
            WinterAlphaO = structure.WinterAlphaO;
            SummerAlphaI = structure.SummerAlphaI;
            WinterAlphaI = structure.WinterAlphaI;
            SummerGammaTotal = structure.SummerGammaTotal;
            WinterGammaTotal = structure.WinterGammaTotal;
            SummerK = structure.SummerK;
            WinterK = structure.WinterK;
            Note = structure.Note;

            // 構成材料を置き換える（行数は構成材料の最大数まで空行で埋める）
            var newMaterials = (materials ?? new List<StructureMaterial>())
                .OrderBy(x => x.ViewOrder)
                .Select(x =>
                {
                    var dc = ReflectionUtility.CopyInstance<WallMaterialDc>(x);
                    // Goes through the WallMaterialDc.ID setter, so every copied row gets a
                    // non-null ID; a stored MaterialID of 0 becomes a user-defined layer. While
                    // DoCheck is set, that setter also reloads catalogue values and triggers
                    // recalculation.
                    dc.ID = dc.MaterialID;
                    return dc;
                })
                .ToList();
            // Pads with empty rows up to the maximum, e.g. 3 stored layers with a maximum of 10
            // add 7 rows; a longer list is kept as it is, because the loop then never runs.
            for (int i = newMaterials.Count; i < Constant.MaxMaterialCount; i++)
                newMaterials.Add(new WallMaterialDc());
            // Both the copies and the padding rows lack the parent's ID and kind, so every row is
            // stamped before the list goes live.
            foreach (var material in newMaterials)
            {
                material.WallID = ID;
                material.StructureKind = StructureKind;
            }
            // The property is auto-implemented, so replacing the list needs the explicit
            // notification that follows.
            WallMaterialItemsSource = newMaterials;
            NotifyPropertyChanged(nameof(WallMaterialItemsSource));

            // 熱貫流率の表示行へ反映
            InitializeWallValue(StructureKind);
            // The rows were just rebuilt with null values and are filled by fixed index: 0 outer
            // surface coefficient, 1 inner surface coefficient, 2 total resistance, 3 K value.
            WallValueItemsSource[0].Summer = SummerAlphaO;
            WallValueItemsSource[0].Winter = WinterAlphaO;
            WallValueItemsSource[1].Summer = SummerAlphaI;
            WallValueItemsSource[1].Winter = WinterAlphaI;
            WallValueItemsSource[2].Summer = SummerGammaTotal;
            WallValueItemsSource[2].Winter = WinterGammaTotal;
            WallValueItemsSource[3].Summer = SummerK;
            WallValueItemsSource[3].Winter = WinterK;
            // WallValueDc setters raise nothing, so the grid learns of the new values only through
            // this list-level notification.
            NotifyPropertyChanged(nameof(WallValueItemsSource));

            SetImageList();
            // Runs last, after the rows, values and image list are all in place for the whole
            // symbol.
            RecalcGlassStructure.RecalcWallValue(this);
        }

        #endregion
    }
}
