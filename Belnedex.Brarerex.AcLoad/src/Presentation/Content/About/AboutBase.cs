/*
 * Builds the text shown in an About window from settable parts and reports changes to bindings
 * through INotifyPropertyChanged. AppInfo and LicenseInfo are worked out each time they are read,
 * and their setters discard whatever is assigned. LicenseInfo changes shape with IsDispProductKey,
 * whose setter raises the change notice for LicenseInfo so a bound view reads it again.
 */
using System;
using AlriDex.WPF;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.About
{
    /// <summary>
    /// Aboutの基底クラス
    /// </summary>
    public class AboutBase : INotifyPropertyChanged
    {
        #region 変更通知プロパティの実装
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When the argument is omitted, CallerMemberName fills propertyName with the calling
        /// member's name; a caller that is not the changed property passes the name itself, as
        /// IsDispProductKey does.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// アプリケーション基本情報
        /// </summary>        
        public string AppInfo { 
            get
            {
                // A null AppName joins as empty, which leaves only the newline.
                return this.AppName + Environment.NewLine;
            }
            set
            {

            } 
        }

        /// <summary>
        /// ライセンス情報
        /// </summary>
        public string LicenseInfo
        {
            get
            {
                // When the flag is true the result is LicenseType and LicenseStatus, a newline,
                // then CompanyName, UserName, ProductKey and Note, joined with no separators; null
                // parts add nothing. Note starts with its own newline, so the library notice
                // always begins on a new line.
                if(this.IsDispProductKey == true)
                {
                    return this.LicenseType + this.LicenseStatus + Environment.NewLine + this.CompanyName + this.UserName + this.ProductKey + this.Note;

                }
                else
                {
                    return this.LicenseType + this.LicenseStatus + this.Note;
                }
            }
            set
            {

            }
        }

        /// <summary>
        /// アプリケーション名
        /// </summary>
        public virtual string AppName { get; set; }

        /// <summary>
        /// 著作権情報
        /// </summary>
        public virtual string Copyright { get; set; }

        public virtual string LicenseType { get; set; }
        public virtual string LicenseStatus { get; set; }
        public virtual string CompanyName { get; set; }
        public virtual string UserName { get; set; }
        public virtual string ProductKey { get; set; }

        /// <summary>
        /// プロダクトキーをAboutに表示する
        /// </summary>
        public bool IsDispProductKey
        {
            get
            {
                return this.isDispProductKey;
            }
            set
            {
                this.isDispProductKey = value;
                // Only LicenseInfo is announced, because that is the text that depends on the
                // flag; no notice is raised for IsDispProductKey itself.
                NotifyPropertyChanged("LicenseInfo");
            }
        }

        /// <summary>
        /// Private auto-property that is false by default, so the product key part stays out of
        /// LicenseInfo until the flag is set.
        /// </summary>
        private bool isDispProductKey { get; set; }

        /// <summary>
        /// APACHE LOG4NETの注記
        /// </summary>
        private string Note { get; set; } = Environment.NewLine + "このソフトウェアでは、Apache log4net(https://logging.apache.org/log4net/)を使用しています。" + Environment.NewLine
                                            + "Apache log4netは、Apache License, Version 2.0(http://www.apache.org/licenses/LICENSE-2.0.html)に従って配布され、使用されています。";
    }
}
