/*
 * Another design-condition screen on the shared content-control base; its own code adds only start
 * and end logging around base initialization and leaves data binding to the base. The
 * manager-taking constructor is the runtime path, while the parameterless one is for the XAML
 * designer.
 */
using Belnedex.Brarerex.AcLoad6.Model.Utility;
using Belnedex.Brarerex.AcLoad6.Presentation.WindowDef;
using AlriDex.Common;
using log4net;
using System.ComponentModel;
using System.Windows;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.DesignCondition
{
    /// <summary>
    /// 設計条件 人員数端数処理
    /// </summary>
    public partial class HumanRound : ContentUserControl
    {
        public HumanRound() : this((AppWindowManager)null)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        public HumanRound(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        public override void Init()
        {
            // In the designer Init stops here, so base.Init and both log lines run only at
            // runtime.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            logger.Info(LogUtility.GetStartLog());
            
            base.Init();

            logger.Info(LogUtility.GetEndLog());
        }

        /// <summary>
        /// データコンテキストの設定
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }
    }
}
