/*
 * Manages a product's license from two sources, a hardware key and a software license ID kept in a
 * per-machine data file, and reports the result as a status that the program uses to run either as
 * the full product or as a trial. Numeric install and license records are joined into digit
 * strings with a CRC and a leading marker digit, then turned into short IDs by base conversion, a
 * two-place rotation and a keyed character shift; the Extract methods undo those steps in reverse,
 * and the Valid methods rebuild IDs to compare them. Outside hardware-only mode the constructor
 * reads the product serial from the machine registry, opens the license data file and reads the
 * system drive serial, and the install-info and software-license methods depend on that state.
 * GetLicenseState tries the hardware key first and then the stored license ID, checking dates and
 * a last-access time kept in the user registry; IsExecute wraps it with installation checks and
 * message boxes.
 */
using System;
using System.Management;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Belnedex.LicenseObjects.Utilitys;

namespace Belnedex.LicenseObjects
{
    public class License : IDisposable
    {
        #region 変数
        /// <summary>
        /// Set once by Dispose(bool), so a second Dispose call does nothing further.
        /// </summary>
        protected bool disposed = false;

        // 設定
        protected LicenseModes licenseMode;
        /// <summary>
        /// IsExecute sets this to true at its start and clears it only when the license status is
        /// Success or NonLicenseID; callers read it through MessageBoxShowStatus.
        /// </summary>
        protected bool messageBoxShowStatus;
        /// <summary>
        /// GetLicenseState sets this to whether the status is Success, and IsExecute clears it
        /// before checking, though the ProgramMode setter can also overwrite it.
        /// </summary>
        protected bool programMode;

        // 旧ハードウェアドライバ対応
        protected HardwareKeyFirstContainsStatus hardwareKeyFirstContainsStatus;

        // 汎用大容量利用固定データファイル
        protected ConfigFile licenseFile;


        // セットアップ・インストール情報レジストリ名
        public static readonly string SetupRegistryKeyName = "Setup";

        // インストールIDキー
        protected readonly string installIDKey = "InstallID";
        // ライセンスIDキー
        protected readonly string licenseIDKey = "LicenseID";



        // レジストリ
        protected readonly string softwareRegistryName = "Software";
        /// <summary>
        /// Subkey below the program's version key in the registry that holds the serial number, the
        /// user names and both time values; the constructor replaces it when given non-empty text.
        /// </summary>
        protected readonly string licenseInfoRegistryKeyName = "License";
        protected readonly string userCompanyNameRegistryName = "CompanyName";
        protected readonly string userNameRegistryName = "UserName";
        /// <summary>
        /// Value name read under the Setup key by ProductInstallFolder; the constructor replaces it
        /// when given non-empty text.
        /// </summary>
        protected readonly string installFolderRegistryName = "InstallFolder";
        /// <summary>
        /// Read from the machine registry in the constructor; when the value is missing it becomes
        /// six zeros, which IsExecute treats as not installed.
        /// </summary>
        protected readonly string productSerialNumRegistryName = "ProductSerialNum";
        /// <summary>
        /// Value name in the user registry that holds the last access time as a tick count, read
        /// and written by LastAccessedDateTime.
        /// </summary>
        protected readonly string dateTimeLastAccessedRegistryName = "DTLA";
        /// <summary>
        /// Value name in the user registry that holds the encoded creation time which
        /// GetInstallInfo compares against the copy kept in the license data file.
        /// </summary>
        protected readonly string userKeyFileCrateDateTimeRegistryName = "UKFCDT";


        // 固定データファイル
        protected readonly string setupConfigName = "Setup";
        /// <summary>
        /// Section and value names inside the license data file; the fixed ID, its time, the
        /// license ID and the other-machine IDs all live in the section named by setupConfigName.
        /// </summary>
        protected readonly string fixedIDConfigName = "FixedID";
        protected readonly string fixedIDCreateDateTimeConfigName = "FixedIDCDT";
        protected readonly string licenseIDConfigName = "LicenseID";
        protected readonly string otherInstallIDConfigName = "OtherInstallID";
        protected readonly string otherLicenseIDConfigName = "OtherLicenseID";
        /// <summary>
        /// InstallIDHistoryAdd and InstallIDHistoryContain use this section together with the value
        /// name on the next line.
        /// </summary>
        protected readonly string installIDHistoryConfigName = "InstallIDHistory";
        protected readonly string idConfigName = "ID";

        // ライセンスファイル
        protected readonly string licenseFileExt = "islicX";

        // ライセンス機能制限なし日付
        protected readonly string startDateLimitNothing = "2000/01/01";
        /// <summary>
        /// Together with the start date above, this pair marks a license with no time limit:
        /// hardware keys without dates are given it, and IsDateLimitNothing tests for exactly this
        /// pair.
        /// </summary>
        protected readonly string endDateLimitNothing = "2099/12/31";

        // システム日時妥当性判定幅
        protected readonly int systemHourValidGap = -10; // 10時間以内(時間まき戻し)は許可する

        // インストール情報
        protected InstallInfoBaseType installInfoBase = new InstallInfoBaseType();

        // プログラム情報
        protected string installRegProgramName = "Program";
        /// <summary>
        /// Defaults kept when the constructor gets null or empty text; company, program name and
        /// version together build both the registry path under Software and the data folder path.
        /// </summary>
        protected string programCompanyName = "Belnedex System Planning";
        protected string programName = "Program";
        protected string programVersionNumber = "0.0";
        /// <summary>
        /// Product number, kept at 200 unless the constructor is given 100 or more; it becomes the
        /// ProductID field of install info and is the number matched against hardware key entries.
        /// </summary>
        protected int appNumber = 200;
        /// <summary>
        /// Prefix shown in ProductKey and included in the text its CRC is computed over.
        /// </summary>
        protected string productKeyFirstName = "PRODUCT";
        /// <summary>
        /// Taken from the running application in the constructor and used as the caption of
        /// IsExecute's message boxes and in most of their texts.
        /// </summary>
        protected string appTitle = "";
        /// <summary>
        /// Both stay empty in hardware-only mode, because the constructor fills them only in the
        /// other modes.
        /// </summary>
        protected string licenseDataFolder = "";
        protected string productSerialNum = "";
        #endregion


        // 初期化
        public License(
            string programCompanyName, string programName, string programVersionNumber
            , string licenseInfoRegistryKeyName, string installFolderRegistryName
            , int appNumber, string productKeyFirstName
            , LicenseModes licenseMode)
        {
            // プロダクト情報
            appTitle = Application.ProductName;


            // プログラム情報初期設定
            if (programCompanyName != null && programCompanyName.Length != 0) this.programCompanyName = programCompanyName;


            // プログラム情報初期設定
            if (programName != null && programName.Length != 0) this.programName = programName;


            // プログラム情報初期設定
            if (programVersionNumber != null && programVersionNumber.Length != 0) this.programVersionNumber = programVersionNumber;


            // プログラム情報初期設定
            if (licenseInfoRegistryKeyName != null && licenseInfoRegistryKeyName.Length != 0) this.licenseInfoRegistryKeyName = licenseInfoRegistryKeyName;


            // プログラム情報初期設定
            if (installFolderRegistryName != null && installFolderRegistryName.Length != 0) this.installFolderRegistryName = installFolderRegistryName;


            // プログラム情報初期設定
            if (appNumber >= 100) this.appNumber = appNumber;


            // プログラム情報初期設定
            if (productKeyFirstName != null && productKeyFirstName.Length != 0) this.productKeyFirstName = productKeyFirstName;


            // ライセンスモード
            this.licenseMode = licenseMode;



            // ハードウェアキーのみでの利用の場合は以下の処理はしない
            if (this.licenseMode != LicenseModes.HardOnly)
            {
                // 固定データフォルダ
                licenseDataFolder = GetCommonProgramFolderPath();

                // プロダクトシリアル番号取得
                productSerialNum = GetAppRegistryValue(Registry.LocalMachine, this.licenseInfoRegistryKeyName, productSerialNumRegistryName, new string('0', ProductSerialNumCharCount));

                // 固定データファイル取得
                string licenseFilePath = GetLicenseFilePath(licenseDataFolder, productSerialNum, appNumber);
                // Every license data property below reads from and saves through this one object,
                // so it must exist before GetInstallInfo or the software path of GetLicenseState
                // runs. With product number 200 and serial 123456 the file is S200123456.islicX
                // inside CommonApplicationData\company\program\version.
                licenseFile = new ConfigFile(licenseFilePath);

                // Fills the system drive serial that GetInstallInfo needs; if it is still empty
                // there, GetInstallInfo returns false with status NonInstallID.
                GetInstallInfoBase();
            }
        }

