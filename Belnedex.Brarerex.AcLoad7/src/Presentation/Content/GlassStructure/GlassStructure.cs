/*
 * Holds the symbol lists for window glass, eaves and seven wall, roof and floor groups, with
 * helpers that look entries up, name them and fill them from document data; EnumValueNameDc
 * supplies display names for enum values. GetUniqueName and IsNameExists are static and read the
 * page data's GlassStructure from BindManager.Get(), not any instance. CopyDocData turns
 * StructureInfo and StructureMaterial records into display entries, then pads each group to a
 * fixed size, or to at least one entry when input is locked. The static DoCheck flag and ID
 * counters are shared by all instances, and each constructor call resets both counters.
 */
using AlriDex.Common;
using AlriDex.WPF;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Model.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    //--------------------------------------------------
    // 共通  ※クラススペースと同一クラス名を定義不可
    //--------------------------------------------------
    public class EnumValueNameDc<T>
    {
        public T Value { get; set; }
        private string name;
        public string Name
        {
            get
            {
                // The display name is worked out once and cached: the enum field named by
                // Value.ToString() is looked up and its DisplayAttribute Name used, else the plain
                // text. Changing Value afterwards does not refresh a cached Name. A combined flags
                // value such as "A, B" matches no field and falls back to that text.
                if (string.IsNullOrEmpty(name))
                {
                    string tmp = Value.ToString();
                    DisplayAttribute attr = Value.GetType().GetField(tmp)?.GetCustomAttribute<DisplayAttribute>();
                    name = attr?.Name ?? tmp;
                }
                return name;
            }
        }
    }

    /// <summary>
    /// ガラス構造
    /// </summary>
    public class GlassStructure
    {
        /// <summary>
        /// Static, so one flag covers every instance; CopyDocData sets it false for the whole copy
        /// and sets it back to true afterwards.
        /// </summary>
        public static bool DoCheck = true;

        /// <summary>
        /// Static counters shared by all instances; the Get methods pre-increment, so after a reset
        /// the first ID handed out is 1.
        /// </summary>
        public static int MaxWindowRoofID = 0;     // 新規ID(庇ID)
        public static int MaxGlassStructureID = 0; // 新規ID(ガラス構造ID)

        /// <summary>
        /// 庇グループ
        /// </summary>
        [DataMember]
        public WindowRoofListDc WindowRoof { get; set; } = new WindowRoofListDc();

        /// <summary>
        /// Glass holds GlassSymbolNameDc entries in its own list type, unlike the seven
        /// StructureListDc groups below, which is why GetStructureList returns null for the glass
        /// type.
        /// </summary>
        [DataMember]
        /// <summary>
        /// ガラスグループ
        /// </summary>
        public GlassListDc Glass
        { get; set; } = new GlassListDc();

        /// <summary>
        /// 外壁グループ
        /// </summary>
        [DataMember]
        public StructureListDc Outer
        { get; set; } = new StructureListDc();

        /// <summary>
        /// 屋根グループ
        /// </summary>
        [DataMember]
        public StructureListDc Roof
        { get; set; } = new StructureListDc();

        /// <summary>
        /// ピロティ_外気床グループ
        /// </summary>
        [DataMember]
        public StructureListDc Piloti
        { get; set; } = new StructureListDc();

        /// <summary>
        /// 内壁グループ
        /// </summary>
        [DataMember]
        public StructureListDc Inner
        { get; set; } = new StructureListDc();

        /// <summary>
        /// 天井or床グループ
        /// </summary>
        [DataMember]
        public StructureListDc CeilingOrFloor
        { get; set; } = new StructureListDc();

        /// <summary>
        /// 地中壁グループ
        /// </summary>
        [DataMember]
        public StructureListDc GroundWall
        { get; set; } = new StructureListDc();

        /// <summary>
        /// 地盤面床グループ
        /// </summary>
        [DataMember]
        public StructureListDc GroundFloor
        { get; set; } = new StructureListDc();

        /// <summary>
        /// Every construction resets both static counters to 0, so IDs issued after it start again
        /// at 1 for all callers.
        /// </summary>
        public GlassStructure()
        {
            ClearWindowRoofID();
            ClearGlassStructureID();
        }

        /// <summary>
        /// 新規ID(庇ID)	＋1インクリメントした値を返す
        /// </summary>
        public static int GetNewWindowRoofID()
        {
            // Example: with MaxWindowRoofID at 4 this stores and returns 5.
            return ++MaxWindowRoofID;
        }

        /// <summary>
        /// 新規ID(ガラス構造)	＋1インクリメントした値を返す
        /// </summary>
        public static int GetNewGlassStructureID()
        {
            return ++MaxGlassStructureID;
        }

        /// <summary>
        /// MaxID初期化(庇ID)
        /// </summary>
        public static void ClearWindowRoofID()
        {
            MaxWindowRoofID = 0;
        }

        /// <summary>
        /// MaxID初期化(ガラス構造)
        /// </summary>
        public static void ClearGlassStructureID()
        {
            MaxGlassStructureID = 0;
        }

        //--------------------------------------------------
        // 構造 のコレクション( ガラスグループ以外 ) 取得
        //--------------------------------------------------
        public StructureListDc GetStructureList(CommonEntity.Building.ComponentTypes type)
        {
            // Maps the seven structure kinds to their groups; 窓ガラス, 遮へい体 and any other value fall
            // through to null.
            switch (type)
            {//  外壁/屋根/ピロティ/内壁/天井or床/地中壁/地盤面床
                case CommonEntity.Building.ComponentTypes.外壁: return this.Outer;
                case CommonEntity.Building.ComponentTypes.屋根: return this.Roof;
                case CommonEntity.Building.ComponentTypes.ピロティ床: return this.Piloti;
                case CommonEntity.Building.ComponentTypes.内壁: return this.Inner;
                case CommonEntity.Building.ComponentTypes.天井_床: return this.CeilingOrFloor;
                case CommonEntity.Building.ComponentTypes.地中壁: return this.GroundWall;
                case CommonEntity.Building.ComponentTypes.土間床: return this.GroundFloor;
            }
            return null;
        }

        /// <summary>
        /// 記号_表示データ（ ガラスグループ以外 ）
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<SymbolNameDc> GetNameListItemSource(CommonEntity.Building.ComponentTypes type)
        {
            // The null-conditional turns an unmapped type into a null list instead of an
            // exception.
            return GetStructureList(type)?.NameListItemSource;
        }

        /// <summary>
        /// 画面上_記号_表示データ
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public SymbolNameDc GetCurNameListItemSource(CommonEntity.Building.ComponentTypes type)
        {
            // Returns the entry at the group's SelectedIndex, or null for an unmapped type, an
            // empty list, no selection (-1) or an index past the end. Example: three entries with
            // SelectedIndex 3 give 3 - 1 < 3, so null.
            var lst = GetNameListItemSource(type);
            if (lst == null || lst.Count <= 0)
                return null;
            int index = -1;
            switch (type)
            {//  外壁/屋根/ピロティ/内壁/天井or床/地中壁/地盤面床
                case CommonEntity.Building.ComponentTypes.外壁: index = this.Outer.SelectedIndex; break;
                case CommonEntity.Building.ComponentTypes.屋根: index = this.Roof.SelectedIndex; break;
                case CommonEntity.Building.ComponentTypes.ピロティ床: index = this.Piloti.SelectedIndex; break;
                case CommonEntity.Building.ComponentTypes.内壁: index = this.Inner.SelectedIndex; break;
                case CommonEntity.Building.ComponentTypes.天井_床: index = this.CeilingOrFloor.SelectedIndex; break;
                case CommonEntity.Building.ComponentTypes.地中壁: index = this.GroundWall.SelectedIndex; break;
                case CommonEntity.Building.ComponentTypes.土間床: index = this.GroundFloor.SelectedIndex; break;
            }
            if (index == -1 || lst.Count - 1 < index)
                return null;
            return lst[index];
        }

        public static string GetUniqueName(CommonEntity.Building.ComponentTypes type, string lstName = null)
        {
            // Reads the page data from BindManager rather than an instance. Eaves use WindowRoof,
            // glass uses Glass, and other types go through GetStructureList; a missing group
            // yields an empty string.
            BindManager BM = BindManager.Get();
            List<string> nameList = new List<string>();
            int selIndex = 0;
            if (type == CommonEntity.Building.ComponentTypes.遮へい体)
            {
                var structs = BM.PageData.GlassStructure.WindowRoof;
                if (structs == null)
                    return "";
                nameList = structs.NameListItemSource.Select(x => x.Name).ToList();
                selIndex = structs.SelectedIndex;
            }
            else if (type == CommonEntity.Building.ComponentTypes.窓ガラス)
            {
                var structs = BM.PageData.GlassStructure.Glass;
                if (structs == null)
                    return "";
                nameList = structs.NameListItemSource.Select(x => x.Name).ToList();
                selIndex = structs.SelectedIndex;
            }
            else
            {
                var structs = BM.PageData.GlassStructure.GetStructureList(type);
                if (structs == null)
                    return "";
                nameList = structs.NameListItemSource.Select(x => x.Name).ToList();
                selIndex = structs.SelectedIndex;
            }
            // A non-blank lstName is the starting point. Otherwise the last non-blank name before
            // the selected row is used, and failing that the settings' name format for the type.
            // Example: names [W1, "", W2, ""] with SelectedIndex 3 take the first three, drop the
            // blank and start from W2. Math.Max turns a -1 selection into an empty range instead
            // of a negative count.
            string ret = lstName;
            if (string.IsNullOrWhiteSpace(ret))
            {
                var selName = nameList.GetRange(0, Math.Max(0, selIndex)).FindAll(x => !string.IsNullOrWhiteSpace(x));
                if (selName.Count > 0)
                    ret = selName.Last();
                if (string.IsNullOrWhiteSpace(ret))
                    ret = BM.Settings.SettingInfo.GetNameFormat(type);
            }
            // The outer loop repeats until PresentationUtility.ValidateString with limit 255
            // leaves the result unchanged; the inner loop advances the name with
            // NameUtility.TextCountUp until IsNameExists, called without a message box, finds no
            // clash.
            do
            {
                ret = PresentationUtility.ValidateString(ret, 255);
                int find = 0, count = 0;
                while (IsNameExists(type, ret, false))
                {
                    ret = NameUtility.TextCountUp(ret, ref find, ref count);
                    // find and count come back from TextCountUp by reference; the first find +
                    // count characters are measured in bytes with Constant.SjisEnc against the 255
                    // limit.
                    int sjisByteNum = Constant.SjisEnc.GetBytes(ret.Substring(0, find + count)).Length;
                    int maxLen = 255;
                    if (sjisByteNum > maxLen)
                    {
                        // When n bytes over: with find above 0, n characters are dropped just
                        // before find, the text from find on is kept and two spaces appended; with
                        // find 0, 255 characters are taken from index n. Example: 258 bytes and
                        // find 10 keep characters 0 to 6, then the rest from index 10.
                        if (find > 0)
                            ret = ret.Substring(0, find - (sjisByteNum - maxLen)) + ret.Substring(find) + "  ";
                        else
                            ret = ret.Substring(sjisByteNum - maxLen, maxLen);
                    }
                }
            }
            while (ret != PresentationUtility.ValidateString(ret, 255));
            return ret;
        }

        public static bool IsNameExists(CommonEntity.Building.ComponentTypes type, string value, bool message = true)
        {
            // A blank value is never reported as existing and shows no message.
            bool ret = false;
            if (!string.IsNullOrWhiteSpace(value))
            {
                var structure = BindManager.Get().PageData.GlassStructure;
                // Eave names are checked only against WindowRoof. Any other type is checked
                // against glass and all seven structure groups together, so those names must be
                // unique across the eight groups; beyond this choice the type argument is not
                // used.
                if (type == CommonEntity.Building.ComponentTypes.遮へい体)
                {
                    ret = structure.WindowRoof.NameListItemSource.Exists(x => x.Name == value);
                }
                else
                {
                    ret |= structure.Glass.NameListItemSource.Exists(x => x.Name == value);
                    ret |= structure.Outer.NameListItemSource.Exists(x => x.Name == value);
                    ret |= structure.Roof.NameListItemSource.Exists(x => x.Name == value);
                    ret |= structure.Piloti.NameListItemSource.Exists(x => x.Name == value);
                    ret |= structure.Inner.NameListItemSource.Exists(x => x.Name == value);
                    ret |= structure.CeilingOrFloor.NameListItemSource.Exists(x => x.Name == value);
                    ret |= structure.GroundWall.NameListItemSource.Exists(x => x.Name == value);
                    ret |= structure.GroundFloor.NameListItemSource.Exists(x => x.Name == value);
                }
                // The warning appears only when message is true and a clash was found;
                // GetUniqueName passes false.
                if (message && ret)
                    show("指定した記号は既に存在します。");
            }
            return ret;

            // The box is shown from a local function, so the check itself needs no WPF to compile
            // (eave symbols copied into the page data pass through it).
            void show(string text) => MessageBox.Show(text, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// With addNew true the glass list and the seven structure lists are replaced by empty ones
        /// before copying; with false, copied entries are appended to the current lists. WindowRoof
        /// is never touched, and 遮へい体 records are skipped.
        /// </summary>
        public void CopyDocData(List<StructureInfo> structures, List<StructureMaterial> materials, bool addNew = true)
        {
            GlassStructure.DoCheck = false;
            if (addNew)
            {
                Glass.NameListItemSource = new List<GlassSymbolNameDc>();
                Outer.NameListItemSource = new List<SymbolNameDc>();
                Roof.NameListItemSource = new List<SymbolNameDc>();
                Piloti.NameListItemSource = new List<SymbolNameDc>();
                Inner.NameListItemSource = new List<SymbolNameDc>();
                CeilingOrFloor.NameListItemSource = new List<SymbolNameDc>();
                GroundWall.NameListItemSource = new List<SymbolNameDc>();
                GroundFloor.NameListItemSource = new List<SymbolNameDc>();
            }
            int maxMat = Constant.MaxMaterialCount;
            foreach (var src in structures)
            {
                if (src.StructureKind == CommonEntity.Building.ComponentTypes.遮へい体)
                    continue;
                else if (src.StructureKind == CommonEntity.Building.ComponentTypes.窓ガラス)
                {
                    // Each record is copied into a new GlassSymbolNameDc through
                    // ReflectionUtility.CopyInstance and then adjusted in place as the last list
                    // entry.
                    Glass.NameListItemSource.Add(ReflectionUtility.CopyInstance<GlassSymbolNameDc>(src));
                    var dst = Glass.NameListItemSource.Last();
                    // A blank GlassID leaves GlassNo null; BlindDispType mirrors BlindType as an
                    // int, and BlindSCAsClose is cleared when the blind type is なし.
                    dst.GlassNo = string.IsNullOrWhiteSpace(dst.GlassID) ? null : dst.GlassID;
                    dst.SetGlassImage();
                    dst.BlindDispType = (int)dst.BlindType;
                    if (dst.BlindType == BlindType.なし)
                        dst.BlindSCAsClose = null;
                    // The summer and winter K types are taken from the glass K types only when
                    // GlassID is neither blank nor "0"; otherwise both are null.
                    if (!string.IsNullOrWhiteSpace(dst.GlassID) && dst.GlassID != "0")        // ガラス種類選択 -> かつ ガラスのIDがてあること。
                    {
                        dst.SummerKType = (int)dst.SummerGlassKType;
                        dst.WinterKType = (int)dst.WinterGlassKType;
                    }
                    else
                    {
                        dst.SummerKType = null;
                        dst.WinterKType = null;
                    }
                    continue;
                }

                var dstStruct = ReflectionUtility.CopyInstance<SymbolNameDc>(src);

                // 使用材料 取得
                var mats = materials.FindAll(x => x.WallID == dstStruct.ID);
                // Materials belong to a structure when their WallID equals its ID. Each copy gets
                // its ID from MaterialID; a structure with no materials gets an empty list.
                if (mats == null || mats.Count <= 0)
                {
                    dstStruct.WallMaterialItemsSource = new List<WallMaterialDc>();
                }
                else
                {
                    dstStruct.WallMaterialItemsSource = ReflectionUtility.CopyInstance<List<WallMaterialDc>>(mats);
                    foreach (var item in dstStruct.WallMaterialItemsSource)
                    {
                        item.ID = item.MaterialID;
                    }
                }
                // Unless input is locked, the material list is padded with blank WallMaterialDc
                // entries up to Constant.MaxMaterialCount, and the first MaxMaterialCount entries
                // all take this structure's kind and ID. When locked, only the copied materials
                // remain, unstamped.
                if (!DataManagementSys.IsInputLock)
                {
                    for (int i = 0; i < maxMat; i++)
                    {
                        if (dstStruct.WallMaterialItemsSource.Count - 1 < i)
                            dstStruct.WallMaterialItemsSource.Add(new WallMaterialDc());
                        dstStruct.WallMaterialItemsSource[i].StructureKind = dstStruct.StructureKind;
                        dstStruct.WallMaterialItemsSource[i].WallID = dstStruct.ID;
                    }
                }

                // 画像 取得
                dstStruct.SetImageList();

                // Model の 値 を表示データにセット
                dstStruct.InitializeWallValue(dstStruct.StructureKind);
                // Rows 0 to 3 of WallValueItemsSource take the AlphaO, AlphaI, GammaTotal and K
                // values. 地中壁 and 土間床 fill only the Winter column and skip row 1; other kinds fill
                // both seasons. With DirectInputK set, only the K row is written.
                if (new[] { CommonEntity.Building.ComponentTypes.地中壁, CommonEntity.Building.ComponentTypes.土間床 }
                .Contains(src.StructureKind))
                {
                    if (!dstStruct.DirectInputK)
                    {
                        dstStruct.WallValueItemsSource[0].Winter = dstStruct.WinterAlphaO;
                        dstStruct.WallValueItemsSource[2].Winter = dstStruct.WinterGammaTotal;
                    }
                    dstStruct.WallValueItemsSource[3].Winter = dstStruct.WinterK;
                }
                else
                {
                    if (!dstStruct.DirectInputK)
                    {
                        dstStruct.WallValueItemsSource[0].Summer = dstStruct.SummerAlphaO;
                        dstStruct.WallValueItemsSource[0].Winter = dstStruct.WinterAlphaO;
                        dstStruct.WallValueItemsSource[1].Summer = dstStruct.SummerAlphaI; ;
                        dstStruct.WallValueItemsSource[1].Winter = dstStruct.WinterAlphaI;
                        dstStruct.WallValueItemsSource[2].Summer = dstStruct.SummerGammaTotal;
                        dstStruct.WallValueItemsSource[2].Winter = dstStruct.WinterGammaTotal;
                    }
                    dstStruct.WallValueItemsSource[3].Summer = dstStruct.SummerK;
                    dstStruct.WallValueItemsSource[3].Winter = dstStruct.WinterK;
                }
                // Sorts the built entry into its group by kind; a kind outside these seven is
                // built and then dropped.
                switch (src.StructureKind)
                { // 外壁/屋根/ピロティ/内壁/天井or床/地中壁/地盤面床
                    case CommonEntity.Building.ComponentTypes.外壁:
                        Outer.NameListItemSource.Add(dstStruct);
                        break;
                    case CommonEntity.Building.ComponentTypes.屋根:
                        Roof.NameListItemSource.Add(dstStruct);
                        break;
                    case CommonEntity.Building.ComponentTypes.ピロティ床:
                        Piloti.NameListItemSource.Add(dstStruct);
                        break;
                    case CommonEntity.Building.ComponentTypes.内壁:
                        Inner.NameListItemSource.Add(dstStruct);
                        break;
                    case CommonEntity.Building.ComponentTypes.天井_床:
                        CeilingOrFloor.NameListItemSource.Add(dstStruct);
                        break;
                    case CommonEntity.Building.ComponentTypes.地中壁:
                        GroundWall.NameListItemSource.Add(dstStruct);
                        break;
                    case CommonEntity.Building.ComponentTypes.土間床:
                        GroundFloor.NameListItemSource.Add(dstStruct);
                        break;
                }
            }


            // Unless input is locked, each list is padded with blank entries of its own kind up to
            // Constant.MaxStructureCount, reusing maxMat as the limit; lists already that long
            // stay as they are. Example: three copied outer walls get MaxStructureCount - 3
            // blanks.
            if (!DataManagementSys.IsInputLock)
            {
                maxMat = Constant.MaxStructureCount;
                for (int i = Glass.NameListItemSource.Count; i < maxMat; i++)
                    Glass.NameListItemSource.Add(new GlassSymbolNameDc());
                for (int i = Outer.NameListItemSource.Count; i < maxMat; i++)
                    Outer.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.外壁));
                for (int i = Roof.NameListItemSource.Count; i < maxMat; i++)
                    Roof.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.屋根));
                for (int i = Piloti.NameListItemSource.Count; i < maxMat; i++)
                    Piloti.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.ピロティ床));
                for (int i = Inner.NameListItemSource.Count; i < maxMat; i++)
                    Inner.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.内壁));
                for (int i = CeilingOrFloor.NameListItemSource.Count; i < maxMat; i++)
                    CeilingOrFloor.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.天井_床));
                for (int i = GroundWall.NameListItemSource.Count; i < maxMat; i++)
                    GroundWall.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.地中壁));
                for (int i = GroundFloor.NameListItemSource.Count; i < maxMat; i++)
                    GroundFloor.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.土間床));
            }
            else
            {
                // When input is locked, a list gets one blank entry only if it is empty.
                if (Glass.NameListItemSource.Count == 0) Glass.NameListItemSource.Add(new GlassSymbolNameDc());
                if (Outer.NameListItemSource.Count == 0) Outer.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.外壁));
                if (Roof.NameListItemSource.Count == 0) Roof.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.屋根));
                if (Piloti.NameListItemSource.Count == 0) Piloti.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.ピロティ床));
                if (Inner.NameListItemSource.Count == 0) Inner.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.内壁));
                if (CeilingOrFloor.NameListItemSource.Count == 0) CeilingOrFloor.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.天井_床));
                if (GroundWall.NameListItemSource.Count == 0) GroundWall.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.地中壁));
                if (GroundFloor.NameListItemSource.Count == 0) GroundFloor.NameListItemSource.Add(new SymbolNameDc(CommonEntity.Building.ComponentTypes.土間床));
            }
            // Set back only after every list has been filled and padded.
            GlassStructure.DoCheck = true;
        }
    }
}
