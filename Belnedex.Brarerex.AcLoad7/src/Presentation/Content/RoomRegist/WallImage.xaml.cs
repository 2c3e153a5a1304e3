/*
 * Draws a preview image of a structure for the room registration screen from three dependency
 * properties: StructureKind, ImageList and PictureOrientation. Changing ImageList or
 * PictureOrientation calls DoRender. DoRender sets the inner and outer side labels for the kind
 * and shows either the left/right or the top/bottom label areas for the orientation. For window
 * glass, it shows the first image as is. For other kinds, DoRender calls DrawWallImage, which
 * joins the layer images from the materials folder side by side with overlapping, darkest-wins
 * seams. For horizontal orientation, DrawWallImage rotates the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using Microsoft.Win32;
using C1.WPF;
using static Belnedex.CommonEntity.Building;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.RoomRegist
{
    /// <summary>
    /// WallImage.xaml の相互作用ロジック
    /// </summary>
    public partial class WallImage : ContentUserControl
    {
        /// <summary>
        /// 壁タイプ
        /// </summary>
        public ComponentTypes StructureKind
        {
            // Has no change callback, so setting only the kind does not redraw until ImageList,
            // PictureOrientation or Init triggers DoRender.
            get { return (ComponentTypes)GetValue(StructureKindProperty); }
            set { SetValue(StructureKindProperty, value); }
        }

        // ImageSouce List
        public List<string> ImageList
        {
            get { return (List<string>)GetValue(ImageListProperty); }
            set { SetValue(ImageListProperty, value); }
        }

        /// <summary>
        /// 壁方向プロパティ
        /// </summary>
        public OrientationType PictureOrientation
        {
            get { return (OrientationType)GetValue(PictureOrientationProperty); }
            set { SetValue(PictureOrientationProperty, value); }
        }

        // DependencyProperty
        public static readonly DependencyProperty StructureKindProperty =
            DependencyProperty.Register("StructureKind", typeof(ComponentTypes), typeof(WallImage), new PropertyMetadata(ComponentTypes.None));

        /// <summary>
        /// 画像変更
        /// </summary>
        public static readonly DependencyProperty ImageListProperty =
            DependencyProperty.Register("ImageList", typeof(List<string>), typeof(WallImage), new PropertyMetadata(new List<string>(), (DependencyObject s, DependencyPropertyChangedEventArgs e)=>
            {
                // Runs when the property is assigned a new value; adding to the existing list in
                // place does not trigger a redraw.
                var picture = s as WallImage;
                if (picture != null)
                {
                    picture.DoRender();
                }
            }));

        /// <summary>
        /// Defaults to 縦, which shows the left and right labels.
        /// </summary>
        public static readonly DependencyProperty PictureOrientationProperty =
            DependencyProperty.Register("PictureOrientation", typeof(OrientationType), typeof(WallImage), new PropertyMetadata(OrientationType.縦, (DependencyObject s, DependencyPropertyChangedEventArgs e)=>
            {
                var picture = s as WallImage;
                if (picture != null)
                {
                    picture.DoRender();
                }
            }));

        /// <summary>
        /// デザイン用コンストラクタ
        /// </summary>
        public WallImage() : this(null)
        {
            // Outside the designer this constructor only chains to the AppWindowManager
            // constructor.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                Init();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="appWindowManager"></param>
        public WallImage(AppWindowManager appWindowManager = null) : base(appWindowManager)
        {
        }

        /// <summary>
        ///　初期化
        /// </summary>
        public override void Init()
        {
            base.Init();
            // Renders once with whatever property values are set at that point.
            this.DoRender();
        }

        /// <summary>
        /// バインディング
        /// </summary>
        /// <param name="binder"></param>
        public override void SetDataContext(BindManager binder)
        {
            base.SetDataContext(binder);
            return;
        }

        public void DoRender()
        {
            // Both sides default to inner; the switch below overrides one side for exterior,
            // piloti and ground-contact kinds.
            string leftStr = "内";
            string rightStr = "内";

            switch (this.StructureKind)
            {
                case ComponentTypes.窓ガラス:
                    System.Windows.Media.ImageSourceConverter converter = new System.Windows.Media.ImageSourceConverter();
                    // Window glass uses the first path as given, through ImageSourceConverter
                    // rather than the materials folder, clears all labels and returns before
                    // orientation and compositing apply.
                    if (this.ImageList != null && this.ImageList.Count > 0 && this.ImageList[0] != null)
                    {
                        imgStructure.Source = (System.Windows.Media.ImageSource)converter.ConvertFromString(this.ImageList[0]);
                    }
                    else
                    {
                        imgStructure.Source = null;
                    }
                    this.tbkLeftString.Text = "";
                    this.tbkRightString.Text = "";
                    this.tbkTopString.Text = "";
                    this.tbkBottomString.Text = "";
                    return;
                case ComponentTypes.屋根:
                case ComponentTypes.外壁:
                    // E.g. 外壁 ends up with "外" on the left and "内" on the right.
                    leftStr = "外";
                    break;
                case ComponentTypes.ピロティ床:
                    rightStr = "外";
                    break;
                case ComponentTypes.土間床:
                case ComponentTypes.地中壁:
                    // The newline stacks 土 over 壌 in the narrow vertical labels; the top and
                    // bottom labels remove it so the text reads on one line.
                    rightStr = "土" + Environment.NewLine + "壌";
                    break;
                default:
                    break;
            }

            this.tbkLeftString.Text = leftStr;
            this.tbkRightString.Text = rightStr;
            this.tbkTopString.Text = leftStr.Replace(Environment.NewLine, "");
            this.tbkBottomString.Text = rightStr.Replace(Environment.NewLine, "");

            // Vertical orientation shows only the left/right label grids, horizontal only the
            // top/bottom ones.
            grdLeft.Visibility = this.PictureOrientation == OrientationType.縦 ? Visibility.Visible : Visibility.Collapsed;
            grdRight.Visibility = this.PictureOrientation == OrientationType.縦 ? Visibility.Visible : Visibility.Collapsed;
            grdTop.Visibility = this.PictureOrientation == OrientationType.横 ? Visibility.Visible : Visibility.Collapsed;
            grdBottom.Visibility = this.PictureOrientation == OrientationType.横 ? Visibility.Visible : Visibility.Collapsed;

            Bitmap picture = DrawWallImage(this.ImageList, this.PictureOrientation);
            imgStructure.Source = AlriDex.WPF.WPFGraphicsUtility.ToBitmapImage(picture);
        }

        /// <summary>
        /// Names are file names inside the materials folder. A name that is null or whose file is
        /// missing falls back to the default wall image, and it is skipped if that file is missing
        /// too. Adjacent images share overlap columns.
        /// </summary>
        public Bitmap DrawWallImage(List<string> bmpNames, OrientationType orientation, int overlap=1)
        {
            List<Bitmap> bitmaps = new List<Bitmap>();

            string sourcePath = System.IO.Path.Combine(Constant.AppPath, Constant.MaterialPicturesDirectory);
            Bitmap bitmap;

            if (bmpNames != null && bmpNames.Count > 0)
            {
                foreach (var name in bmpNames)
                {
                    var path = System.IO.Path.Combine(sourcePath, Constant.DefaultWallImage);
                    if (name != null && System.IO.File.Exists(System.IO.Path.Combine(sourcePath, name)))
                    {
                        path = System.IO.Path.Combine(sourcePath, name);
                    }

                    if (System.IO.File.Exists(path))
                    {
                        bitmaps.Add(new Bitmap(path));
                    }
                }

                // Total width subtracts one overlap per seam, e.g. widths 20, 30 and 40 with
                // overlap 1 give 90 − 2 = 88; height is the tallest image.
                var width = bitmaps.Select(l => { return l.Width; }).Sum();
                if (bitmaps.Count > 1)
                {
                    width = width - ((bitmaps.Count - 1) * overlap); // 重なる分、画像は短くする
                }

                var height = bitmaps.Select(l => { return l.Height; }).Max();
                bitmap = new Bitmap(width, height);

                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    int startX = 0;
                    for (var i = 0; i < bitmaps.Count; i++)
                    {
                        // At each seam, the last overlap columns of the previous image are
                        // compared with the first columns of this one. The darker pixel is written
                        // into this image before it is drawn, so a dark edge line on either side
                        // survives.
                        if(overlap > 0 && i != 0)
                        {
                            // 重なるピクセルは暗い方の色にして重ねる
                            var seamHeight = Math.Min(bitmaps[i - 1].Height, bitmaps[i].Height);
                            var leftDt = bitmaps[i-1].LockBits(new Rectangle(bitmaps[i - 1].Width - overlap, 0, overlap, seamHeight), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            var leftBytes = new Byte[overlap * seamHeight * 4];
                            System.Runtime.InteropServices.Marshal.Copy(leftDt.Scan0, leftBytes, 0, leftBytes.Length);
                            var rightDt = bitmaps[i].LockBits(new Rectangle(0, 0, overlap, seamHeight), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            var rightBytes = new Byte[overlap * seamHeight * 4];
                            System.Runtime.InteropServices.Marshal.Copy(rightDt.Scan0, rightBytes, 0, rightBytes.Length);
                            for (var n = 0; n < leftBytes.Length; n = n + 4)
                            {
                                // In Format32bppArgb the bytes run B, G, R, A, so this compares
                                // B+G+R sums, e.g. left 30+30+30 = 90 beats right 200+200+200 =
                                // 600 and the left color is copied; alpha is left as is.
                                if (leftBytes[n + 2] + leftBytes[n + 1] + leftBytes[n] < rightBytes[n + 2] + rightBytes[n + 1] + rightBytes[n])
                                {
                                    rightBytes[n + 2] = leftBytes[n + 2];
                                    rightBytes[n + 1] = leftBytes[n + 1];
                                    rightBytes[n] = leftBytes[n];
                                }
                            }
                            // Writes the blended bytes back before unlocking, so the change lands
                            // in the bitmap that is drawn next.
                            System.Runtime.InteropServices.Marshal.Copy(rightBytes, 0, rightDt.Scan0, rightBytes.Length);
                            bitmaps[i - 1].UnlockBits(leftDt);
                            bitmaps[i].UnlockBits(rightDt);
                        }
                        // Drawn unscaled and clipped to the composite height.
                        g.DrawImageUnscaledAndClipped(bitmaps[i], new Rectangle(startX, 0, bitmaps[i].Width, height));
                        // Each next image starts overlap pixels earlier, e.g. widths 20 and 30
                        // with overlap 1 place the second at x = 19, covering the first image's
                        // last column with the blended one.
                        startX += bitmaps[i].Width - overlap;
                    }
                }
            }
            else
            {
                // デフォルトの見本を表示
                var width = 55;
                var height = 150;
                // With no names at all, a 55×150 placeholder is drawn instead.
                bitmap = new Bitmap(width, height);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    Pen p = new Pen(Color.Black);
                    p.DashStyle = DashStyle.Dash;
                    // Width − 1 and height − 1 keep the dashed outline inside the bitmap edges.
                    g.DrawRectangle(p, 0, 0, width - 1, height - 1);
                }
            }

            if(orientation == OrientationType.横)
            {
                // Rotate90FlipX turns the left-to-right layer strip into a top-to-bottom stack for
                // horizontal display.
                bitmap.RotateFlip(RotateFlipType.Rotate90FlipX);
            }
            return bitmap;
        }
    }
}
