/*
 * Implements a client for a remote product-license service. It posts form fields to URLs supplied
 * by ProductManageArgs, pulls fields out of the server's HTML reply and exposes the outcome
 * through read-only properties. Every public operation starts with ResetCondition and sends its
 * request through doSendResv, either directly or via doAccess, which adds key validation, retries
 * and the copying of a successful reply into the instance fields. doSendResv sets _justCauseType
 * and _justCause from the server's error code or from a caught WebException. Callers treat a reply
 * as successful only when its result field parses as a date, and registration and activation write
 * the codes the server returns back into the caller's ProductManageArgs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Net;
using System.Net.Cache;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.IO;

namespace Belnedex.NetworkLicense
{
    public class ProductManage
    {
        #region Enum and Structure
        /// <summary>
        /// Members take the default values 0 to 21 in declaration order. doSendResv casts the
        /// server's numeric error code straight to this type, so code 6 becomes Void and code 5
        /// becomes HouseFull. Reordering or inserting members changes how every server code is
        /// read.
        /// </summary>
        public enum JustCauseTypes
        {
            None,
            UnknownError,
            NetworkTrouble,
            MissingParameters,
            NotSupportSoftware,
            HouseFull,
            Void,
            Expiration,
            InstallFull,
            Unregistered,
            VersionNotPemitted,
            NotRegistered,
            Collision,
            SamePerson,
            NotSupported,
            CashDetected,
            WrongProductkey,
            Uninstalled,
            ServerDown,
            NotRegisteredUser,
            TrialNotFoundProductkey,
            TrialRegistedMacAddress,
        }

        /// <summary>
        /// The number of each mode is sent to the server as the "mode" form field, so these values
        /// must not change.
        /// </summary>
        private enum AccessMode
        {
            Activate = 1,
            Deactivate = 2,
            Registration = 3,
            Unregist = 4,
            Test = 5,
            Status = 6,
            GetTrialProductkey = 31,
        }

        /// <summary>
        /// Holds the text found inside each &lt;div id='...'&gt; element of a reply, as extracted
        /// by doSendResv. The result field carries the success marker tested with
        /// Information.IsDate. The install and activate fields carry codes that doAccess copies
        /// back into ProductManageArgs, and general carries the trial product key.
        /// </summary>
        private struct resultStruct
        {
            public string result;
            public string level;
            public string install;
            public string activate;
            public string errorCode;
            public string resetFlag;
            public string contractLeft;
            public string tecSupport;
            public string edition;
            public string general;
        }
        #endregion

        #region Constant

        /// <summary>
        /// Alphabet of 32 characters used as base-32 digits: a character's index in this string is
        /// its digit value. It is used both to validate a key's check group and to decode its
        /// groups.
        /// </summary>
        private const string StringTable = "CDXA6B3MYEFG8HJKL5W4NPZQRST2U9V7";
        #endregion

        #region Members
        /// <summary>
        /// Machine name sent as "pcnm". It is filled from Environment.MachineName on first use by
        /// doAccess, Release or Unregister and then kept, because ResetCondition does not clear it.
        /// </summary>
        protected string _pcName;
        protected bool _registory;
        protected bool _activate;
        protected string _justCause;
        protected JustCauseTypes _justCauseType;
        protected Exception _exception;
        protected int _userNumber;
        /// <summary>
        /// Days left on the contract as reported by the server, or -1 when the reply had no numeric
        /// value or the call failed. ResetCondition sets -1, whereas the constructor sets 0.
        /// </summary>
        protected int _contractLeft;
        /// <summary>
        /// Set only by a successful access with a numeric value and reset to 0 by a failed one.
        /// ResetCondition leaves it as it was, and the same holds for _edition.
        /// </summary>
        protected int _tecSupport;
        protected int _edition;
        /// <summary>
        /// Set by GetTrialProdctkey from the reply's general field; ResetCondition does not clear
        /// it.
        /// </summary>
        protected string _trialProductkey;
        /// <summary>
        /// Filled by GetTrialProdctkey from GetMacAddress when it is still empty, and otherwise
        /// sent as the caller set it.
        /// </summary>
        private string _MacAddress;
        private string _MailAddress;
        #endregion

        #region Static Members
        /// <summary>
        /// Shared by all instances and built on the first call to GetErrorMessage.
        /// </summary>
        protected static Dictionary<JustCauseTypes, string> _errorMessageDic = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Starts with empty strings and zeros, so IsRegistory and IsActivate are false and
        /// JustCauseType is None until an operation runs.
        /// </summary>
        public ProductManage() : base()
        {
            _pcName = "";
            _registory = false;
            _activate = false;
            _justCause = "";
            _justCauseType = JustCauseTypes.None;
            _exception = (Exception)null;
            _userNumber = 0;
            _contractLeft = 0;
            _tecSupport = 0;
            _edition = 0;
            _trialProductkey = "";
            MacAddress = "";
            MailAddress = "";
        }
        #endregion

        #region Properties
        public bool IsRegistory
        {
            get { return _registory; }
        }

        public bool IsActivate
        {
            get { return _activate; }
        }

        public JustCauseTypes JustCauseType
        {
            get { return _justCauseType; }
        }

        public Exception Exception
        {
            get { return _exception; }
        }

        public string JustCause
        {
            get { return _justCause; }
        }

        public int UserNumber
        {
            get { return _userNumber; }
        }

        public string PcName
        {
            get { return _pcName; }
        }

        public int DaysLeftOfContract
        {
            get { return _contractLeft; }
        }

        public int TecSupport
        {
            get { return _tecSupport; }
        }

        public int Edition
        {
            get { return _edition; }
        }

        public string TrialProductkey
        {
            get { return _trialProductkey; }
        }

        public string MacAddress
        {
            get { return _MacAddress; }
            set { this._MacAddress = value; }
        }

        public string MailAddress
        {
            get { return _MailAddress; }
            set { this._MailAddress = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Clears the outcome of the previous operation so the properties describe only the next
        /// one. It does not touch _pcName, _tecSupport, _edition, _trialProductkey or the MAC and
        /// mail addresses.
        /// </summary>
        public void ResetCondition()
        {
            _registory = false;
            _activate = false;
            _justCauseType = JustCauseTypes.None;
            _exception = (Exception)null;
            _justCause = "";
            _userNumber = 0;
            _contractLeft = -1;
        }

        /// <summary>
        /// 登録処理
        /// </summary>
        public void TryRegistration(ProductManageArgs parameters, int retryTimes = 0, int intervalSecond = 1)
        {
            ResetCondition();

            // The do/while(false) runs exactly once and lets each break skip the remaining steps.
            do // Pseudo loop
            {
                // DetectCash resets the state itself and leaves _justCause set when its own
                // request fails, for example with NetworkTrouble. The next check therefore stops
                // registration in that case too, not only when detection fires.
                if (this.DetectCash(parameters))
                    break;
                if (this.JustCause.Length != 0)
                    break;

                // 1st registration
                parameters.InstallCode = "";
                this.ResetCondition();
                this.tryRegistrationSub(parameters, retryTimes, intervalSecond);

                // 2nd confirmation
                if (this.IsRegistory)
                {
                    // When the first call succeeded and returned an install code, registration is
                    // repeated with that code as confirmation. The state after this second call is
                    // what the caller sees. When registration failed but an install code is
                    // present, that code is unregistered.
                    if (parameters.InstallCode.Length > 0)
                    {
                        this.ResetCondition();
                        this.tryRegistrationSub(parameters, retryTimes, intervalSecond);
                    }
                }
                else if (parameters.InstallCode.Length > 0)
                    this.Unregister(parameters);
            } while (false);
        }

        /// <summary>
        /// 有効化
        /// </summary>
        public void TryActivate(ProductManageArgs parameters, int retryTimes = 0, int intervalSecond = 1)
        {
            ResetCondition();

            // If no activation code is known yet, activation runs once to obtain one. When the
            // server returns a code, activation runs again with that code as confirmation; with a
            // code already present, a single call is made.
            if (parameters.ActivateCode.Length == 0)
            {
                // 1st activation
                this.tryActivateSub(parameters, retryTimes, intervalSecond);

                // 2nd confirmation
                if (parameters.ActivateCode.Length > 0)
                {
                    this.ResetCondition();
                    this.tryActivateSub(parameters, retryTimes, intervalSecond);
                }
            }
            else
            {
                tryActivateSub(parameters, retryTimes, intervalSecond);
            }
        }

        /// <summary>
        /// 解放
        /// </summary>
        public void Release(ProductManageArgs parameters)
        {
            ResetCondition();

            if (_pcName.Length == 0)
                _pcName = getComputerName();

            // The form fields match those of doAccess, except that mode is sent as text.
            // doSendResv converts every value to a string, so the server receives the same digits.
            // Unlike doAccess, Release makes one request with no key check and no retries.
            Hashtable hashParam = new Hashtable();
            hashParam["pky"] = parameters.ProductKey;
            hashParam["app"] = parameters.AppNumber;
            hashParam["ver"] = parameters.Version;
            hashParam["dept"] = parameters.DepartmentName;
            hashParam["prsn"] = parameters.PersonName;
            hashParam["pcnm"] = _pcName;
            hashParam["mode"] = ((int)AccessMode.Deactivate).ToString();
            hashParam["incd"] = parameters.InstallCode;
            hashParam["accd"] = parameters.ActivateCode;

            resultStruct result = doSendResv(parameters.ActivateUrl(), hashParam, parameters);
            // A date in the result field means success. Only then is IsActivate cleared and the
            // remaining contract days read, with -1 when that value is not numeric; IsRegistory
            // stays false from ResetCondition.
            if (Information.IsDate(result.result))
            {
                _activate = false;
                if (Versioned.IsNumeric(result.contractLeft))
                    _contractLeft = Conversions.ToInteger(result.contractLeft);
                else
                    _contractLeft = -1;
            }
        }

        /// <summary>
        /// 登録解除
        /// </summary>
        public void Unregister(ProductManageArgs parameters)
        {
            ResetCondition();

            if (_pcName.Length == 0)
                _pcName = getComputerName();

            // Sends mode Unregist to RegisterUrl, once and without key validation. Success clears
            // both IsActivate and IsRegistory.
            Hashtable hashParam = new Hashtable();
            hashParam["pky"] = parameters.ProductKey;
            hashParam["app"] = parameters.AppNumber;
            hashParam["ver"] = parameters.Version;
            hashParam["dept"] = parameters.DepartmentName;
            hashParam["prsn"] = parameters.PersonName;
            hashParam["pcnm"] = _pcName;
            hashParam["mode"] = ((int)AccessMode.Unregist).ToString();
            hashParam["incd"] = parameters.InstallCode;
            hashParam["accd"] = parameters.ActivateCode;

            resultStruct result = doSendResv(parameters.RegisterUrl(), hashParam, parameters);

            if (Information.IsDate(result.result))
            {
                _activate = false;
                _registory = false;
            }
        }

        public bool ConnectTest(ProductManageArgs parameters)
        {
            ResetCondition();

            bool res = false;

            // The test request posts no fields. ConnectTest returns true only when the reply's
            // result field is a date, and on failure JustCauseType and JustCause stay as
            // doSendResv set them.
            Hashtable hashParam = new Hashtable();
            resultStruct result = doSendResv(parameters.TestUrl(), hashParam, parameters);

            if (Information.IsDate(result.result))
                res = true;

            return res;
        }

        public void GetStatus(ProductManageArgs parameters, int retryTimes = 0, int intervalSecond = 1)
        {
            ResetCondition();

            // Status goes to ActivateUrl through doAccess. A successful reply therefore sets
            // IsRegistory and IsActivate to true and refreshes the contract, support and edition
            // values exactly as activation does.
            doAccess(AccessMode.Status, parameters, retryTimes, intervalSecond);
        }

        public void GetTrialProdctkey(ProductManageArgs parameters, int retryTimes = 0, int intervalSecond = 1)
        {
            ResetCondition();

            // The MAC address is looked up only when the caller has not set one. When no interface
            // qualifies, the lookup returns an empty string and that is what gets sent.
            if (this._MacAddress.Length == 0)
            {
                this._MacAddress = GetMacAddress();
            }

            Hashtable hashParam = new Hashtable();
            hashParam["app"] = parameters.AppNumber;
            hashParam["mac"] = this._MacAddress;
            hashParam["mail"] = this._MailAddress;

            // retryTimes counts extra attempts. For example, retryTimes 2 gives maxOp 3, with a
            // pause between attempts but none after the last.
            int maxOp = 1 + retryTimes;
            for (int rt = maxOp, i = 1; i <= rt; ++i)
            {
                string url = parameters.TrialProductUrl();
                resultStruct result = doSendResv(url, hashParam, parameters);
                // On success the trial key is taken from the reply's general field and the loop
                // ends.
                if (Information.IsDate(result.result))
                {
                    _trialProductkey = result.general;
                    break; // Normal end
                }
                // These causes end the method at once, because another attempt would get the same
                // answer. Any other cause is retried, such as ServerDown, UnknownError, HouseFull,
                // or a non-date result with error code 0.
                switch (this._justCauseType)
                {
                    case JustCauseTypes.NetworkTrouble:
                    case JustCauseTypes.Void:
                    case JustCauseTypes.Expiration:
                    case JustCauseTypes.InstallFull:
                    case JustCauseTypes.Unregistered:
                    case JustCauseTypes.VersionNotPemitted:
                    case JustCauseTypes.NotSupported:
                    case JustCauseTypes.CashDetected:
                    case JustCauseTypes.WrongProductkey:
                    case JustCauseTypes.Uninstalled:
                        {
                            return;  // We can not be better by retry
                        }
                }
                if (i < maxOp)
                {
                    // Sleeps in 10 ms steps until intervalSecond seconds have passed:
                    // intervalSecond 1 gives 100 sleeps, and 0 gives none.
                    for (int j = 0, loopTo1 = intervalSecond * 1000; j < loopTo1; j += 10)
                        System.Threading.Thread.Sleep(10);
                }
            }
        }

        public bool DetectCash(ProductManageArgs parameters)
        {
            ResetCondition();

            // Posts value 0 and then value 1 to CashUrl and reports detection when the numeric
            // result equals the value just sent, setting CashDetected and its message. A
            // non-numeric result ends the check with no detection; this includes the error text
            // doSendResv puts into result after a WebException.
            bool detect = false;
            int cashvalue = 0;

            do
            {
                Hashtable hashParam = new Hashtable();
                hashParam.Add("value", cashvalue.ToString());

                resultStruct result = doSendResv(parameters.CashUrl(), hashParam, parameters);

                if (Versioned.IsNumeric(result.result) == false)
                    break;
                if (Conversions.ToInteger(result.result) == cashvalue)
                {
                    _justCauseType = JustCauseTypes.CashDetected;
                    _justCause = GetErrorMessage(_justCauseType);
                    detect = true;
                    break;
                }
                // The one-second pause comes only between the first and the second request.
                if (cashvalue < 1)
                    System.Threading.Thread.Sleep(1000);
                cashvalue += 1;
            } while (cashvalue <= 1);

            return detect;
        }

        /// <summary>
        /// プロダクトキーの妥当チェック
        /// </summary>
        public static bool IsProductKeyValid(string productkey)
        {
            // Checks a key offline: 29 characters, dashes at the 1-based positions 5, 10, 15, 20
            // and 25, and every other character in StringTable. It then compares the last group
            // with a checksum of the first five groups. The key must not be null, because its
            // Length is read first.
            bool result = false;
            bool err = false;

            if (!err)
            {
                if (productkey.Length != 29)
                    err = true;
            }

            if (!err)
            {
                // Strings.Mid is 1-based, so these positions are the separators between six groups
                // of four characters.
                if (Strings.Mid(productkey, 5, 1) != "-"
                    || Strings.Mid(productkey, 10, 1) != "-"
                    || Strings.Mid(productkey, 15, 1) != "-"
                    || Strings.Mid(productkey, 20, 1) != "-"
                    || Strings.Mid(productkey, 25, 1) != "-")
                    err = true;
            }

            if (!err)
            {
                for (int i = 1, loopTo = productkey.Length; i <= loopTo; i += 1)
                {
                    string t = Strings.Mid(productkey, i, 1);
                    // InStr returns 0 when the character is absent. Binary comparison makes the
                    // test case-sensitive, so lower-case letters fail.
                    if (t != "-" && Strings.InStr(StringTable, t, Microsoft.VisualBasic.CompareMethod.Binary) == 0)
                    {
                        err = true;
                        break;
                    }
                }
            }

            if (!err)
            {
                // Joins the first five groups into 20 characters; the sixth group is the check
                // value.
                string tmp = "";
                tmp += Strings.Mid(productkey, 1, 4);
                tmp += Strings.Mid(productkey, 6, 4);
                tmp += Strings.Mid(productkey, 11, 4);
                tmp += Strings.Mid(productkey, 16, 4);
                tmp += Strings.Mid(productkey, 21, 4);
                int sumOdd = 0;
                int sumEven = 0;
                int i = 1;
                // Sums the digit values at odd and at even 1-based positions separately, ten
                // characters each, so each sum lies between 0 and 310.
                do
                {
                    string t = Strings.Mid(tmp, i, 1);
                    if (i % 2 == 1)
                        sumOdd += StringTable.IndexOf(t);
                    else
                        sumEven += StringTable.IndexOf(t);
                    i += 1;
                } while (i <= 20);

                // 有効期限コード
                string src = Strings.Mid(productkey, 26, 4);

                // Each sum is written in base 32 with StringTable digits and the two results are
                // joined. A sum of 40 is 1*32+8, giving the characters at indexes 1 and 8. The
                // last group must equal d1+d2 exactly, case included.
                string d1 = convertHalfN(StringTable, sumOdd);
                string d2 = convertHalfN(StringTable, sumEven);
                string def = d1 + d2;
                result = Strings.StrComp(src, def, Microsoft.VisualBasic.CompareMethod.Binary) == 0;
            }
            return result;
        }

        /// <summary>
        /// プロクシ設定を行います
        /// </summary>
        public void EditProxyOption(ProductManageArgs.ProxyOptionAgrs proxyOption)
        {
            // Opens the proxy dialog modally for the given options. doSendResv reads
            // parameters.ProxyOption afresh on every request.
            ProxyOptionDialog dlg = new ProxyOptionDialog(proxyOption);
            dlg.ShowDialog();
        }

        /// <summary>
        /// エラーメッセージの取得
        /// </summary>
        public static string GetErrorMessage(JustCauseTypes key)
        {
            // With no exception passed, ServerDown always gets its dictionary text here.
            return GetErrorMessage(key, null);
        }

        private static string GetErrorMessage(JustCauseTypes key, Exception ex)
        {
            string message = "";

            // Filled once and then reused. None has no entry, so TryGetValue leaves message null
            // for it, which is why doSendResv never asks for None.
            if (_errorMessageDic == null)
            {
                _errorMessageDic = new Dictionary<JustCauseTypes, string>();

                _errorMessageDic.Add(JustCauseTypes.UnknownError, "不明");
                _errorMessageDic.Add(JustCauseTypes.NetworkTrouble, "インターネットに接続できません。" + "\r\n" + "ブラウザで検索サイト等が表示されるかご確認ください。");
                _errorMessageDic.Add(JustCauseTypes.MissingParameters, "パラメータが不足しています。");
                _errorMessageDic.Add(JustCauseTypes.NotSupportSoftware, "ソフトウェア情報が未登録です。");
                _errorMessageDic.Add(JustCauseTypes.HouseFull, "同時に起動できる台数を超過しています。" + "後ほどお試しください。");
                _errorMessageDic.Add(JustCauseTypes.Void, "プロダクトキーが無効です。");
                _errorMessageDic.Add(JustCauseTypes.Expiration, "ライセンスの有効期限が切れています。");
                _errorMessageDic.Add(JustCauseTypes.InstallFull, "インストール制限数を超えています。");
                _errorMessageDic.Add(JustCauseTypes.Unregistered, "登録情報が一致しないため、起動できません。");
                _errorMessageDic.Add(JustCauseTypes.VersionNotPemitted, "許可されていないバージョンです。");
                _errorMessageDic.Add(JustCauseTypes.NotRegistered, "登録できないプロダクトキーです。");
                _errorMessageDic.Add(JustCauseTypes.Collision, "同一プロダクトキー内で衝突が発生しました。");
                _errorMessageDic.Add(JustCauseTypes.SamePerson, "利用者は既に登録されています。");
                _errorMessageDic.Add(JustCauseTypes.NotSupported, "不正なアクセスです。");
                _errorMessageDic.Add(JustCauseTypes.CashDetected, "キャッシュを検知した為、処理を続行できません。");
                _errorMessageDic.Add(JustCauseTypes.WrongProductkey, "プロダクトキーは本ソフトウェア用ではありません。");
                _errorMessageDic.Add(JustCauseTypes.Uninstalled, "既に抹消済みです。");
                _errorMessageDic.Add(JustCauseTypes.ServerDown, "サーバーが混雑しているか、または機能していません。");
                _errorMessageDic.Add(JustCauseTypes.NotRegisteredUser, "ユーザー登録されていません。");
                _errorMessageDic.Add(JustCauseTypes.TrialNotFoundProductkey, "体験版の再登録はできません。");
                _errorMessageDic.Add(JustCauseTypes.TrialRegistedMacAddress, "利用PCは過去に体験版登録されたため、利用いただけません。");
            }

            _errorMessageDic.TryGetValue(key, out message);

            // A ServerDown caused by an HTTP protocol error, meaning the server answered with an
            // error status, gets its own message. A timeout keeps the dictionary text.
            if (key == JustCauseTypes.ServerDown)
            {
                if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError)
                    message = "サーバー受信応答は完了しましたが、プロトコルエラーです。";
            }

            return message;
        }

        /// <summary>
        /// プロダクトキーから契約人数を取得する
        /// </summary>
        public static int GetUserNumber(string productKey)
        {
            // Decodes the user count from a key. After removing dashes, a 24-character key yields
            // five 6-digit decimal strings from its first five groups, 30 digits in all. The first
            // 28 digits are rotated right by the count held in digits 29 and 30, and digits 14 to
            // 20 minus 1010101 give the result. Any other length gives 0.
            int result = 0;
            string tmp;
            string work;

            tmp = productKey.Replace("-", "");
            if (tmp.Length == 24)
            {
                work = "";
                for (int i = 1; i <= 5; ++i)
                {
                    string t = Strings.Mid(tmp, (i - 1) * 4 + 1, 4);
                    work += decodeProductkeyTypeCode(t);
                }
                string base_Renamed = Strings.Mid(work, 1, 28);
                for (int i = 1, loopTo = Conversions.ToInteger(Strings.Mid(work, 29, 2)); i <= loopTo; i += 1)
                    base_Renamed = Strings.Right(base_Renamed, 1) + Strings.Mid(base_Renamed, 1, base_Renamed.Length - 1);
                // Seven digits such as "1010111" give 1010111 - 1010101 = 10 users.
                result = Convert.ToInt32(decimal.Subtract(Conversions.ToDecimal(Strings.Mid(base_Renamed, 14, 7)), new decimal(1010101L)));
            }

            return result;
        }

        /// <summary>
        /// MAC アドレスを取得します
        /// </summary>
        public static string GetMacAddress()
        {
            // Delegates to getMacAddressByNetworkInterface, which returns six colon-separated hex
            // pairs or an empty string.
            string macAddress;

            // NIから取得する
            macAddress = getMacAddressByNetworkInterface();

            return macAddress;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// doSendResv registers this callback process-wide during each request. A server
        /// certificate is accepted only when there are no policy errors.
        /// </summary>
        private bool OnRemoteCertificateValidationCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Shared path for registration, activation and status. An invalid key sets Void and makes
        /// no request. Otherwise the fields are posted up to 1 + retryTimes times, stopping on the
        /// first date result or on a cause that is not worth retrying. On success the reply's codes
        /// are written back into parameters.
        /// </summary>
        private void doAccess(AccessMode acMode, ProductManageArgs parameters, int retryTimes, int intervalSecond)
        {
            if (_pcName.Length == 0)
                _pcName = getComputerName();

            if (ProductManage.IsProductKeyValid(parameters.ProductKey) == false)
            {
                _justCauseType = JustCauseTypes.Void;
                _justCause = GetErrorMessage(_justCauseType);
            }
            else
            {
                Hashtable hashParam = new Hashtable();
                hashParam["pky"] = parameters.ProductKey;
                // mode is stored here as a boxed int; doSendResv turns it into its digits when
                // building the form body.
                hashParam["mode"] = (int)acMode;
                hashParam["app"] = parameters.AppNumber;
                hashParam["ver"] = parameters.Version;
                hashParam["dept"] = parameters.DepartmentName;
                hashParam["prsn"] = parameters.PersonName;
                hashParam["pcnm"] = _pcName;
                hashParam["incd"] = parameters.InstallCode;
                hashParam["accd"] = parameters.ActivateCode;

                int maxOp = 1 + retryTimes;
                for (int rt = maxOp, i = 1; i <= rt; ++i)
                {

                    string queryProcessingFileName = "";
                    // Registration goes to RegisterUrl, while Activate, Deactivate and Status all
                    // share ActivateUrl.
                    switch (acMode)
                    {
                        case ProductManage.AccessMode.Registration:
                            queryProcessingFileName = parameters.RegisterUrl();
                            break;
                        case ProductManage.AccessMode.Activate:
                        case ProductManage.AccessMode.Deactivate:
                        case ProductManage.AccessMode.Status:
                            queryProcessingFileName = parameters.ActivateUrl();
                            break;
                        case ProductManage.AccessMode.GetTrialProductkey:
                            queryProcessingFileName = parameters.TrialProductUrl();
                            break;
                    }

                    resultStruct result = doSendResv(queryProcessingFileName, hashParam, parameters);
                    if (Information.IsDate(result.result))
                    {
                        _registory = true;
                        _activate = true;

                        // The user count is decoded locally from the key, not taken from the
                        // reply.
                        _userNumber = GetUserNumber(parameters.ProductKey);

                        // Overwrites the caller's install and activation codes with those in the
                        // reply. TryRegistration and TryActivate rely on this for their confirming
                        // second call.
                        parameters.InstallCode = result.install;
                        parameters.ActivateCode = result.activate;

                        if (Versioned.IsNumeric(result.contractLeft))
                            _contractLeft = Conversions.ToInteger(result.contractLeft);
                        else
                            _contractLeft = -1;
                        // tecSupport keeps its previous value when the reply's value is not
                        // numeric.
                        if (Versioned.IsNumeric(result.tecSupport))
                            _tecSupport = Conversions.ToInteger(result.tecSupport);

                        _edition = Conversions.ToInteger(result.edition);
                        break;  // Normal end
                    }
                    else
                    {
                        // Each failed attempt clears the flags and values, so after the loop they
                        // reflect only the last attempt.
                        _registory = false;
                        _activate = false;

                        _contractLeft = -1;
                        _tecSupport = 0;
                        _edition = 0;
                    }
                    // The same non-retryable causes as in GetTrialProdctkey; they end the method
                    // with the state from this attempt.
                    switch (this._justCauseType)
                    {
                        case JustCauseTypes.NetworkTrouble:
                        case JustCauseTypes.Void:
                        case JustCauseTypes.Expiration:
                        case JustCauseTypes.InstallFull:
                        case JustCauseTypes.Unregistered:
                        case JustCauseTypes.VersionNotPemitted:
                        case JustCauseTypes.NotSupported:
                        case JustCauseTypes.CashDetected:
                        case JustCauseTypes.WrongProductkey:
                        case JustCauseTypes.Uninstalled:
                            {
                                return;  // We can not be better by retry
                            }
                    }
                    if (i < maxOp)
                    {
                        for (int j = 0, loopTo1 = intervalSecond * 1000; j < loopTo1; j += 10)
                            System.Threading.Thread.Sleep(10);
                    }
                }
            }
        }

        /// <summary>
        /// クエリを生成しサーバーからの結果を処理する
        /// </summary>
        private resultStruct doSendResv(string url, Hashtable hashParam, ProductManageArgs parameters)
        {
            // Posts hashParam as form data to url and returns the fields parsed from the reply. It
            // always leaves _justCauseType and _justCause describing the outcome. That is the
            // server's error code when the reply was read and parsed; otherwise it is the cause
            // derived from the exception, and result then carries that cause's number and message
            // instead of server data.
            resultStruct result = default(resultStruct);
            result.result = "";
            result.level = "";
            result.install = "";
            result.activate = "";
            result.errorCode = "";
            result.resetFlag = "";
            result.tecSupport = "";
            result.edition = "";
            result.general = "";

            // _exception is cleared first because the final branch chooses between the server's
            // code and a local failure by checking whether it is still null.
            _exception = null;

            // 指定したURLへアクセスする
            HttpWebRequest req = null;

            // アクセス先サーバーへの同時接続数
            int cnxLimit = ServicePointManager.DefaultConnectionLimit;
            // These three ServicePointManager settings apply to the whole process, so their
            // previous values are saved and put back after the request. SystemDefault lets the
            // operating system choose the TLS version.
            ServicePointManager.DefaultConnectionLimit = 1;

            // プロトコルのバージョン指定
            SecurityProtocolType spm = ServicePointManager.SecurityProtocol;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

            // 証明書の検証
            var svcPoint = ServicePointManager.ServerCertificateValidationCallback;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;

            // Postデータの作成
            string postData = "";
            // Each value is turned to text, and only %, &, = and + are percent-encoded, with %
            // first so the added percent signs are not encoded again. Every pair ends with '&',
            // including the last, and pairs follow the Hashtable's key order.
            foreach (string key in hashParam.Keys)
                postData += string.Format("{0}={1}&", key, Convert.ToString(RuntimeHelpers.GetObjectValue(hashParam[key])).Replace("%", "%25").Replace("&", "%26").Replace("=", "%3D").Replace("+", "%2B"));
            var postDataBytes = Encoding.UTF8.GetBytes(postData);

            // リクエスト作成
            req = (HttpWebRequest)WebRequest.Create(url);

            // HTTPのバージョンを1.1に指定
            req.ProtocolVersion = HttpVersion.Version11;

            // メソッドにPOSTを指定
            req.Method = "POST";

            // ContentTypeを"application/x-www-form-urlencoded"にする
            req.ContentType = "application/x-www-form-urlencoded";

            // ContentLengthを指定
            req.ContentLength = postDataBytes.Length;

            // Timeout of 15 seconds.
            req.Timeout = 15000;

            // キャッシュ制御
            req.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);

            // プロキシ処理
            if (parameters.ProxyOption.ProxyUse)
            {
                // With ProxyUse set, the request uses either the system proxy or the given
                // address. Credentials are attached only when both the user ID and the password
                // are non-empty.
                if (parameters.ProxyOption.ProxyFromSystemProperty)
                {
                    req.Proxy = WebRequest.GetSystemWebProxy();
                }
                else
                {
                    WebProxy proxy = new WebProxy(parameters.ProxyOption.ProxyAddress);

                    if (parameters.ProxyOption.ProxyUserID.Length > 0
                        && parameters.ProxyOption.ProxyUserPassWord.Length > 0)
                    {
                        proxy.Credentials = new NetworkCredential(
                            parameters.ProxyOption.ProxyUserID, parameters.ProxyOption.ProxyUserPassWord);
                    }

                    req.Proxy = proxy;
                }

                // Expect100Continue lives on the ServicePoint, which is shared by requests to the
                // same host, so every path sets it explicitly.
                if (parameters.ProxyOption.ExpectContinueFalse)
                {
                    if (req.ServicePoint.Expect100Continue)
                    {
                        req.ServicePoint.Expect100Continue = false;
                    }
                }
                else
                {
                    if (!req.ServicePoint.Expect100Continue)
                    {
                        req.ServicePoint.Expect100Continue = true;
                    }
                }
            }
            else
            {
                req.ServicePoint.Expect100Continue = false;
            }

            // ポストデータを書きこむためのStreamを取得
            try
            {
                var reqStrm = req.GetRequestStream();

                // ポストデータを書き込む
                reqStrm.Write(postDataBytes, 0, postDataBytes.Length);
                // The request stream is closed before GetResponse so that the body of
                // ContentLength bytes is complete.
                reqStrm.Close();

                // サーバーからの情報読込
                var resStrm = req.GetResponse().GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(resStrm, Encoding.UTF8);
                string response = sr.ReadToEnd();
                sr.Close();
                resStrm.Close();
                req.Abort();
                req = null;

                // サーバー戻りＨＴＭＬからデータ抽出
                try
                {
                    // Each field is the text between its <div id='...'> tag and the next </div>.
                    // Any exception while extracting marks UnknownError and keeps the fields
                    // parsed before it.
                    string tag = "<div id='result'>";
                    int pos = response.IndexOf(tag) + tag.Length;
                    int posus = response.IndexOf("</div>", pos);
                    result.result = response.Substring(pos, posus - pos);

                    tag = "<div id='level'>";
                    pos = response.IndexOf(tag) + tag.Length;
                    posus = response.IndexOf("</div>", pos);
                    result.level = response.Substring(pos, posus - pos);

                    tag = "<div id='install'>";
                    pos = response.IndexOf(tag) + tag.Length;
                    posus = response.IndexOf("</div>", pos);
                    result.install = response.Substring(pos, posus - pos);

                    tag = "<div id='activate'>";
                    pos = response.IndexOf(tag) + tag.Length;
                    posus = response.IndexOf("</div>", pos);
                    result.activate = response.Substring(pos, posus - pos);

                    tag = "<div id='error'>";
                    pos = response.IndexOf(tag) + tag.Length;
                    posus = response.IndexOf("</div>", pos);
                    result.errorCode = response.Substring(pos, posus - pos);
                    // A non-numeric error code is read as 0, which is None.
                    if (Versioned.IsNumeric(result.errorCode) == false)
                        result.errorCode = "0";

                    tag = "<div id='reset'>";
                    pos = response.IndexOf(tag) + tag.Length;
                    posus = response.IndexOf("</div>", pos);
                    result.resetFlag = response.Substring(pos, posus - pos);

                    tag = "<div id='left'>";
                    pos = response.IndexOf(tag) + tag.Length;
                    posus = response.IndexOf("</div>", pos);
                    result.contractLeft = response.Substring(pos, posus - pos);

                    tag = "<div id='tecs'>";
                    pos = response.IndexOf(tag) + tag.Length;
                    posus = response.IndexOf("</div>", pos);
                    result.tecSupport = response.Substring(pos, posus - pos);

                    tag = "<div id='edition'>";
                    pos = response.IndexOf(tag) + tag.Length;
                    posus = response.IndexOf("</div>", pos);
                    result.edition = response.Substring(pos, posus - pos);

                    tag = "<div id='general'>";
                    pos = response.IndexOf(tag) + tag.Length;
                    posus = response.IndexOf("</div>", pos);
                    result.general = response.Substring(pos, posus - pos);
                }
                catch (Exception ex)
                {
                    _exception = ex;
                    _justCauseType = JustCauseTypes.UnknownError;
                }

            }
            catch (WebException ex)
            {
                // ｻｰﾊﾞﾒﾝﾃﾅﾝｽ時にﾌﾞﾗｳｻﾞ確認できる例:ｺﾝﾄﾛｰﾙﾊﾟﾈﾙ
                if (ex.Status == WebExceptionStatus.ProtocolError || ex.Status == WebExceptionStatus.Timeout)
                {
                    _exception = ex;
                    _justCauseType = JustCauseTypes.ServerDown;
                }
                else
                {
                    _exception = ex;
                    _justCauseType = JustCauseTypes.NetworkTrouble;
                }
            }

            // 証明書の検証設定を戻す
            ServicePointManager.ServerCertificateValidationCallback = svcPoint;

            // プロトコルのバージョン指定停止
            ServicePointManager.SecurityProtocol = spm;

            // 同時接続数停止
            ServicePointManager.DefaultConnectionLimit = cnxLimit;

            if (Information.IsNothing(_exception))
            {
                // Error code "5", for example, gives HouseFull with its message, and result.result
                // is replaced by "5" instead of the server's result text.
                _justCauseType = (JustCauseTypes)Conversions.ToInteger(result.errorCode);
                _justCause = (_justCauseType == JustCauseTypes.None) ? "" : GetErrorMessage(_justCauseType);
                if (_justCauseType != JustCauseTypes.None)
                    result.result = result.errorCode;
            }
            else
            {
                // On a local failure, result.result holds the message and errorCode holds the
                // cause's number, for example "2" for NetworkTrouble.
                _justCause = GetErrorMessage(_justCauseType, _exception);
                result.errorCode = ((int)_justCauseType).ToString();
                result.result = _justCause;
            }

            return result;
        }

        private void tryRegistrationSub(ProductManageArgs parameters, int retryTimes, int intervalSecond)
        {
            // Registration through doAccess, so it gets the key check and retries.
            doAccess(AccessMode.Registration, parameters, retryTimes, intervalSecond);
        }

        private void tryActivateSub(ProductManageArgs parameters, int retryTimes, int intervalSecond)
        {
            // Activation through doAccess, so it gets the key check and retries.
            doAccess(AccessMode.Activate, parameters, retryTimes, intervalSecond);
        }

        /// <summary>
        /// コンピューター名を取得する
        /// </summary>
        private string getComputerName()
        {
            return System.Environment.MachineName;
        }

        /// <summary>
        /// 指定した配列で指定した数字を文字列に変換します
        /// </summary>
        private static string convertHalfN(string table, int source)
        {
            string work;
            int n;

            work = "";
            // Writes source in base table.Length, using table's characters as digits with the most
            // significant first. A source of 0 gives an empty string, and 310 with the
            // 32-character table gives two digits, 9 and 22.
            n = table.Length;
            int r;
            int x = source;
            while (x != 0)
            {
                // For a positive x, this floor equals integer division by n.
                r = (int)Math.Round(Conversion.Int(x / (double)n));
                int i = x % n;
                work = Strings.Mid(table, i + 1, 1) + work;
                x = r;
            }

            return work;
        }

        private int analyzeUserNumber(string text)
        {
            int n = -1;
            if (text.Length > 0)
            {
                try
                {
                    n = int.Parse(text, System.Globalization.NumberStyles.HexNumber);
                }
                catch (Exception)
                {
                    n = -1;
                }
            }
            return n;
        }

        private static string decodeProductkeyTypeCode(string ncode)
        {
            // Reads four characters as a base-32 number, with the last character least
            // significant, and returns it as decimal text padded to six digits. For example, digit
            // values 0, 0, 1, 2 give 34, returned as "000034".
            decimal num = decimal.Zero;

            int n = StringTable.Length;

            int i = 1;
            for (int p = 4; p >= 1; p += -1)
            {
                string t = Strings.Mid(ncode, p, 1);
                int n2 = StringTable.IndexOf(t);
                num = decimal.Add(num, new decimal(checked(n2 * i)));
                i = checked(i * n);
            }

            return num.ToString().PadLeft(6, '0');
        }

        private static string getFirstMacAddress()
        {
            string macAddress = "";
            string tmp = "";

            NetworkInterface[] nifs = NetworkInterface.GetAllNetworkInterfaces();
            for (int i = 0; i <= 1; i += 1)
            {
                NetworkInterfaceType ifType = NetworkInterfaceType.Ethernet;
                if (i == 1)
                    ifType = NetworkInterfaceType.Wireless80211;

                bool bEnd = false;
                foreach (NetworkInterface nif in nifs)
                {
                    // 取得したインターフェースタイプ
                    if (nif.NetworkInterfaceType == ifType)
                    {
                        // インターフェースのプロパティ取得
                        IPInterfaceProperties prop = nif.GetIPProperties();

                        // ゲートウェイ設定
                        if (prop.GatewayAddresses.Count != 0)
                        {
                            bool valid = false;
                            var str = prop.GatewayAddresses[0].Address.GetAddressBytes();
                            for (int kk = 0; kk < str.Length; kk++)
                            {
                                if (str[kk] != 0)
                                {
                                    valid = true;
                                    break;
                                }
                            }
                            if (valid)
                            {
                                tmp = nif.GetPhysicalAddress().ToString();
                                if (tmp.Trim().Length != 0)
                                {
                                    bEnd = true;
                                    break;
                                }
                            }
                        }
                    }

                }
                if (bEnd)
                    break;
            }

            // 前方を0で補てん
            tmp = new string('0', 12) + tmp;

            // 12文字取得
            tmp = tmp.Substring(tmp.Length - 12, 12);

            // 2文字ずつコロンで区切る
            for (int n = (tmp.Length - 1), i = 0; i <= n; i += 2)
            {
                if (macAddress.Length != 0)
                    macAddress += ":";
                macAddress += tmp.Substring(i, 2);
            }

            return macAddress;
        }

        private static string getMacAddressByNetworkInterface()
        {
            string macAddress = "";

            // 全てのNIを取得
            NetworkInterface[] nifs = NetworkInterface.GetAllNetworkInterfaces();
            for (int loopTo = (nifs.Length - 1), i = 0; i <= loopTo; i++)
            {
                if (nifs[i].OperationalStatus == OperationalStatus.Up && nifs[i].NetworkInterfaceType != NetworkInterfaceType.Loopback && nifs[i].NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                {

                    // 物理アドレス取得
                    string tmp = nifs[i].GetPhysicalAddress().ToString();

                    // ゲートウェイ設定されているか
                    bool addOk = false;
                    IPInterfaceProperties prop = nifs[i].GetIPProperties();
                    if (prop != null)
                    {
                        foreach (GatewayIPAddressInformation gate in prop.GatewayAddresses)
                        {
                            // Splitting on dots means that gateways written without dots, such as
                            // IPv6 ones, never match.
                            string[] lst = Strings.Split(gate.Address.ToString(), ".", -1, Microsoft.VisualBasic.CompareMethod.Binary);
                            if (checked(Information.UBound(lst, 1) - Information.LBound(lst, 1)) == 3)
                            {
                                int loopTo1 = Information.UBound(lst, 1);
                                for (int j = Information.LBound(lst, 1); j <= loopTo1; j++)
                                {
                                    if (Operators.CompareString(lst[j], "0", false) > 0)
                                    {
                                        addOk = true;
                                        break;
                                    }
                                }

                                if (addOk)
                                    break;
                            }
                        }
                    }

                    if (addOk)
                    {

                        // 2文字ずつコロンで区切る
                        int j = 1;
                        // Takes the pairs starting at positions 1, 3, ..., 11, six in all. For
                        // example, "001122AABBCC" becomes "00:11:22:AA:BB:CC".
                        do
                        {
                            macAddress += (macAddress.Length > 0 ? ":" : "");
                            macAddress += Strings.Mid(tmp, j, 2);
                            j += 2;
                        } while (j <= 11);

                        // Stops at the first matching interface.
                        break;
                    }
                }
            }

            return macAddress;
        }

        #endregion
    }
}
