using System.Windows.Controls;
using log4net;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.License
{
    /// <summary>
    /// Licenseページ
    /// </summary>
    public partial class License : ContentUserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public License() : this(null)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appWindowManager"></param>
        public License(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        /// 画面初期化
        /// </summary>
        public override void Init()
        {
            // This page adds nothing to the base initialisation.
            base.Init();
        }

        /// <summary>
        /// コンテキストセット
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        {
            // The base class sets the data context; this page adds nothing of its own.
            base.SetDataContext(binder);
        }
    }
}
