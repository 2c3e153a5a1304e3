/*
 * Holds the symbol list for one structure kind and its selected index. It also provides a static
 * pass that assigns wall material IDs again across the structure lists in BindManager's page data.
 * CopyMaterial goes through every ComponentTypes value and takes the named symbols from the outer
 * wall, roof, piloti floor, inner wall, ceiling/floor, underground wall and earth floor lists. For
 * each material with a non-zero ID, it assigns that ID again or its mapped replacement. Symbols
 * with any material reassigned get their image list rebuilt and their wall values recalculated.
 */
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using AlriDex.WPF;
using AlriDex.WPF.C1;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// 記号一覧
    /// </summary>
    public class StructureListDc : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        void notifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        #region  記号メインリスト
        /// <summary>
        /// 記号メインリスト
        /// </summary>
        [DataMember]
        public List<SymbolNameDc> NameListItemSource { get; set; } = new List<SymbolNameDc>();
        #endregion

        #region 記号リスト選択インデックス
        /// <summary>
        /// 記号一覧選択インデックス
        /// </summary>
        [ScriptIgnore]
        [IgnoreDataMember]
        [DataMember]
        public int SelectedIndex { get; set; } = 0;
        #endregion


        /// <summary>
        /// 指定ModeのStructureListにあるMaterialを他Modeに全てコピーする
        /// </summary>
        public static void CopyMaterial(Dictionary<int, int> changeID = null)
        {
            GlassStructure structureList = BindManager.Get().PageData.GlassStructure;

            //壁
            List<SymbolNameDc> struc;
            // Component types with no case, such as 窓ガラス, get an empty list and are skipped.
            foreach (ComponentTypes mode in Enum.GetValues(typeof(ComponentTypes)))
            {
                switch (mode)
                {
                    case ComponentTypes.外壁:
                        // Rows with a blank name are left out; the other six lists use the same
                        // filter.
                        struc = structureList.Outer.NameListItemSource.FindAll(x => { return !string.IsNullOrWhiteSpace(x.Name); });
                        break;

                    case ComponentTypes.屋根:
                        struc = structureList.Roof.NameListItemSource.FindAll(x => { return !string.IsNullOrWhiteSpace(x.Name); });
                        break;

                    case ComponentTypes.ピロティ床:
                        struc = structureList.Piloti.NameListItemSource.FindAll(x => { return !string.IsNullOrWhiteSpace(x.Name); });
                        break;

                    case ComponentTypes.内壁:
                        struc = structureList.Inner.NameListItemSource.FindAll(x => { return !string.IsNullOrWhiteSpace(x.Name); });
                        break;

                    case ComponentTypes.天井_床:
                        struc = structureList.CeilingOrFloor.NameListItemSource.FindAll(x => { return !string.IsNullOrWhiteSpace(x.Name); });
                        break;

                    case ComponentTypes.地中壁:
                        struc = structureList.GroundWall.NameListItemSource.FindAll(x => { return !string.IsNullOrWhiteSpace(x.Name); });
                        break;

                    case ComponentTypes.土間床:
                        struc = structureList.GroundFloor.NameListItemSource.FindAll(x => { return !string.IsNullOrWhiteSpace(x.Name); });
                        break;

                    default:
                        struc = new List<SymbolNameDc>();
                        break;
                }

                foreach (SymbolNameDc name in struc)
                {
                    bool isChanged = false;
                    foreach (WallMaterialDc materialDc in name.WallMaterialItemsSource)
                    {
                        //IDがセットされており
                        if (materialDc.ID.GetValueOrDefault(0) != 0)
                        {
                            int id = materialDc.ID.GetValueOrDefault(0);

                            // With a map, only IDs found in it are touched, and each becomes its
                            // mapped ID. For example, {5: 12} turns 5 into 12 and leaves 7 alone.
                            // Without a map, every set ID is assigned back unchanged.
                            if (changeID != null)
                            {
                                if (!changeID.ContainsKey(id)) continue;
                                id = changeID[id];
                            }

                            // Clearing the ID to 0 with the shared DoCheck off, then assigning it
                            // with DoCheck back on, makes the checked assignment a change from 0,
                            // even when the ID is the same.
                            GlassStructure.DoCheck = false;
                            materialDc.ID = 0;
                            GlassStructure.DoCheck = true;

                            materialDc.ID = id;
                            isChanged = true;
                        }
                    }

                    if (isChanged)
                    {
                        // Runs once per symbol after all of its materials, not once per material.
                        name.SetImageList();
                        //壁仕様は必ず計算する
                        RecalcGlassStructure.RecalcWallValue(name);
                    }
                }
            }
        }
    }
}
