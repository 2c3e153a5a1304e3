/*
 * Fills the structure-list report sheet with one 15-row block for each structure, grouped by
 * component type and paging whenever a block would start past the template's last row. Windows get
 * glass, blind, SC and K text. Other structures get a cross-section image, surface heat-transfer
 * symbols, a numbered material list, total resistances and K values. Surface symbols (αo n, αi n)
 * are numbered once for the whole run, while each page's legend is rebuilt after a page break.
 * Images are rendered on a separate STA thread that UpdateSheet waits on before it continues
 * writing.
 */
using AlriDex.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Constant = Belnedex.Brarerex.AcLoad.Common.Constant;
using Belnedex.CommonEntity;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Belnedex.Brarerex.AcLoad.Presentation;
using System.IO;
using Belnedex.Brarerex.AcLoad6.Model.Entity;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
    /// <summary>
    /// 構造表
    /// </summary>
    public class ReportSheetStructureList : ReportSheet
    {
        /// <summary>
        /// 印刷フォームのセル
        /// </summary>
        private enum xlCell : int
        {
            /// <summary>表面 記号</summary>
            外表面_記号 = 1,
            /// <summary>表面 夏</summary>
            外表面_αo_夏,
            /// <summary>表面 冬</summary>
            外表面_αo_冬,
            /// <summary>表面 最終行</summary>
            外表面_αo_最終行,

            /// <summary>裏面 記号</summary>
            内表面_記号,
            /// <summary>裏面 夏</summary>
            内表面_αi_夏,
            /// <summary>裏面 冬</summary>
            内表面_αi_冬,
            /// <summary>裏面 最終行</summary>
            内表面_αi_最終行,

            /// <summary>壁体種類</summary>
            壁体種類 = 11,
            /// <summary>記号</summary>
            記号,
            /// <summary>構造</summary>
            構造,
            /// <summary>イメージ</summary>
            イメージ,
            /// <summary>イメージ終点</summary>
            イメージ終点,
            /// <summary>壁タイプ</summary>
            壁タイプ,
            /// <summary>ガラス種類</summary>
            ガラス種類,
            /// <summary>ブラインド種類</summary>
            ブラインド種類,
            /// <summary>SC</summary>
            SC,
            /// <summary>予備</summary>
            予備,
            /// <summary>材料 ベース側面材料表面熱伝達率</summary>
            材料_α1_材料,
            /// <summary>材料 ベース側面材料表面熱伝達率 夏</summary>
            材料_α1_γa_夏,
            /// <summary>材料 ベース側面材料表面熱伝達率 冬</summary>
            材料_α1_γa_冬,
            /// <summary>材料 繰り返し行の1行目</summary>
            材料_番号,
            /// <summary>材料 名称</summary>
            材料_名称,
            /// <summary>材料 厚さ</summary>
            材料_厚さ,
            /// <summary>材料 熱伝導率</summary>
            材料_λ,
            /// <summary>材料 熱抵抗</summary>
            材料_γa,
            /// <summary>材料 繰り返し行の最終行</summary>
            材料_最終行,
            /// <summary>材料 上側面材料表面熱伝達率</summary>
            材料_α2_材料,
            /// <summary>材料 上側面材料表面熱伝達率 夏</summary>
            材料_α2_γa_夏,
            /// <summary>材料 上側面材料表面熱伝達率 冬</summary>
            材料_α2_γa_冬,

            /// <summary>計 夏</summary>
            計_夏,
            /// <summary>計 冬</summary>
            計_冬,
            /// <summary>K</summary>
            K = 35,
            /// <summary>備考</summary>
            備考 = 36,
            /// <summary>最終行</summary>
            最終行 = 37
        }

        /// <summary>
        /// ロガー
        /// </summary>
        static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// Sheet row of the 壁体種類 cell, taken when UpdateSheet starts; a block whose top row would
        /// fall past endRow starts a new page.
        /// </summary>
        private int startRow;
        private int endRow;

        /// <summary>
        /// Rows each structure block occupies; the row offset advances by this after every
        /// structure, so block tops sit at offsets 0, 15, 30 and so on.
        /// </summary>
        private readonly int rowBlockCount = 15;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReportSheetStructureList(Belnedex.ExBook.AS.PageNumber pageNumber)
            : base(pageNumber)
        {
            // The sheet name comes from the shared constant for the 構造表 sheet rather than a
            // literal.
            this._sheetName = Belnedex.Brarerex.AcLoad.Common.Constant.ExcelSheetName(Belnedex.Brarerex.AcLoad6.Model.ExcelSheet.構造表);
        }

        /// <summary>
        /// シートの更新
        /// </summary>
        public override bool UpdateSheet(Belnedex.ExBook.AS.ExSheet sheet)
        {
            logger.Info(LogUtility.GetStartLog(""));

            // Registers this sheet's name in the inherited sheetNames list before any cell is
            // written.
            sheetNames.Add(_sheetName);

            // Both bounds are read from the template's cells, so the page capacity follows the
            // form layout rather than a fixed number.
            this.startRow = sheet.GetRow((int)xlCell.壁体種類);
            this.endRow = sheet.GetRow((int)xlCell.最終行);

            // Row shift for the current structure block, relative to the template's first block;
            // saveCellOffsetRow holds it while legend rows or material rows are written elsewhere.
            var cellOffsetRow = 0;
            var saveCellOffsetRow = 0;

            var gaibuAlpha = 0m;
            var naibuAlpha = 0m;

            // Identifies a pair of seasonal surface values as ",summer,winter,", for example
            // ",23,29,"; equal pairs map to the same symbol.
            var tempGammaKey = "";
            var gammaSymbol = "";

            // saveGamma maps a key to its αo symbol for the whole run; saveAlpha1 holds the αo
            // symbols already placed in the current page's legend.
            var saveGamma = new Dictionary<string, string>();
            var saveAlpha1 = new Dictionary<string, string>();
            // saveAlpha2 maps a key to its αi symbol for the whole run, shared by lower and upper
            // sides; saveAlpha3 holds the αi symbols in the current page's legend.
            var saveAlpha2 = new Dictionary<string, string>();
            var saveAlpha3 = new Dictionary<string, string>();

            // Component types are walked in enum order, so structures come out grouped by type;
            // Other is skipped.
            foreach (Belnedex.CommonEntity.Building.ComponentTypes structureType in Enum.GetValues(typeof(Belnedex.CommonEntity.Building.ComponentTypes)))
            {
                if (structureType == Belnedex.CommonEntity.Building.ComponentTypes.Other) continue;

                foreach (var structure in BM.DocData.Structures.FindAll(x => x.StructureKind == structureType))
                {
                    // Only the block's top row is tested. For example, with startRow 5 and endRow
                    // 40, offsets 0, 15 and 30 fit, but offset 45 gives 50 > 40 and forces a new
                    // page.
                    if (this.startRow + cellOffsetRow > this.endRow)
                    {
                        cellOffsetRow = 0;

                        this.AddPage(sheet);

                        // The per-page legend sets are cleared so each new page lists again the
                        // symbols it uses; saveGamma and saveAlpha2 are kept, so numbering stays
                        // the same across pages.
                        saveAlpha1.Clear();
                        saveAlpha3.Clear();
                    }

                    sheet.SetValue((int)xlCell.壁体種類, cellOffsetRow, 0, Constant.WallTypeName(structureType));

                    sheet.SetValue((int)xlCell.記号, cellOffsetRow, 0, structure.Name);

                    if (structureType == Belnedex.CommonEntity.Building.ComponentTypes.Window)
                    {
                        sheet.SetValue((int)xlCell.ガラス種類, cellOffsetRow, 0, structure.GlassName);
                        sheet.SetValue((int)xlCell.ブラインド種類, cellOffsetRow, 0, $"ブラインド種類: {Constant.BlindTypeName(structure.BlindType)}");

                        // BlindSC(false) is shown as [開] and BlindSC(true) as [閉]; a missing value
                        // prints "-", and others use two decimals.
                        var valueOpen = structure.BlindSC(false);
                        var valueClose = structure.BlindSC(true);
                        var windowSCOpen = valueOpen.HasValue ? valueOpen.Value.ToString("0.00") : "-";
                        var windowSCClose = valueClose.HasValue ? valueClose.Value.ToString("0.00") : "-";

                        // With no blind, only the open SC is printed, for example "SC: 0.55".
                        if (structure.BlindType == Belnedex.Brarerex.AcLoad6.Model.BlindType.なし)
                        {
                            sheet.SetValue((int)xlCell.SC, cellOffsetRow, 0, $"SC: {windowSCOpen}");
                        }
                        else
                        {
                            sheet.SetValue((int)xlCell.SC, cellOffsetRow, 0, $"SC: [開] {windowSCOpen} [閉] {windowSCClose}");
                        }

                        // K is printed with grouping and one decimal, so 1234.56 becomes
                        // "1,234.6"; null becomes "-".
                        var windowKSummer = (structure.K(Belnedex.Brarerex.AcLoad6.Model.SeasonType.夏)).HasValue ? (structure.K(Belnedex.Brarerex.AcLoad6.Model.SeasonType.夏) ?? 0m).ToString("#,0.0") : "-";
                        var windowKWinter = (structure.K(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬)).HasValue ? (structure.K(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬) ?? 0m).ToString("#,0.0") : "-";

                        string glassSummerK = ""; string glassWinterK = "";
                        // The glass K type name is appended only when a blind exists and GlassID
                        // is neither blank nor "0".
                        if (!(structure.BlindType == Belnedex.Brarerex.AcLoad6.Model.BlindType.なし) && !(string.IsNullOrWhiteSpace(structure.GlassID) || structure.GlassID == "0"))
                        {
                            // The summer part ends with a line break; together with the separator
                            // before 冬, this leaves an empty line between the two seasons.
                            glassSummerK = Environment.NewLine + $"({Enum.GetName(typeof(Belnedex.Brarerex.AcLoad6.Model.BlindExistType), structure.SummerGlassKType)})" + Environment.NewLine;
                            glassWinterK = Environment.NewLine + $"({Enum.GetName(typeof(Belnedex.Brarerex.AcLoad6.Model.BlindExistType), structure.WinterGlassKType)})";
                        }

                        // Without a blind the cell reads, for example, "夏: 5.9" and "冬: 6.1" on
                        // two lines.
                        sheet.SetValue((int)xlCell.K, cellOffsetRow, 0, $"夏: {windowKSummer}" + glassSummerK + Environment.NewLine + $"冬: {windowKWinter}" + glassWinterK);
                    }
                    else
                    {
                        // The image is placed before any other cell of the block; the call returns
                        // only after the image thread ends.
                        this.outputStructureImage(sheet, cellOffsetRow, structure);
                        // The ETD wall type line is written only when a type is set.
                        if (structure.ETDWallType != Belnedex.Brarerex.AcLoad6.Model.ETDWallType.指定なし)
                        {
                            sheet.SetValue((int)xlCell.壁タイプ, cellOffsetRow, 0, $" ETD壁タイプ: {Constant.ETDWallTypeName(structure.ETDWallType)}");
                        }

                        #region 表面・裏面

                        // Lower-side surface: sets tempGammaKey and, for nonzero values, writes
                        // the resistance into the α1 row; kinds not listed here leave the key as
                        // it was.
                        switch (structure.StructureKind)
                        {
                            case Belnedex.CommonEntity.Building.ComponentTypes.外壁:
                            case Belnedex.CommonEntity.Building.ComponentTypes.屋根:
                            case Belnedex.CommonEntity.Building.ComponentTypes.床:
                            case Belnedex.CommonEntity.Building.ComponentTypes.内壁:
                            case Belnedex.CommonEntity.Building.ComponentTypes.天井:

                                // For these kinds, gaibuAlpha and naibuAlpha hold the summer and
                                // winter AlphaO values.
                                gaibuAlpha = (structure.AlphaO(Belnedex.Brarerex.AcLoad6.Model.SeasonType.夏) ?? 0m);
                                naibuAlpha = (structure.AlphaO(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬) ?? 0m);
                                tempGammaKey = ",";
                                tempGammaKey += gaibuAlpha.ToString() + ",";
                                tempGammaKey += naibuAlpha.ToString() + ",";

                                // A season whose AlphaO is zero or null gets no resistance
                                // written.
                                if (gaibuAlpha != 0)
                                {
                                    sheet.SetValue((int)xlCell.材料_α1_γa_夏, cellOffsetRow, 0, structure.AlphaOGamma(Belnedex.Brarerex.AcLoad6.Model.SeasonType.夏));
                                }
                                if (naibuAlpha != 0)
                                {
                                    sheet.SetValue((int)xlCell.材料_α1_γa_冬, cellOffsetRow, 0, structure.AlphaOGamma(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬));
                                }
                                break;
                            case Belnedex.CommonEntity.Building.ComponentTypes.土間床:
                            case Belnedex.CommonEntity.Building.ComponentTypes.地中壁:
                                // Ground kinds have no summer side, so naibuAlpha holds the winter
                                // AlphaOGamma and the key takes the form ",-,value,".
                                naibuAlpha = (structure.AlphaOGamma(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬) ?? 0m);
                                tempGammaKey = ",";
                                tempGammaKey += "-,";
                                tempGammaKey += naibuAlpha.ToString() + ",";

                                sheet.SetValue((int)xlCell.材料_α1_γa_夏, cellOffsetRow, 0, "- ");
                                if (naibuAlpha != 0)
                                {
                                    sheet.SetValue((int)xlCell.材料_α1_γa_冬, cellOffsetRow, 0, structure.AlphaOGamma(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬));
                                }
                                break;
                        }

                        // Reset here so that kinds handled by neither switch write an empty symbol
                        // into the α1 row.
                        gammaSymbol = "";
                        switch (structure.StructureKind)
                        {
                            case Belnedex.CommonEntity.Building.ComponentTypes.外壁:
                            case Belnedex.CommonEntity.Building.ComponentTypes.屋根:
                            case Belnedex.CommonEntity.Building.ComponentTypes.床:
                                // 外壁, 屋根 and 床 share the αo symbol series; a key seen before
                                // reuses its symbol.
                                if (saveGamma.ContainsKey(tempGammaKey))
                                {
                                    gammaSymbol = saveGamma[tempGammaKey];
                                }
                                else
                                {
                                    // Symbols are numbered by first appearance; the third distinct
                                    // key becomes "αo3".
                                    gammaSymbol = "αo" + (1 + saveGamma.Count).ToString();

                                    saveGamma.Add(tempGammaKey, gammaSymbol);

                                }

                                // A symbol is added to the page legend the first time it appears
                                // on that page.
                                if (!saveAlpha1.ContainsKey(gammaSymbol))
                                {
                                    saveCellOffsetRow = cellOffsetRow;
                                    // Legend rows are addressed by how many symbols the page
                                    // already has, so the first symbol goes to offset 0 and the
                                    // second to offset 1.
                                    cellOffsetRow = saveAlpha1.Count;

                                    saveAlpha1.Add(gammaSymbol, "");
                                    // Only the first four symbols on a page are written; later
                                    // ones are still recorded, so they are not retried on that
                                    // page.
                                    if (saveAlpha1.Count <= 4)
                                    {
                                        sheet.SetValue((int)xlCell.外表面_記号, cellOffsetRow, 0, gammaSymbol);
                                        sheet.SetValue((int)xlCell.外表面_αo_夏, cellOffsetRow, 0, structure.AlphaO(Belnedex.Brarerex.AcLoad6.Model.SeasonType.夏));
                                        sheet.SetValue((int)xlCell.外表面_αo_冬, cellOffsetRow, 0, structure.AlphaO(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬));
                                    }

                                    // Restores the block offset so the following cells land in the
                                    // structure's own block.
                                    cellOffsetRow = saveCellOffsetRow;
                                }

                                break;
                            case Belnedex.CommonEntity.Building.ComponentTypes.内壁:
                            case Belnedex.CommonEntity.Building.ComponentTypes.天井:
                            case Belnedex.CommonEntity.Building.ComponentTypes.土間床:
                            case Belnedex.CommonEntity.Building.ComponentTypes.地中壁:
                                // Inner-side kinds use the αi series, which the upper-side code
                                // below also uses, so equal value pairs share one αi symbol.
                                if (saveAlpha2.ContainsKey(tempGammaKey))
                                {
                                    gammaSymbol = saveAlpha2[tempGammaKey];
                                }
                                else
                                {
                                    gammaSymbol = "αi" + (1 + saveAlpha2.Count).ToString();

                                    saveAlpha2.Add(tempGammaKey, gammaSymbol);
                                }

                                if (!saveAlpha3.ContainsKey(gammaSymbol))
                                {
                                    saveCellOffsetRow = cellOffsetRow;
                                    cellOffsetRow = saveAlpha3.Count;

                                    saveAlpha3.Add(gammaSymbol, "");
                                    if (saveAlpha3.Count <= 4)
                                    {
                                        sheet.SetValue((int)xlCell.内表面_記号, cellOffsetRow, 0, gammaSymbol);
                                        // Ground kinds show "- " for summer and only the winter
                                        // AlphaO in the legend.
                                        switch (structure.StructureKind)
                                        {
                                            case Belnedex.CommonEntity.Building.ComponentTypes.内壁:
                                            case Belnedex.CommonEntity.Building.ComponentTypes.天井:
                                                sheet.SetValue((int)xlCell.内表面_αi_夏, cellOffsetRow, 0, structure.AlphaO(Belnedex.Brarerex.AcLoad6.Model.SeasonType.夏));
                                                sheet.SetValue((int)xlCell.内表面_αi_冬, cellOffsetRow, 0, structure.AlphaO(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬));
                                                break;
                                            default:
                                                sheet.SetValue((int)xlCell.内表面_αi_夏, cellOffsetRow, 0, "- ");
                                                sheet.SetValue((int)xlCell.内表面_αi_冬, cellOffsetRow, 0, structure.AlphaO(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬));
                                                break;
                                        }
                                    }

                                    cellOffsetRow = saveCellOffsetRow;
                                }

                                break;
                        }

                        #endregion

                        //Material_Part1-3
                        sheet.SetValue((int)xlCell.材料_α1_材料, cellOffsetRow, 0, gammaSymbol);

                        // Material rows go downward from the block's top row; this saved offset
                        // brings writing back to the top row afterwards.
                        saveCellOffsetRow = cellOffsetRow;
                        int count = 0;

                        // Materials are matched to the structure by WallID and listed in
                        // ViewOrder.
                        foreach (var material in BM.DocData.StructureMaterials.FindAll(x => x.WallID == structure.ID).OrderBy(o => o.ViewOrder))
                        {
                            // Numbers run from 1 within each structure.
                            sheet.SetValue((int)xlCell.材料_番号, cellOffsetRow, 0, ++count);
                            sheet.SetValue((int)xlCell.材料_名称, cellOffsetRow, 0, material.Name);
                            // If either value exists, thickness is divided by 1000 (150 becomes
                            // 0.15) and a null thickness shows as 0; if both are null, both cells
                            // show "- ".
                            if (material.Thickness.HasValue || material.Lambda.HasValue)
                            {
                                sheet.SetValue((int)xlCell.材料_厚さ, cellOffsetRow, 0, ((material.Thickness ?? 0m) / 1000));
                                sheet.SetValue((int)xlCell.材料_λ, cellOffsetRow, 0, material.Lambda);

                            }
                            else
                            {
                                sheet.SetValue((int)xlCell.材料_厚さ, cellOffsetRow, 0, "- ");
                                sheet.SetValue((int)xlCell.材料_λ, cellOffsetRow, 0, "- ");
                            }
                            sheet.SetValue((int)xlCell.材料_γa, cellOffsetRow, 0, material.Gamma);

                            // Each material moves one row down; this offset is not checked against
                            // the block size.
                            cellOffsetRow++;
                        }

                        #region 上側

                        // Back to the block's top row, where the upper side, totals and K are
                        // written.
                        cellOffsetRow = saveCellOffsetRow;

                        // Ground kinds have no upper-side surface, so the α2 rows stay empty.
                        switch (structure.StructureKind)
                        {
                            case Belnedex.CommonEntity.Building.ComponentTypes.土間床:
                            case Belnedex.CommonEntity.Building.ComponentTypes.地中壁:
                                break;
                            default:

                                // Upper-side key built from the summer and winter AlphaI values,
                                // in the same form as the lower-side key.
                                gaibuAlpha = (structure.AlphaI(Belnedex.Brarerex.AcLoad6.Model.SeasonType.夏) ?? 0m);
                                naibuAlpha = (structure.AlphaI(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬) ?? 0m);
                                tempGammaKey = ",";
                                tempGammaKey += gaibuAlpha.ToString() + ",";
                                tempGammaKey += naibuAlpha.ToString() + ",";

                                // As on the lower side, a zero or null AlphaI skips that season's
                                // resistance.
                                if (gaibuAlpha != 0)
                                {
                                    sheet.SetValue((int)xlCell.材料_α2_γa_夏, cellOffsetRow, 0, structure.AlphaIGamma(Belnedex.Brarerex.AcLoad6.Model.SeasonType.夏));
                                }
                                if (naibuAlpha != 0)
                                {
                                    sheet.SetValue((int)xlCell.材料_α2_γa_冬, cellOffsetRow, 0, structure.AlphaIGamma(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬));
                                }

                                // Looks the key up in saveAlpha2, so an upper surface whose values
                                // match an inner lower surface gets the same αi symbol.
                                if (saveAlpha2.ContainsKey(tempGammaKey))
                                {
                                    gammaSymbol = saveAlpha2[tempGammaKey];
                                }
                                else
                                {
                                    gammaSymbol = "αi" + (1 + saveAlpha2.Count).ToString();

                                    saveAlpha2.Add(tempGammaKey, gammaSymbol);
                                }

                                // Same page-legend rule as on the lower side: it is written once
                                // per page, and only for the first four symbols.
                                if (!saveAlpha3.ContainsKey(gammaSymbol))
                                {
                                    saveCellOffsetRow = cellOffsetRow;
                                    cellOffsetRow = saveAlpha3.Count;

                                    saveAlpha3.Add(gammaSymbol, "");
                                    if (saveAlpha3.Count <= 4)
                                    {
                                        sheet.SetValue((int)xlCell.内表面_記号, cellOffsetRow, 0, gammaSymbol);
                                        sheet.SetValue((int)xlCell.内表面_αi_夏, cellOffsetRow, 0, structure.AlphaI(Belnedex.Brarerex.AcLoad6.Model.SeasonType.夏));
                                        sheet.SetValue((int)xlCell.内表面_αi_冬, cellOffsetRow, 0, structure.AlphaI(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬));
                                    }

                                    cellOffsetRow = saveCellOffsetRow;
                                }

                                // The α2 row shows the symbol chosen for the upper surface.
                                sheet.SetValue((int)xlCell.材料_α2_材料, cellOffsetRow, 0, gammaSymbol);
                                break;
                        }

                        // GammaTotal is written per season at the block's top row.
                        sheet.SetValue((int)xlCell.計_夏, cellOffsetRow, 0, structure.GammaTotal(Belnedex.Brarerex.AcLoad6.Model.SeasonType.夏));
                        sheet.SetValue((int)xlCell.計_冬, cellOffsetRow, 0, structure.GammaTotal(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬));
                        #endregion

                        // Ground kinds print only a winter K; other kinds print summer and winter
                        // on separate lines in the same format as windows.
                        switch (structure.StructureKind)
                        {
                            case Belnedex.CommonEntity.Building.ComponentTypes.土間床:
                            case Belnedex.CommonEntity.Building.ComponentTypes.地中壁:
                                var windKWinter = (structure.K(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬)).HasValue ? (structure.K(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬) ?? 0m).ToString("#,0.0") : "-";
                                sheet.SetValue((int)xlCell.K, cellOffsetRow, 0, $"冬: {windKWinter}");
                                break;
                            default:
                                var summerK = (structure.K(Belnedex.Brarerex.AcLoad6.Model.SeasonType.夏)).HasValue ? (structure.K(Belnedex.Brarerex.AcLoad6.Model.SeasonType.夏) ?? 0m).ToString("#,0.0") : "-";
                                var winterK = (structure.K(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬)).HasValue ? (structure.K(Belnedex.Brarerex.AcLoad6.Model.SeasonType.冬) ?? 0m).ToString("#,0.0") : "-";
                                sheet.SetValue((int)xlCell.K, cellOffsetRow, 0, $"夏: {summerK}" + Environment.NewLine + $"冬: {winterK}");
                                break;
                        }
                    }
                    // The note goes on the block's top row for windows and other structures alike.
                    sheet.SetValue((int)xlCell.備考, cellOffsetRow, 0, structure.Note);

                    // Moves to the next block; the page check at the start of the loop uses this
                    // new offset.
                    cellOffsetRow += this.rowBlockCount;
                }
            }

            logger.Info(LogUtility.GetEndLog(""));
            // Returns true on every path that completes.
            return true;
        }

        /// <summary>
        /// 構造断面図出力
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="cellOffsetRow"></param>
        /// <param name="structure"></param>
        private void outputStructureImage(Belnedex.ExBook.AS.ExSheet sheet, int cellOffsetRow, StructureInfo structure)
        {
            // Packs the arguments for the thread method, which reads them by index: sheet, row
            // offset, component kind, material file names and picture orientation.
            var args = new object[] { sheet,                     //0
                                      cellOffsetRow,             //1
                                      structure.StructureKind,   //2
                                      BM.DocData.StructureMaterials.FindAll(x => x.WallID == structure.ID).Select(x => x.FileName).ToList(),  //3
                                      structure.PictureOrientation }; //4
            // The image is built on a new thread set to STA; Join blocks until it has finished
            // placing the image, so blocks are written one at a time.
            var outputProc = new Thread(setStructureImage);
            outputProc.IsBackground = true;
            outputProc.SetApartmentState(ApartmentState.STA);
            outputProc.Start(args);
            outputProc.Join();
        }

        /// <summary>
        /// 外部スレッドから呼び出し
        /// </summary>
        /// <param name="args"></param>
        private void setStructureImage(object args)
        {
            // Unpacks the argument array in the index order set by outputStructureImage.
            var param = (object[])args;
            // materialCount holds the component kind from index 2, not a count.
            var materialCount = (Belnedex.CommonEntity.Building.ComponentTypes)param[2];
            var materialFileNames = (List<string>)param[3];
            var direction = (Belnedex.Brarerex.AcLoad6.Model.OrientationType)param[4];

            // The wall image is built from the material file names, orientation and component
            // kind.
            BitmapImage img = PresentationUtility.GetWallImage(materialFileNames, direction, materialCount);

            // The image is encoded as a single JPEG frame so it can be turned into a
            // System.Drawing image through a stream.
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(img));

            //Serialize BitmapImage and set image
            using (MemoryStream memoryStream = new MemoryStream())
            {
                encoder.Save(memoryStream);
                // Rewinds the stream after saving so Image.FromStream reads from the start.
                memoryStream.Position = 0;

                var reportSheet = (Belnedex.ExBook.AS.ExSheet)param[0];
                var offset = (int)param[1];
                // The picture spans the range from the イメージ cell to the イメージ終点 cell, shifted by
                // the block offset.
                reportSheet.SetRangeImage((int)xlCell.イメージ, (int)xlCell.イメージ終点, offset, 0, System.Drawing.Image.FromStream(memoryStream));
            }

            // Queues a shutdown of this thread's dispatcher at idle priority, then runs it; Run
            // returns once work already queued has been processed, and the thread can then end.
            Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.SystemIdle);
            Dispatcher.Run();
        }

    }
}
