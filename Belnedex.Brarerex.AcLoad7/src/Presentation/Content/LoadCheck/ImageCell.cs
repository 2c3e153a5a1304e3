/*
 * Builds the contents of grid cells for a load-check tree. Each cell is a horizontal panel holding
 * a 22x16 icon and the text of the row's first column. Subclasses choose the icon by returning a
 * path under the application's Presentation/Image folder, and GetImageSource turns that path into
 * an ImageSource. Node cells, used for group rows, also put a 10x10 expand/collapse glyph in
 * front. Clicking the glyph flips the group row's collapsed state and swaps the glyph through
 * IsCollapsed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using C1.WPF.FlexGrid;
using static Belnedex.Brarerex.AcLoad7.Common.Constant;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck
{
    abstract class ImageCell : StackPanel
    {
        private ImageSource imgSrc;

        /// <summary>
        /// This is called from the base constructor, so it runs before any derived constructor
        /// body; the overrides here return fixed paths and read no fields.
        /// </summary>
        public abstract string GetImageResourceName();

        public ImageCell(Row row)
        {
            if(imgSrc == null)
            {
                imgSrc = GetImageSource(GetImageResourceName());
            }
            this.Orientation = System.Windows.Controls.Orientation.Horizontal;
            Image img0 = new Image();
            img0.Source = imgSrc;
            img0.Width = 22;
            img0.Height = 16;
            img0.VerticalAlignment = VerticalAlignment.Center;
            this.Children.Add(img0);
            TextBlock tb0 = new TextBlock();
            tb0.VerticalAlignment = VerticalAlignment.Center;
            // A null first-column value shows as empty text instead of throwing.
            tb0.Text = (row[0] ?? "").ToString();
            this.Children.Add(tb0);
        }

        public static ImageSource GetImageSource(string imageName)
        {
            ImageSourceConverter c = new ImageSourceConverter();
            // For example, "Icon/Expanded.png" becomes AppUri's absolute URI followed by
            // /Presentation/Image/Icon/Expanded.png.
            string uri = string.Format("{0}/Presentation/Image/{1}", AppUri.AbsoluteUri, imageName);
            return (ImageSource)c.ConvertFromString(uri);
        }
    }

    class RoomCell : ImageCell // 室室
    {
        public RoomCell(Row row) : base(row) { }

        public override string GetImageResourceName()
        {
            return "BmpIcon 16x16/Room_16.png";
        }
    }

    abstract class NodeCell : ImageCell
    {
        private GroupRow groupRow;
        private Image nodeImage;
        /// <summary>
        /// These are shared by every NodeCell and loaded once, when the first one is built; both
        /// are set together, so checking one is enough.
        /// </summary>
        private static ImageSource bmpExpanded, bmpCollapsed;

        public NodeCell(Row row) : base(row) {
            if(bmpExpanded == null)
            {
                bmpExpanded = GetImageSource("Icon/Expanded.png");
                bmpCollapsed = GetImageSource("Icon/Collapsed.png");
            }
            // The row must be a GroupRow; otherwise groupRow is null and the next line throws.
            this.groupRow = row as GroupRow;
            this.nodeImage = new Image();
            this.nodeImage.Source = this.groupRow.IsCollapsed ? bmpCollapsed : bmpExpanded;
            this.nodeImage.Width = this.nodeImage.Height = 10;
            this.nodeImage.VerticalAlignment = VerticalAlignment.Center;
            this.nodeImage.Stretch = System.Windows.Media.Stretch.None;
            this.nodeImage.MouseLeftButtonDown += img_MouseLeftButtonDown;
            // Index 0 puts the glyph before the icon and text that the base constructor already
            // added.
            this.Children.Insert(0, this.nodeImage);
        }

        #region event

        void img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The handler is attached only to nodeImage, whose Parent is this cell.
            NodeCell box = (sender as Image).Parent as NodeCell;
            box.IsCollapsed = !box.IsCollapsed;
        }

        #endregion

        public bool IsCollapsed // 行が折りたたまれているかどうか
        {
            get
            {
                return this.groupRow.IsCollapsed;
            }
            set
            {
                // Writing through to the group row and then swapping the glyph keeps the row's
                // state and the picture in step.
                this.groupRow.IsCollapsed = value;
                this.nodeImage.Source = value ? bmpCollapsed : bmpExpanded;
            }
        }
    }

    class BuildingCell : NodeCell // 建物
    {
        public BuildingCell(Row row) : base(row) { }

        public override string GetImageResourceName()
        {
            return "BmpIcon 16x16/Building_16.png";
        }
    }

    class GroupCell : NodeCell // グループ
    {
        public GroupCell(Row row) : base(row) { }

        public override string GetImageResourceName()
        {
            return "BmpIcon 16x16/DataFolder_16.png";
        }
    }

    class FolderCell : NodeCell // フォルダ
    {
        public FolderCell(Row row) : base(row) { }

        public override string GetImageResourceName()
        {
            return "BmpIcon 16x16/Folder_16.png";
        }
    }
}
