/*
 * Prints a workbook or exports it to PDF by driving Excel through late-bound COM calls, so no
 * interop types are referenced. Both methods follow the same sequence. They resolve the
 * Excel.Application ProgID, create the application, then reach Workbooks, Open and the worksheets
 * through reflection InvokeMember calls. They then release the COM references they still hold,
 * from innermost to outermost, and quit the application. Failures are recorded in a local
 * exception instead of being thrown, so this cleanup runs before a NotSupportedException reaches
 * the caller. A null or empty sheet list means the whole workbook.
 */
using System;
using System.Collections.Generic;




namespace Belnedex.ExBook.AS
{
    /// <summary>
    /// Excel操作关联类方法 
    /// </summary>
    public class ExcelTools
    {
        #region 静态成员  

        
        /// <summary>
        /// 直接打印出指定的excel
        /// </summary>
        public static void PrintOut(string excelBookPath, List<string> sheetnames)
        {
            // Declared before any work so the cleanup after the try block can release whichever
            // objects were obtained; each stays null if the step that creates it was never
            // reached.
            Object objApp = null;

            Object objBooks = null;
            Object objBook = null;
            Object objSheets = null;
            Object objSheet = null;

            // Every failure ends up as a bare NotSupportedException with no inner exception,
            // including errors raised by Excel itself such as an unopenable path or an unknown
            // sheet name.
            Exception exitException = null;
            // Returns null when no Excel.Application class is registered, which ends the method
            // with NotSupportedException and nothing to release.
            Type excelAppType = Type.GetTypeFromProgID("Excel.Application");
            if (excelAppType == null)
            {
                exitException = new NotSupportedException();
            }
            if (exitException == null)
            {
                objApp = Activator.CreateInstance(excelAppType);
                if (objApp == null)
                {
                    exitException = new NotSupportedException();
                }
                if (exitException == null)
                {
                    try
                    {
                        // InvokeMember goes through the COM dispatch interface, so member names
                        // are only resolved at run time; a misspelled name throws here and lands
                        // in the catch below.
                        objBooks = objApp.GetType().InvokeMember("Workbooks", System.Reflection.BindingFlags.GetProperty, null, objApp, null);
                        Object[] bookArgs = new object[1] {excelBookPath };
                        objBook = objBooks.GetType().InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, objBooks, bookArgs);
                        objSheets = objBook.GetType().InvokeMember("WorkSheets", System.Reflection.BindingFlags.GetProperty, null, objBook, null);
                        // With no names given, the whole Worksheets collection is printed in one
                        // call.
                        if (sheetnames == null || sheetnames.Count == 0)
                        {
                            objSheets.GetType().InvokeMember("PrintOut", System.Reflection.BindingFlags.InvokeMethod, null, objSheets, null);
                        }
                        else
                        {
                            for (int i = 0; i < sheetnames.Count; i++)
                            {
                                string sheetIndex = sheetnames[i];
                                Object[] sheetArgs = new object[1] {sheetIndex };
                                // Item with a string argument looks the sheet up by name. For
                                // names ["A", "X", "C"] where X does not exist, A is printed, the
                                // lookup of X throws, and C is never reached.
                                objSheet = objSheets.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, objSheets, sheetArgs);
                                objSheet.GetType().InvokeMember("PrintOut", System.Reflection.BindingFlags.InvokeMethod, null, objSheet, null);
                            }
                        }
                    }
                    catch
                    {
                        exitException = new NotSupportedException();
                    }
                }
            }
            //释放Excel的COM对象

