/*
 * Adds no runtime behavior of its own: construction, initialization and data-context setup all
 * pass to ContentUserControl. Only when the designer creates it does it load its XAML and skip
 * base initialization.
 */
using Belnedex.Brarerex.AcLoad7.Model;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// SashDirection.xaml の相互作用ロジック
    /// </summary>
    public partial class SashDirection : ContentUserControl
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SashDirection()
            : this(null)
        {
            // Chaining to this(null) hands the base a null AppWindowManager. The XAML is loaded
            // and Init is called here only inside the designer.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SashDirection(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }
        #endregion // コンストラクタ

        #region メソッド

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Init()
        {
            // In the designer Init stops here, so base.Init never runs there, including when the
            // parameterless constructor calls it.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            base.Init();
        }

        /// <summary>
        /// データコンテキストを設定する
        /// </summary>
        /// <param name="binder">BindManagerのインスタンス</param>
        public override void SetDataContext(BindManager binder)
        {
            // Nothing is added here, so binding is left entirely to the base class.
            base.SetDataContext(binder);
        }
        #endregion // メソッド

    }
}
