/*
 * Draws a labelled cross-section of a wall-like structure: side labels are chosen from the
 * structure kind, and a picture is built from an image list and an orientation. Changes to
 * ImageList or PictureOrientation and the Init call all go through DoRender. DoRender rewrites the
 * labels, the visibility of the four side panels and the image source on each call, so it can run
 * any number of times.
 */
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad6.Model;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.GlassStructure
{
    public partial class WallImage : ContentUserControl
    {
        #region prop

        /// <summary>
        /// Only read when DoRender runs; it has no change callback, so setting it alone leaves the
        /// labels unchanged until Init or an ImageList or PictureOrientation change triggers a
        /// render.
        /// </summary>
        public Belnedex.CommonEntity.Building.ComponentTypes StructureKind
        {
            get { return (Belnedex.CommonEntity.Building.ComponentTypes)GetValue(StructureKindProperty); }
            set { SetValue(StructureKindProperty, value); }
        }

        public static readonly DependencyProperty StructureKindProperty =
            DependencyProperty.Register("StructureKind", typeof(Belnedex.CommonEntity.Building.ComponentTypes), typeof(WallImage),
                new PropertyMetadata(default(Belnedex.CommonEntity.Building.ComponentTypes)));

        public List<string> ImageList
        {
            get { return (List<string>)GetValue(ImageListProperty); }
            set { SetValue(ImageListProperty, value); }
        }

        /// <summary>
        /// Assigning a new list re-renders the control; adding items to the existing list does not,
        /// because the callback only fires when the property value itself changes.
        /// </summary>
        public static readonly DependencyProperty ImageListProperty =
            DependencyProperty.Register("ImageList", typeof(List<string>), typeof(WallImage),
               new PropertyMetadata(new List<string>(),
                   (s, e) =>
                   {
                       var o = s as WallImage;
                       if (o != null)
                       {
                           o.DoRender();
                       }
                   }));

        public OrientationType PictureOrientation
        {
            get { return (OrientationType)GetValue(PictureOrientationProperty); }
            set { SetValue(PictureOrientationProperty, value); }
        }

        /// <summary>
        /// Defaults to Horizontal, so the left and right panels show until a Vertical value is set.
        /// </summary>
        public static readonly DependencyProperty PictureOrientationProperty =
            DependencyProperty.Register("PictureOrientation", typeof(OrientationType), typeof(WallImage),
                new PropertyMetadata(OrientationType.Horizontal,
                    (s, e) =>
                    {
                        var o = s as WallImage;
                        if (o != null)
                        {
                            o.DoRender();
                        }
                    }));

        #endregion

        #region member

        /// <summary>
        /// Logger keyed to the declaring type, used for the start and end entries around Init and
        /// DoRender.
        /// </summary>
        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

        #endregion

        #region constructor

        /// <summary> 既定コンストラクタ </summary>
        public WallImage() : this(null) { if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) { this.InitializeComponent(); this.Init(); } }

        /// <summary> コンストラクタ(ポップアップ呼出時に使用) </summary>
        public WallImage(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {

        }

        #endregion

        #region override method

        /// <summary>
        /// 初期化.
        /// </summary>
        public override void Init()
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog());

            base.Init();
            // Renders once after base initialisation so labels and image exist even if no bound
            // property ever changes.
            this.DoRender();

            logger.Info(AlriDex.Common.LogUtility.GetEndLog());
        }

        /// <summary>
        /// バインディング設定.
        /// </summary>
        /// <param name="binder">バインド情報</param>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        #endregion

        #region method

        public void DoRender()
        {
            logger.Info(AlriDex.Common.LogUtility.GetStartLog());

            // Both sides start with the same label, and each case below overrides exactly one
            // side; any kind not listed keeps this default on both sides.
            var leftText = "内";
            var rightText = "内";

            switch (this.StructureKind)
            {
                case ComponentTypes.Column:
                case ComponentTypes.CornerColumn:
                    leftText = "外";
                    break;
                case ComponentTypes.Wall:
                    rightText = "外";
                    break;
                case ComponentTypes.Underground:
                case ComponentTypes.RetainingWall:
                    // Split over two lines for the narrow left and right text blocks; for example,
                    // the left block gets the first character and the second character on its own
                    // line below it.
                    rightText = "土" + Environment.NewLine + "壌";
                    break;
                default:
                    break;
            }

            tbkLeftString.Text = leftText;
            tbkRightString.Text = rightText;

            // The top and bottom strips show the same labels but with the line break removed, so
            // the two-line soil label reads as one line.
            tbkTopString.Text = leftText.Replace(Environment.NewLine, "");
            tbkBottomString.Text = rightText.Replace(Environment.NewLine, "");

            // Exactly one pair of label panels is visible: left and right for Horizontal, top and
            // bottom for Vertical.
            this.grdLeft.Visibility = this.PictureOrientation == OrientationType.Horizontal ? Visibility.Visible : Visibility.Collapsed;
            this.grdRight.Visibility = this.PictureOrientation == OrientationType.Horizontal ? Visibility.Visible : Visibility.Collapsed;
            this.grdTop.Visibility = this.PictureOrientation == OrientationType.Vertical ? Visibility.Visible : Visibility.Collapsed;
            this.grdBottom.Visibility = this.PictureOrientation == OrientationType.Vertical ? Visibility.Visible : Visibility.Collapsed;

            // A null or empty ImageList falls through to an explicit empty list, so GetWallImage
            // always receives a non-null list.
            if (this.ImageList != null && this.ImageList.Count > 0)
            {
                imgStructure.Source = PresentationUtility.GetWallImage(this.ImageList, this.PictureOrientation);
            }
            else
            {
                imgStructure.Source = PresentationUtility.GetWallImage(new List<string>(), this.PictureOrientation);
            }

            logger.Info(AlriDex.Common.LogUtility.GetEndLog());
        }

        #endregion
    }
}