        // デストラクタ
        ~License()
        {
            // The finalizer passes false, so only the reference is cleared and the data file
            // object is not disposed from the finalizer.
            Dispose(false);
        }
        // 解放
        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer has nothing left to do, so it is suppressed.
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!(this.disposed))
            {
                // Only an explicit Dispose releases the data file; in hardware-only mode the file
                // object is null and this is skipped.
                if (disposing && licenseFile != null)
                {
                    licenseFile.Dispose();
                }
                licenseFile = null;
                disposed = true;
            }
        }

        #region 初期化
        // プロダクトＩＤ取得
        public int ProductID
        {
            // Returns the product number, which stays 200 unless the constructor got a value of
            // 100 or more.
            get { return appNumber; }
        }
        #endregion

        #region ターミナルサービス利用
        /// <summary>
        /// Passed to the hardware key search in GetLicenseState; it stays false unless a caller
        /// sets it.
        /// </summary>
        public bool IsTerminalServiceCheck { get; set; } = false;
        #endregion

        #region コード変換関連
        /// <summary>
        /// Converts a number written in one alphabet into another, treating each character's
        /// position in its alphabet as its digit value; characters not in the source alphabet are
        /// dropped first. Each CodeDiv pass divides the whole number by the target base, and the
        /// remainder becomes the next digit from the right, until the quotient is empty. For
        /// example "255" from "0123456789" into "0123456789ABCDEF" gives remainders 15 and 15, so
        /// "FF". As with any base change, leading zero digits are lost, so callers that need them
        /// put a nonzero digit in front.
        /// </summary>
        public static string CodeConv(string sourceCode, string sourceChars, string destChars)
        {
            string resultCode = "";
            int amariValue = 0;

            sourceCode = CodeValidChars(sourceCode, sourceChars);

            // A do-while loop so that an input of zero, or one that is empty after filtering,
            // still yields one digit: the first character of the target alphabet.
            do
            {
                sourceCode = CodeDiv(sourceCode, sourceChars, destChars.Length, out amariValue);
                resultCode = destChars.Substring(amariValue, 1) + resultCode;
            } while (sourceCode.Length > 0);

            return resultCode;
        }
        /// <summary>
        /// Long division of a number written in codeChars by divValue, returning the quotient in
        /// the same alphabet and the remainder through amariValue. Zero digits are never placed at
        /// the front of the quotient, so it becomes empty once the number is smaller than divValue,
        /// which is what ends CodeConv's loop. Dividing "255" by 16: the 2 gives no digit, 25 gives
        /// 1 with remainder 9, 95 gives 5 with remainder 15, so the quotient is "15" and the
        /// remainder 15.
        /// </summary>
        protected static string CodeDiv(string code, string codeChars, int divValue, out int amariValue)
        {
            string divResult = "";
            int base_number = codeChars.Length;

            amariValue = 0;

            for (int i = 0; i < code.Length; i++)
            {
                // The remainder is below divValue before this step, so the new value is below
                // divValue times the base and each quotient digit fits in the alphabet.
                amariValue = amariValue * base_number + (codeChars.IndexOf(code.Substring(i, 1)));

                if (amariValue >= divValue)
                {
                    int divValueT = amariValue / divValue;

                    divResult = divResult + codeChars.Substring(divValueT, 1);
                    amariValue = amariValue - (divValueT * divValue);
                }
                else
                {
                    // A zero digit is added only after the first nonzero quotient digit, keeping
                    // the quotient free of leading zeros.
                    if (divResult.Length != 0) divResult = divResult + codeChars.Substring(0, 1);
                }
            }

            return divResult;
        }
        /// <summary>
        /// Moves each character forward in the alphabet by the numeric code of the matching
        /// character of the key, with the key repeated to cover the whole text; CodeKeyReset with
        /// the same key and alphabet moves them back. An empty key returns the input unchanged.
        /// </summary>
        protected string CodeKeySet(string sourceCode, string sourceChars, string key)
        {
            if (key.Length > 0)
            {
                string keyLong = "";

                // Repeats the key ceiling(text length / key length) times, then cuts it to the
                // text length; a 20-character text with a 9-character key takes 3 copies cut back
                // to 20.
                for (int i = 1; i <= (sourceCode.Length + key.Length - 1) / key.Length; i++)
                {
                    keyLong = keyLong + key;
                }

                keyLong = keyLong.Substring(0, sourceCode.Length);

                for (int i = 0; i < sourceCode.Length; i++)
                {
                    // Position of the current character in the alphabet plus the code point of the
                    // key character at the same position.
                    int charAmari = sourceChars.IndexOf(sourceCode.Substring(i, 1)) + keyLong.Substring(i, 1).ToCharArray()[0];

                    if (charAmari >= sourceCode.Length) charAmari = charAmari - charAmari / sourceChars.Length * sourceChars.Length;

                    // Replaces only position i; earlier positions have already been shifted and
                    // are not read again.
                    sourceCode = sourceCode.Substring(0, i) + sourceChars.Substring(charAmari, 1) + sourceCode.Substring(i + 1);
                }
            }

            return sourceCode;
        }
        /// <summary>
        /// Inverse of CodeKeySet: subtracts the key character's code point from each position and
        /// wraps negative results back into the alphabet.
        /// </summary>
        protected string CodeKeyReset(string sourceCode, string sourceChars, string key)
        {
            if (key.Length > 0)
            {
                string keyLong = "";

                for (int i = 1; i <= (sourceCode.Length + key.Length - 1) / key.Length; i++)
                {
                    keyLong = keyLong + key;
                }

                keyLong = keyLong.Substring(0, sourceCode.Length);

                for (int i = 0; i < sourceCode.Length; i++)
                {
                    int charAmari = sourceChars.IndexOf(sourceCode.Substring(i, 1)) - keyLong.Substring(i, 1).ToCharArray()[0];

                    // Adds the smallest multiple of the alphabet length that brings a negative
                    // value to zero or above; with a 32-character alphabet, −70 gets 32 × 3 = 96
                    // added and becomes 26.
                    if (charAmari < 0) charAmari = charAmari + sourceChars.Length * ((System.Math.Abs(charAmari) + sourceChars.Length - 1) / sourceChars.Length);

                    sourceCode = sourceCode.Substring(0, i) + sourceChars.Substring(charAmari, 1) + sourceCode.Substring(i + 1);
                }
            }

            return sourceCode;
        }
        /// <summary>
        /// Keeps only characters present in codeChars, in their original order; matching is
        /// case-sensitive, and FixID uppercases its input before calling this.
        /// </summary>
        protected static string CodeValidChars(string sourceCode, string codeChars)
        {
            string resultCode = "";

            for (int i = 0; i < sourceCode.Length; i++)
            {
                if (codeChars.IndexOf(sourceCode.Substring(i, 1)) >= 0)
                {
                    resultCode = resultCode + sourceCode.Substring(i, 1);
                }
            }

            return resultCode;
        }
        /// <summary>
        /// Rotates left: "ABCDE" by 2 gives "CDEAB", which undoes CodeShiftRight by the same
        /// amount; text no longer than shiftLength comes back unchanged.
        /// </summary>
        public static string CodeShiftLeft(string code, int shiftLength)
        {
            string shiftCode = code;

            if (code.Length > shiftLength)
            {
                shiftCode = code.Substring(shiftLength) + code.Substring(0, shiftLength);
            }

            return shiftCode;
        }
        /// <summary>
        /// Rotates right: "ABCDE" by 2 gives "DEABC"; text no longer than shiftLength comes back
        /// unchanged.
        /// </summary>
        public static string CodeShiftRight(string code, int shiftLength)
        {
            string shiftCode = code;

            if (code.Length > shiftLength)
            {
                shiftCode = code.Substring(code.Length - shiftLength) + code.Substring(0, code.Length - shiftLength);
            }

            return shiftCode;
        }
        #endregion

        #region システム基本情報取得
        /// <summary>
        /// Looks up the WMI Win32_LogicalDisk whose DeviceId matches the drive, with a trailing
        /// backslash removed so "C:\" becomes "C:", and parses its VolumeSerialNumber as
        /// hexadecimal into a uint.
        /// </summary>
        protected uint GetVolumeSerialNumber(string driveName)
        {
            if (driveName.Substring(driveName.Length - 1, 1) == "\\")
            {
                driveName = driveName.Substring(0, driveName.Length - 1);
            }

            string filter = string.Format("Win32_LogicalDisk.DeviceId=\"{0}\"", driveName);
            ManagementObject disk = new ManagementObject(filter);

            string volumeSerialNumberStr = disk.Properties["VolumeSerialNumber"].Value.ToString();
            uint volumeSerialNumber = Convert.ToUInt32(volumeSerialNumberStr, 16);

            return volumeSerialNumber;
        }
        protected void GetInstallInfoBase()
        {
            string osDriveName = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
            uint osDriveSerialNumber = GetVolumeSerialNumber(osDriveName);

            // D8 pads to at least eight decimal digits, and a uint may need up to ten;
            // GetInstallInfo keeps only the rightmost digits that fit its disk serial field.
            installInfoBase.OSDriveSerialNumber = osDriveSerialNumber.ToString("D8");
        }
        // 固定データフォルダ取得
        protected string GetCommonProgramFolderPath()
        {
            // The same company, program and version names also form the registry path under
            // Software, so the data folder and the registry settings follow the same three
            // constructor arguments.
            string commonProgramFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            commonProgramFolderPath = Path.Combine(commonProgramFolderPath, programCompanyName);
            commonProgramFolderPath = Path.Combine(commonProgramFolderPath, programName);
            commonProgramFolderPath = Path.Combine(commonProgramFolderPath, programVersionNumber);

            return commonProgramFolderPath;
        }
        /// <summary>
        /// Returns empty text when the folder is empty; otherwise "S", the product number padded to
        /// three digits, the serial and the extension, so 200 with "000123" gives
        /// "S200000123.islicX".
        /// </summary>
        protected string GetLicenseFilePath(string licenseDataFolder, string productSerialNum, int productID)
        {
            string licenseFilePath = "";

            if (licenseDataFolder.Length != 0)
            {
                string licenseFileName = "S" + productID.ToString("D3") + productSerialNum + "." + licenseFileExt;
                licenseFilePath = Path.Combine(licenseDataFolder, licenseFileName);
            }

            return licenseFilePath;
        }
        #endregion

        #region インストール情報取得と検査
        public bool GetInstallInfo(InstallInfo installInfo)
        {
            InstallStatus installStatus;

            return GetInstallInfo(installInfo, out installStatus);
        }
        /// <summary>
        /// Fills this machine's install info. It needs the system drive serial, then a fixed ID in
        /// the data file whose stored creation time is not older than the one in the user registry;
        /// if either check fails, a new fixed ID is created and saved to both places. It returns
        /// true with status Success only when the serial and the fixed ID are all digits; on every
        /// other path the status stays NonInstallID.
        /// </summary>
        public bool GetInstallInfo(InstallInfo installInfo, out InstallStatus installStatus)
        {
            bool getSuccess = false;
            installStatus = InstallStatus.NonInstallID;

            // システム情報取得エラー
            if (installInfoBase.OSDriveSerialNumber.Length == 0)
            {
                return getSuccess;
            }

            // 固定ID取得
            string fixedID = FixedID;
            // Both stored times decode to yyMMddHHmmss text, so comparing them as strings orders
            // them by time; an empty stored value decodes to empty text, which sorts first.
            bool validFixedIDLockStr = false;

            // 固定ID生成日時 >= ユーザーキー生成日時なら固定IDは有効
            if (fixedID.Length != 0 && string.Compare(GetUserKeyCreateDateTimeStr(FixedIDCreateDateTimeLockStr), GetUserKeyCreateDateTimeStr(UserKeyCreateDateTimeLockStr)) >= 0)
            {
                validFixedIDLockStr = true;
            }

            // 固定IDが無い or 不整合なら固定IDを再生成する
            if (!validFixedIDLockStr)
            {
                // CreateFixedID also rewrites the user registry time, so the new fixed ID passes
                // the time check on later calls.
                CreateFixedID();
                fixedID = FixedID;
            }

            // 存在する固定IDなら……
            if (fixedID.Length != 0)
            {
                // 固定IDからインストール情報取得
                installInfo.ProductID = (appNumber).ToString();
                installInfo.LicenseSerialNum = ProductSerialNum;
                // Keeps as many rightmost digits of the drive serial as the passed object's
                // DiskSerialNum field already holds, so that field's initial length sets the
                // width.
                installInfo.DiskSerialNum = installInfoBase.OSDriveSerialNumber.Substring(installInfoBase.OSDriveSerialNumber.Length - (installInfo.DiskSerialNum.Length));
                installInfo.FixedID = fixedID;

                // インストール情報が整数値で正しい場合は取得成功とする
                if (IsNumStr(installInfo.LicenseSerialNum) && IsNumStr(installInfo.FixedID))
                {
                    installStatus = InstallStatus.Success;
                    getSuccess = true;
                }
            }

            return getSuccess;
        }
        /// <summary>
        /// Joins product, serial, disk serial and fixed ID digits, then prefixes a marker of a 3
        /// followed by 5s to the DumyCode field's width and a CRC of the joined digits at the
        /// CRCCode field's width. The digits are then converted from the Num alphabet to the ID
        /// alphabet, rotated right by two and shifted with installIDKey. The leading 3 keeps the
        /// first digit nonzero, so zeros at the start of the CRC survive the base conversion;
        /// ExtractInstallID undoes these steps in reverse order.
        /// </summary>
        public string MakeInstallID(InstallInfo installInfo)
        {
            string installID = installInfo.ProductID + installInfo.LicenseSerialNum + installInfo.DiskSerialNum + installInfo.FixedID;
            string dumyCode = "3" + new String('5', installInfo.DumyCode.Length - 1);
            string crcCode = GetCRC(installID, installInfo.CRCCode.Length);

            installID = dumyCode + crcCode + installID;
            installID = CodeConv(installID, LicenseCodeChars.Num, LicenseCodeChars.ID);
            installID = CodeShiftRight(installID, 2);
            installID = CodeKeySet(installID, LicenseCodeChars.ID, installIDKey);

            return installID;
        }
        /// <summary>
        /// Decodes an ID made by MakeInstallID into installInfo, cutting fields at the widths that
        /// installInfo's fields already have. Characters outside the ID alphabet, such as the
        /// hyphens FixID inserts, are removed first, and the rest must be exactly InstallIDLength
        /// (20) characters. It succeeds only when the CRC matches and re-encoding the decoded
        /// fields reproduces the cleaned ID exactly.
        /// </summary>
        public bool ExtractInstallID(string installID, InstallInfo installInfo)
        {
            installID = CodeValidChars(installID, LicenseCodeChars.ID);
            if (installID.Length != InstallIDLength)
            {
                return false;
            }

            string myInstallID = null;

            myInstallID = installID;
            // Undo order is the reverse of MakeInstallID: key shift, then rotation, then base
            // conversion.
            myInstallID = CodeKeyReset(myInstallID, LicenseCodeChars.ID, installIDKey);
            myInstallID = CodeShiftLeft(myInstallID, 2);
            myInstallID = CodeConv(myInstallID, LicenseCodeChars.ID, LicenseCodeChars.Num);

            installInfo.DumyCode = myInstallID.Substring(0, installInfo.DumyCode.Length);
            myInstallID = myInstallID.Substring(installInfo.DumyCode.Length);

            installInfo.CRCCode = myInstallID.Substring(0, installInfo.CRCCode.Length);
            myInstallID = myInstallID.Substring(installInfo.CRCCode.Length);
            // A CRC mismatch only clears installID; slicing goes on, so installInfo is filled even
            // when the method returns false below.
            if (installInfo.CRCCode != GetCRC(myInstallID, installInfo.CRCCode.Length))
            {
                installID = "";
            }

            installInfo.ProductID = myInstallID.Substring(0, installInfo.ProductID.Length);
            myInstallID = myInstallID.Substring(installInfo.ProductID.Length);

            installInfo.LicenseSerialNum = myInstallID.Substring(0, installInfo.LicenseSerialNum.Length);
            myInstallID = myInstallID.Substring(installInfo.LicenseSerialNum.Length);

            installInfo.DiskSerialNum = myInstallID.Substring(0, installInfo.DiskSerialNum.Length);
            myInstallID = myInstallID.Substring(installInfo.DiskSerialNum.Length);

            installInfo.FixedID = myInstallID.Substring(0, installInfo.FixedID.Length);
            myInstallID = myInstallID.Substring(installInfo.FixedID.Length);

            if (installID.Length == 0)
            {
                return false;
            }
            else
            {
                // MakeInstallID writes its own marker rather than the decoded one, so a decoded
                // marker other than 3 followed by 5s, or any altered field, makes the two IDs
                // differ.
                if (installID != MakeInstallID(installInfo))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        #endregion

        #region ライセンス作成と検査
        public string MakeLicenseID(string installID, string productSerialNum, DateTime startDate, DateTime endDate)
        {
            // Same as the full overload with no second install ID and no free pass.
            return MakeLicenseID(installID, productSerialNum, startDate, endDate, "", false);
        }
        /// <summary>
        /// Builds a license ID from a valid install ID: product, serial (the given serial when not
        /// empty, else the one from the install ID), disk serial, fixed ID, start and end dates as
        /// yyMMdd, and a second machine's disk serial and fixed ID. A free-pass license replaces
        /// the hardware fields with runs of 9s and 6s and zeroes the second machine, so it does not
        /// depend on the install ID's hardware values. Encoding matches MakeInstallID except for
        /// the marker digit 7 and the key licenseIDKey; it returns empty text when the install ID
        /// does not decode.
        /// </summary>
        public string MakeLicenseID(string installID, string productSerialNum, DateTime startDate, DateTime endDate, string nextInstallID, bool freePass)
        {
            string licenseID = "";
            InstallInfo installInfo = new InstallInfo();
            InstallInfo nextInstallInfo = new InstallInfo();
            LicenseInfo licenseInfo = new LicenseInfo();

            // インストールIDが正しく読み込めなければリターン
            if (!ExtractInstallID(installID, installInfo))
            {
                return licenseID;
            }

            // 次のインストールIDが指定されていれば取得する
            if (nextInstallID.Length != 0)
            {
                if (!ExtractInstallID(nextInstallID, nextInstallInfo))
                {
                    // A second install ID that does not decode is dropped, so the second machine
                    // fields become zeros below.
                    nextInstallID = "";
                }
            }
            // なければ……
            else
            {
                // Without a second ID, nextInstallInfo only supplies the widths of the zero runs
                // written below.
                nextInstallInfo = installInfo;  // デフォルト設定
            }

            // フリーパスではない場合
            if (!freePass)
            {
                licenseInfo.ProductID = installInfo.ProductID;
                // プロダクトシリアル番号が指定されていれば、それを使用する
                if (productSerialNum.Length == 0)
                {
                    licenseInfo.LicenseSerialNum = installInfo.LicenseSerialNum;
                }
                else
                {
                    licenseInfo.LicenseSerialNum = productSerialNum;
                }
                licenseInfo.DiskSerialNum = installInfo.DiskSerialNum;
                licenseInfo.FixedID = installInfo.FixedID;
                // yyMMdd drops the century; IsYYMMDD reads it back as 20yy.
                licenseInfo.StartDate = startDate.ToString("yyMMdd");
                licenseInfo.EndDate = endDate.ToString("yyMMdd");

                if (nextInstallID.Length != 0)
                {
                    licenseInfo.OtherDiskSerialNum = nextInstallInfo.DiskSerialNum;
                    licenseInfo.OtherFixedID = nextInstallInfo.FixedID;
                }
                else
                {
                    licenseInfo.OtherDiskSerialNum = new string('0', nextInstallInfo.DiskSerialNum.Length);
                    licenseInfo.OtherFixedID = new string('0', nextInstallInfo.FixedID.Length);
                }
            }
            else // フリーパスの場合 ハードウェア情報は全てダミーの値を設定する
            {
                licenseInfo.ProductID = installInfo.ProductID;
                // プロダクトシリアル番号が指定されていれば、それを使用する
                if (productSerialNum.Length == 0)
                {
                    licenseInfo.LicenseSerialNum = installInfo.LicenseSerialNum;
                }
                else
                {
                    licenseInfo.LicenseSerialNum = productSerialNum;
                }
                // Widths come from the fresh licenseInfo object's own fields.
                licenseInfo.DiskSerialNum = new string('9', licenseInfo.DiskSerialNum.Length);
                licenseInfo.FixedID = new string('6', licenseInfo.FixedID.Length);
                licenseInfo.StartDate = startDate.ToString("yyMMdd");
                licenseInfo.EndDate = endDate.ToString("yyMMdd");
                licenseInfo.OtherDiskSerialNum = new string('0', licenseInfo.OtherDiskSerialNum.Length);
                licenseInfo.OtherFixedID = new string('0', licenseInfo.OtherFixedID.Length);
            }

            // This field order must match the order in which ExtractLicenseID cuts the decoded
            // digits.
            licenseID = licenseInfo.ProductID + licenseInfo.LicenseSerialNum + licenseInfo.DiskSerialNum + licenseInfo.FixedID + licenseInfo.StartDate + licenseInfo.EndDate + licenseInfo.OtherDiskSerialNum + licenseInfo.OtherFixedID;

            // Marker 7 here against 3 in MakeInstallID; the marker is excluded from the CRC, which
            // covers only the joined fields.
            string dumyCode = "7" + new String('5', licenseInfo.DumyCode.Length - 1);
            licenseInfo.CRCCode = GetCRC(licenseID, licenseInfo.CRCCode.Length);

            licenseID = dumyCode + licenseInfo.CRCCode + licenseID;
            licenseID = CodeConv(licenseID, LicenseCodeChars.Num, LicenseCodeChars.ID);
            licenseID = CodeShiftRight(licenseID, 2);
            licenseID = CodeKeySet(licenseID, LicenseCodeChars.ID, licenseIDKey);

            return licenseID;
        }
        /// <summary>
        /// Returns the install ID of the second machine named in a license, or empty text when the
        /// license does not decode or its second fixed ID is all zeros.
        /// </summary>
        public string MakeOtherInstallID(string licenseID)
        {
            string otherInstallID = "";
            LicenseInfo licenseInfo = new LicenseInfo();
            InstallInfo installInfo = new InstallInfo();

            // ライセンスIDが正しく読み込めたなら
            if (ExtractLicenseID(licenseID, licenseInfo))
            {
                // 他のインストールディスクがある場合
                if (licenseInfo.OtherFixedID != new string('0', licenseInfo.OtherFixedID.Length))
                {
                    installInfo.ProductID = licenseInfo.ProductID;
                    installInfo.LicenseSerialNum = licenseInfo.LicenseSerialNum;
                    installInfo.DiskSerialNum = licenseInfo.OtherDiskSerialNum;
                    installInfo.FixedID = licenseInfo.OtherFixedID;

                    otherInstallID = MakeInstallID(installInfo);
                }
            }

            return otherInstallID;
        }
        /// <summary>
        /// Decodes like ExtractInstallID but with LicenseIDLength (30) and licenseIDKey, and
        /// without re-encoding, so success rests on the length and the CRC alone. A date field that
        /// is not valid yyMMdd leaves licenseInfo's existing value in place, while the read
        /// position still moves on by that field's width.
        /// </summary>
        public bool ExtractLicenseID(string licenseID, LicenseInfo licenseInfo)
        {
            string myLicenseID = "";

            licenseID = CodeValidChars(licenseID, LicenseCodeChars.ID);
            if (licenseID.Length != LicenseIDLength)
            {
                return false;
            }

            myLicenseID = licenseID;
            myLicenseID = CodeKeyReset(myLicenseID, LicenseCodeChars.ID, licenseIDKey);
            myLicenseID = CodeShiftLeft(myLicenseID, 2);
            myLicenseID = CodeConv(myLicenseID, LicenseCodeChars.ID, LicenseCodeChars.Num);

            licenseInfo.DumyCode = myLicenseID.Substring(0, licenseInfo.DumyCode.Length);
            myLicenseID = myLicenseID.Substring(licenseInfo.DumyCode.Length);

            licenseInfo.CRCCode = myLicenseID.Substring(0, licenseInfo.CRCCode.Length);
            myLicenseID = myLicenseID.Substring(licenseInfo.CRCCode.Length);
            // As in ExtractInstallID, a CRC mismatch only clears licenseID; the fields are still
            // filled and the method returns false below.
            if (licenseInfo.CRCCode != GetCRC(myLicenseID, licenseInfo.CRCCode.Length))
            {
                licenseID = "";
            }

            licenseInfo.ProductID = myLicenseID.Substring(0, licenseInfo.ProductID.Length);
            myLicenseID = myLicenseID.Substring(licenseInfo.ProductID.Length);

            licenseInfo.LicenseSerialNum = myLicenseID.Substring(0, licenseInfo.LicenseSerialNum.Length);
            myLicenseID = myLicenseID.Substring(licenseInfo.LicenseSerialNum.Length);

            licenseInfo.DiskSerialNum = myLicenseID.Substring(0, licenseInfo.DiskSerialNum.Length);
            myLicenseID = myLicenseID.Substring(licenseInfo.DiskSerialNum.Length);

            licenseInfo.FixedID = myLicenseID.Substring(0, licenseInfo.FixedID.Length);
            myLicenseID = myLicenseID.Substring(licenseInfo.FixedID.Length);

            // ValidLicense tests both date fields again with IsYYMMDD, so a kept earlier value is
            // also checked there.
            if (IsYYMMDD(myLicenseID.Substring(0, licenseInfo.StartDate.Length)))
            {
                licenseInfo.StartDate = myLicenseID.Substring(0, licenseInfo.StartDate.Length);
            }
            myLicenseID = myLicenseID.Substring(licenseInfo.StartDate.Length);

            if (IsYYMMDD(myLicenseID.Substring(0, licenseInfo.EndDate.Length)))
            {
                licenseInfo.EndDate = myLicenseID.Substring(0, licenseInfo.EndDate.Length);
            }
            myLicenseID = myLicenseID.Substring(licenseInfo.EndDate.Length);

            licenseInfo.OtherDiskSerialNum = myLicenseID.Substring(0, licenseInfo.OtherDiskSerialNum.Length);
            myLicenseID = myLicenseID.Substring(licenseInfo.OtherDiskSerialNum.Length);

            licenseInfo.OtherFixedID = myLicenseID.Substring(0, licenseInfo.OtherFixedID.Length);
            myLicenseID = myLicenseID.Substring(licenseInfo.OtherFixedID.Length);

            if (licenseID.Length == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Adds the character codes of every character: "ABC" gives 65 + 66 + 67 = 198.
        /// </summary>
        protected int GetCharSum(string code)
        {
            int charSum = 0;

            for (int i = 0; i < code.Length; i++)
            {
                charSum = charSum + code.Substring(i, 1).ToCharArray()[0];
            }

            return charSum;
        }

        /// <summary>
        /// Splits text into blocks of blockCount characters joined by pauseChar, with a shorter
        /// last block when needed: "ABCDEFGHIJKL" with "-" and 5 gives "ABCDE-FGHIJ-KL"; empty
        /// input gives empty text.
        /// </summary>
        protected string CodeBlockPause(string sourceCode, string pauseChar, int blockCount)
        {
            string resultCode = "";

            for (int i = 0; i < sourceCode.Length; i += blockCount)
            {
                if (resultCode.Length != 0)
                {
                    resultCode = resultCode + pauseChar;
                }

                // When a block ends exactly at the end of the text, the else branch takes the same
                // characters, so the result is the same either way.
                if (i + blockCount < sourceCode.Length)
                {
                    resultCode = resultCode + sourceCode.Substring(i, blockCount);
                }
                else
                {
                    resultCode = resultCode + sourceCode.Substring(i);
                }
            }

            return resultCode;
        }
        /// <summary>
        /// Maps the enum to one of the alphabets; any value other than the two listed gives the
        /// full alphabet.
        /// </summary>
        public string GetCodeChars(LicenseCodeCharTypes codeChar)
        {
            string retChars = null;

            switch (codeChar)
            {
                case LicenseCodeCharTypes.NumChars:
                    retChars = LicenseCodeChars.Num;
                    break;
                case LicenseCodeCharTypes.IDChars:
                    retChars = LicenseCodeChars.ID;
                    break;
                default:
                    retChars = LicenseCodeChars.All;
                    break;
            }

            return retChars;
        }

        #region チェック結果取得
        public bool MessageBoxShowStatus
        {
            get { return messageBoxShowStatus; }
        }

        // プログラムモード（体験版 or 製品版）
        public bool ProgramMode
        {
            get { return programMode; }
            set { programMode = value; }
        }

        // 体験版モードでは使用できないメッセージ表示
        public void ShowTrialModeMessage()
        {
            MessageBox.Show("体験版モードではこの機能は使用できません。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        // 体験版制限メッセージ表示
        public void ShowTrialVersionMessage()
        {
            MessageBox.Show("体験版ではこの機能は使用できません。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        #endregion

        #region ライセンス情報取得　インストール先/プロダクトシリアル番号/ライセンス作成日時
        // インストールフォルダ
        public string ProductInstallFolder
        {
            // Reads from the machine registry under the Setup key and gives empty text when
            // missing; IsExecute compares it with the executable's folder.
            get { return GetAppRegistryValue(Registry.LocalMachine, SetupRegistryKeyName, installFolderRegistryName, ""); }
        }
        // プロダクトシリアル番号
        public string ProductSerialNum
        {
            // Read once in the constructor; it stays empty in hardware-only mode.
            get { return productSerialNum; }
        }
        // ライセンスファイルフォルダ
        public string LicenseDataFolder
        {
            get { return licenseDataFolder; }
        }
        // 特別使用権限を許可するユーザー会社名
        public string UserCompanyName
        {
            // Reads from the machine registry and gives empty text when the key or value is
            // missing, as does UserName below.
            get { return GetAppRegistryValue(Registry.LocalMachine, licenseInfoRegistryKeyName, userCompanyNameRegistryName, ""); }
        }
        // 特別使用権限を許可するユーザー名
        public string UserName
        {
            get { return GetAppRegistryValue(Registry.LocalMachine, licenseInfoRegistryKeyName, userNameRegistryName, ""); }
        }
        #endregion

        #region プロダクトキーの表示をするためのプロパティ情報
        public String ProductKey
        {
            get
            {
                // The CRC covers prefix and serial together and is cut to four digits; with the
                // default prefix and serial 123456 the key reads PRODUCT-123456-nnnn, where nnnn
                // is that CRC.
                string productKey = productKeyFirstName + productSerialNum;
                string crcNum = GetCRC(productKey, 4);
                return productKeyFirstName + "-" + productSerialNum + "-" + crcNum;
            }
        }
        #endregion

        #region ユーザーキー作成日時
        public string UserKeyCreateDateTimeLockStr
        {
            // Holds the encoded creation time written by CreateFixedID; the setter goes through
            // SetAppRegistryValue, so a failed write leaves the old value without an error.
            get { return GetAppRegistryValue(Registry.CurrentUser, licenseInfoRegistryKeyName, userKeyFileCrateDateTimeRegistryName, ""); }
            set { SetAppRegistryValue(Registry.CurrentUser, licenseInfoRegistryKeyName, userKeyFileCrateDateTimeRegistryName, value); }
        }
        #endregion

        #region 各レジストリ値取得/設定
        // 固定ＩＤ
        public string FixedID
        {
            // Getters return empty text when the value is absent, and every setter saves the whole
            // data file at once; all of these need the data file created in the constructor.
            get { return licenseFile.GetValue(setupConfigName, fixedIDConfigName, ""); }
            set { licenseFile.SetValue(setupConfigName, fixedIDConfigName, value); licenseFile.Save(); }
        }
        // 固定ＩＤ作成日時
        public string FixedIDCreateDateTimeLockStr
        {
            get { return licenseFile.GetValue(setupConfigName, fixedIDCreateDateTimeConfigName, ""); }
            set { licenseFile.SetValue(setupConfigName, fixedIDCreateDateTimeConfigName, value); licenseFile.Save(); }
        }
        // ライセンスＩＤ
        public string LicenseID
        {
            get { return licenseFile.GetValue(setupConfigName, licenseIDConfigName, ""); }
            set { licenseFile.SetValue(setupConfigName, licenseIDConfigName, value); licenseFile.Save(); }
        }
        // 他のインストールＩＤ
        public string OtherInstallID
        {
            get { return licenseFile.GetValue(setupConfigName, otherInstallIDConfigName, ""); }
            set { licenseFile.SetValue(setupConfigName, otherInstallIDConfigName, value); licenseFile.Save(); }
        }
        // 他のライセンスＩＤ
        public string OtherLicenseID
        {
            get { return licenseFile.GetValue(setupConfigName, otherLicenseIDConfigName, ""); }
            set { licenseFile.SetValue(setupConfigName, otherLicenseIDConfigName, value); licenseFile.Save(); }
        }
        // インストールＩＤ使用履歴
        public void InstallIDHistoryAdd(string installID)
        {
            // Saves the file right after adding the entry, like the setters above.
            licenseFile.SetValue(installIDHistoryConfigName, idConfigName, installID, true);
            licenseFile.Save();
        }
        public bool InstallIDHistoryContain(string installID)
        {
            return licenseFile.ContainValue(installIDHistoryConfigName, idConfigName, installID);
        }
        #endregion

        #region システム日時妥当性判定
        // 最終アクセス日時
        public DateTime LastAccessedDateTime
        {
            get
            {
                // When the user registry has no value, the default is the current time's ticks, so
                // a first run counts as accessed now.
                string strLastAccessedDateTime = DateTime.Now.Ticks.ToString();

                // 値を保管データから取得
                strLastAccessedDateTime = GetAppRegistryValue(Registry.CurrentUser, licenseInfoRegistryKeyName, dateTimeLastAccessedRegistryName, strLastAccessedDateTime);

                // 数値に変換して
                DateTime lastAccessedDateTime = new DateTime(long.Parse(strLastAccessedDateTime));

                return lastAccessedDateTime;
            }
            set
            {
                // Stored as the decimal tick count; a failed write is ignored by
                // SetAppRegistryValue.
                string strLastAccessedDateTime = value.Ticks.ToString();

                SetAppRegistryValue(Registry.CurrentUser, licenseInfoRegistryKeyName, dateTimeLastAccessedRegistryName, strLastAccessedDateTime);
            }
        }
        #endregion

        #region ライセンス取得/検査
        // 旧ハードウェアドライバ対応
        public bool HardwareKeyFirstCheckStatus
        {
            // True only after a search found a matching key entry while the status was still
            // NotChecked.
            get { return (hardwareKeyFirstContainsStatus == HardwareKeyFirstContainsStatus.Found); }
        }
        // 自家製ライセンス
        public bool ValidLicense(string InstallID, string licenceID)
        {
            DateTime startDate;
            DateTime endDate;
            bool freePass;

            // Overload that discards the dates and the free-pass flag.
            return ValidLicense(InstallID, licenceID, out startDate, out endDate, out freePass);
        }
        public bool ValidLicense(string InstallID, string licenceID, out DateTime startDate, out DateTime endDate)
        {
            bool freePass;

            return ValidLicense(InstallID, licenceID, out startDate, out endDate, out freePass);
        }
        /// <summary>
        /// Checks a license ID against an install ID. Both must decode and both license dates must
        /// parse; a license equal to the free-pass license built for this install ID, serial and
        /// dates is accepted as a free pass, otherwise the install ID rebuilt from the license's
        /// product, serial, disk and fixed ID must equal the given install ID. Both comparisons go
        /// through FixID, so letter case and separators do not matter; the dates are returned only
        /// when the license is valid.
        /// </summary>
        public bool ValidLicense(string InstallID, string licenceID, out DateTime startDate, out DateTime endDate, out bool freePass)
        {
            bool validLicense = false;
            startDate = new DateTime();
            endDate = new DateTime();
            freePass = false;

            LicenseInfo licenseInfo = new LicenseInfo();
            InstallInfo installInfo = new InstallInfo();
            InstallInfo installInfoCheck = new InstallInfo();

            if (ExtractInstallID(InstallID, installInfo) && ExtractLicenseID(licenceID, licenseInfo) && IsYYMMDD(licenseInfo.StartDate, out startDate) && IsYYMMDD(licenseInfo.EndDate, out endDate))
            {
                // フリーパスのライセンスＩＤとのチェック

                //FreePass Check
                if (FixID(licenceID) == FixID(MakeLicenseID(InstallID, ProductSerialNum, startDate, endDate, "", true)))
                {
                    freePass = true;
                    validLicense = true;
                }
                else
                {
                    // An install ID whose serial is all zeros takes the license's serial, so only
                    // the remaining fields decide the match.
                    if (installInfo.LicenseSerialNum == new string('0', installInfo.LicenseSerialNum.Length))
                    {
                        installInfo.LicenseSerialNum = licenseInfo.LicenseSerialNum;
                    }

                    installInfoCheck.ProductID = licenseInfo.ProductID;
                    installInfoCheck.LicenseSerialNum = licenseInfo.LicenseSerialNum;
                    installInfoCheck.DiskSerialNum = licenseInfo.DiskSerialNum;
                    installInfoCheck.FixedID = licenseInfo.FixedID;

                    // Encoding is deterministic, so equal install IDs mean equal product, serial,
                    // disk serial and fixed ID.
                    if (FixID(MakeInstallID(installInfo)) == FixID(MakeInstallID(installInfoCheck)))
                    {
                        validLicense = true;
                    }
                }
            }

            // 不正なライセンスの場合は日付情報返却なし
            if (validLicense == false)
            {
                // Any rejection clears dates that ExtractLicenseID and IsYYMMDD may already have
                // set.
                startDate = new DateTime();
                endDate = new DateTime();
            }

            return validLicense;
        }
        #endregion

        #region システム日時妥当性判定
        // 正常な日時か？
        public bool ValidSystemDateTime()
        {
            // Negating the −10 gap gives now plus ten hours, so the clock is accepted unless it is
            // more than ten hours behind the stored last access. With a last access at 12:00, a
            // clock at 03:00 gives 13:00 and passes, while 01:00 gives 11:00 and fails.
            DateTime tempTime = System.DateTime.Now.AddHours(-systemHourValidGap);
            DateTime lastAccessedTime = LastAccessedDateTime;

            if (tempTime >= lastAccessedTime)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region ライセンスの有効性判定
        // ライセンス無制限期間か？
        public bool IsDateLimitNothing(DateTime startDate, DateTime endDate)
        {
            // Only the exact pair of no-limit dates counts; every other pair is a time-limited
            // license.
            bool limitNothing = false;

            if (startDate.ToString("yyyy/MM/dd") == startDateLimitNothing && endDate.ToString("yyyy/MM/dd") == endDateLimitNothing)
            {
                limitNothing = true;
            }

            return limitNothing;
        }

        // いまライセンス有効期限内か？
        public bool ValidExpires(DateTime startDate, DateTime endDate)
        {
            bool limitNothing;
            ValidExpiresStatus status;

            return ValidExpires(startDate, endDate, out limitNothing, out status);
        }
        /// <summary>
        /// Compares today's date with the license dates; dates read from yyMMdd have no time part,
        /// so both end days are inclusive: a license is valid on its end day and expired from the
        /// next day. A license with no time limit is always valid, and the status stays 有効 unless
        /// one of the two checks fails.
        /// </summary>
        public bool ValidExpires(DateTime startDate, DateTime endDate, out bool limitNothing, out ValidExpiresStatus status)
        {
            bool valid = true;

            limitNothing = IsDateLimitNothing(startDate, endDate);
            status = ValidExpiresStatus.有効;

            if (!limitNothing)
            {
                if (DateTime.Today < startDate)
                {
                    valid = false;
                    limitNothing = false;
                    status = ValidExpiresStatus.期限前;
                }
                else if (DateTime.Today > endDate)
                {
                    valid = false;
                    limitNothing = false;
                    status = ValidExpiresStatus.期限切れ;
                }
            }

            return valid;
        }
        #endregion

        #region ライセンスＩＤ/インストールＩＤ表示調整
        public string FixID(string sourceID)
        {
            // Uppercases, keeps only ID alphabet characters and groups them by five, so a
            // 20-character ID becomes four groups joined by three hyphens; every ID comparison in
            // ValidLicense goes through this.
            return CodeBlockPause(CodeValidChars(sourceID.ToUpper(), LicenseCodeChars.ID), "-", 5);
        }
        #endregion

        #region ファンクション
        /// <summary>
        /// Empty text returns true, since the loop never runs.
        /// </summary>
        protected bool IsNumStr(string expression)
        {
            bool retNum = true;

            for (int i = 0; i < expression.Length; i++)
            {
                if ("0123456789".IndexOf(expression.Substring(i, 1)) < 0)
                {
                    retNum = false;
                    break;
                }
            }

            return retNum;
        }
        protected bool IsYYMMDD(string yymmdd)
        {
            DateTime temp = new DateTime();

            return IsYYMMDD(yymmdd, out temp);
        }
        /// <summary>
        /// Six digits are read as 20yy/MM/dd, so years 2000 to 2099; "250230" becomes 2025/02/30,
        /// which does not parse, so the method returns false and date keeps its default value.
        /// </summary>
        protected bool IsYYMMDD(string yymmdd, out DateTime date)
        {
            bool isDate = false;
            date = new DateTime();

            if (yymmdd.Length == 6 && IsNumStr(yymmdd))
            {
                yymmdd = "20" + yymmdd.Substring(0, 2) + "/" + yymmdd.Substring(2, 2) + "/" + yymmdd.Substring(4, 2);

                DateTime temp;
                if (DateTime.TryParse(yymmdd, out temp))
                {
                    date = temp;
                    isDate = true;
                }
            }

            return isDate;
        }
        #endregion

        #region プログラム起動時検査
        /// <summary>
        /// Startup check. Outside hardware-only mode it shows an error and returns false when the
        /// registered install folder does not match the executable's folder, the serial is not six
        /// digits other than all zeros, or the executable runs from a network drive. Otherwise it
        /// evaluates the license, shows a warning for every status that means trial mode, and
        /// returns true; callers read ProgramMode to tell full product from trial.
        /// </summary>
        public bool IsExecute()
        {
            string msg = "";
            string appFolder = Path.GetDirectoryName(Application.ExecutablePath);

            programMode = false;
            messageBoxShowStatus = true;

            if (licenseMode != LicenseModes.HardOnly)
            {
                bool validRoutine = true;

                // プログラムフォルダが正しくインストール先か
                string installFolder = ProductInstallFolder;
                // CompFolderName also accepts two folders whose last names are equal, not only
                // identical paths.
                if (installFolder.Length == 0 || !CompFolderName(installFolder, appFolder))
                {
                    validRoutine = false;
                }

                // プロダクトシリアル番号が正しくインストール先か
                else if (ProductSerialNum.Length != ProductSerialNumCharCount || ProductSerialNum == new string('0', ProductSerialNumCharCount))
                {
                    validRoutine = false;
                }


                // 正しくインストールされていなければ
                if (!validRoutine)
                {
                    msg = appTitle + " は正常にインストールされていません。再インストールしてください。";
                    MessageBox.Show(msg, appTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // ネットワークからの実行ならば
                bool executeByNetwork = false;
                // Any failure to read the drive type is ignored, and the executable then counts as
                // running locally.
                try
                {
                    DriveInfo appDrive = new DriveInfo(appFolder);
                    if (appDrive.DriveType == System.IO.DriveType.Network)
                    {
                        executeByNetwork = true;
                    }
                }
                catch { }

                // ネットワークからの実行は不可
                if (executeByNetwork)
                {
                    msg = appTitle + " はネットワークからの実行はできません。";
                    MessageBox.Show(msg, appTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            // ライセンス取得
            LicenseState licenseState = GetLicenseState();
            switch (licenseState.Status)
            {
                // 製品版
                case LicenseStatus.Success:
                    // Only a successful license updates the last access time that later
                    // ValidSystemDateTime calls compare against.
                    LastAccessedDateTime = DateTime.Now;  // 最終アクセス日時保存
                    messageBoxShowStatus = false;
                    break;

                // ライセンスID未設定
                case LicenseStatus.NonLicenseID:
                    // Without a license ID the program starts as a trial without a message, and
                    // programMode is already false.
                    messageBoxShowStatus = false;
                    break;

                // システム情報が不足しているためインストールIDを取得できない
                case LicenseStatus.InvalidInstallID:
                    msg = appTitle + " のインストールIDを取得できませんでした。体験版として起動します。";

                    if (licenseState.InstallStatus == InstallStatus.NonAccessUser)
                    {
                        msg = msg + System.Environment.NewLine + System.Environment.NewLine + "管理者権限を持つユーザーで起動するか、次のフォルダの書き込みを許可してください。" + System.Environment.NewLine + System.Environment.NewLine + "'" + LicenseDataFolder + "'";
                    }

                    break;

                // ライセンス不正（※プロダクトシリアル番号 or インストールIDの不正）
                case LicenseStatus.InvalidLicense:
                    msg = appTitle + " のライセンスは無効です。体験版として起動します。";
                    break;

                // ライセンス有効開始前
                case LicenseStatus.InvalidBefore:
                    msg = appTitle + " のライセンス有効期限より前です。体験版として起動します。";
                    break;

                // ライセンス有効期限が切れている
                case LicenseStatus.InvalidExpires:
                    msg = appTitle + " のライセンス有効期限が切れています。体験版として起動します。";
                    break;

                // システム日時不正
                case LicenseStatus.InvalidSystemDateTime:
                    msg = "システム日時が正しくありません。体験版として起動します。";
                    break;
            }

            // msg stays empty for Success, NonLicenseID and any status not listed above, so no
            // warning appears then.
            if (msg.Length != 0)
            {
                MessageBox.Show(msg, appTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return true;
        }
        #endregion

        #region ライセンスの利用が正しいか判定
        // ライセンスの利用ができるか返す
        public bool IsLicense()
        {
            // Runs the whole evaluation each time, including the hardware key search, and updates
            // programMode as a side effect.
            LicenseState licenseState = GetLicenseState();

            return (licenseState.Status == LicenseStatus.Success);
        }
        #endregion

        #region ハードウェアキーの取得
        // キー確認
        public bool HardwareKeyConfirm()
        {
            // Loops until IsLicense succeeds or the user presses Cancel; Cancel sets the key
            // status to NotFound, so later GetLicenseState calls skip the hardware search
            // entirely.
            bool keyValid = false;

            do
            {
                keyValid = IsLicense();
                if (!keyValid)
                {
                    string msg = "ハードウェアキーが見つかりません。キーをセットしてください。" + System.Environment.NewLine + System.Environment.NewLine + "([キャンセル]した場合は、体験版モードとなりファイルの保存ができません。)";
                    if (MessageBox.Show(msg, appTitle, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Cancel)
                    {
                        // 旧ハードウェアドライバ対応
                        hardwareKeyFirstContainsStatus = HardwareKeyFirstContainsStatus.NotFound;

                        msg = "体験版モードに設定しました。ファイル保存等の機能が制限されます。";
                        MessageBox.Show(msg, appTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    }
                }
            } while (!keyValid);

            return keyValid;
        }
        #endregion

        #region ライセンス状態取得
        // ライセンス結果を返す
        public LicenseState GetLicenseState()
        {
            // システム情報が不足しているためインストールＩＤを取得できない
            // ライセンスＩＤが未設定
            // ライセンス不正
            // ライセンス有効開始前
            // ライセンス有効期限が切れている

            LicenseState licenseState = new LicenseState();
            // Hardware key first, then the software license when the hardware key did not give
            // Success; the last status set is the result.
            ValidExpiresStatus validExpiresStatus = ValidExpiresStatus.有効;
            string installID;
            InstallInfo initInstallInfo = new InstallInfo();
            string licenseID;
            bool hasHardKeyLicense = false;


            // ハードウェアキー
            if (licenseMode != LicenseModes.SoftOnly && hardwareKeyFirstContainsStatus != HardwareKeyFirstContainsStatus.NotFound)
            {
                // This block runs unless the mode is SoftOnly or an earlier check marked the key
                // NotFound.
                HardwareKey hardKey;
                ushort hardKeySeedCode;
                ushort hardKeyCount;

                hardKey = new HardwareKey(new SuperProPasswordsSGS01405());

                // ハードウェアキー検索
                bool foundHardKeyProduct = hardKey.FindFirst(IsTerminalServiceCheck);
                while (foundHardKeyProduct)
                {
                    // ハードウェアキーからシードコードと該当プロダクト数を取得する
                    hardKeySeedCode = hardKey.ExtendedReadWord(8);
                    // With a count of zero the bound hardKeyCount - 1 is computed as the int −1,
                    // so no entry is read.
                    hardKeyCount = hardKey.ExtendedReadWord(9);

                    // 該当プロダクト数分該当するプロダクトＩＤが取扱プロダクトであれば有効ハードウェアキーとする
                    for (ushort indexProductInfo = 0; indexProductInfo <= hardKeyCount - 1; indexProductInfo++)
                    {
                        HardwareKeyInfo keyInfo = hardKey.ProductRead(hardKeySeedCode, indexProductInfo);
                        // The key's version is built as "major.minor" text and compared as text
                        // with the program version; it must sort equal to or before it, so key
                        // "1.0" with program "1.2" matches.
                        if (keyInfo != null && keyInfo.ProductID == appNumber && string.Compare((keyInfo.VersionMajor.ToString() + "." + keyInfo.VersionMinor.ToString()), programVersionNumber) <= 0)
                        {
                            hasHardKeyLicense = true;
                            if (keyInfo.DateExist)
                            {
                                licenseState.StartDate = keyInfo.StartDate;
                                licenseState.EndDate = keyInfo.EndDate;
                            }
                            else
                            {
                                licenseState.StartDate = DateTime.Parse(startDateLimitNothing);
                                licenseState.EndDate = DateTime.Parse(endDateLimitNothing);
                            }
                            // The first matching entry ends the search on this key, but the outer
                            // loop still visits further keys, and a later match overwrites the
                            // dates.
                            break;
                        }
                    }

                    foundHardKeyProduct = hardKey.FindNext();
                }

                // ハードウェアキー解放
                hardKey.Dispose();
                hardKey = null;

                // 旧ハードウェアドライバ対応
                if (hardwareKeyFirstContainsStatus == HardwareKeyFirstContainsStatus.NotChecked)
                {
                    // The first search result is recorded once, and a NotFound result turns off
                    // all later hardware searches.
                    hardwareKeyFirstContainsStatus = hasHardKeyLicense ? HardwareKeyFirstContainsStatus.Found : HardwareKeyFirstContainsStatus.NotFound;
                }
            }

            // 有効なハードウェアキーであれば
            if (hasHardKeyLicense)
            {
                licenseState.Status = LicenseStatus.Success;
                if (ValidExpires(licenseState.StartDate, licenseState.EndDate, out licenseState.LimitNothing, out validExpiresStatus))
                {
                    // The system clock is checked only for time-limited licenses.
                    if (!licenseState.LimitNothing && !ValidSystemDateTime())
                    {
                        licenseState.Status = LicenseStatus.InvalidSystemDateTime;
                    }
                }
                else if (validExpiresStatus == ValidExpiresStatus.期限前)
                {
                    licenseState.Status = LicenseStatus.InvalidBefore;
                }
                else
                {
                    licenseState.Status = LicenseStatus.InvalidExpires;
                }
            }

            // ソフトウェアキー
            if (licenseMode != LicenseModes.HardOnly && licenseState.Status != LicenseStatus.Success)
            {
                // Runs when the hardware key did not give Success, including a key found but out
                // of date, and then replaces that status.
                licenseState.Status = LicenseStatus.Success;
                licenseID = LicenseID;

                // ライセンスＩＤが正しく取得できていれば
                if (licenseID.Length != 0)
                {
                    // インストール情報が正しく取得できていれば
                    if (GetInstallInfo(initInstallInfo, out licenseState.InstallStatus))
                    {
                        installID = MakeInstallID(initInstallInfo);
                        // The install ID is rebuilt from this machine each time, so a license ID
                        // copied to another machine only matches when it is a free pass for the
                        // same product and serial.
                        if (ValidLicense(installID, licenseID, out licenseState.StartDate, out licenseState.EndDate, out licenseState.FreePass))
                        {
                            if (ValidExpires(licenseState.StartDate, licenseState.EndDate, out licenseState.LimitNothing, out validExpiresStatus))
                            {
                                if (!licenseState.LimitNothing && !ValidSystemDateTime())
                                {
                                    licenseState.Status = LicenseStatus.InvalidSystemDateTime;
                                }
                            }
                            else if (validExpiresStatus == ValidExpiresStatus.期限前)
                            {
                                licenseState.Status = LicenseStatus.InvalidBefore;
                            }
                            else
                            {
                                licenseState.Status = LicenseStatus.InvalidExpires;
                            }
                        }
                        else
                        {
                            licenseState.Status = LicenseStatus.InvalidLicense;
                        }
                    }
                    else
                    {
                        licenseState.Status = LicenseStatus.InvalidInstallID;
                    }
                }
                else
                {
                    licenseState.Status = LicenseStatus.NonLicenseID;
                }
            }

            // Every status other than Success leaves the program in trial mode.
            programMode = (licenseState.Status == LicenseStatus.Success);

            return licenseState;
        }
        #endregion

        #region ライセンスメッセージ取得
        // ライセンスの状態をメッセージで返す
        public string GetLicenseMessage()
        {
            LicenseStatus status;

            return GetLicenseMessage(out status);
        }
        /// <summary>
        /// Turns the license status into display text; the default branch covers Success and the
        /// date and clock statuses, showing the period and wrapping it with the reason when the
        /// status is not Success.
        /// </summary>
        public string GetLicenseMessage(out LicenseStatus status)
        {
            string msg = "";
            LicenseState licenseState = GetLicenseState();

            status = licenseState.Status;

            switch (licenseState.Status)
            {
                // ライセンスＩＤが未設定
                case LicenseStatus.NonLicenseID:
                    msg = "ライセンスID未設定";
                    break;

                // システム情報が不足しているためインストールＩＤを取得できない
                case LicenseStatus.InvalidInstallID:
                    msg = "インストールID不正";
                    break;

                // ライセンス不正
                case LicenseStatus.InvalidLicense:
                    msg = "無効";
                    break;

                // ライセンス有効開始前 or ライセンス有効期限が切れている
                default:
                    if (licenseState.FreePass)
                    {
                        if (licenseState.LimitNothing)
                        {
                            msg = "特別ライセンス有効";
                        }
                        else
                        {
                            // "yyyy/M/d" shows month and day without leading zeros.
                            msg = "特別ライセンス有効期間: " + licenseState.StartDate.ToString("yyyy/M/d") + "～" + licenseState.EndDate.ToString("yyyy/M/d");
                        }
                    }
                    else
                    {
                        if (licenseState.LimitNothing)
                        {
                            msg = "ライセンス有効";
                        }
                        else
                        {
                            msg = "ライセンス有効期間: " + licenseState.StartDate.ToString("yyyy/M/d") + "～" + licenseState.EndDate.ToString("yyyy/M/d");
                        }
                    }

                    switch (licenseState.Status)
                    {
                        // ライセンス有効開始前
                        case LicenseStatus.InvalidBefore:
                            msg = "ライセンス有効期間前" + System.Environment.NewLine + "(" + msg + ")";
                            break;

                        // ライセンス有効期限が切れている
                        case LicenseStatus.InvalidExpires:
                            msg = "ライセンス期限切れ" + System.Environment.NewLine + "(" + msg + ")";
                            break;

                        // システム日時不正
                        case LicenseStatus.InvalidSystemDateTime:
                            msg = "システム日時不正" + System.Environment.NewLine + "(" + msg + ")";
                            break;
                    }
                    break;
            }

            return msg;
        }
        #endregion

        #region 内部使用
        /// <summary>
        /// Uppercases only ASCII a to z and leaves every other character as is, so "c:\äpp" becomes
        /// "C:\äPP".
        /// </summary>
        protected string AnkCharUpper(string text)
        {
            string anser = "";
            char[] chArry = text.ToCharArray();

            foreach (char c in chArry)
            {
                if ((c >= 'a' && c <= 'z'))
                {
                    anser += c.ToString().ToUpper();
                }
                else
                {
                    anser += c.ToString();
                }
            }

            return anser;
        }
        protected string GetUserKeyCreateDateTimeStr(string userKeyCreateDateTimeLockStr)
        {
            // Decodes a stored time: converts from the full alphabet to digits and drops the
            // leading 1 added by GetUserKeyCreateDateTimeLockStr.
            return CodeConv(userKeyCreateDateTimeLockStr, LicenseCodeChars.All, LicenseCodeChars.Num).Substring(1);
        }
        protected string GetUserKeyCreateDateTimeLockStr(string userKeyCreateDateTimeStr)
        {
            // The leading 1 keeps a time that begins with 0 from losing that digit in the base
            // conversion.
            return CodeConv("1" + userKeyCreateDateTimeStr, LicenseCodeChars.Num, LicenseCodeChars.All);
        }
        // 固定ＩＤ作成
        public void CreateFixedID()
        {
            // The new fixed ID is a five-digit CRC of the current local time as yyMMddHHmmss; the
            // same encoded time goes to the data file and to the user registry, so
            // GetInstallInfo's comparison finds them equal. The data file is saved once for each
            // of the two file setters.
            string userKeyCreateDateTime = System.DateTime.Now.ToString("yyMMddHHmmss");
            string fixedID = GetCRC(userKeyCreateDateTime, 5);
            string userKeyCreateDateTimeLockStr = GetUserKeyCreateDateTimeLockStr(userKeyCreateDateTime);

            FixedID = fixedID;
            FixedIDCreateDateTimeLockStr = userKeyCreateDateTimeLockStr;
            UserKeyCreateDateTimeLockStr = userKeyCreateDateTimeLockStr;
        }
        // 書き込み権限テスト
        public bool IsAccessWrite()
        {
            // Tries to create and delete a randomly named file in the data folder, up to 1024
            // times; a success breaks out with retry still at least 1, so the result is true, and
            // it is false only when every attempt fails.
            string parentFolder = licenseDataFolder;
            string filePath = "";
            FileStream fs = null;
            int retry = 1024;
            for (; retry > 0; retry--)
            {
                filePath = Path.Combine(parentFolder, Path.GetRandomFileName());
                try
                {
                    fs = File.Open(filePath, FileMode.CreateNew);
                    fs.Close();
                    File.Delete(filePath);
                }
                catch
                {
                    fs = null;
                    continue;
                }
                break;
            }

            return (retry > 0);
        }
        /// <summary>
        /// Paths match when equal after ASCII uppercasing, or otherwise when their last folder
        /// names are equal with case; errors from DirectoryInfo leave the result false.
        /// </summary>
        protected bool CompFolderName(string pathName1, string pathName2)
        {
            bool comp = false;

            if (AnkCharUpper(pathName1) == AnkCharUpper(pathName2))
            {
                comp = true;
            }
            else
            {
                try
                {
                    DirectoryInfo dirInfo1 = new DirectoryInfo(pathName1);
                    DirectoryInfo dirInfo2 = new DirectoryInfo(pathName2);
                    if (dirInfo1.Name == dirInfo2.Name)
                    {
                        comp = true;
                    }
                }
                catch { }
            }

            return comp;
        }

        #region レジストリアクセス
        #region フルパス取得
        public string GetAppRegistryKeyName(RegistryKey systemKey)
        {
            // Gives the full key path as text, such as
            // HKEY_LOCAL_MACHINE\Software\company\program\version for the machine root.
            return (systemKey.Name + "\\" + softwareRegistryName + "\\" + programCompanyName + "\\" + programName + "\\" + programVersionNumber);
        }
        #endregion

        #region 単数データ
        /// <summary>
        /// Walks Software, company, program and version down to keyName under the given root,
        /// read-only, and returns defaultValue when any level or the value is missing; each key
        /// opened is closed on the way back.
        /// </summary>
        protected string GetAppRegistryValue(RegistryKey systemKey, string keyName, string valueName, string defaultValue)
        {
            string retValue = defaultValue;

            RegistryKey softwareKey = systemKey.OpenSubKey(softwareRegistryName, false);
            if (softwareKey != null)
            {
                RegistryKey algoKey = softwareKey.OpenSubKey(programCompanyName, false);
                if (algoKey != null)
                {
                    RegistryKey verKey = algoKey.OpenSubKey(programName, false);
                    if (verKey != null)
                    {
                        RegistryKey subVerKey = verKey.OpenSubKey(programVersionNumber, false);
                        if (subVerKey != null)
                        {
                            RegistryKey keyNameKey = subVerKey.OpenSubKey(keyName, false);
                            if (keyNameKey != null)
                            {
                                retValue = (string)keyNameKey.GetValue(valueName, defaultValue);
                                keyNameKey.Close();
                            }
                            subVerKey.Close();
                        }
                        verKey.Close();
                    }
                    algoKey.Close();
                }
                softwareKey.Close();
            }

            return retValue;
        }
        /// <summary>
        /// Opens each level for writing or creates it when missing, then sets the value; any
        /// exception, such as missing write access, is swallowed, so the stored value just stays
        /// unchanged.
        /// </summary>
        protected void SetAppRegistryValue(RegistryKey systemKey, string keyName, string valueName, string value)
        {
            RegistryKey softwareKey = null;
            RegistryKey algoKey = null;
            RegistryKey programKey = null;
            RegistryKey subProgramKey = null;
            RegistryKey entryKey = null;

            try
            {
                if ((softwareKey = systemKey.OpenSubKey(softwareRegistryName, true)) == null)
                {
                    softwareKey = systemKey.CreateSubKey(softwareRegistryName);
                }

                if ((algoKey = softwareKey.OpenSubKey(programCompanyName, true)) == null)
                {
                    algoKey = softwareKey.CreateSubKey(programCompanyName);
                }

                if ((programKey = algoKey.OpenSubKey(programName, true)) == null)
                {
                    programKey = algoKey.CreateSubKey(programName);
                }

                if ((subProgramKey = programKey.OpenSubKey(programVersionNumber, true)) == null)
                {
                    subProgramKey = programKey.CreateSubKey(programVersionNumber);
                }

                if ((entryKey = subProgramKey.OpenSubKey(keyName, true)) == null)
                {
                    entryKey = subProgramKey.CreateSubKey(keyName);
                }

                entryKey.SetValue(valueName, value);
            }
            catch
            {
                // ユーザーアクセスが無い場合は更新に失敗する
            }
            finally
            {
                // Keys never reached stay null and are skipped; the rest close in reverse order of
                // opening.
                entryKey?.Close();
                subProgramKey?.Close();
                programKey?.Close();
                algoKey?.Close();
                softwareKey?.Close();
            }
        }
        #endregion
        #endregion

        #region CRC取得
        /// <summary>
        /// Bitwise CRC over the character codes: starts at 0xFFFF, XORs in each character, then
        /// eight times halves the value and XORs 0x8428 when the low bit was set, and finally
        /// inverts all 16 bits, giving a value from 0 to 65535. Halving by integer division acts as
        /// a right shift because the value never goes negative.
        /// </summary>
        public static int GetCRC(string source)
        {
            int crcCode = 0xFFFF;

            for (int i = 0; i < source.Length; i++)
            {
                crcCode = crcCode ^ source.Substring(i, 1).ToCharArray()[0];

                for (int j = 0; j < 8; j++)
                {
                    if ((crcCode & 0x0001) != 0)
                    {
                        crcCode = (crcCode / 0x0002) ^ 0x8428;
                    }
                    else
                    {
                        crcCode /= 0x0002;
                    }
                }
            }

            crcCode = crcCode ^ 0xFFFF;


            return crcCode;
        }
        public static string GetCRC(string source, int numCount)
        {
            // Pads the decimal CRC to numCount digits and then keeps only the rightmost numCount,
            // so 12345 with 4 gives "2345" and 42 with 5 gives "00042".
            string crcCode = GetCRC(source).ToString("D" + numCount.ToString());
            crcCode = crcCode.Substring(crcCode.Length - numCount);

            return crcCode;
        }
        #endregion
        #endregion


        #region ライセンス情報公開
        // プロダクトシリアル番号桁数
        public static readonly int ProductSerialNumCharCount = 6;

        // インストールＩＤ桁数
        public static readonly int InstallIDLength = 20;

        // ライセンスＩＤ桁数
        public static readonly int LicenseIDLength = 30;
        #endregion
    }
}
