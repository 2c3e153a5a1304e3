/*
 * Code-behind for a content control whose Init and SetDataContext simply forward to
 * ContentUserControl at run time. In the designer, the parameterless constructor loads the XAML
 * and calls Init. Init returns before the base setup, so the designer shows the layout only.
 */
using System.ComponentModel;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition
{
    /// <summary>
    /// Overview.xaml の相互作用ロジック
    /// 設計条件の建物概要（件名・建物名称・所在地・用途・構造・延床面積・階数）
    /// </summary>
    public partial class Overview : ContentUserControl
    {
        public Overview() : this(null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                this.Init();
            }
        }

        public Overview(AppWindowManager appWindowManager = null) : base(appWindowManager)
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
