/*
 * Wraps a native workbook engine through raw pointers. It tracks a default book (m_pWorkBook) and
 * a current book (m_pBookInfo), and forwards close, select, header/footer, border and
 * cell-position calls to helpers. The shown property setters and SelectBook report bad input by
 * setting m_nErrorNo, which callers read back through ErrorNo or ErrorMessage. It also manages a
 * lazily created CFileIO object, a static mutex whose use depends on WaitTimeout, and theme colour
 * arithmetic on 0x00BBGGRR values. Dispose releases native resources through ReleaseResources.
 */
namespace XlsxCrt
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Threading;

    public unsafe partial class XlsxCrt : IDisposable
    {
        protected int m_pDefCharWidth;
        protected int m_pDefColWidth;
        /// <summary>
        /// Native buffer that ReleaseDevMode frees and then sets back to null.
        /// </summary>
        protected byte* m_pDevMode;
        protected string m_strCell;
        /// <summary>
        /// Book that later calls act on; SelectBook points it either at the default book or at the
        /// pointer encoded in an ID.
        /// </summary>
        protected tagBOOKINFO* m_pBookInfo;
        protected HENHMETAFILE__* m_hEnhMetaFile;
        protected FileStream m_ImageFile;
        /// <summary>
        /// Created on the first Open and reused by later Open, Close and Seek calls.
        /// </summary>
        protected CFileIO* m_pFile;
        /// <summary>
        /// Last recorded error; ErrorNo and ErrorMessage read it, and the setters, SelectBook,
        /// Open, IsValidString and SetError write it.
        /// </summary>
        protected xlErrorNo m_nErrorNo;
        protected uint* m_pPalettes;
        protected char* m_pszCell;
        /// <summary>
        /// Native wide-character buffer that the KeyWord setter fills before RegisterKeyWord is
        /// called.
        /// </summary>
        protected char* m_pszKeyWord;
        protected string m_strImageFile;
        /// <summary>
        /// Read by _OpenBook; an empty string is passed on as null.
        /// </summary>
        protected string m_strPassword;
        protected string m_strTempPath;
        protected tagBOOKINFO* m_pWorkBook;
        /// <summary>
        /// Values of 0x7fffffff or more make MutexSet and MutexReset skip the mutex and report
        /// success.
        /// </summary>
        protected uint m_dwTimeout;
        /// <summary>
        /// Static, so every instance shares one mutex.
        /// </summary>
        protected static Mutex m_Mutex;

        /// <summary>
        /// Closes the default book and writes it to the stream. InitBookInfo then reinitialises the
        /// default book record instead of releasing it the way CloseBookEx does with TermBookInfo.
        /// </summary>
        public void CloseBook(bool mode, Stream stream)
        {
            this._CloseBook(mode, this.m_pWorkBook, stream);
            this.InitBookInfo(this.m_pWorkBook, true);
        }

        public void CloseBook(bool mode)
        {
            this._CloseBook(mode, this.m_pWorkBook);
            this.InitBookInfo(this.m_pWorkBook, true);
        }

        /// <summary>
        /// Closes the book identified by uiID and then releases its record with TermBookInfo. The
        /// ID is the same kind of pointer value that SelectBook casts back to tagBOOKINFO*.
        /// </summary>
        public void CloseBookEx(bool mode, ulong uiID, Stream stream)
        {
            this._CloseBook(mode, uiID, stream);
            this.TermBookInfo(uiID);
        }

        public void CloseBookEx(bool mode, ulong uiID)
        {
            this._CloseBook(mode, uiID);
            this.TermBookInfo(uiID);
        }

        /// <summary>
        /// An ID of 0 selects the default book. If there is no default book, errFileHandle is set
        /// and the current book stays unchanged.
        /// </summary>
        public void SelectBook(ulong uiID)
        {
            if (uiID == 0)
            {
                if (this.m_pWorkBook == null)
                {
                    this.m_nErrorNo = xlErrorNo.errFileHandle;
                }
                else
                {
                    this.m_pBookInfo = this.m_pWorkBook;
                }
            }
            else
            {
                // Any nonzero ID is reinterpreted directly as a book pointer, so it must be a
                // value taken from a book pointer.
                this.m_pBookInfo = (tagBOOKINFO*) uiID;
            }
        }

        /// <summary>
        /// Header and Footer differ only in the 0/1 flag passed to SetHeaderFooterEx. The plain
        /// forms fix the layout to PageHF_LEFT_CENTER_RIGHT, and the 2 forms let the caller choose
        /// it.
        /// </summary>
        public void Header(string left, string center, string right)
        {
            this.SetHeaderFooterEx(left, center, right, 0, xlHeaderFooterType.PageHF_LEFT_CENTER_RIGHT);
        }

        public void Header2(string left, string center, string right, xlHeaderFooterType _type)
        {
            this.SetHeaderFooterEx(left, center, right, 0, _type);
        }

        public void Footer(string left, string center, string right)
        {
            this.SetHeaderFooterEx(left, center, right, 1, xlHeaderFooterType.PageHF_LEFT_CENTER_RIGHT);
        }

        public void Footer2(string left, string center, string right, xlHeaderFooterType _type)
        {
            this.SetHeaderFooterEx(left, center, right, 1, _type);
        }

        public void Box(xlBorderStyle line, xlBoxType box, Color clr)
        {
            // ToArgb yields 0xAARRGGBB, and the mask drops the alpha byte. For example, opaque red
            // 0xFFFF0000 becomes 0xFF0000.
            this._Box(line, box, clr.ToArgb() & 0xffffff);
        }

        public void Box(xlBorderStyle line, xlBoxType box, xlColor clr)
        {
            // The enum value is passed to _Box unchanged.
            this._Box(line, box, (int) clr);
        }

        /// <summary>
        /// Write-only. Null, empty or over-64-character values set errParam and leave the previous
        /// keyword in place. For example, a 65-character string is rejected.
        /// </summary>
        public string KeyWord
        {
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    this.m_nErrorNo = xlErrorNo.errParam;
                }
                else if (value.Length > 0x40)
                {
                    this.m_nErrorNo = xlErrorNo.errParam;
                }
                else
                {
                    // The string is copied into the native buffer first because RegisterKeyWord
                    // takes the buffer, not the managed string.
                    this.StringToWCHAR(value, this.m_pszKeyWord);
                    RegisterKeyWord(this.m_pszKeyWord);
                }
            }
        }

        public xlVarInsertMode VarInsertMode
        {
            set
            {
                // Stored as a plain int in s_nVarInsertMode.
                s_nVarInsertMode = (int) value;
            }
        }

        /// <summary>
        /// Accepts 1 to 256 characters. Anything else sets errParam and keeps the previous
        /// password.
        /// </summary>
        public string Password
        {
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    this.m_nErrorNo = xlErrorNo.errParam;
                }
                else if ((value != null) && (value.Length <= 0x100))
                {
                    this.m_strPassword = value;
                }
                else
                {
                    this.m_nErrorNo = xlErrorNo.errParam;
                }
            }
        }

        /// <summary>
        /// Accepts 1 to 260 characters, the classic Windows MAX_PATH length. Anything else sets
        /// errParam and keeps the previous path.
        /// </summary>
        public string TempPath
        {
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    this.m_nErrorNo = xlErrorNo.errParam;
                }
                else if ((value != null) && (value.Length <= 260))
                {
                    this.m_strTempPath = value;
                }
                else
                {
                    this.m_nErrorNo = xlErrorNo.errParam;
                }
            }
        }

        public Rectangle[] GetPrintArea()
        {
            // Looks up the built-in print-area name. When it is absent, an empty array is returned
            // instead of null, so callers can iterate without a null check.
            Rectangle[] rectangleArray = this.NameRangePos("_xlnm.Print_Area");
            if (rectangleArray == null)
            {
                return new Rectangle[0];
            }
            return rectangleArray;
        }

        public string Func
        {
            set
            {
                // Forwards to Func2 with a null second argument.
                this.Func2(value, null);
            }
        }

        /// <summary>
        /// Cell and CellOff both reach the same three-argument Cell; Cell uses a zero offset. Both
        /// return the instance so calls can be chained.
        /// </summary>
        public XlsxCrt Cell(string cell)
        {
            return this.Cell(cell, 0, 0);
        }

        public XlsxCrt CellOff(string cell, int cx, int cy)
        {
            return this.Cell(cell, cx, cy);
        }

        public XlsxCrt PosOff(int sx, int sy, int ex, int ey)
        {
            // Passes the coordinates to Pos unchanged.
            return this.Pos(sx, sy, ex, ey);
        }

        public uint WaitTimeout
        {
            set
            {
                // Only the 0x7fffffff threshold test in the mutex helpers reads this value.
                this.m_dwTimeout = value;
            }
        }

        public xlErrorNo ErrorNo
        {
            get
            {
                return this.m_nErrorNo;
            }
        }

        /// <summary>
        /// Returns null when no error is recorded. Otherwise it loads the resource string named
        /// after the error code from the "ExcelCrtNET.My" resources of the executing assembly.
        /// Codes without a case fall back to the "errError" string, and a fresh ResourceManager is
        /// built on every read.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                string message = null;
                if (this.m_nErrorNo != xlErrorNo.errNone)
                {
                    ResourceManager manager = new ResourceManager("ExcelCrtNET.My", Assembly.GetExecutingAssembly());
                    switch (this.m_nErrorNo)
                    {
                        case xlErrorNo.errCreate:
                            message = manager.GetString("errCreate");
                            break;

                        case xlErrorNo.errDontOpen:
                            message = manager.GetString("errDontOpen");
                            break;

                        case xlErrorNo.errFileHandle:
                            message = manager.GetString("errFileHandle");
                            break;

                        case xlErrorNo.errNotOpen:
                            message = manager.GetString("errNotOpen");
                            break;

                        case xlErrorNo.errSheetNo:
                            message = manager.GetString("errSheetNo");
                            break;

                        case xlErrorNo.errWrite:
                            message = manager.GetString("errWrite");
                            break;

                        case xlErrorNo.errAction:
                            message = manager.GetString("errAction");
                            break;

                        case xlErrorNo.errDataCat:
                            message = manager.GetString("errDataCat");
                            break;

                        case xlErrorNo.errErrorValue:
                            message = manager.GetString("errErrorValue");
                            break;

                        case xlErrorNo.errComboFile:
                            message = manager.GetString("errComboFile");
                            break;

                        case xlErrorNo.errClear:
                            message = manager.GetString("errClear");
                            break;

                        case xlErrorNo.errCopy:
                            message = manager.GetString("errCopy");
                            break;

                        case xlErrorNo.errPaste:
                            message = manager.GetString("errPaste");
                            break;

                        case xlErrorNo.errInsert:
                            message = manager.GetString("errInsert");
                            break;

                        case xlErrorNo.errDelete:
                            message = manager.GetString("errDelete");
                            break;

                        case xlErrorNo.errLength:
                            message = manager.GetString("errLength");
                            break;

                        case xlErrorNo.errLocate:
                            message = manager.GetString("errLocate");
                            break;

                        case xlErrorNo.errAttr:
                            message = manager.GetString("errAttr");
                            break;

                        case xlErrorNo.errParam:
                            message = manager.GetString("errParam");
                            break;

                        case xlErrorNo.errNoData:
                            message = manager.GetString("errNoData");
                            break;

                        case xlErrorNo.errEndOfData:
                            message = manager.GetString("errEndOfData");
                            break;

                        case xlErrorNo.errVarPoint:
                            message = manager.GetString("errVarPoint");
                            break;

                        case xlErrorNo.errBreakCount:
                            message = manager.GetString("errBreakCount");
                            break;

                        case xlErrorNo.errMemory1:
                            message = manager.GetString("errMemory1");
                            break;

                        case xlErrorNo.errMemory2:
                            message = manager.GetString("errMemory2");
                            break;

                        case xlErrorNo.errOther:
                            message = manager.GetString("errOther");
                            break;

                        case xlErrorNo.errFunction:
                            message = manager.GetString("errFunction");
                            break;

                        case xlErrorNo.errTempCreate:
                            message = manager.GetString("errTempCreate");
                            break;

                        case xlErrorNo.errTempOpen:
                            message = manager.GetString("errTempOpen");
                            break;

                        case xlErrorNo.errStream:
                            message = manager.GetString("errStream");
                            break;

                        case xlErrorNo.errProtect:
                            message = manager.GetString("errProtect");
                            break;

                        case xlErrorNo.errDoubleOpen:
                            message = manager.GetString("errDoubleOpen");
                            break;

                        case xlErrorNo.errMutex:
                            message = manager.GetString("errMutex");
                            break;

                        case xlErrorNo.errMaxFileName:
                            message = manager.GetString("errMaxFileName");
                            break;

                        case xlErrorNo.errInvalidFileName:
                            message = manager.GetString("errInvalidFileName");
                            break;

                        case xlErrorNo.errEmbedFile:
                            message = manager.GetString("errEmbedFile");
                            break;

                        default:
                            message = manager.GetString("errError");
                            break;
                    }
                }
                return message;
            }
        }

        /// <summary>
        /// Used by ReleaseDevMode to unlock the caller's global memory handle.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        /// <summary>
        /// Converts the name into a narrow native buffer of Length*2+1 bytes, so "a.xlsx" gets 13
        /// bytes. It creates the CFileIO object only when none exists yet. A failed FileOpen sets
        /// errDontOpen and returns false.
        /// </summary>
        public bool Open(string strFileName)
        {
            CFileIO* pFile;
            sbyte* pszFileName = (sbyte*) AllocMemory((ulong) ((strFileName.Length * 2) + 1));
            this.StringToLPSTR(strFileName, pszFileName);
            if (this.m_pFile == null)
            {
                // Raw storage is allocated first and the object is constructed in place. The
                // finally block frees the raw block if construction throws, so it is not leaked. A
                // null allocation leaves m_pFile null.
                CFileIO* pNewFile = (CFileIO*) AllocObject(0x38);
                bool constructed = false;
                try
                {
                    if (pNewFile != null)
                    {
                        pFile = ConstructFileIO(pNewFile, 0L, 4, 0xC0000000);
                    }
                    else
                    {
                        pFile = null;
                    }
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        FreeObject(pNewFile);
                    }
                }
                this.m_pFile = pFile;
            }
            int opened = FileOpen(this.m_pFile, pszFileName, 4, 0xC0000000);
            // The name buffer is freed right after FileOpen, whatever the outcome.
            FreeMemory(pszFileName);
            if (opened == 0)
            {
                this.m_nErrorNo = xlErrorNo.errDontOpen;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closes the file but keeps the CFileIO object, so the next Open reuses it.
        /// </summary>
        public void Close()
        {
            CFileIO* pFile = this.m_pFile;
            if (pFile != null)
            {
                FileClose(pFile);
            }
        }

        /// <summary>
        /// Returns 0 when no file object has been created yet; otherwise it returns whatever
        /// FileSeek returns.
        /// </summary>
        public int Seek(int off, uint mode)
        {
            CFileIO* pFile = this.m_pFile;
            if (pFile == null)
            {
                return 0;
            }
            return FileSeek(pFile, off, mode);
        }

        /// <summary>
        /// Uses the same byte-sized buffer conversion as Open. The height is written to the ref
        /// argument only after the buffer is freed.
        /// </summary>
        public void FontHeight(string fontname, int point, ref int height)
        {
            sbyte* pszFontName = (sbyte*) AllocMemory((ulong) ((fontname.Length * 2) + 1));
            this.StringToLPSTR(fontname, pszFontName);
            int fontHeight = GetFontHeight(pszFontName, point);
            FreeMemory(pszFontName);
            height = fontHeight;
        }

        /// <summary>
        /// Frees this instance's own buffer, if it has one, and nulls the field so a second call
        /// does not free it again. It then always unlocks the caller's handle.
        /// </summary>
        public void ReleaseDevMode(IntPtr hDevMode)
        {
            byte* pDevMode = this.m_pDevMode;
            if (pDevMode != null)
            {
                FreeMemory(pDevMode);
                this.m_pDevMode = null;
            }
            GlobalUnlock(hDevMode);
        }

        /// <summary>
        /// Codes at or above errNone are stored as given. Lower values are stored with their sign
        /// flipped; for example, a -7 that falls below errNone is stored as 7.
        /// </summary>
        protected void SetError(xlErrorNo nErrorNo)
        {
            xlErrorNo errorNo;
            if (nErrorNo >= xlErrorNo.errNone)
            {
                errorNo = nErrorNo;
            }
            else
            {
                errorNo = (xlErrorNo) (-((int) nErrorNo));
            }
            this.m_nErrorNo = errorNo;
        }

        /// <summary>
        /// A null or empty stored password both reach the five-argument overload as null.
        /// </summary>
        private int _OpenBook(string strFileName, string strOverlay, tagBOOKINFO* pBookInfo, bool bEmbed)
        {
            string strPassword;
            if (this.m_strPassword != "")
            {
                strPassword = this.m_strPassword;
            }
            else
            {
                strPassword = null;
            }
            return this._OpenBook(strFileName, strOverlay, pBookInfo, bEmbed, strPassword);
        }

        /// <summary>
        /// Applies the same null-or-empty rule as the setters and sets errParam on failure.
        /// </summary>
        private bool IsValidString(string str)
        {
            if ((str != null) && (str.Length != 0))
            {
                return true;
            }
            this.m_nErrorNo = xlErrorNo.errParam;
            return false;
        }

        /// <summary>
        /// Below the 0x7fffffff threshold, waits on the shared mutex for up to dwMilliseconds. An
        /// invalid handle of -1 or a null mutex, caught as NullReferenceException, yields false. At
        /// or above the threshold it returns true without locking.
        /// </summary>
        private bool MutexSet(uint dwMilliseconds)
        {
            if (this.m_dwTimeout < 0x7fffffff)
            {
                try
                {
                    if (m_Mutex.Handle == new IntPtr(-1))
                    {
                        return false;
                    }
                    return m_Mutex.WaitOne((int) dwMilliseconds, false);
                }
                catch (NullReferenceException)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counterpart of MutexSet and gated by the same threshold. It should follow a successful
        /// MutexSet on the same thread, because Mutex.ReleaseMutex throws when the calling thread
        /// does not own the mutex.
        /// </summary>
        private bool MutexReset()
        {
            if (this.m_dwTimeout < 0x7fffffff)
            {
                try
                {
                    if (m_Mutex.Handle == new IntPtr(-1))
                    {
                        return false;
                    }
                    m_Mutex.ReleaseMutex();
                }
                catch (NullReferenceException)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Negative theme numbers return -1. Otherwise the theme number is shifted to a one-based
        /// index, so theme 0 reads index 1.
        /// </summary>
        private int GetThemeSchemeColorFromThemeNo(int themeNo)
        {
            if (themeNo < 0)
            {
                return -1;
            }
            return this.GetThemeSchemeColorFromIndex(themeNo + 1);
        }

        /// <summary>
        /// Colours are laid out as 0x00BBGGRR, with red in the low byte. lumMod and lumOff are
        /// divided by 1000 and then used as percentages. The base colour 0xe1ecee is handled by a
        /// fixed table instead of by arithmetic.
        /// </summary>
        private int GetSchemeColor(int nSchemeColor, int lumMod, int lumOff, int nShade)
        {
            if (nSchemeColor != 0xe1ecee)
            {
                // White with an nShade of 50000 maps straight to the fixed grey 0xbcbcbc.
                if ((nSchemeColor == 0xffffff) && (nShade == 0xc350))
                {
                    return 0xbcbcbc;
                }
                int offset;
                // A zero lumMod returns the colour unchanged, and lumOff is then ignored.
                if (lumMod == 0)
                {
                    return nSchemeColor;
                }
                // Integer division truncates, so 75000 becomes 75 and 75500 also becomes 75.
                lumMod = lumMod / 0x3e8;
                if (lumOff != 0)
                {
                    offset = lumOff / 0x3e8;
                }
                else
                {
                    offset = 0;
                }
                byte red = (byte) nSchemeColor;
                byte green = (byte) (nSchemeColor >> 8);
                byte blue = (byte) (nSchemeColor >> 0x10);
                // When an offset is present, lumMod is ignored. Each channel moves toward 255 by
                // offset percent of its remaining distance, and 0.9 is added in the direction of
                // the sign before truncation. For example, red 64 with offset 40 gives 191*40/100
                // = 76.4, which rounds to 77, so red becomes 141.
                if (offset != 0)
                {
                    double roundBlue;
                    double roundGreen;
                    double roundRed;
                    int deltaRed = (0xff - red) * offset;
                    if (deltaRed < 0)
                    {
                        roundRed = -0.9;
                    }
                    else
                    {
                        roundRed = 0.9;
                    }
                    red = (byte) ((((uint) ((deltaRed / 100.0) + roundRed)) & 0xff) + red);
                    int deltaGreen = (0xff - green) * offset;
                    if (deltaGreen < 0)
                    {
                        roundGreen = -0.9;
                    }
                    else
                    {
                        roundGreen = 0.9;
                    }
                    green = (byte) ((((uint) ((deltaGreen / 100.0) + roundGreen)) & 0xff) + green);
                    int deltaBlue = (0xff - blue) * offset;
                    if (deltaBlue < 0)
                    {
                        roundBlue = -0.9;
                    }
                    else
                    {
                        roundBlue = 0.9;
                    }
                    // Packs the channels back as blue<<16 | green<<8 | red.
                    return ((((byte) ((((uint) ((deltaBlue / 100.0) + roundBlue)) & 0xff) + blue)) << 0x10) | (green << 8)) | red;
                }
                // Without an offset, each channel is darkened by (100 - lumMod) percent using
                // integer math. For example, 0x808080 with lumMod 75000 gives a reduction of 25,
                // so each channel goes from 128 to 96, giving 0x606060.
                int reduction = 100 - lumMod;
                return ((((byte) (blue - ((blue * reduction) / 100))) << 0x10) | (((byte) (green - ((green * reduction) / 100))) << 8)) | ((byte) (red - ((red * reduction) / 100)));
            }
            // For 0xe1ecee, lumMod levels 10, 25, 50, 75 and 90 pick fixed colours; for example,
            // 50000 gives 0x548b94. Any other level returns the base colour, and lumOff is not
            // used.
            int level = lumMod / 0x3e8;
            if (level <= 50)
            {
                if (level == 10)
                {
                    return 0x111b1d;
                }
                if (level == 0x19)
                {
                    return 0x2a454a;
                }
                if (level == 50)
                {
                    return 0x548b94;
                }
            }
            else
            {
                if (level == 0x4b)
                {
                    return 0x97bec5;
                }
                if (level == 90)
                {
                    return 0xc3d9dd;
                }
            }
            return 0xe1ecee;
        }

        /// <summary>
        /// Passes an nShade of 0, so the special case for white never applies through this
        /// overload.
        /// </summary>
        private int GetSchemeColor(int nSchemeColor, int lumMod, int lumOff)
        {
            return this.GetSchemeColor(nSchemeColor, lumMod, lumOff, 0);
        }

        /// <summary>
        /// ReleaseResources runs only on the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        /// <summary>
        /// Suppresses finalization because the resources have already been released.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
