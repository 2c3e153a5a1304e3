/*
 * Fills the structure-list report sheet. For every structure in the document, grouped by component
 * kind in enum order, it writes a fixed block of rows: kind, name, a section image or glass data,
 * the materials, surface coefficients, totals and K values. Surface coefficients that repeat share
 * a numbered label (αo1, αi1, …), and each label's values are listed once per page in small legend
 * areas. When the next block would run past the template's last row, a new page is added and the
 * per-page legends restart. Section images are rendered on a separate STA thread, and the caller
 * waits for it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using AlriDex.Common;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

using Belnedex.ExBook.AS;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using Belnedex.Brarerex.AcLoad7.Presentation;

using Constant = Belnedex.Brarerex.AcLoad7.Common.Constant;
using Belnedex.CommonEntity;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Print
{
  public class ReportSheetStructureList : ReportSheet
  {
    private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

      /// <summary>
      /// Sheet rows of the first data block and of the last usable row. They are read from the
      /// template on each UpdateSheet call and used to decide when a new page is needed.
      /// </summary>
      private int startRow;
      private int endRow;

      /// <summary>
      /// Rows reserved for one structure block. rowOffset grows by this after every structure, so
      /// blocks sit at offsets 0, 15, 30 and so on.
      /// </summary>
      private readonly int rowBlockCount = 15;

      /// <summary>
      /// Ids of template cells. ExSheet resolves them to positions, and GetRow turns one into its
      /// row. The four ids from 外表面_記号 to 外表面_αo_最終行 (1 to 4) bound the outer legend, and the four
      /// ids from 内表面_記号 to 内表面_αi_最終行 (5 to 8) bound the inner legend. Each legend therefore holds
      /// 4 entries per page.
      /// </summary>
      private enum xlCell : int
      {
          外表面_記号 = 1,
          外表面_αo_夏 = 2,
          外表面_αo_冬 = 3,
          外表面_αo_最終行 = 4,
          内表面_記号 = 5,
          内表面_αi_夏 = 6,
          内表面_αi_冬 = 7,
          内表面_αi_最終行 = 8,
          壁体種類 = 11,
          記号 = 12,
          構造 = 13,
          イメージ = 14,
          イメージ終点 = 15,
          壁タイプ = 16,
          ガラス種類 = 17,
          ブラインド種類 = 18,
          SC = 19,
          予備 = 20,
          材料_α1_材料 = 21,
          材料_α1_γa_夏 = 22,
          材料_α1_γa_冬 = 23,
          材料_番号 = 24,
          材料_名称 = 25,
          材料_厚さ = 26,
          材料_λ = 27,
          材料_γa = 28,
          材料_最終行 = 29,
          材料_α2_材料 = 30,
          材料_α2_γa_夏 = 31,
          材料_α2_γa_冬 = 32,
          計_夏 = 33,
          計_冬 = 34,
          K = 35,
          備考 = 36,
          材料_厚さ_単位 = 37,
          最終行 = 100
      }

      public ReportSheetStructureList(PageNumber pageNumber)
      :base(pageNumber)
    {
      // Resolves this report's sheet name from the shared constant table, so UpdateSheet can
      // register it.
      _sheetName = Constant.ExcelSheetName(ExcelSheet.構造体一覧);

    }


    /// <summary>
    /// Walks every structure and writes one block per structure, paging when the template runs out
    /// of rows. Always returns true.
    /// </summary>
    public override bool UpdateSheet(ExSheet sheet)
    {
      logger.LogInformation(LogUtility.GetStartLog(string.Empty));

      this.sheetNames.Add(_sheetName);

      // データ開始行取得
      startRow = sheet.GetRow((int)xlCell.壁体種類);
      // endRow is the template's last row. A block starts on a new page once startRow + rowOffset
      // exceeds it.
      endRow = sheet.GetRow((int)xlCell.最終行);

      int rowOffset = 0;
      string k_summer = "";

      // 作業用変数
      int paramOffsetRow = 0;
      string k_winter = "";
      decimal aoWinterCalcValue = decimal.Zero;
      decimal aoSummerCalcValue = decimal.Zero;

      // Key built from a structure's surface coefficient values, e.g. ",23,9,". Structures with
      // equal values get the same key and so the same label.
      string alphaListChecker = "";

      // Summer maps map a value key to its label and live for the whole sheet, so label numbers
      // keep counting across pages. Winter maps hold the labels already written into the current
      // page's legend.
      Dictionary<string, string> aoListSummer = new Dictionary<string, string>();
      Dictionary<string, string> aoListWinter = new Dictionary<string, string>();
      Dictionary<string, string> aiListSummer = new Dictionary<string, string>();
      Dictionary<string, string> aiListWinter = new Dictionary<string, string>();

      foreach (ComponentTypes structureType in Enum.GetValues(typeof(ComponentTypes)))
      {
        if (structureType == ComponentTypes.None)
          continue;

        foreach (StructureInfo structure in BM.DocData.Structures.FindAll(x => x.StructureKind == structureType))
        {
          // Page break. Only the winter maps are cleared, so a label already numbered is written
          // into the new page's legend again the first time it appears there.
          if (startRow + rowOffset > endRow)
          {
            rowOffset = 0;
            this.AddPage(sheet);
            aoListWinter.Clear();
            aiListWinter.Clear();
          }

          // 壁体ブロック
          sheet.SetValue((int)xlCell.壁体種類, rowOffset, 0, Constant.WallTypeName(structureType));
          sheet.SetValue((int)xlCell.記号, rowOffset, 0, structure.Name);

          //印刷単位を追記
          if (rowOffset == 0)
          {
              var unit = "[ｍ]";
              if( BM.DocData.DocumentProperty.PrintStructureListUnit == PrintUnitType.mm)
              {
                  unit = "[ｍｍ]";
              }
              sheet.SetValue((int)xlCell.材料_厚さ_単位, rowOffset, 0, unit);
          }

          if (structureType == ComponentTypes.窓ガラス)
          {
            string sc;
            string sc_close;
            string defOfSummerGlassKType;
            string defOfWinterGlassKType;

            //U値とかSC値
            sheet.SetValue((int)xlCell.ガラス種類, rowOffset, 0, structure.GlassName);
            sheet.SetValue((int)xlCell.ブラインド種類, rowOffset, 0, $"ブラインド種類: {Constant.BlindTypeName(structure.BlindType)}");

            // SCの設定(ブラインドなし)
            sc = structure.BlindSC(false) == null ? "-" : structure.BlindSC(false).Value.ToString("0.00");
            //ブラインドありの場合、開閉で値を設定する
            if (structure.BlindType == BlindType.なし)
            {
                sheet.SetValue((int)xlCell.SC, rowOffset, 0, $"SC: {sc}");
            }
            else
            {
                // With a blind, both the open (false) and closed (true) coefficients are shown,
                // e.g. "SC: [開] 0.60 [閉] 0.45".
                sc = structure.BlindSC(false) == null ? "-" : structure.BlindSC(false).Value.ToString("0.00");
                sc_close = structure.BlindSC(true) == null ? "-" : structure.BlindSC(true).Value.ToString("0.00");
                sheet.SetValue((int)xlCell.SC, rowOffset, 0, $"SC: [開] {sc} [閉] {sc_close}");
            }

            k_summer = structure.K(SeasonType.夏期) == null ? "-" : structure.K(SeasonType.夏期).Value.ToString("#,0.0");
            k_winter = structure.K(SeasonType.冬期) == null ? "-" : structure.K(SeasonType.冬期).Value.ToString("#,0.0");

            //ガラス種類を種類で印刷判断
            if (structure.BlindType != BlindType.なし && (!string.IsNullOrWhiteSpace(structure.GlassID)) && structure.GlassID != "0")
            {
                defOfSummerGlassKType = Environment.NewLine + $"({Enum.GetName(typeof(BlindExistType), structure.SummerGlassKType)})" + Environment.NewLine;
                defOfWinterGlassKType = Environment.NewLine + $"({Enum.GetName(typeof(BlindExistType), structure.WinterGlassKType)})";
            }
            else
            {
                defOfSummerGlassKType = string.Empty;
                defOfWinterGlassKType = string.Empty;
            }
            sheet.SetValue((int)xlCell.K, rowOffset, 0, $"夏: {k_summer}{defOfSummerGlassKType}" + Environment.NewLine + $"冬: {k_winter}{defOfWinterGlassKType}");
          }
          else
          {
            // 構造断面図
            this.outputStructureImage(sheet, rowOffset, structure);

            if (structure.ETDWallType != ETDWallType.Null)
            {
                sheet.SetValue((int)xlCell.壁タイプ, rowOffset, 0, $" ETD壁タイプ: {Constant.ETDWallTypeName(structure.ETDWallType)}");
            }

            // αo
            switch (structure.StructureKind)
            {
                case Belnedex.CommonEntity.Building.ComponentTypes.外壁:
                case Belnedex.CommonEntity.Building.ComponentTypes.屋根:
                case Belnedex.CommonEntity.Building.ComponentTypes.地中壁:
                case Belnedex.CommonEntity.Building.ComponentTypes.単体天井:
                case Belnedex.CommonEntity.Building.ComponentTypes.土間床:
                    // Missing outer coefficients count as zero. A zero value leaves the α1 γa cell
                    // empty, but it still takes part in the key.
                    aoSummerCalcValue = structure.AlphaO(SeasonType.夏期) ?? decimal.Zero;
                    aoWinterCalcValue = structure.AlphaO(SeasonType.冬期) ?? decimal.Zero;
                    alphaListChecker = ",";
                    alphaListChecker = alphaListChecker + aoSummerCalcValue.ToString() + ",";
                    alphaListChecker = alphaListChecker + aoWinterCalcValue.ToString() + ",";
                    if (aoSummerCalcValue != decimal.Zero)
                    {
                        sheet.SetValue((int)xlCell.材料_α1_γa_夏, rowOffset, 0, structure.AlphaOGamma(SeasonType.夏期));
                    }
                    if (aoWinterCalcValue != decimal.Zero)
                    {
                        sheet.SetValue((int)xlCell.材料_α1_γa_冬, rowOffset, 0, structure.AlphaOGamma(SeasonType.冬期));
                    }                    
                    break;
                case Belnedex.CommonEntity.Building.ComponentTypes.内壁:
                case Belnedex.CommonEntity.Building.ComponentTypes.天井_床:                    
                    // Interior kinds use only the winter AlphaOGamma value for the key, with "-"
                    // in the summer slot. For example, 0.11 gives ",-,0.11,".
                    aoWinterCalcValue = structure.AlphaOGamma(SeasonType.冬期) ?? decimal.Zero;
                    alphaListChecker = ",";
                    alphaListChecker += "-,";
                    alphaListChecker = alphaListChecker + aoWinterCalcValue.ToString() + ",";
                    sheet.SetValue((int)xlCell.材料_α1_γa_夏, rowOffset, 0, "-" + " ");
                    if (aoWinterCalcValue != decimal.Zero)
                    {
                        sheet.SetValue((int)xlCell.材料_α1_γa_冬, rowOffset, 0, structure.AlphaOGamma(SeasonType.冬期));
                    }
                    break;
                case Belnedex.CommonEntity.Building.ComponentTypes.窓ガラス:
                default:
                    break;
            }

            //データを克明する
            string preText = "";
            // Outer kinds get αo labels. Slab-ceiling, earth floor, interior wall and
            // ceiling/floor get αi labels from the key built above. Any other kind leaves preText
            // empty.
            switch (structure.StructureKind)
            {
                case Belnedex.CommonEntity.Building.ComponentTypes.外壁:
                case Belnedex.CommonEntity.Building.ComponentTypes.屋根:
                case Belnedex.CommonEntity.Building.ComponentTypes.地中壁:
                    if (aoListSummer.ContainsKey(alphaListChecker))
                    {
                        preText = aoListSummer[alphaListChecker];
                    }
                    else
                    {
                        // New label number is the count plus one, e.g. the third distinct key
                        // becomes "αo3".
                        preText = "αo" + (System.Convert.ToInt16(1 + aoListSummer.Count)).ToString();
                        aoListSummer.Add(alphaListChecker, preText);
                    }

                    // When the label is new on this page, rowOffset is briefly set to its legend
                    // index (0 for the first entry). Its values are written into the legend, and
                    // then the block offset is restored.
                    if (!aoListWinter.ContainsKey(preText))
                    {
                        paramOffsetRow = rowOffset;
                        rowOffset = aoListWinter.Count;
                        aoListWinter.Add(preText, "");
                        // Past 4 legend entries, the label is still recorded but not printed.
                        if (aoListWinter.Count <= (int)xlCell.外表面_αo_最終行 - (int)xlCell.外表面_記号 + 1)
                        {
                            sheet.SetValue((int)xlCell.外表面_記号, rowOffset, 0, preText);
                            sheet.SetValue((int)xlCell.外表面_αo_夏, rowOffset, 0, structure.AlphaO(SeasonType.夏期));
                            sheet.SetValue((int)xlCell.外表面_αo_冬, rowOffset, 0, structure.AlphaO(SeasonType.冬期));
                        }
                        rowOffset = paramOffsetRow;
                    }

                    break;
                case Belnedex.CommonEntity.Building.ComponentTypes.単体天井:
                case Belnedex.CommonEntity.Building.ComponentTypes.土間床:
                case Belnedex.CommonEntity.Building.ComponentTypes.内壁:
                case Belnedex.CommonEntity.Building.ComponentTypes.天井_床:
                    if (aiListSummer.ContainsKey(alphaListChecker))
                    {
                        preText = aiListSummer[alphaListChecker];
                    }
                    else
                    {
                        preText = "αi" + (System.Convert.ToInt16(1 + aiListSummer.Count)).ToString();
                        aiListSummer.Add(alphaListChecker, preText);
                    }


                    if (!aiListWinter.ContainsKey(preText))
                    {
                        paramOffsetRow = rowOffset;
                        rowOffset = aiListWinter.Count;
                        aiListWinter.Add(preText, "");
                        if (aiListWinter.Count <= (int)xlCell.内表面_αi_最終行 - (int)xlCell.内表面_記号 + 1)
                        {
                            sheet.SetValue((int)xlCell.内表面_記号, rowOffset, 0, preText);
                            // Slab-ceiling and earth floor print their AlphaO values in both
                            // seasons. Interior wall and ceiling/floor print "-" for summer.
                            switch (structure.StructureKind)
                            {
                                case Belnedex.CommonEntity.Building.ComponentTypes.単体天井:
                                case Belnedex.CommonEntity.Building.ComponentTypes.土間床:
                                    sheet.SetValue((int)xlCell.内表面_αi_夏, rowOffset, 0, structure.AlphaO(SeasonType.夏期));
                                    sheet.SetValue((int)xlCell.内表面_αi_冬, rowOffset, 0, structure.AlphaO(SeasonType.冬期));
                                    break;
                                default:
                                    sheet.SetValue((int)xlCell.内表面_αi_夏, rowOffset, 0, "-" + " ");
                                    sheet.SetValue((int)xlCell.内表面_αi_冬, rowOffset, 0, structure.AlphaO(SeasonType.冬期));
                                    break;
                            }
                        }
                        rowOffset = paramOffsetRow;
                    }
                    break;
            }
            // The α1 label goes on the block's first row beside the materials.
            sheet.SetValue((int)xlCell.材料_α1_材料, rowOffset, 0, preText);

            // 材料ブロック
            paramOffsetRow = rowOffset;
            int materialCount = 0;
            decimal? totalGamma = null;
            // One row per material of this structure, ordered by ViewOrder and starting at the
            // block's first row. rowOffset is restored afterwards, so later cells return to the
            // first row.
            foreach (StructureMaterial wallMaterial in BM.DocData.StructureMaterials.FindAll(x => x.WallID == structure.ID).OrderBy(o => o.ViewOrder))
            {
              sheet.SetValue((int)xlCell.材料_番号, rowOffset, 0, ++materialCount);
              sheet.SetValue((int)xlCell.材料_名称, rowOffset, 0, wallMaterial.Name);
              if( wallMaterial.Thickness != null || wallMaterial.Lambda != null )
              {
                  // Thickness is stored in mm. For the metre unit it is divided by 1000 and given
                  // 4 decimals, so 120 becomes "0.1200". For the mm unit it is printed with 1
                  // decimal, as "120.0", and a null prints as "0.0".
                  string value = ((wallMaterial.Thickness ?? 0) / 1000).ToString("#,0." + new string('0', System.Convert.ToInt16(4))); 
                  if( BM.DocData.DocumentProperty.PrintStructureListUnit == PrintUnitType.mm )
                  {
                      if( wallMaterial.Thickness == null )
                      {
                        value = ((decimal)0).ToString("#,0." + new string('0', System.Convert.ToInt16(1)));
                      }else{
                        value = ((decimal)wallMaterial.Thickness).ToString("#,0." + new string('0', System.Convert.ToInt16(1)));
                      }
                  }
                  sheet.SetValue((int)xlCell.材料_厚さ, rowOffset, 0, value);
                  sheet.SetValue((int)xlCell.材料_λ, rowOffset, 0, wallMaterial.Lambda);
              }else{
                  sheet.SetValue((int)xlCell.材料_厚さ, rowOffset, 0, "-" + " ");
                  sheet.SetValue((int)xlCell.材料_λ, rowOffset, 0, "-" + " ");
              }
              sheet.SetValue((int)xlCell.材料_γa, rowOffset, 0, wallMaterial.Gamma);

              if (wallMaterial.Gamma != null)
              {
                totalGamma = (totalGamma ?? 0) + wallMaterial.Gamma.Value;
              }

              rowOffset += 1;
            }
            rowOffset = paramOffsetRow;

            //αi
            switch (structure.StructureKind)
            {
                case Belnedex.CommonEntity.Building.ComponentTypes.内壁 :
                case Belnedex.CommonEntity.Building.ComponentTypes.天井_床:
                    break;
                default:
                    aoSummerCalcValue = structure.AlphaI(SeasonType.夏期) ?? decimal.Zero;
                    aoWinterCalcValue = structure.AlphaI(SeasonType.冬期) ?? decimal.Zero;
                    alphaListChecker = ",";
                    alphaListChecker = alphaListChecker + aoSummerCalcValue.ToString() + ",";
                    alphaListChecker = alphaListChecker + aoWinterCalcValue.ToString() + ",";
                    if (aoSummerCalcValue != decimal.Zero)
                    {
                        sheet.SetValue((int)xlCell.材料_α2_γa_夏, rowOffset, 0, structure.AlphaIGamma(SeasonType.夏期));
                    }
                    if (aoWinterCalcValue != decimal.Zero)
                    {
                        sheet.SetValue((int)xlCell.材料_α2_γa_冬, rowOffset, 0, structure.AlphaIGamma(SeasonType.冬期));
                    }

                    if (aiListSummer.ContainsKey(alphaListChecker))
                    {
                        preText = aiListSummer[alphaListChecker];
                    }
                    else
                    {
                        preText = "αi" + (System.Convert.ToInt16(1 + aiListSummer.Count)).ToString();
                        aiListSummer.Add(alphaListChecker, preText);
                    }

                    if (!aiListWinter.ContainsKey(preText))
                    {
                        paramOffsetRow = rowOffset;
                        rowOffset = aiListWinter.Count;
                        aiListWinter.Add(preText, "");
                        if (aiListWinter.Count <= (int)xlCell.内表面_αi_最終行 - (int)xlCell.内表面_記号 + 1)
                        {
                            sheet.SetValue((int)xlCell.内表面_記号, rowOffset, 0, preText);
                            sheet.SetValue((int)xlCell.内表面_αi_夏, rowOffset, 0, structure.AlphaI(SeasonType.夏期));
                            sheet.SetValue((int)xlCell.内表面_αi_冬, rowOffset, 0, structure.AlphaI(SeasonType.冬期));
                        }
                        rowOffset = paramOffsetRow;
                    }

                    // The α2 label is written on the block's first row, because rowOffset was
                    // restored after the materials.
                    sheet.SetValue((int)xlCell.材料_α2_材料, rowOffset, 0, preText);

                    break;
            }

            // 合計
            sheet.SetValue((int)xlCell.計_夏, rowOffset, 0, structure.GammaTotal(SeasonType.夏期));
            sheet.SetValue((int)xlCell.計_冬, rowOffset, 0, structure.GammaTotal(SeasonType.冬期));

            // K
            Belnedex.CommonEntity.Building.ComponentTypes structureKind = structure.StructureKind;
            // Interior kinds show only winter K. Other kinds show summer and winter on two lines,
            // with one decimal and thousands separators, and "-" when null.
            switch (structureKind)
            {
                case Belnedex.CommonEntity.Building.ComponentTypes.内壁:
                case Belnedex.CommonEntity.Building.ComponentTypes.天井_床:
                    k_winter = structure.K(SeasonType.冬期) == null ? "-" : structure.K(SeasonType.冬期).Value.ToString("#,0.0");
                    sheet.SetValue((int)xlCell.K, rowOffset, 0, $"冬: {k_winter}");
                    break;
                default:
                    k_summer = structure.K(SeasonType.夏期) == null ? "-" : structure.K(SeasonType.夏期).Value.ToString("#,0.0");
                    k_winter = structure.K(SeasonType.冬期) == null ? "-" : structure.K(SeasonType.冬期).Value.ToString("#,0.0");
                    sheet.SetValue((int)xlCell.K, rowOffset, 0, $"夏: {k_summer}" + Environment.NewLine + $"冬: {k_winter}");
                    break;
            }

        }
          // The note applies to glass and non-glass blocks alike and sits on the block's first
          // row.
          sheet.SetValue((int)xlCell.備考, rowOffset, 0, structure.Note);

        // 次のブロックに移動
        rowOffset += rowBlockCount;
        }

      }

      logger.LogInformation(LogUtility.GetEndLog(string.Empty));

      return true;
    }

    /// <summary>
    /// Runs image rendering on a background STA thread, because WPF imaging objects need an STA
    /// thread. Join makes the call synchronous, so images are placed in order before the next block
    /// is written.
    /// </summary>
    private void outputStructureImage(ExSheet sheet, int cellOffsetRow, StructureInfo structure)
    {
        Thread t = new Thread(this.setStructureImage);
        t.IsBackground = true;
        t.SetApartmentState(ApartmentState.STA);

        // Argument order is fixed: sheet, row offset, kind, material file names and orientation.
        // setStructureImage reads them back by these indexes.
        object[] args = new object[]
                {
                    sheet,cellOffsetRow,structure.StructureKind
                    ,BM.DocData.StructureMaterials.FindAll(x => x.WallID == structure.ID).Select(x => x.FileName).ToList()
                    ,structure.PictureOrientation
                };
        t.Start(args);

        t.Join();
    }

    /// <summary>
    /// Thread body. It builds the wall image from the material files, encodes it as JPEG in memory,
    /// and places it across the cells from イメージ to イメージ終点 at the block's row offset.
    /// </summary>
    private void setStructureImage(object args)
    {
        object[] argsArray = (object[])args;
        ComponentTypes structureType = (ComponentTypes)argsArray[2];
        List<string> materialFileNames = (List<string>)argsArray[3];
        OrientationType pictureOrientation = (OrientationType)argsArray[4];

        BitmapImage bitmapImage = PresentationUtility.GetWallImage(materialFileNames, pictureOrientation, structureType);

        var jpegEnc = new JpegBitmapEncoder();
        jpegEnc.Frames.Add(BitmapFrame.Create(bitmapImage));

        using (var stram = new MemoryStream())
        {
            jpegEnc.Save(stram);
            // The stream is rewound after saving, so Image.FromStream reads the JPEG from its
            // first byte.
            stram.Position = 0;

            ExSheet sheet = (ExSheet)argsArray[0];
            int cellOffsetRow = (int)argsArray[1];
            sheet.SetRangeImage((int)xlCell.イメージ, (int)xlCell.イメージ終点, cellOffsetRow, 0, Image.FromStream(stram));
        }

        // Gets or creates this thread's dispatcher and queues its shutdown at idle priority. Run
        // then processes pending work until the shutdown runs and returns, which lets the thread
        // end and Join in outputStructureImage return.
        Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.SystemIdle);
        Dispatcher.Run();

    }
  }
}
