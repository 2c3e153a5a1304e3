/*
 * Code-behind for a content control that leaves runtime setup and data binding to
 * ContentUserControl, with SetDataContext only forwarding to the base. In the designer, the
 * parameterless constructor loads the XAML itself and calls Init. Init then returns early, so the
 * base setup is not run there.
 */
using System.ComponentModel;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition
{
    /// <summary>
    /// Orientation.xaml の相互作用ロジック
    /// 設計条件の建物方位（スライダーと角度入力、方位図）
    /// </summary>
    public partial class Orientation : ContentUserControl
    {
        public Orientation() : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                this.Init();
            }
        }

        public Orientation(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        #region コンテンツUserControl
        public override void Init()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            base.Init();
        }

        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }
        #endregion
    }
}