            bool releaseF = false;
            if (objSheet != null)
            {
                // Only the last sheet fetched in the loop is still referenced here; release goes
                // from the innermost object outward.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objSheet);
                objSheet = null;
                releaseF = true;
            }
            if (objSheets != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objSheets);
                objSheets = null;
                releaseF = true;
            }
            if (objBook != null)
            {
                // Close(false) closes the workbook without saving, so Excel does not stop to ask
                // about changes.
                objBook.GetType().InvokeMember("Close", System.Reflection.BindingFlags.InvokeMethod, null, objBook, new object[1] { false });
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objBook);
                objBook = null;
                releaseF = true;
            }
            if (objBooks != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objBooks);
                objBooks = null;
                releaseF = true;
            }
            if (objApp != null)
            {
                // Quit has to be invoked while the reference is still live, which is why it comes
                // before ReleaseComObject.
                objApp.GetType().InvokeMember("Quit", System.Reflection.BindingFlags.InvokeMethod, null, objApp, null);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objApp);
                objApp = null;
                releaseF = true;
            }
            if (releaseF)
            {
                // Runs only when something was released, reclaiming the runtime wrappers of the
                // COM objects just set to null.
                GC.Collect();
            }
            if (exitException != null)
            {
                // The deferred failure is thrown only after cleanup, so the caller sees it with
                // the workbook closed and the application quit.
                throw exitException;
            }
        }


        /// <summary>
        /// 将excel的Sheets保存为Pdf文档
        /// </summary>
        /// <param name="excelBookPath">excel表全路径，需要带后缀名</param>
        /// <param name="pdfFileName">pdf保存至目录全路径，需要带后缀名</param>
        /// <param name="sheetnames">要输出的sheet名称，为空时输出整个工作簿</param>
        public static void SavePdf(string excelBookPath, string pdfFileName, List<string> sheetnames, bool isLowQuality,bool includeDocumentProperty)
        {
            // Same lifecycle and deferred-exception handling as PrintOut; only the work inside the
            // try block differs.
            Object objApp = null;

            Object objBooks = null;
            Object objBook = null;
            Object objSheets = null;
            Object objSheet = null;

            Exception exitException = null;
            Type excelAppType = Type.GetTypeFromProgID("Excel.Application");
            if (excelAppType == null)
            {
                exitException = new NotSupportedException();
            }
            if (exitException == null)
            {
                objApp = Activator.CreateInstance(excelAppType);
                if (objApp == null)
                {
                    exitException = new NotSupportedException();
                }
                if (exitException == null)
                {
                    try
                    {
                        int xlTypePDF = 0;
                        //0 xlQualityStandard	Standard (higher) quality New in Excel 2007. 
                        //1 xlQualityMinimum	Minimum (lower) quality allows for faster printing New in Excel 2007.
                        int xlQualitViality = 0; 
                        if (isLowQuality)
                        {
                            xlQualitViality = 1;
                        }
                       
                        //是否要打开文件
                        bool openPDfFF = false;
                       
                        // One argument array serves both export paths and is passed positionally:
                        // format type, target file name, quality, whether document properties are
                        // included, then the fifth flag.
                        Object[] argsFormat = new object[] { xlTypePDF, pdfFileName, xlQualitViality, includeDocumentProperty, openPDfFF };
                        objBooks = objApp.GetType().InvokeMember("Workbooks", System.Reflection.BindingFlags.GetProperty, null, objApp, null);
                        Object[] bookArgs = new object[1] { excelBookPath };
                        objBook = objBooks.GetType().InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, objBooks, bookArgs);
                        // With no names given, the workbook object itself exports, so every sheet
                        // goes into the one PDF.
                        if (sheetnames == null || sheetnames.Count == 0)
                        {
                            
                            objBook.GetType().InvokeMember("ExportAsFixedFormat", System.Reflection.BindingFlags.InvokeMethod, null, objBook, argsFormat);
                        }
                        else
                        {
                            // Worksheets is fetched only on this branch, so objSheets stays null
                            // for whole-workbook export and its release below is skipped.
                            objSheets = objBook.GetType().InvokeMember("WorkSheets", System.Reflection.BindingFlags.GetProperty, null, objBook, null);
                            //Select要带参数触发
                            for (int i = 0; i < sheetnames.Count; i++)
                            {
                                string sheetIndex = sheetnames[i];
                                Object[] sheetArgs = new object[1] { sheetIndex };
                                objSheet = objSheets.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, objSheets, sheetArgs);
                                Object[] sheetArgsSelect = new object[1] {  false };
                                if(i ==0)
                                {
                                    // The first Select replaces the current selection and later
                                    // ones extend it. For ["A", "B", "C"], A is selected alone,
                                    // then B and C are added, leaving the three grouped.
                                    sheetArgsSelect =   new object[1] { true };  
                                }
                          
                                objSheet.GetType().InvokeMember("Select", System.Reflection.BindingFlags.InvokeMethod, null, objSheet, sheetArgsSelect);
                            }
                            //Activate不需要参数
                            string firstSheetName = sheetnames[0];
                            Object[] firstSheetArgs = new object[1] { firstSheetName };
                            // The first name is looked up again and activated, so the sheet that
                            // calls ExportAsFixedFormat is the active member of the group built in
                            // the loop. This branch runs only for a non-empty list, so index 0
                            // exists.
                            objSheet = objSheets.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, objSheets, firstSheetArgs);
                            objSheet.GetType().InvokeMember("Activate", System.Reflection.BindingFlags.InvokeMethod, null, objSheet, null);
                            objSheet.GetType().InvokeMember("ExportAsFixedFormat", System.Reflection.BindingFlags.InvokeMethod, null, objSheet, argsFormat);
                        }
                    }
                    catch
                    {
                        // Any error from opening, selecting or exporting, such as a missing sheet
                        // name, is turned into NotSupportedException after the fact. The PDF may
                        // then be missing or incomplete.
                        exitException = new NotSupportedException();
                    }
                }
            }
            //释放Excel的COM对象

            bool releaseF = false;
            // As in PrintOut, only the sheet fetched last is still referenced, here the activated
            // first sheet.
            if (objSheet != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objSheet);
                objSheet = null;
                releaseF = true;
            }
            if (objSheets != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objSheets);
                objSheets = null;
                releaseF = true;
            }
            if (objBook != null)
            {
                // Close is invoked here with no arguments, so Excel's own default for unsaved
                // changes applies.
                objBook.GetType().InvokeMember("Close", System.Reflection.BindingFlags.InvokeMethod, null, objBook, null);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objBook);
                objBook = null;
                releaseF = true;
            }
            if (objBooks != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objBooks);
                objBooks = null;
                releaseF = true;
            }
            if (objApp != null)
            {
                // Quit is invoked before the application reference is released, for the same
                // reason as in PrintOut.
                objApp.GetType().InvokeMember("Quit", System.Reflection.BindingFlags.InvokeMethod, null, objApp, null);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objApp);
                objApp = null;
                releaseF = true;
            }
            if (releaseF)
            {
                GC.Collect();
            }
            if (exitException != null)
            {
                // Rethrown only after every held reference has been released and Excel has quit.
                throw exitException;
            }
        }
        #endregion

         
    }

}
