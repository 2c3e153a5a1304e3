/*
 * Draws the wall structure diagram. DoRender picks the labels shown around the image from
 * StructureKind, shows either the left and right panels or the top and bottom panels from
 * PictureOrientation, and gets the image from ImageList through PresentationUtility.GetWallImage.
 * Changes to ImageList or PictureOrientation call DoRender from their callbacks, and Init renders
 * once. StructureKind has no callback, so a new kind shows only at the next render.
 */
using static Belnedex.CommonEntity.Building;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Belnedex.Brarerex.AcLoad7.Model;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// 壁構造画像選択コントロール
    /// </summary>
    public partial class WallImage : ContentUserControl
    {
        #region 壁画像選択

        #region プロパティ

        #region 依存関係プロパティ

        /// <summary>
        /// Selects the side labels in DoRender. Setting it does not re-render by itself.
        /// </summary>
        public ComponentTypes StructureKind
        {
            get { return (ComponentTypes)GetValue(StructureKindProperty); }
            set { SetValue(StructureKindProperty, value); }
        }
        public static readonly DependencyProperty StructureKindProperty =
            DependencyProperty.Register(
                "StructureKind",
                typeof(ComponentTypes), typeof(WallImage),
                new PropertyMetadata(ComponentTypes.None)
        );

        public List<string> ImageList
        {
            get { return (List<string>)GetValue(ImageListProperty); }
            set { SetValue(ImageListProperty, value); }
        }
        /// <summary>
        /// 画像リスト
        /// </summary>
        public static readonly DependencyProperty ImageListProperty =
            DependencyProperty.Register(
                "ImageList",
                typeof(List<string>), typeof(WallImage),
                new PropertyMetadata(new List<string>(),
                    (s, e) =>
                    {
                        // Runs on every ImageList change so the picture follows the new list.
                        var c = s as WallImage;
                        if (c != null)
                        {
                            c.DoRender();
                        }
                    }
                )
        );

        /// <summary>
        /// 配置方向
        /// </summary>
        public OrientationType PictureOrientation
        {
            get { return (OrientationType)GetValue(PictureOrientationProperty); }
            set { SetValue(PictureOrientationProperty, value); }
        }
        public static readonly DependencyProperty PictureOrientationProperty =
            DependencyProperty.Register(
                "PictureOrientation",
                typeof(OrientationType), typeof(WallImage),
                new PropertyMetadata(OrientationType.縦,
                    (s, e) =>
                    {
                        // Re-renders so the visible label panels and the image follow the new
                        // orientation.
                        var c = s as WallImage;
                        if (c != null)
                        {
                            c.DoRender();
                        }
                    }
                )
        );

        #endregion
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WallImage()
            : this(null)
        {
            //デザインモードの場合はここで終了
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // In design mode this constructor builds the XAML and renders through Init; at run
                // time it does neither.
                InitializeComponent();
                Init();
                return;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WallImage(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }

        #endregion

        #region イベント

        #region ページ

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            base.Init();

            DoRender();
        }

        /// <summary>
        /// ページDataContext変更イベントハンドラ
        /// </summary>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
        }

        #endregion

        #endregion

        #region 関数

        public void DoRender()
        {
            // Both sides default to 内. 外壁 and 屋根 set the outside to 外, ピロティ床 sets the inside to 外,
            // and 地中壁 and 土間床 set the inside to 土 and 壌 on two lines. Any other kind keeps 内 on
            // both sides.
            string outside = "内";
            string inside = "内";
            switch (this.StructureKind)
            {
                case ComponentTypes.外壁:
                case ComponentTypes.屋根:
                    outside = "外";
                    break;
                case ComponentTypes.ピロティ床:
                    inside = "外";
                    break;
                case ComponentTypes.地中壁:
                case ComponentTypes.土間床:
                    inside = "土" + System.Environment.NewLine + "壌";
                    break;
            }

            this.tbkLeftString.Text = outside;
            this.tbkRightString.Text = inside;
            // The left and right labels keep the line break, so the text stacks beside the
            // picture. The top and bottom labels drop it, so 土壌 reads on one line.
            this.tbkTopString.Text = outside.Replace(System.Environment.NewLine, "");
            this.tbkBottomString.Text = inside.Replace(System.Environment.NewLine, "");

            // 縦 shows only the left and right panels, 横 only the top and bottom. Any other value
            // hides all four.
            this.grdLeft.Visibility = this.PictureOrientation == OrientationType.縦 ? Visibility.Visible : Visibility.Collapsed;
            this.grdRight.Visibility = this.PictureOrientation == OrientationType.縦 ? Visibility.Visible : Visibility.Collapsed;
            this.grdTop.Visibility = this.PictureOrientation == OrientationType.横 ? Visibility.Visible : Visibility.Collapsed;
            this.grdBottom.Visibility = this.PictureOrientation == OrientationType.横 ? Visibility.Visible : Visibility.Collapsed;

            // A null or empty ImageList is replaced by a new empty list, so GetWallImage always
            // gets a list.
            if (ImageList != null && ImageList.Count > 0)
            {
                this.imgStructure.Source = PresentationUtility.GetWallImage(this.ImageList, this.PictureOrientation);
            }
            else
            {
                this.imgStructure.Source = PresentationUtility.GetWallImage(new List<string>(), this.PictureOrientation);
            }
        }
        #endregion

        #endregion
    }
}
