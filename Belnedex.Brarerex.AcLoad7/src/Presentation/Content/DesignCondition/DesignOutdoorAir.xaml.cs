/*
 * Code-behind for a content control that adds nothing beyond its base class except a designer
 * path. The parameterless constructor builds the XAML and calls Init only in design mode, and Init
 * skips the base initialization there.
 */
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DesignCondition{
    public partial class DesignOutdoorAir : ContentUserControl{
        public DesignOutdoorAir() : this(null) {
            if(DesignerProperties.GetIsInDesignMode(this)) {
                InitializeComponent();
                this.Init();
            }
        }
        
        public DesignOutdoorAir(AppWindowManager appWindowManager = null) : base(appWindowManager) {
        }

        #region コンテンツUserControl
        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Init() {

            // Returning here means the designer-time call from the parameterless constructor never
            // reaches base.Init.
            if(DesignerProperties.GetIsInDesignMode(this)) {
                return;
            }

            base.Init();
        }

        /// <summary>
        /// データバインドをセットする
        /// </summary>
        /// <param name="binder">バインダ</param>
        public override void SetDataContext(BindManager binder) {
            
            base.SetDataContext(binder);
        }
        #endregion

    }
}
