// Stand-in for Aspose.Cells.Drawing (the paid Aspose.Cells library is not served here): the
// pictures of a sheet over ClosedXML. Positions and sizes are in pixels, offsets from the picture's
// upper-left cell as in Aspose. Not done here: rendering a shape to an image (Shape.ToImage), which
// needs Aspose's renderer; it answers that this is not available.
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;

namespace Aspose.Cells.Drawing
{
    public enum PlacementType
    {
        MoveAndSize,
        Move,
        FreeFloating,
    }

    public class PictureCollection
    {
        private readonly Worksheet _worksheet;

        internal PictureCollection(Worksheet worksheet)
        {
            _worksheet = worksheet;
        }

        public int Count
        {
            get { return _worksheet.XlWorksheet.Pictures.Count; }
        }

        public Picture this[int index]
        {
            get { return new Picture(_worksheet.XlWorksheet.Pictures.ElementAt(index)); }
        }

        /// <summary>
        /// Places the picture file at its own size with its upper-left corner on the cell, and
        /// returns its index. The file is read at once and may be deleted afterwards.
        /// </summary>
        public int Add(int upperLeftRow, int upperLeftColumn, string fileName)
        {
            IXLPicture picture = AddFile(fileName);
            picture.MoveTo(_worksheet.XlWorksheet.Cell(upperLeftRow + 1, upperLeftColumn + 1));
            return Count - 1;
        }

        /// <summary>
        /// Places the picture file over the cells from the upper-left to the lower-right one, both
        /// included, and returns its index.
        /// </summary>
        public int Add(int upperLeftRow, int upperLeftColumn, int lowerRightRow, int lowerRightColumn, string fileName)
        {
            IXLPicture picture = AddFile(fileName);
            picture.MoveTo(_worksheet.XlWorksheet.Cell(upperLeftRow + 1, upperLeftColumn + 1));
            int width = 0;
            for (int column = upperLeftColumn; column <= lowerRightColumn; column++)
            {
                width += Shape.ColumnPixels(_worksheet.XlWorksheet, column);
            }
            int height = 0;
            for (int row = upperLeftRow; row <= lowerRightRow; row++)
            {
                height += Shape.RowPixels(_worksheet.XlWorksheet, row);
            }
            picture.WithSize(Math.Max(width, 1), Math.Max(height, 1));
            return Count - 1;
        }

        public void RemoveAt(int index)
        {
            _worksheet.XlWorksheet.Pictures.ElementAt(index).Delete();
        }

        private IXLPicture AddFile(string fileName)
        {
            using (var stream = new MemoryStream(File.ReadAllBytes(fileName)))
            {
                return _worksheet.XlWorksheet.AddPicture(stream);
            }
        }
    }

    public class Shape
    {
        protected readonly IXLPicture _picture;

        internal Shape(IXLPicture picture)
        {
            _picture = picture;
        }

        /// <summary>
        /// Distance in pixels from the sheet's left edge.
        /// </summary>
        public int LeftToCorner
        {
            get
            {
                int left = 0;
                for (int column = 0; column < _picture.TopLeftCell.Address.ColumnNumber - 1; column++)
                {
                    left += ColumnPixels(_picture.Worksheet, column);
                }
                return left + _picture.GetOffset(XLMarkerPosition.TopLeft).X;
            }
        }

        /// <summary>
        /// Distance in pixels from the sheet's top edge.
        /// </summary>
        public int TopToCorner
        {
            get
            {
                int top = 0;
                for (int row = 0; row < _picture.TopLeftCell.Address.RowNumber - 1; row++)
                {
                    top += RowPixels(_picture.Worksheet, row);
                }
                return top + _picture.GetOffset(XLMarkerPosition.TopLeft).Y;
            }
        }

        public int Width
        {
            get { return _picture.Width; }
            set { _picture.Width = value; }
        }

        public int Height
        {
            get { return _picture.Height; }
            set { _picture.Height = value; }
        }

        public void ToImage(string imageFile, Rendering.ImageOrPrintOptions options)
        {
            throw new NotSupportedException(Rendering.SheetRender.NotAvailable);
        }

        /// <summary>
        /// Excel's pixel width of a column at the default font (7 pixels a character plus 5).
        /// </summary>
        internal static int ColumnPixels(IXLWorksheet worksheet, int column)
        {
            return (int)Math.Truncate(worksheet.Column(column + 1).Width * 7 + 5);
        }

        /// <summary>
        /// A row's height in pixels at 96 dpi.
        /// </summary>
        internal static int RowPixels(IXLWorksheet worksheet, int row)
        {
            return (int)Math.Round(worksheet.Row(row + 1).Height * 96 / 72);
        }
    }

    public class Picture : Shape
    {
        internal Picture(IXLPicture picture)
            : base(picture)
        {
        }

        /// <summary>
        /// Horizontal offset in pixels from the left of the upper-left cell.
        /// </summary>
        public int Left
        {
            get { return _picture.GetOffset(XLMarkerPosition.TopLeft).X; }
            set { _picture.MoveTo(_picture.TopLeftCell, value, Top); }
        }

        /// <summary>
        /// Vertical offset in pixels from the top of the upper-left cell.
        /// </summary>
        public int Top
        {
            get { return _picture.GetOffset(XLMarkerPosition.TopLeft).Y; }
            set { _picture.MoveTo(_picture.TopLeftCell, Left, value); }
        }

        public PlacementType Placement
        {
            get
            {
                switch (_picture.Placement)
                {
                    case XLPicturePlacement.Move: return PlacementType.Move;
                    case XLPicturePlacement.FreeFloating: return PlacementType.FreeFloating;
                    default: return PlacementType.MoveAndSize;
                }
            }
            set
            {
                switch (value)
                {
                    case PlacementType.Move:
                        _picture.Placement = XLPicturePlacement.Move;
                        break;
                    case PlacementType.FreeFloating:
                        _picture.Placement = XLPicturePlacement.FreeFloating;
                        break;
                    default:
                        _picture.Placement = XLPicturePlacement.MoveAndSize;
                        break;
                }
            }
        }
    }
}
