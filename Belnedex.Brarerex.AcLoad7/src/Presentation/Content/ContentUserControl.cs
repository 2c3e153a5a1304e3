/*
 * Base class for content controls that hook themselves to an AppWindowManager's lifecycle and
 * navigation events and pass them on to overridable methods. The constructor chooses the manager
 * and binder, subscribes eight handlers on that manager, and then builds the derived control's
 * visual tree. OnInit forwards to Init. OnSetDataContext forwards to SetDataContext with a binder
 * from the event or from the control. The other handlers are empty hooks that do nothing unless a
 * subclass overrides them.
 */
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;
using Aspose.Cells;
using AlriDex.Common;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content
{
    public abstract class ContentUserControl : UserControl, IContentUserControl
    {
        /// <summary>
        /// Default manager from AppWindowManager.Get(""). The constructor replaces it when a
        /// non-null manager is passed.
        /// </summary>
        public AppWindowManager WM { get; set; } = AppWindowManager.Get("");

        /// <summary>
        /// Default binder. When the passed manager has a non-null BM, it is overwritten with that
        /// BM, so WM and BM then come from the same manager.
        /// </summary>
        public BindManager BM { get; set; } = BindManager.Get("");

        /// <summary>
        /// logger
        /// </summary>
        private ILogger logger = CustomLogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name);

        public ContentUserControl() : this(null)
        {

        }

        public ContentUserControl(AppWindowManager appWindowManager = null)
        {
            logger.LogInformation(LogUtility.GetStartLog(""));

            try
            {
                if (appWindowManager != null)
                {
                    this.WM = appWindowManager;
                    if (appWindowManager.BM != null)
                    {
                        this.BM = appWindowManager.BM;
                    }
                }

                // Handlers go onto whichever WM was chosen above. Each constructed control adds
                // its own set of subscriptions to that manager.
                WM.Init += this.OnInit;
                WM.SetDataContext += this.OnSetDataContext;
                WM.Navigating += this.OnNavigating;
                WM.UnNavigating += this.OnUnNavigating;
                WM.HistoryCreating += this.OnHistoryCreating;
                WM.HistoryCreated += this.OnHistoryCreated;
                WM.HistoryRestoring += this.OnHistoryRestoring;
                WM.HistoryResotored += this.OnHistoryResotored;

                ((dynamic)this).InitializeComponent();
            }
            catch (Exception e)
            {
                // Any exception from the subscriptions, or from InitializeComponent (called
                // through dynamic on the derived type), is passed to
                // ExceptionUtility.ProcessException and is not rethrown. Construction still
                // completes and writes the end log.
                ExceptionUtility.ProcessException(e);
            }

            logger.LogInformation(LogUtility.GetEndLog(""));
        }

        public virtual void OnInit(object sender, AppWindowManagerEventArgs e)
        {
            this.Init();
        }

        public virtual void OnSetDataContext(object sender, AppWindowManagerEventArgs e)
        {
            // The event's binder takes priority. When the args or their BindManager are null,
            // this.BM is used instead, so SetDataContext runs exactly once per event.
            if (e != null && e.BindManager != null)
            {
                this.SetDataContext(e.BindManager);
                return;
            }

            this.SetDataContext(this.BM);
        }

        /// <summary>
        /// Empty hooks for subclasses to override. The base class ignores these navigation and
        /// history events.
        /// </summary>
        public virtual void OnNavigating(object sender, AppWindowManagerEventArgs e)
        {

        }

        public virtual void OnUnNavigating(object sender, AppWindowManagerEventArgs e)
        {

        }

        public virtual void OnHistoryCreating(object sender, AppWindowManagerEventArgs e)
        {

        }

        public virtual void OnHistoryCreated(object sender, AppWindowManagerEventArgs e)
        {

        }

        public virtual void OnHistoryRestoring(object sender, AppWindowManagerEventArgs e)
        {

        }

        public virtual void OnHistoryResotored(object sender, AppWindowManagerEventArgs e)
        {

        }

        /// <summary>
        /// Runs whenever WM raises Init, through OnInit.
        /// </summary>
        public virtual void Init()
        {

        }

        public virtual void SetDataContext(BindManager binder)
        {

        }
    }
}
