/*
 * WPF control that shows a structure's picture with 内/外/土壌 labels around it. Changing ImageList or
 * PictureOrientation calls DoRender; StructureKind does not. DoRender loads eaves images as given,
 * and for other kinds sets the labels, chooses left/right or top/bottom label areas, and shows the
 * bitmap from DrawWallImage. DrawWallImage loads each named file from the material pictures
 * folder, falling back to the default wall image. It joins the images left to right with a blended
 * overlap, or draws a dashed placeholder, and rotates the result for vertical layout.
 */
using Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad6.Model;
using AlriDex.Common;
using AlriDex.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Belnedex.Brarerex.AcLoad.Presentation.Content.RoomRegist
{
    /// <summary>
    /// WallImage.xaml の相互作用ロジック
    /// </summary>
    public partial class WallImage : ContentUserControl
    {
        //-------------------------------------
        #region 依存関係プロパティ
        //-------------------------------------

        /// <summary>
        /// 部材の種別
        /// </summary>
        public ComponentTypes StructureKind
        {
            // This property has no change callback, so setting it alone does not redraw. The new
            // kind takes effect on the next DoRender.
            get { return (ComponentTypes)GetValue(StructureKindProperty); }
            set { SetValue(StructureKindProperty, value); }
        }
        public static readonly DependencyProperty StructureKindProperty =
            DependencyProperty.Register(
                "StructureKind",
                typeof(ComponentTypes),
                typeof(WallImage),
                new PropertyMetadata(
                    default(ComponentTypes)
                )
            );

        //-------------------------------------
        #endregion
        #region 依存関係プロパティ
        //-------------------------------------

        /// <summary>
        /// 部材の画像ファイルのリスト
        /// </summary>
        public List<string> ImageList
        {
            get { return (List<string>)GetValue(ImageListProperty); }
            set { SetValue(ImageListProperty, value); }
        }
        /// <summary>
        /// The callback fires only when a different list object is assigned; adding to the existing
        /// list does not redraw. The default list is a single instance shared by every WallImage
        /// that keeps the default.
        /// </summary>
        public static readonly DependencyProperty ImageListProperty =
            DependencyProperty.Register(
                "ImageList",
                typeof(List<string>),
                typeof(WallImage),
                new PropertyMetadata(
                    (new List<string>()),
                    (s, e) =>
                    {
                        var content = s as WallImage;
                        if (content != null)
                        {
                            content.DoRender();
                        }
                    }
                )
            );

        //-------------------------------------
        #endregion
        #region 依存関係プロパティ
        //-------------------------------------

        /// <summary>
        /// 部材の画像の向きの種別
        /// </summary>
        public OrientationType PictureOrientation
        {
            get { return (OrientationType)GetValue(PictureOrientationProperty); }
            set { SetValue(PictureOrientationProperty, value); }
        }
        /// <summary>
        /// Defaults to Horizontal, so labels appear left and right until Vertical is set.
        /// </summary>
        public static readonly DependencyProperty PictureOrientationProperty =
            DependencyProperty.Register(
                "PictureOrientation",
                typeof(OrientationType),
                typeof(WallImage),
                new PropertyMetadata(
                    OrientationType.Horizontal,
                    (s, e) =>
                    {
                        var content = s as WallImage;
                        if (content != null)
                        {
                            content.DoRender();
                        }
                    }
                )
            );

        #endregion

        //-------------------------------------
        #region コンストラクタ
        //-------------------------------------

        public WallImage() : this(null) // プロパティ初期値を代入
        {
            // Only in the designer does this constructor call InitializeComponent and Init itself.
            if (DesignerProperties.GetIsInDesignMode(this))//デザインデータの描画で強制的に呼び出し
            {
                InitializeComponent();
                Init();
            }
        }
        private log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WallImage(AppWindowManager appWindowManager = null)
            : base(appWindowManager)
        {
        }
        #endregion

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Init()
        {
            logger.Info(LogUtility.GetStartLog(""));
            base.Init();

            // Draws once at initialization so the control shows its current property values before
            // any property changes.
            DoRender();
            logger.Info(LogUtility.GetEndLog(""));
        }

        /// <summary>
        /// データバインド
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        { base.SetDataContext(binder); }

        /// <summary>
        /// 画像・文字を描画
        /// </summary>
        public void DoRender()
        {
            // （内）内・土壌の文言を設定
            string LeftString = "内";
            string RightString = "内";
            // Both labels start as 内 and are overridden per kind. For example, WallOuter gives 外
            // on the left and 内 on the right, and WallGround gives 土 and 壌 stacked on the right.
            // Kinds not listed keep 内 on both sides.
            switch (StructureKind)
            {
                // For eaves, ImageList[0] is converted directly by ImageSourceConverter and the
                // other entries are ignored. DrawWallImage is skipped, all labels are cleared, and
                // the early return leaves the four label grids at their previous visibility.
                case ComponentTypes.RoofEaves: // ひさし
                    var imgConverter = new ImageSourceConverter();
                    if(ImageList != null && ImageList.Count > 0 && ImageList[0] != null)
                    {
                        imgStructure.Source = (ImageSource)imgConverter.ConvertFromString(ImageList[0]);
                    }
                    else
                    {
                        imgStructure.Source = null;
                    }
                    tbkLeftString.Text = "";
                    tbkRightString.Text = "";
                    tbkTopString.Text = "";
                    tbkBottomString.Text = "";
                    return;
                case ComponentTypes.WindowGlass: // 窓
                case ComponentTypes.WallOuter: // 外壁
                    LeftString = "外";
                    break;
                case ComponentTypes.WallInner: // 内壁
                    RightString = "外";
                    break;
                case ComponentTypes.WallGround: // 地中壁
                case ComponentTypes.WallGroundFloor: // 土間床
                    RightString = "土" + Environment.NewLine + "壌";
                    break;
            }
            tbkLeftString.Text = LeftString;
            tbkRightString.Text = RightString;
            // Top and bottom labels drop the line break, so 土壌 reads on one line in vertical
            // layout.
            tbkTopString.Text = LeftString.Replace(Environment.NewLine, "");
            tbkBottomString.Text = RightString.Replace(Environment.NewLine, "");

            // Horizontal shows only the left/right grids and Vertical only the top/bottom ones; a
            // value that is neither collapses all four.
            grdLeft.Visibility = PictureOrientation == OrientationType.Horizontal
                               ? Visibility.Visible
                               : Visibility.Collapsed;
            grdRight.Visibility = PictureOrientation == OrientationType.Horizontal
                                ? Visibility.Visible
                                : Visibility.Collapsed;
            grdTop.Visibility = PictureOrientation == OrientationType.Vertical
                              ? Visibility.Visible
                              : Visibility.Collapsed;
            grdBottom.Visibility = PictureOrientation == OrientationType.Vertical
                                 ? Visibility.Visible
                                 : Visibility.Collapsed;

            // （画像）画像の描画
            var image = DrawWallImage(ImageList, PictureOrientation);
            imgStructure.Source = image.ToBitmapImage();
        }

        /// <summary>
        /// 壁を画像を結合する処理
        /// </summary>
        /// <param name="bmpNames"></param>
        /// <param name="orientation">画像の向き</param>
        ///  <param name="overlap">画像の重ね幅</param>
        /// <returns>結合した壁画像</returns>
        public Bitmap DrawWallImage(List<string> bmpNames, OrientationType orientation, int overlap = 1)
        {
            var bmps = new List<Bitmap>();
            // Names in bmpNames are relative to this folder, as is the fallback default image.
            var Path = System.IO.Path.Combine(Constant.AppPath, Constant.MaterialPicturesDirectory);
            Bitmap drawImage;

            if (bmpNames != null && bmpNames.Count > 0)
            {
                foreach (var name in bmpNames)
                {
                    // A null or missing name falls back to the default wall image. If that file is
                    // also absent, the entry is dropped, so bmps can be shorter than bmpNames.
                    var file = System.IO.Path.Combine(Path, Constant.DefaultWallImage);
                    if (name != null && File.Exists(System.IO.Path.Combine(Path, name)))
                    {

                        file = System.IO.Path.Combine(Path, name);
                    }

                    if (File.Exists(file))
                    {
                        bmps.Add(new Bitmap(file));
                    }
                }

                // Each join shares overlap pixels. For example, three 20-pixel images with overlap
                // 1 give 60 − 2 = 58 pixels of width.
                var width = bmps.Select(l => l.Width).Sum();
                if (bmps.Count > 1)
                {
                    width -= ((bmps.Count - 1) * overlap);
                }

                // The canvas is as tall as the tallest image; shorter images leave the area below
                // them empty.
                var height = bmps.Select(l => l.Height).Max();
                drawImage = new Bitmap(width, height);
                using (var graphic = Graphics.FromImage(drawImage))
                {
                    var x = 0;
                    for (var i = 0; i < bmps.Count; i++)
                    {
                        // With overlap 0 no blending is done. Otherwise the previous image's last
                        // overlap columns are compared with the current image's first ones,
                        // limited to the shorter of the two heights.
                        if (overlap > 0 && i != 0)
                        {
                            // 重なる部分の透過度が低い方の値を格納する
                            // 前画像
                            var blendHeight = Math.Min(bmps[i - 1].Height, bmps[i].Height);
                            var prevImgData = bmps[i - 1].LockBits(
                                new Rectangle(bmps[i - 1].Width - overlap, 0, overlap, blendHeight),
                                ImageLockMode.ReadOnly,
                                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            // Format32bppArgb stores four bytes per pixel in B, G, R, A order,
                            // which sets the buffer size and the step of the loop below.
                            var prevImgValues = new byte[overlap * blendHeight * 4]; // 4byte固定
                            Marshal.Copy(prevImgData.Scan0, prevImgValues, 0, prevImgValues.Length);

                            // 後画像
                            var currImgData = bmps[i].LockBits(new Rectangle(0, 0, overlap, blendHeight),
                                                               ImageLockMode.ReadWrite,
                                                               System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            var currImgValues = new byte[overlap * blendHeight * 4];
                            Marshal.Copy(currImgData.Scan0, currImgValues, 0, currImgValues.Length);

                            // j, j+1 and j+2 are blue, green and red, and alpha is never changed.
                            // When the previous pixel's color sum is lower (darker), its color
                            // replaces the current one. For example, previous (10,10,10) with sum
                            // 30 against current (200,200,200) with sum 600 makes the current
                            // pixel (10,10,10).
                            for (int j = 0; j < prevImgValues.Length; j += 4)
                            {
                                if (prevImgValues[j + 2] + prevImgValues[j + 1] + prevImgValues[j]
                                    < currImgValues[j + 2] + currImgValues[j + 1] + currImgValues[j])
                                {
                                    currImgValues[j + 2] = prevImgValues[j + 2];
                                    currImgValues[j + 1] = prevImgValues[j + 1];
                                    currImgValues[j] = prevImgValues[j];
                                }
                            }

                            // Writes the blended bytes back into the current bitmap before
                            // unlocking, so the drawing below uses the blended pixels.
                            Marshal.Copy(currImgValues, 0, currImgData.Scan0, currImgValues.Length);

                            bmps[i - 1].UnlockBits(prevImgData);
                            bmps[i].UnlockBits(currImgData);
                        }

                        // Each image starts overlap pixels before the previous one ends, so it
                        // covers the previous image's last columns. This is why the blend is
                        // written into the current image.
                        graphic.DrawImageUnscaledAndClipped(
                            bmps[i],
                            new Rectangle(x, 0, bmps[i].Width, height));

                        // For example, with widths 20 and 20 and overlap 1, the first image is
                        // drawn at x = 0 and the second at x = 19.
                        x += bmps[i].Width - overlap;
                    }
                }
            }
            else
            {
                // 画像ファイル名が指定されていないならば、枠線のみの画像データを作成
                var width = 55;
                // When no names are given, a 55 × 150 bitmap gets a dashed border. The border is
                // drawn at width − 1 and height − 1 so its right and bottom edges stay inside the
                // bitmap.
                var height = 150;
                drawImage = new Bitmap(width, height);
                using (var graphic = Graphics.FromImage(drawImage))
                {
                    var pen = new System.Drawing.Pen(System.Drawing.Color.Black);
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    graphic.DrawRectangle(pen, 0, 0, width - 1, height - 1);
                }
            }

            // 角度
            if (orientation == OrientationType.Vertical)
            {
                // Rotating 90° and flipping in X transposes the image, so the left-to-right strip
                // becomes top-to-bottom, with the first image at the top and width and height
                // swapped.
                drawImage.RotateFlip(RotateFlipType.Rotate90FlipX);
            }

            return drawImage;

        }


    }
}
