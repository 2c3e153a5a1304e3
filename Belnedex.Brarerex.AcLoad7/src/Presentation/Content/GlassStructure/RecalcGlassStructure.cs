/*
 * Recomputes the total thermal resistance and heat-transmission coefficient (K) of wall structures
 * for summer and winter, and fills window-glass structures from their glass record.
 * RecalcWallValue works on one SymbolNameDc being edited and, unless values are entered directly,
 * writes results both into the structure and into rows 2 and 3 of its WallValueItemsSource grid,
 * raising change notifications so the view refreshes. RecalcAllWallValue does the same arithmetic
 * over the structures of a loaded AlmDocument, first completing each layer's resistance from the
 * material master or its thickness. SetAllGlassValue copies glass name, shading coefficients and K
 * onto each 窓ガラス structure according to its blind type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using C1.WPF.FlexGrid;
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using static Belnedex.CommonEntity.Building;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad7.Presentation;

/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
// バージョン情報
// $Id$
/////////////////////////////////////////////////////////////////////////////////////////////////////////////////

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// ガラス構造管理クラス
    /// </summary>
    public static class RecalcGlassStructure
    {
        /// <summary>
        /// 指定の構造の総熱貫流率を再計算する
        /// </summary>
        /// <param name="curStructure"></param>
        /// <param name="season"></param>
        public static void RecalcWallValue(SymbolNameDc curStructure, SeasonType? season = null)
        {
            // A null structure leaves nothing to recalculate.
            if (curStructure == null) { return; }

            // 対象の構造のWallValueItemsSourceを取得
            List<WallValueDc> wallValueItemsSource = curStructure.WallValueItemsSource;
            if (curStructure == null) { return; }

            // Sum of layer resistances (Gamma) from WallMaterialItemsSource. It is computed lazily
            // by the first season that reaches the resistance sum and reused by the second, so
            // materials are summed at most once per call. It stays null, and counts as zero, when
            // the material list is null.
            decimal? wallThickness = null;

            // 夏冬別の値を再計算
            foreach (SeasonType curSeason in Enum.GetValues(typeof(SeasonType)))
            {
                // A null season recalculates both seasons, otherwise only the matching one. Summer
                // is skipped for 地中壁 and 土間床, leaving their summer values as they are.
                if (season == null || curSeason == season.Value)
                {
                    // 夏期　かつ　構造が可動間仕切り・建具の場合は再計算を行わない
                    if ((curStructure.StructureKind != ComponentTypes.地中壁 && curStructure.StructureKind != ComponentTypes.土間床) || curSeason != SeasonType.夏期)
                    {
                        decimal dsConvection = 0;
                        decimal dbConvection = 0;
                        switch (curSeason)
                        {
                            case SeasonType.夏期:
                                // With DirectInputK the surface coefficients come from the
                                // structure's own AlphaO/AlphaI, with null read as zero. Otherwise
                                // they come from grid rows 0 (outdoor side) and 1 (indoor side),
                                // which must therefore exist.
                                if (curStructure.DirectInputK)
                                {   // ユーザ入力値がＯＮの場合
                                    dsConvection = curStructure.SummerAlphaO ?? decimal.Zero;
                                    dbConvection = curStructure.SummerAlphaI ?? decimal.Zero;
                                }
                                else
                                {
                                    dsConvection = ConvertUtility.ToDecimal(wallValueItemsSource[0].Summer);
                                    dbConvection = ConvertUtility.ToDecimal(wallValueItemsSource[1].Summer);
                                }
                                break;
                            case SeasonType.冬期:
                                if (curStructure.DirectInputK)
                                {   // ユーザ入力値がＯＮの場合
                                    dsConvection = curStructure.WinterAlphaO ?? decimal.Zero;
                                    dbConvection = curStructure.WinterAlphaI ?? decimal.Zero;
                                }
                                else
                                {
                                    dsConvection = ConvertUtility.ToDecimal(wallValueItemsSource[0].Winter);
                                    dbConvection = ConvertUtility.ToDecimal(wallValueItemsSource[1].Winter);
                                }
                                break;
                        }
                        // rti is the total resistance: rounded 1/outdoor coefficient + wall
                        // resistance + rounded 1/indoor coefficient. Example: outdoor 23, indoor 9
                        // and wall 0.5 give 0.043 + 0.5 + 0.111 = 0.654, and K = 1/0.654 rounded
                        // to one decimal = 1.5.
                        decimal rti = 0;
                        // 表面熱伝達率が設定されている場合
                        if (dsConvection != decimal.Zero || dbConvection != decimal.Zero)
                        {
                            // For kinds other than 地中壁 and 土間床 both coefficients are required, so
                            // a missing one yields the 9999.999 sentinel. For those two kinds a
                            // missing coefficient simply drops its surface term.
                            if (curStructure.StructureKind != ComponentTypes.地中壁 && curStructure.StructureKind != ComponentTypes.土間床
                                &&
                                (dsConvection == decimal.Zero || dbConvection == decimal.Zero))
                            {   // 構造が可動間仕切り・建具以外かつどちらかの表面熱伝達率が未入力の場合
                                // The sentinel resistance later gives K = 1/9999.999 rounded to
                                // one decimal, which is 0.0.
                                rti = 9999.999M;
                            }
                            else
                            {
                                // 壁材料の熱抵抗を計算（初回のみ）
                                if (wallThickness == null)
                                {
                                    List<WallMaterialDc> curWallMaterialItemSource = curStructure.WallMaterialItemsSource;
                                    if (curWallMaterialItemSource != null)
                                    {
                                        wallThickness = curWallMaterialItemSource.Sum(X => X.Gamma ?? (decimal)0);    // 壁体の熱抵抗値の合計
                                    }
                                }
                                // 表面熱抵抗が設定されている場合
                                if (dsConvection != decimal.Zero)
                                {   // 	室外	表面	熱伝達率	室外側表面の熱伝達率[W/㎡K]	WallValueItemsSource[0]
                                    // Each surface term is rounded to three decimals, half away
                                    // from zero, before it is added, so the total can differ
                                    // slightly from an unrounded sum.
                                    rti = rti + Math.Round(decimal.One / dsConvection, 3, MidpointRounding.AwayFromZero);  // ルートiの項を加える
                                }
                                // 壁体熱抵抗値を加算
                                rti = rti + (wallThickness ?? decimal.Zero);
                                // 表面熱抵抗が設定されている場合
                                if (dbConvection != decimal.Zero)
                                {   // 	室内側表面の熱伝達率[W/㎡K]	WallValueItemsSource[1]
                                    rti = rti + Math.Round(decimal.One / dbConvection, 3, MidpointRounding.AwayFromZero);  // ルートiの項を加える
                                }
                            }
                        }
                        else
                        {   // 両方の表面熱伝達率が未入力の場合
                            // Both coefficients are zero, so the same sentinel applies whatever
                            // the structure kind.
                            rti = 9999.999M;
                        }
                        // 夏冬別の値を設定
                        if (curStructure.DirectInputK)
                        {   // ユーザ直接入力値
                            // With directly entered K only the total resistance is stored; K and
                            // the grid rows keep the user's values.
                            switch (curSeason)
                            {
                                case SeasonType.夏期:
                                    // 	室内（室外）側総熱貫流抵抗[㎡K/W]	WallValueItemsSource[2]
                                    // 　室内（室外）側総熱貫流抵抗[㎡K/W]	SummerTotalHeatTra	W2.Cells[14, ++k]	A3.Convibi[i][j].Uchnn[SUMMER] = "2.0";	COMBINATION_DATA
                                    curStructure.SummerGammaTotal = rti;
                                    break;
                                case SeasonType.冬期:
                                    // 	室内（室外）側総熱貫流抵抗[㎡K/W]	WallValueItemsSource[2]
                                    // 　室内（室外）側総熱貫流抵抗[㎡K/W]	SummerTotalHeatTra	W2.Cells[14, ++k]	A3.Convibi[i][j].Uchnn[SUMMER] = "2.0";	COMBINATION_DATA
                                    curStructure.WinterGammaTotal = rti;
                                    break;
                            }
                        }
                        else
                        {   // 計算値
                            decimal fs = new decimal(99999, 0, 0, false, 1);   // 9999.9
                            // Guards the division. The 9999.9 default remains only if rti is zero,
                            // e.g. with no wall resistance and coefficients above 2000, where each
                            // surface term rounds to 0.000.
                            if (rti != decimal.Zero)
                            {
                                fs = Math.Round(decimal.One / rti, 1, MidpointRounding.AwayFromZero);
                            }
                            // 	室内（室外）側総熱貫流抵抗[㎡K/W]	WallValueItemsSource[2]
                            // 　室内（室外）側総熱貫流抵抗[㎡K/W]	SummerTotalHeatTra	W2.Cells[14, ++k]	A3.Convibi[i][j].Uchnn[SUMMER] = "2.0";	COMBINATION_DATA
                            switch (curSeason)
                            {
                                case SeasonType.夏期:
                                    wallValueItemsSource[2].Summer = rti;
                                    // The setter is followed by an explicit notification so the
                                    // bound grid cell shows the new value.
                                    wallValueItemsSource[2].notifyPropertyChanged("Summer");
                                    curStructure.SummerGammaTotal = rti;
                                    // Row 3 holds K and row 2 the total resistance, mirrored into
                                    // SummerK and SummerGammaTotal; the winter case does the same
                                    // with the Winter fields.
                                    wallValueItemsSource[3].Summer = fs;
                                    wallValueItemsSource[3].notifyPropertyChanged("Summer");
                                    curStructure.SummerK = fs;
                                    break;
                                case SeasonType.冬期:
                                    wallValueItemsSource[2].Winter = rti;
                                    wallValueItemsSource[2].notifyPropertyChanged("Winter");
                                    curStructure.WinterGammaTotal = rti;
                                    wallValueItemsSource[3].Winter = fs;
                                    wallValueItemsSource[3].notifyPropertyChanged("Winter");
                                    curStructure.WinterK = fs;
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 指定の構造の総熱貫流率を再計算する
        /// </summary>
        /// <param name="type">レポート印刷対象のコンポーネントタイプ</param>
        /// <param name="season">選択型夏冬</param>
        public static void RecalcWallValue(ComponentTypes type, SeasonType? season = null)
        {
            // 現在選択しているシンボル名称データをシンボル名称データリストから取得する
            SymbolNameDc curStructure = BindManager.Get("").PageData.GlassStructure.GetCurNameListItemSource(type);
            // Looks up the currently selected structure of this component type; when nothing is
            // selected there is nothing to do.
            if (curStructure == null) { return; }
            RecalcWallValue(curStructure);
        }

        /// <summary>
        /// すべての構造の総熱貫流率を再計算する
        /// </summary>
        /// <param name="doc">読込文書データ</param>
        public static void RecalcAllWallValue(AlmDocument doc)
        {
            // Mutates the document in place: layer Gamma, Lambda and possibly names are filled on
            // StructureMaterials, and totals and K are set on each structure.
            foreach (StructureInfo structure in doc.Structures)
            {
                // Shields (遮へい体) and window glass (窓ガラス) are not computed from layers here; glass
                // values are set by SetAllGlassValue.
                if (structure.StructureKind != Belnedex.CommonEntity.Building.ComponentTypes.遮へい体 && structure.StructureKind != Belnedex.CommonEntity.Building.ComponentTypes.窓ガラス)
                {
                    // 対象の壁体に紐づく材料情報の取得
                    List<StructureMaterial> items = doc.StructureMaterials.FindAll(x => x.WallID == structure.ID);
                    // A structure with no material rows keeps its existing totals.
                    if (items == null || items.Any() == false) { continue; }

                    // rri accumulates the wall's layer resistances; layers whose Gamma stays null
                    // add nothing.
                    decimal rri = decimal.Zero;
                    // For each layer, missing Lambda/Gamma are filled from the material master; if
                    // Gamma is still null, it is derived from thickness in mm and Lambda. Example:
                    // 100 mm with Lambda 1.6 gives 0.1 / 1.6 = 0.0625, rounded to 0.063. A zero
                    // Lambda or a missing thickness leaves Gamma null.
                    foreach (StructureMaterial material in items)
                    {
                        // 壁タイプ・計算書情報を取得
                        if (material.MaterialID != 0 && (material.Lambda == null || material.Gamma == null))
                        {
                            // Master lookup by MaterialID in the bound document data; a zero
                            // MaterialID or an unmatched ID leaves the layer as stored.
                            Material getMaterial = BindManager.Get("").DocData.Materials.Find(x => x.ID == material.MaterialID);
                            if (getMaterial != null)
                            {
                                // Only null fields are filled, so stored layer values win over the
                                // master. Filling happens before the thickness-based calculation,
                                // so a master Gamma takes precedence over a derived one.
                                if (material.Lambda == null) material.Lambda = getMaterial.Lambda;
                                if (material.Gamma == null) material.Gamma = getMaterial.Gamma;
                                // When the document records no program version, the name and file
                                // name are also taken from the master.
                                if (!doc.IsExistProgramVersion())
                                {
                                    material.Name = getMaterial.Name;
                                    material.FileName = getMaterial.FileName;
                                }
                            }
                        }

                        // 熱抵抗を計算する

                        // １層の厚さ
                        // 壁体を構成する様々な材料の熱抵抗値[㎡/W]
                        // 厚さ/1000/熱伝導率 を 小数点3位まで（四捨五入） 
                        if (material.Gamma == null && material.Thickness != null && material.Lambda != null && material.Lambda != decimal.Zero)
                        {
                            // 	１層の厚さ(㎜)	StructureMaterialItemsSource[0]
                            // 　１層の厚さ	Thickness	W1.Cells[7, ++l]	G1.material[l][4] = "100";	WALL_DATA
                            material.Gamma = Math.Round(material.Thickness.Value / 1000M / material.Lambda.GetValueOrDefault(), 3, MidpointRounding.AwayFromZero);   // 厚さ/1000/熱伝導率
                        }

                        // 取合い部の総厚[㎡K/W]を加算
                        // 壁体を構成する様々な材料の熱抵抗値[㎡/W]を加算 
                        rri = rri + (material.Gamma ?? decimal.Zero);
                    }

                    // 夏冬総熱貫流率を計算する
                    if (!structure.DirectInputK)
                    {
                        // Skipped for DirectInputK structures, whose totals and K are kept. Unlike
                        // RecalcWallValue, no grid rows are touched and both seasons are always
                        // considered.
                        foreach (SeasonType curSeason in Enum.GetValues(typeof(SeasonType)))
                        {
                            // 夏期　かつ　構造が可動間仕切り・建具の場合は再計算を行わない
                            if ((structure.StructureKind != ComponentTypes.地中壁 && structure.StructureKind != ComponentTypes.土間床) || curSeason != SeasonType.夏期)
                            {
                                // The outdoor (AlphaO) and indoor (AlphaI) surface coefficients
                                // come only from the structure here, with null read as zero.
                                decimal dStructuralDetail = 0;
                                decimal dStructuralDetes = 0;
                                switch (curSeason)
                                {
                                    case SeasonType.夏期:
                                        dStructuralDetail = structure.SummerAlphaO ?? decimal.Zero;
                                        dStructuralDetes = structure.SummerAlphaI ?? decimal.Zero;
                                        break;
                                    case SeasonType.冬期:
                                        dStructuralDetail = structure.WinterAlphaO ?? decimal.Zero;
                                        dStructuralDetes = structure.WinterAlphaI ?? decimal.Zero;
                                        break;
                                }
                                decimal rti = 0;
                                // 表面熱伝達率が設定されている場合
                                if (dStructuralDetail != decimal.Zero || dStructuralDetes != decimal.Zero)
                                {
                                    // Same rules as the single-structure calculation: a missing
                                    // coefficient gives the 9999.999 sentinel, except for 地中壁 and
                                    // 土間床, where its term is just omitted.
                                    if (structure.StructureKind != ComponentTypes.地中壁 && structure.StructureKind != ComponentTypes.土間床
                                        &&
                                        (dStructuralDetail == decimal.Zero || dStructuralDetes == decimal.Zero))
                                    {   // 構造が可動間仕切り・建具以外かつどちらかの表面熱伝達率が未入力の場合
                                        rti = 9999.999M;
                                    }
                                    else
                                    {
                                        // 表面熱抵抗が設定されている場合
                                        if (dStructuralDetail != decimal.Zero)
                                        {   // 	室外	表面	熱伝達率	室外側表面の熱伝達率[W/㎡K]	WallValueItemsSource[0]
                                            rti = rti + Math.Round(decimal.One / dStructuralDetail, 3, MidpointRounding.AwayFromZero);  // ルートiの項を加える
                                        }
                                        // 壁体熱抵抗値を加算
                                        rti = rti + rri;
                                        // 表面熱抵抗が設定されている場合
                                        if (dStructuralDetes != decimal.Zero)
                                        {   // 	室内側表面の熱伝達率[W/㎡K]	WallValueItemsSource[1]
                                            rti = rti + Math.Round(decimal.One / dStructuralDetes, 3, MidpointRounding.AwayFromZero);  // ルートiの項を加える
                                        }
                                    }
                                }
                                else
                                {   // 両方の表面熱伝達率が未入力の場合
                                    rti = 9999.999M;
                                }
                                // 計算値
                                decimal fs = new decimal(99999, 0, 0, false, 1);   // 9999.9
                                // The default K of 9999.9 survives only when rti is zero.
                                if (rti != decimal.Zero)
                                {
                                    fs = Math.Round(decimal.One / rti, 1, MidpointRounding.AwayFromZero);
                                }
                                // 	室内（室外）側総熱貫流抵抗[㎡K/W]	WallValueItemsSource[2]
                                // 　室内（室外）側総熱貫流抵抗[㎡K/W]	SummerTotalHeatTra	W2.Cells[14, ++k]	A3.Convibi[i][j].Uchnn[SUMMER] = "2.0";	COMBINATION_DATA
                                switch (curSeason)
                                {
                                    case SeasonType.夏期:
                                        // Both the resistance and K are written for each processed
                                        // season, since this path has no direct-input branch.
                                        structure.SummerGammaTotal = rti;
                                        structure.SummerK = fs;
                                        break;
                                    case SeasonType.冬期:
                                        structure.WinterGammaTotal = rti;
                                        structure.WinterK = fs;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

/// <summary>
/// 壁体情報のGlassIDよりガラス情報を取得し、ガラス情報を設定する
/// </summary>
    /// <param name="doc">読込文書データ</param>
    public static void SetAllGlassValue(AlmDocument doc)
    {
        // ガラスの壁体のみ処理する
        foreach (StructureInfo structure in doc.Structures.Where(x => x.StructureKind == Belnedex.CommonEntity.Building.ComponentTypes.窓ガラス))
        {
            // ガラス情報を読み込む
            Belnedex.Brarerex.AcLoad7.Model.Entity.Glass glass = doc.Glasses.Where(x => x.ID == structure.GlassID).FirstOrDefault();
            // A structure whose GlassID matches no entry in doc.Glasses is left unchanged; if IDs
            // repeat, the first match is used.
            if (glass != null)
            {
                // 壁体のガラス名に設定
                structure.GlassName = glass.Name;

                // ブラインドSCを設定
                structure.BlindSCAsOpen = glass.NoBlindSC;          
                // The open-blind SC comes from NoBlindSC in every case. The blind type picks the
                // closed-blind SC and whether summer K includes the blind, while winter K is
                // glass-only in each listed case. A BlindType not handled here keeps its previous
                // closed SC, K types and K values.
                switch (structure.BlindType)
                {
                    // With no blind there is no closed SC, and both seasons use the bare-glass K.
                    case BlindType.なし:
                        {
                            structure.BlindSCAsClose = null;
                            structure.SummerGlassKType = BlindExistType.ガラスのみ;
                            structure.WinterGlassKType = BlindExistType.ガラスのみ;
                            structure.SummerK = glass.GlassK;
                            structure.WinterK = glass.GlassK;
                        }
                        break;
                    // The closed SC comes from LightColorBlindSC, and summer K uses the
                    // glass-with-blind value GlassBlindK.
                    case BlindType.明色:
                        {
                            structure.BlindSCAsClose = glass.LightColorBlindSC;
                            structure.SummerGlassKType = BlindExistType.ブラインドあり;
                            structure.WinterGlassKType = BlindExistType.ガラスのみ;
                            structure.SummerK = glass.GlassBlindK;
                            structure.WinterK = glass.GlassK;
                        }
                        break;
                    // Same as 明色 except that the closed SC comes from NeutralColorBlindSC.
                    case BlindType.中間色:
                        {
                            structure.BlindSCAsClose = glass.NeutralColorBlindSC;
                            structure.SummerGlassKType = BlindExistType.ブラインドあり;
                            structure.WinterGlassKType = BlindExistType.ガラスのみ;
                            structure.SummerK = glass.GlassBlindK;
                            structure.WinterK = glass.GlassK;
                        }
                        break;
                }
            }
        }
    }
    }
}
