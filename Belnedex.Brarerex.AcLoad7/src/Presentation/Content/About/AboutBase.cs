/*
 * Supplies the text for the about dialog through data binding. AppInfo and LicenseInfo are rebuilt
 * on each read from the virtual string properties. IsDispProductKey decides whether LicenseInfo
 * also carries the company, user and product key lines, and changing it raises PropertyChanged for
 * LicenseInfo so a bound view reads it again. The other string properties are plain
 * auto-properties here and raise no notification of their own.
 */
using AlriDex.Common;
using Belnedex.Brarerex.AcLoad7.Common;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.About
{
    /// <summary>
    /// バインド用クラス
    /// </summary>
    public class AboutBase : INotifyPropertyChanged
    {
        /// <summary>
        /// PropertyChangedEventHandler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// PropertyChangedEventEvokerメソッド
        /// </summary>
        /// <param name="propertyName"></param>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The event field is null while nothing is subscribed, so raising it is skipped then.
            if (PropertyChanged != null)
            {
                // When no argument is given, CallerMemberName fills propertyName with the calling
                // member's name.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region バインドプロパティ
        /// <summary>
        /// アプリ情報
        /// </summary>
        public string AppInfo
        {
            // A null AppName concatenates as empty, so the result is then just a line break.
            get { return AppName + Environment.NewLine; }
            // Assignments are discarded; the value is always rebuilt from AppName.
            set { }
        }
        /// <summary>
        /// ライセンス情報
        /// </summary>
        public string LicenseInfo
        {
            get
            {
                // Example: with the flag off, LicenseType "A" and LicenseStatus "B" give "AB"
                // followed by Note, with no separator between the first two.
                if(IsDispProductKey)
                    return LicenseType + LicenseStatus + Environment.NewLine + CompanyName + UserName + ProductKey + Note;
                else
                    return LicenseType + LicenseStatus + Note;
            }
            set { }
        }

        /// <summary>
        /// アプリ名
        /// </summary>
        public virtual string AppName { get; set; }
        /// <summary>
        /// 著作権表示
        /// </summary>
        public virtual string Copyright { get; set; }
        /// <summary>
        /// ライセンス名
        /// </summary>
        public virtual string LicenseType { get; set; }
        /// <summary>
        /// ライセンス有効状態
        /// </summary>
        public virtual string LicenseStatus { get; set; }
        /// <summary>
        /// 会社名
        /// </summary>
        public virtual string CompanyName { get; set; }
        /// <summary>
        /// 使用者名
        /// </summary>
        public virtual string UserName { get; set; }
        /// <summary>
        /// プロダクトキー
        /// </summary>
        public virtual string ProductKey { get; set; }
        /// <summary>
        /// Note
        /// </summary>
        private string Note { get; set; } = Environment.NewLine + "このソフトウェアでは、Apache log4net(https://logging.apache.org/log4net/)を使用しています。" + Environment.NewLine + "Apache log4netは、Apache License, Version 2.0(http://www.apache.org/licenses/LICENSE-2.0.html)に従って配布され、使用されています。";
        /// <summary>
        /// 製品情報を表示するかどうかを保持する
        /// </summary>
        public bool IsDispProductKey
        {
            get { return isDispProductKey; }
            // Only LicenseInfo is announced, because its text depends on this flag; bindings to
            // IsDispProductKey itself get no notification.
            set { isDispProductKey = value; NotifyPropertyChanged("LicenseInfo"); }
        }
        private bool isDispProductKey { get; set; }
        #endregion
    }
}
