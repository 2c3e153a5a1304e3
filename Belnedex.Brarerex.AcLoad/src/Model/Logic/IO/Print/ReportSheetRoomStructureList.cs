/*
 * Fills a per-room list of structure entries (orientation, type, size, area, eaves, adjoining
 * non-air-conditioned room, ground depth) into a copy of a template sheet. UpdateSheet copies the
 * template, reads the first and last writable rows, then runs two passes over the selected rooms.
 * The first pass only counts lines to learn the total page count for titles. The second writes
 * rows through setDataDetail. chkNewPage and setTitle share the row offset, the total page count
 * and the copy counter, so a row overflow adds a page, or a fresh copy of the template once a
 * sheet holds its page limit.
 */
using Belnedex.ExBook.AS;
using Belnedex.CommonEntity;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using Belnedex.Brarerex.AcLoad6.Model.Entity;
using AlriDex.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.Brarerex.AcLoad.Model.Logic.IO.Print
{
  /// <summary>
  /// 室別計算構造体リストシートにデータを代入する
  /// </summary>
  public class ReportSheetRoomStructureList : ReportSheet
  {
    /// <summary>
    /// エクセルセル列定義
    /// </summary>
    private enum xlCell
    {
      /// <summary>
      /// 階
      /// </summary>
      階 = 1,
      /// <summary>
      /// 室番号
      /// </summary>
      室番号,
      /// <summary>
      /// 室名
      /// </summary>
      室名,
      /// <summary>
      /// 空調室
      /// </summary>
      空調室 = 93,
      /// <summary>
      /// 計算対象
      /// </summary>
      計算対象 = 94,
      /// <summary>
      /// 方位
      /// </summary>
      方位 = 21,
      /// <summary>
      /// 記号
      /// </summary>
      記号,
      /// <summary>
      /// 種類
      /// </summary>
      種類,
      /// <summary>
      /// 幅
      /// </summary>
      幅,
      /// <summary>
      /// 高さ
      /// </summary>
      高さ,
      /// <summary>
      /// 面積
      /// </summary>
      面積,
      /// <summary>
      /// 窓面積
      /// </summary>
      差し引く窓面積,
      /// <summary>
      /// 合計面積
      /// </summary>
      合計面積,
      /// <summary>
      /// ひさし記号
      /// </summary>
      ひさし記号,
      /// <summary>
      /// 非空調室
      /// </summary>
      非空調室,
      /// <summary>
      /// 地中深さ
      /// </summary>
      地中深さ,
      /// <summary>
      /// 備考
      /// </summary>
      備考,
      /// <summary>
      /// 最終行
      /// </summary>
      最終行 = 100,
      /// <summary>
      /// タイトル
      /// </summary>
      タイトル = 201
    }
    /// <summary>
    /// First and last writable rows of a page; a row offset is valid while startRow + offset &lt;=
    /// endRow.
    /// </summary>
    private int startRow;
    private int endRow;
    private int printMaxPageCount; //印刷ページ数
    /// <summary>
    /// Starts at 1 because the copy made in UpdateSheet is sheet one, so extra copies are suffixed
    /// from 2 upward.
    /// </summary>
    private int printSheetCount = 1; //複製シート数
    /// <summary>
    /// Null means every room is output; otherwise only rooms whose ID is in the list.
    /// </summary>
    private List<int> outputRooms;
    /// <summary>
    /// Chooses the "r" template in the constructor and turns on the 空調室 column in setDataRoomName.
    /// </summary>
    private bool roomAirConditionCalcFlag;
    private string outputSheetName;

    /// <summary>
    /// ログ機能
    /// </summary>
    static private log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

    /// <summary>
    /// 室別計算構造体リストのシート操作に操作するイニシャライザ
    /// </summary>
    /// <param name="pageNumber">保管するシートのページ番号種別</param>
    /// <param name="outputRooms">出力対象の室ID</param>
    public ReportSheetRoomStructureList(PageNumber pageNumber, List<int> outputRooms = null)
      : base(pageNumber)
    {
      roomAirConditionCalcFlag = BM.DocData.Information.IsRoomAirConditionEnabled || BM.DocData.Information.IsCalcStructureEnabled;
      if (roomAirConditionCalcFlag)
      {
        //シート名格納
        _sheetName = Constant.ExcelSheetName(ExcelSheet.r室別計算構造体リスト_記入);
      }
      else
      {
        //シート名格納
        _sheetName = Constant.ExcelSheetName(ExcelSheet.室別計算構造体リスト_記入);
      }
      // Base name for the first copy, for numbered extra copies and for the page title.
      outputSheetName = Constant.OutputExcelSheetName(_sheetName);
      this.outputRooms = outputRooms;
    }

    /// <summary>
    /// シートの更新
    /// </summary>
    /// <param name="sourceSheet">入力対象シート取得</param>
    public override bool UpdateSheet(ExSheet sourceSheet)
    {
      logger.Info(LogUtility.GetStartLog(""));

      //指定のシート名でシートを追加
      ExSheet sheet = sourceSheet;
      // The name is registered before copying; from here on sheet is the copy, while sourceSheet
      // stays the clean template for later copies in chkNewPage.
      sheetNames.Add(outputSheetName);
      sheet = sourceSheet.OwnerCollection.Copy(sourceSheet, outputSheetName, sourceSheet);

      // 最終行 - 99 is 1 and 最終行 - 0 is 100, so both bounds are looked up through GetRow from those
      // two values.
      this.startRow = sheet.GetRow((int)xlCell.最終行 - 99);
      this.endRow = sheet.GetRow((int)xlCell.最終行 - 0);

      //ページ数取得
      decimal lineCount = 0;
      // Counting pass that mirrors the writing pass. For example, with startRow 5 and endRow 7,
      // offsets 0 to 2 fit; a room with two structures uses 2 lines plus 1 blank, so the next
      // room's first line hits 5+3 > 7 and starts page 2.
      this.printMaxPageCount = 1;
      foreach (Room room in BM.DocData.Rooms)
      {
        if (this.outputRooms == null || this.outputRooms.Contains(room.ID))
        {
          bool isFound = false;
          foreach (RoomStructure item in BM.DocData.RoomStructures.FindAll(x => x.RoomID == room.ID))
          {
            if (this.startRow + lineCount > this.endRow)
            {
              this.printMaxPageCount++;
              lineCount = 0;
            }
            lineCount++;
            isFound = true;
          }
          if (isFound)
          {
            // The blank line is added without a page check; the next line's check absorbs any
            // overflow.
            lineCount = lineCount + 1; //室の後で1行ブランクを入れている.
            continue;
          }
          // A room with no structures still uses one line for its name.
          if (this.startRow + lineCount > this.endRow)
          {
            this.printMaxPageCount++;
            lineCount = 0;
          }
          lineCount++;
        }
      }

      // Offset relative to startRow; chkNewPage resets it to 0 on every new page.
      int cellOffsetRow = 0;
      //シートに値を更新
      foreach (Room room in BM.DocData.Rooms.OrderBy(x => x.ViewOrder))
      {
        if (this.outputRooms == null || this.outputRooms.Contains(room.ID))
        {
          // Checked before the title so that a room starting after an overflowing blank row opens
          // on a new page.
          this.chkNewPage(sourceSheet, ref sheet, ref cellOffsetRow); // 改ページチェック
          //タイトル出力
          this.setTitle(sheet, cellOffsetRow);

          //印刷データを取得する
          this.setDataDetail(sourceSheet, ref sheet, room, ref cellOffsetRow);
          // For a room with structures this is the blank separator row. For a room without any, it
          // moves past the name-only row, which matches the single line counted in the first pass.
          cellOffsetRow += 1; //室の後で1行ブランクを入れる.
        }
      }

      logger.Info(LogUtility.GetEndLog(""));

      return true;
    }

    /// <summary>
    /// 印刷データをシートにセットする(詳細部)
    /// </summary>
    /// <param name="sourceSheet">入力対象シート取得</param>
    /// <param name="sheet">入力対象シート</param>
    /// <param name="room">室</param>
    /// <param name="cellOffsetRow">行</param>
    private void setDataDetail(ExSheet sourceSheet, ref ExSheet sheet, Room room, ref int cellOffsetRow)
    {
      // True once the room name has been written on the current page. A page break clears it, so
      // the name is repeated at the top of each continued page.
      bool isOuput = false;
      bool isChecked = false;

      // Structures are written in ViewOrder, one row each.
      foreach (RoomStructure assoc in BM.DocData.RoomStructures.FindAll(x => x.RoomID == room.ID).OrderBy(x => x.ViewOrder))
      {
        if (this.chkNewPage(sourceSheet, ref sheet, ref cellOffsetRow)) // 改ページチェック
          isOuput = false;

        //タイトル出力
        this.setTitle(sheet, cellOffsetRow);

        if (!isOuput)
        {
          this.setDataRoomName(sheet, room, cellOffsetRow);
          isOuput = true;
        }

        if (assoc.IsEnabled)
          sheet.SetValue((int)xlCell.計算対象, cellOffsetRow, 0, "◯");
        else
          sheet.SetValue((int)xlCell.計算対象, cellOffsetRow, 0, "");

        sheet.SetValue((int)xlCell.方位, cellOffsetRow, 0, Constant.DirectionTypeName(assoc.Direction));
        sheet.SetValue((int)xlCell.記号, cellOffsetRow, 0, BM.DocData.ReadStructure(assoc.StructureID).Name);
        sheet.SetValue((int)xlCell.種類, cellOffsetRow, 0, Constant.WallTypeName(assoc.StructureType));
        sheet.SetValue((int)xlCell.幅, cellOffsetRow, 0, assoc.Width);
        sheet.SetValue((int)xlCell.高さ, cellOffsetRow, 0, assoc.Height);
        sheet.SetValue((int)xlCell.面積, cellOffsetRow, 0, assoc.Area);
        //ドアは出力しない
        if (assoc.StructureType != ComponentTypes.ドア)
        {
          sheet.SetValue((int)xlCell.差し引く窓面積, cellOffsetRow, 0, assoc.GlassArea);
        }
        sheet.SetValue((int)xlCell.合計面積, cellOffsetRow, 0, assoc.Total);
        //方位が屋根、床の場合は出力しない
        switch (assoc.Direction)
        {
          case DirectionTypes.屋根:
          case DirectionTypes.床:
            break;
          default:
            // The eaves name is written only when the lookup returns an entry.
            WindowRoof windowRoof = BM.DocData.ReadWindowRoof(assoc.WindowRoofID);
            if (windowRoof != null)
            {
              sheet.SetValue((int)xlCell.ひさし記号, cellOffsetRow, 0, windowRoof.Name);
            }
            break;
        }
        // Walls and outer windows show the adjoining non-air-conditioned room; earth floors and
        // foundations show the ground depth. Other types leave both columns blank.
        switch (assoc.StructureType)
        {
          case ComponentTypes.壁:
          case ComponentTypes.外窓:
            NonAirconNextRoomTemperature nr = BM.DocData.ReadNonAirconNextRoomTemp(assoc.NonAirconNextRoomID);
            if (nr != null)
            {
              sheet.SetValue((int)xlCell.非空調室, cellOffsetRow, 0, nr.Name);
            }
            break;
          case ComponentTypes.土間床:
          case ComponentTypes.基礎:
            sheet.SetValue((int)xlCell.地中深さ, cellOffsetRow, 0, Constant.GroundDepthName(assoc.UndergroundDepth));
            break;
        }
        sheet.SetValue((int)xlCell.備考, cellOffsetRow, 0, assoc.Note);
        cellOffsetRow += 1;
        isChecked = true;
      }
      // A room with no structures still gets its name row, written at the current offset without
      // advancing it.
      if (!isChecked)
      {
        if (this.chkNewPage(sourceSheet, ref sheet, ref cellOffsetRow)) // 改ページチェック
          isOuput = false;

        //タイトル出力
        this.setTitle(sheet, cellOffsetRow);

        if (!isOuput)
        {
          this.setDataRoomName(sheet, room, cellOffsetRow);
          isOuput = true;
        }
      }
    }

    /// <summary>
    /// 改ページチェック
    /// </summary>
    /// <remarks>
    /// cellOffsetRow がオーバーフローしてしまう場合は改ページシートまたはコピーシートを追加する
    /// </remarks>
    private bool chkNewPage(ExSheet sourceSheet, ref ExSheet sheet, ref int cellOffsetRow)
    {
      // Overflow resets the offset to 0. If the sheet already holds MaxHPageBreaksParSheet pages,
      // a new template copy replaces sheet through ref; otherwise a page is added to the same
      // sheet.
      if (this.startRow + cellOffsetRow > this.endRow)
      {
        cellOffsetRow = 0;
        if (sheet.PageCount > (Constant.MaxHPageBreaksParSheet - 1))
        {
          //印刷ページ数が1シートの最大になったら複製する.
          this.printSheetCount += 1;
          var tmpName = this.outputSheetName + this.printSheetCount.ToString();
          sheetNames.Add(tmpName);
          sheet = sourceSheet.OwnerCollection.Copy(sourceSheet, tmpName, sourceSheet);
        }
        else
        {
          this.AddPage(sheet);
        }
        // True tells callers that a new page began, so the room name must be written again.
        return true;
      }
      return false;
    }

    /// <summary>
    /// タイトルをシートにセットする
    /// </summary>
    /// <param name="sheet">入力対象シート</param>
    /// <param name="cellOffsetRow">行</param>
    private void setTitle(ExSheet sheet, int cellOffsetRow)
    {
      // The title is set only on a page's first row.
      if (cellOffsetRow == 0)
      {
        if (this.printMaxPageCount > 1)
        {
          // Page number across all copies. For example, page 3 of the second copy is numbered
          // MaxHPageBreaksParSheet + 3.
          int pageNo = sheet.PageCount /*ページ番号*/ + Constant.MaxHPageBreaksParSheet * (printSheetCount - 1);
          sheet.SetValue((int)xlCell.タイトル, this.outputSheetName + string.Format(" [{0}/{1}]", pageNo, printMaxPageCount));
        }
        else
        {
          // A single-page report gets the plain name without a page counter.
          sheet.SetValue((int)xlCell.タイトル, this.outputSheetName);
        }
      }
    }

    /// <summary>
    /// 室名称をシートにセットする
    /// </summary>
    /// <param name="sheet">入力対象シート</param>
    /// <param name="room">室</param>
    /// <param name="cellOffsetRow">行</param>
    private void setDataRoomName(ExSheet sheet, Room room, int cellOffsetRow)
    {
      sheet.SetValue((int)xlCell.階, cellOffsetRow, 0, room.FloorName);
      sheet.SetValue((int)xlCell.室番号, cellOffsetRow, 0, room.Number);
      sheet.SetValue((int)xlCell.室名, cellOffsetRow, 0, room.Name);

      // The 空調室 column is filled only for the template chosen by the flag; a null C_IsAirCondition
      // counts as not air-conditioned.
      if(this.roomAirConditionCalcFlag)
      {
        if(room.C_IsAirCondition.GetValueOrDefault(false))
        {
          sheet.SetValue((int)xlCell.空調室, cellOffsetRow, 0, "○");
        }
        else
        {
          sheet.SetValue((int)xlCell.空調室, cellOffsetRow, 0, "");
        }
      }
    }

  }
}
