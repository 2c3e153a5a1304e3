/*
 * Static WPF helpers for the presentation layer. They save and restore window, column and grid
 * layout in the shared settings from BindManager.Get(""), rebuild grid-header resource styles from
 * the user's colours, clamp or trim entered values, compose wall-layer pictures and icons, and
 * place popup windows inside the monitor. Layout entries are keyed by the control's full type name
 * plus an optional suffix, so a Save call and its Restore call meet only when both pass the same
 * suffix. Wall images, material icons and 16x16 icons are cached in process-wide dictionaries, so
 * repeated requests return the same BitmapImage. The row checks and the blank-name check show a
 * warning box and return false rather than throw.
 */
using AlriDex.Common;
using AlriDex.WPF;
using static Belnedex.CommonEntity.Building;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Presentation.Content;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using C1.WPF.FlexGrid;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using Brush = System.Windows.Media.Brush;

namespace Belnedex.Brarerex.AcLoad7.Presentation
{
    /// <summary>
    /// Every member is static, and the caches and settings it touches are shared by every window in
    /// the process.
    /// </summary>
    public static class PresentationUtility
    {
        // The image caches sit in a nested class, so this class loads without WPF (its text and
        // grid-free helpers are used by page data and imports).
        private static Dictionary<string, BitmapImage> wallImages => ImageCache.WallImages;
        private static Dictionary<string, BitmapImage> materialIcons => ImageCache.MaterialIcons;
        private static Dictionary<string, BitmapImage> size16x16Icons => ImageCache.Size16x16Icons;
        private static class ImageCache
        {
            /// <summary>
            /// Nothing in this class removes entries, so a cached image stays for the life of the
            /// process once built.
            /// </summary>
            internal static readonly Dictionary<string, BitmapImage> WallImages = new Dictionary<string, BitmapImage>(), MaterialIcons = new Dictionary<string, BitmapImage>(), Size16x16Icons = new Dictionary<string, BitmapImage>();
        }

        public enum ControlState
        {
            selectMaster,
            edit,
            selectUser
        }

        // Held as object for the same reason as the image caches.
        public static System.Windows.Application App { get => (System.Windows.Application)app; set => app = value; }
        private static object app;

        /// <summary>
        /// Replaces, rather than duplicates, bindings for the given commands: any existing binding
        /// whose Command matches one in the list is removed first, then every binding in the list
        /// is added. Bindings for other commands are left alone. Two bindings for the same command
        /// inside the list are both added.
        /// </summary>
        public static void SetCommand(this UIElement target, List<CommandBinding> commands)
        {
            List<CommandBinding> removeCms = new List<CommandBinding>();

            // Matches are only collected here and removed in the loop below, because removing from
            // CommandBindings while enumerating it would invalidate the enumerator.
            foreach (var cb in target.CommandBindings)
            {
                if (cb is CommandBinding)
                {
                    if (commands.Exists(x => x.Command == (cb as CommandBinding).Command))
                    {
                        removeCms.Add((cb as CommandBinding));
                    }
                }
            }

            for (int i = 0; i < removeCms.Count; i++)
            {
                target.CommandBindings.Remove(removeCms[i]);
            }

            foreach (var cb in commands)
            {
                target.CommandBindings.Add(cb);
            }
        }

        /// <summary>
        /// Restores a window from the entry stored by SaveToAppearanceInfo under the same key. A
        /// null window or a missing key leaves the window unchanged.
        /// </summary>
        public static void RestoreFromAppearanceInfo(System.Windows.Window target, string name = "")
        {
            if (target == null)
            {
                return;
            }

            // Key example: a window of type Ns.MainWindow with name "Sub" uses "Ns.MainWindowSub";
            // with the default empty name it uses "Ns.MainWindow".
            string keyName = target.GetType().FullName + name;

            if (BindManager.Get("").Settings.AppearanceInfo.ContainsKey(keyName))
            {
                AppearanceInfo ai = BindManager.Get("").Settings.AppearanceInfo[keyName];
                // Same helper as in SaveToAppearanceInfo with the arguments swapped, so the stored
                // info is the source and the window the target.
                ReflectionUtility.OverrideDifferentValueProperty(ai, target);
            }
        }

        /// <summary>
        /// Restores one grid column definition from the single width that the matching
        /// SaveToAppearanceInfo overload stores.
        /// </summary>
        public static void RestoreFromAppearanceInfo(System.Windows.Controls.ColumnDefinition target, string name = "")
        {
            if (target == null)
            {
                return;
            }

            string keyName = target.GetType().FullName + name;

            if (BindManager.Get("").Settings.AppearanceInfo.ContainsKey(keyName))
            {
                AppearanceInfo ai = BindManager.Get("").Settings.AppearanceInfo[keyName];
                // Only the first stored width is read, and it is applied as a pixel GridLength
                // whatever unit the saved Value came from.
                if (ai.columnWidths != null)
                {
                    target.Width = new GridLength(ai.columnWidths[0]);
                }
            }
        }

        /// <summary>
        /// Restores C1FlexGrid column widths by position: stored width i goes to column i.
        /// </summary>
        public static void RestoreFromAppearanceInfo(C1FlexGrid target, string name = "")
        {
            if (target == null)
            {
                return;
            }

            string keyName = target.GetType().FullName + name;

            if (BindManager.Get("").Settings.AppearanceInfo.ContainsKey(keyName))
            {
                AppearanceInfo ai = BindManager.Get("").Settings.AppearanceInfo[keyName];
                if (ai.columnWidths != null)
                {
                    // The shorter of the two counts is used, so a grid with a different column
                    // count restores without error. With 5 saved widths and 3 columns, the first 3
                    // are set; with 3 saved and 5 columns, columns 3 and 4 keep their current
                    // width.
                    var len = Math.Min(target.Columns.Count, ai.columnWidths.Count);
                    for (var i = 0; i < len; i++)
                    {
                        target.Columns[i].Width = new GridLength(ai.columnWidths[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Same positional restore for a ListView; it expects the view to be a GridView, since both
        /// the count and the widths come through that cast.
        /// </summary>
        public static void RestoreFromAppearanceInfo(ListView target, string name = "")
        {
            if (target == null)
            {
                return;
            }

            string keyName = target.GetType().FullName + name;

            if (BindManager.Get("").Settings.AppearanceInfo.ContainsKey(keyName))
            {
                AppearanceInfo ai = BindManager.Get("").Settings.AppearanceInfo[keyName];

                if (ai.columnWidths != null)
                {
                    var len = Math.Min((target.View as GridView).Columns.Count, ai.columnWidths.Count);
                    for (var i = 0; i < len; i++)
                    {
                        (target.View as GridView).Columns[i].Width = ai.columnWidths[i];
                    }
                }
            }
        }

        /// <summary>
        /// Stores the window's state in a fresh AppearanceInfo, replacing any earlier entry under
        /// the same key.
        /// </summary>
        public static void SaveToAppearanceInfo(System.Windows.Window target, string name = "")
        {
            if (target == null)
            {
                return;
            }

            string keyName = target.GetType().FullName + name;

            AppearanceInfo ai = new AppearanceInfo();
            // The window is the source and the new info the target here, the reverse of
            // RestoreFromAppearanceInfo.
            ReflectionUtility.OverrideDifferentValueProperty(target, ai);

            BindManager.Get("").Settings.AppearanceInfo[keyName] = ai;
        }

        public static void SaveToAppearanceInfo(System.Windows.Controls.ColumnDefinition target, string name = "")
        {
            if (target == null)
            {
                return;
            }

            string keyName = target.GetType().FullName + name;

            AppearanceInfo ai = new AppearanceInfo();

            ai.columnWidths = new List<double>();
            // Only the numeric Value of the width is kept; whether it was pixel, star or auto is
            // not saved.
            ai.columnWidths.Add(target.Width.Value);

            BindManager.Get("").Settings.AppearanceInfo[keyName] = ai;
        }

        public static void SaveToAppearanceInfo(C1FlexGrid target, string name = "")
        {
            if (target == null)
            {
                return;
            }

            string keyName = target.GetType().FullName + name;

            AppearanceInfo ai = new AppearanceInfo();
            // One width per column in column order, hidden columns included, so the indexes line
            // up with the positional restore.
            ai.columnWidths = target.Columns.Select(col => col.Width.Value).ToList();

            BindManager.Get("").Settings.AppearanceInfo[keyName] = ai;
        }

        public static void SaveToAppearanceInfo(ListView target, string name = "")
        {
            if (target == null)
            {
                return;
            }

            string keyName = target.GetType().FullName + name;

            AppearanceInfo ai = new AppearanceInfo();

            // GridViewColumn.Width is a plain double; an auto-sized column reports NaN and is
            // saved as NaN.
            ai.columnWidths = (target.View as GridView).Columns.Select(col => col.Width).ToList();

            BindManager.Get("").Settings.AppearanceInfo[keyName] = ai;
        }

        /// <summary>
        /// A Style in a resource dictionary can be sealed once it is used, so each style is rebuilt
        /// as a new Style that copies the old setters and triggers, and then overrides the
        /// user-configured colours. A base style that the dictionary does not hold (no page or
        /// window defines one) is skipped, so the new style carries the user colours alone.
        /// </summary>
        public static void SetC1FlexGridStyle(ResourceDictionary resourceDirectory)
        {
            // All colours come from the shared SettingInfo as strings and go through GetBrush, so
            // a null setting yields a setter with a null value.
            SettingInfo settingInfo = BindManager.Get("").Settings.SettingInfo;

            // The as-cast gives null when the key is missing or holds something other than a
            // Style; the null-conditional calls below then copy nothing.
            Style commonStyle = resourceDirectory[Constant.C1FlexGridAppStyle] as Style;

            // C1FlexGrid
            Style c1FlexGridStyle = new Style(typeof(C1FlexGrid));

            // Setters and triggers are copied one by one into the unsealed new style so that
            // SetSetter can still change it.
            commonStyle?.Setters.ToList().ForEach((s) =>
            {
                c1FlexGridStyle.Setters.Add(s);
            });

            commonStyle?.Triggers.ToList().ForEach((s) =>
            {
                c1FlexGridStyle.Triggers.Add(s);
            });


            // Each SetSetter call removes any copied setter for the same property name before
            // adding the user value, so the user colour wins over the base style.
            SetSetter(c1FlexGridStyle, C1FlexGrid.TopLeftCellBackgroundProperty, GetBrush(settingInfo.GridHeaderBackground));
            SetSetter(c1FlexGridStyle, C1FlexGrid.RowHeaderBackgroundProperty, GetBrush(settingInfo.GridHeaderBackground));
            SetSetter(c1FlexGridStyle, C1FlexGrid.ColumnHeaderBackgroundProperty, GetBrush(settingInfo.GridHeaderBackground));
            SetSetter(c1FlexGridStyle, C1FlexGrid.RowHeaderForegroundProperty, GetBrush(settingInfo.GridHeaderForeground));
            SetSetter(c1FlexGridStyle, C1FlexGrid.ColumnHeaderForegroundProperty, GetBrush(settingInfo.GridHeaderForeground));

            SetSetter(c1FlexGridStyle, C1FlexGrid.HeaderGridLinesBrushProperty, GetBrush(settingInfo.GridHeaderLineColor));

            SetSetter(c1FlexGridStyle, C1FlexGrid.RowHeaderSelectedBackgroundProperty, GetBrush(settingInfo.GridActiveBackground));

            SetSetter(c1FlexGridStyle, C1FlexGrid.GridLinesBrushProperty, GetBrush(settingInfo.GridLineColor));

            // The old entry is replaced. Elements that look the key up dynamically pick up the new
            // style; a StaticResource already resolved keeps the old one.
            resourceDirectory[Constant.C1FlexGridAppStyle] = c1FlexGridStyle;

            // StackPanel
            Style commonStyle2 = resourceDirectory[Constant.StackPanelHeaderAppStyle] as Style;
            Style stackPanelStyle = new Style(typeof(StackPanel));

            commonStyle2?.Setters.ToList().ForEach((s) =>
            {
                stackPanelStyle.Setters.Add(s);
            });

            commonStyle2?.Triggers.ToList().ForEach((s) =>
            {
                stackPanelStyle.Triggers.Add(s);
            });


            SetSetter(stackPanelStyle, StackPanel.BackgroundProperty, GetBrush(settingInfo.GridHeaderBackground));

            resourceDirectory[Constant.StackPanelHeaderAppStyle] = stackPanelStyle;

            // TextBlock
            Style commonStyle3 = resourceDirectory[Constant.TextBlockHeaderAppStyle] as Style;
            Style textBlockStyle = new Style(typeof(TextBlock));

            commonStyle3?.Setters.ToList().ForEach((s) =>
            {
                textBlockStyle.Setters.Add(s);
            });

            commonStyle3?.Triggers.ToList().ForEach((s) =>
            {
                textBlockStyle.Triggers.Add(s);
            });


            SetSetter(textBlockStyle, TextBlock.ForegroundProperty, GetBrush(settingInfo.GridHeaderForeground));

            resourceDirectory[Constant.TextBlockHeaderAppStyle] = textBlockStyle;

            // Border
            Style commonStyle4 = resourceDirectory[Constant.BorderHeaderAppStyle] as Style;
            Style borderStyle = new Style(typeof(Border));

            commonStyle4?.Setters.ToList().ForEach((s) =>
            {
                borderStyle.Setters.Add(s);
            });

            commonStyle4?.Triggers.ToList().ForEach((s) =>
            {
                borderStyle.Triggers.Add(s);
            });


            SetSetter(borderStyle, Border.BorderBrushProperty, GetBrush(settingInfo.GridHeaderLineColor));

            resourceDirectory[Constant.BorderHeaderAppStyle] = borderStyle;

            // ReadOnly Background
            resourceDirectory[Constant.ReadOnlyBackground] = GetBrush(settingInfo.GridReadOnlyBackground);

            // Error TextBlock
            Style textBlockErrorStyle = new Style(typeof(TextBlock));

            textBlockErrorStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, GetBrush(settingInfo.ErrorCellForeground)));

            resourceDirectory[Constant.TextBlockErrorStyle] = textBlockErrorStyle;
        }

        /// <summary>
        /// Converts a colour string such as "#FF336699" or a named colour through BrushConverter.
        /// Null gives null; a string the converter cannot parse raises its exception here.
        /// </summary>
        public static Brush GetBrush(string color)
        {
            if (color == null)
            {
                return null;
            }
            else
            {
                var converter = new BrushConverter();
                var brush = converter.ConvertFromString(color);

                return brush as Brush;
            }
        }

        /// <summary>
        /// Replaces or adds the setter for prop. The match is by property name only, so a setter
        /// for another class's property of the same name (for example a Background) is replaced
        /// too. EventSetters are skipped by OfType, only the first match is removed, and the new
        /// setter goes to the end of the collection.
        /// </summary>
        public static void SetSetter(Style style, DependencyProperty prop, object newValue)
        {
            Setter targetSetter = style.Setters.OfType<Setter>().Where(s => s.Property.Name == prop.Name).FirstOrDefault();

            if (targetSetter != null)
            {
                style.Setters.Remove(targetSetter);
            }
            style.Setters.Add(new Setter(prop, newValue));
        }

        public static List<EventDefinition> CreateGeneralEventDefinitions(WindowManager wm)
        {
            List<EventDefinition> eds = new List<EventDefinition>();

            return eds;
        }

        /// <summary>
        /// Clamps to the optional bounds, then rounds. A clamped value returns the bound as is,
        /// without rounding. Example: 12.345 with max 10 gives 10; 1.25 with decimals 1 gives 1.3,
        /// because AwayFromZero is used. Null passes through unchanged.
        /// </summary>
        public static decimal? ValidateDecimal(decimal? value, decimal? min, decimal? max, int? decimals = null)
        {
            if (value == null)
            {
                return value;
            }

            // min is tested before max, so if min is above max, a value below min returns min.
            if (min != null && value < min)
            {
                return (decimal)min;
            }
            if (max != null && value > max)
            {
                return (decimal)max;
            }

            if (decimals != null)
            {
                return Math.Round((decimal)value, (int)decimals, MidpointRounding.AwayFromZero);
            }

            return value;
        }

        /// <summary>
        /// Integer counterpart of ValidateDecimal with the same order of checks: null passes
        /// through, then min, then max.
        /// </summary>
        public static int? ValidateInt(int? value, int? min, int? max)
        {
            if (value == null)
            {
                return value;
            }

            if (min != null && value < min)
            {
                return (int)min;
            }
            if (max != null && value > max)
            {
                return (int)max;
            }

            return value;
        }

        /// <summary>
        /// Trims value to at most cutByte bytes in the encoding from Constant.SjisEnc; the default
        /// limit is Byte.MaxValue, 255. Strings within the limit, and null, come back unchanged.
        /// </summary>
        public static string ValidateString(string value, int cutByte = Byte.MaxValue)
        {
            if (value == null)
            {
                return value;
            }

            byte[] bytes = Constant.SjisEnc.GetBytes(value);
            if (bytes.Length > cutByte)
            {
                // Decoding only the first cutByte bytes can end in half of a double-byte
                // character, which decodes to a character that differs from value at the same
                // index. That character is then dropped. Example: two double-byte characters (4
                // bytes) cut at 3 bytes keep the first character and drop the broken remainder,
                // giving one character.
                string cutValue = Constant.SjisEnc.GetString(bytes, 0, cutByte);
                //2byte文字切れ対応
                char lastOne = value[cutValue.Length - 1];
                // The empty check keeps the index on cutValue from going negative.
                if (cutValue != "" && lastOne != cutValue[cutValue.Length - 1])
                {
                    cutValue = cutValue.Substring(0, cutValue.Length - 1);
                }
                return cutValue;
            }

            return value;
        }

        //戻り値：true 値をセットしてもよい、false 値を空にしてはいけない
        public static bool CheckNullName(string name, string oldValue, string newValue, bool rowDeleteMessage = true)
        {
            if (!string.IsNullOrWhiteSpace(oldValue) && string.IsNullOrWhiteSpace(newValue))
            {
                string msg = string.Format("登録済みの{0}は空白にできません。", name);
                if (rowDeleteMessage)
                {
                    msg += Environment.NewLine + "削除する場合は行削除を行ってください。";
                }

                show(msg);
                return false;
            }
            else
            {
                return true;
            }

            // The box is shown from a local function, so the check itself needs no WPF to compile
            // (names copied into the page data pass through it).
            void show(string text) => MessageBox.Show(text, Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Before rows are shifted down by shiftCount, it checks the last shiftCount rows of column
        /// checkCol and refuses if any holds a value. Example: 20 rows and a shift of 3 check rows
        /// 19, 18 and 17. A null cell counts as empty, and a shift of 0 checks nothing and returns
        /// true.
        /// </summary>
        public static bool CheckDataRowShift(C1FlexGrid item, int shiftCount, int checkCol = 0)
        {
            for (int i = item.Rows.Count - 1; i >= item.Rows.Count - shiftCount; i--)
            {
                if ((item[i, checkCol] ?? "").ToString() != "")
                {
                    MessageBox.Show("データがある行をシートの外にシフトすることはできません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Like CheckDataRowShift, but it counts back from Constant.MaxRoomCount instead of the
        /// grid's row count and checks column 0 only.
        /// </summary>
        public static bool CheckDataRoomRowShift(C1FlexGrid item, int maxRow, int shiftCount)
        {
            for (int i = Constant.MaxRoomCount - 1; i >= Constant.MaxRoomCount - shiftCount; i--)
            {
                // Rows past the end of the grid are skipped, so a grid shorter than MaxRoomCount
                // only has its existing rows among the last shiftCount checked.
                if (i <= item.Rows.Count - 1)
                {
                    if ((item[i, 0] ?? "").ToString() != "")
                    {
                        MessageBox.Show("データがある行をシートの外にシフトすることはできません。", Constant.AppTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Cached variant of DrawWallImage. The key joins orientation and names, for example the
        /// orientation name, a space, then "a.bmp,b.bmp", so the same layers in a different order
        /// are drawn and cached separately.
        /// </summary>
        public static BitmapImage GetWallImage(List<string> bmpNames, OrientationType orientation)
        {
            string keyname = orientation.ToString() + " " + String.Join(",", bmpNames);
            if (!wallImages.ContainsKey(keyname))
            {
                var bmp = DrawWallImage(bmpNames, orientation);

                if (bmp == null)
                {
                    return null;
                }

                // Only a successful drawing is stored; a null result returns null and is not
                // cached.
                wallImages[keyname] = WPFGraphicsUtility.ToBitmapImage(bmp);
            }

            return wallImages[keyname];
        }

        /// <summary>
        /// Builds a labelled 150x150 preview each call without caching: the layered wall image is
        /// centred on white, with a label on each side naming what lies there.
        /// </summary>
        public static BitmapImage GetWallImage(List<string> bmpNames, OrientationType orientation, ComponentTypes type)
        {
            Bitmap image = new Bitmap(150, 150);

            // A 20-pixel strip is reserved on both sides across the layers, left and right for
            // OrientationType.縦 and top and bottom otherwise, so the labels do not cover the
            // picture.
            int ovHeight = 0;
            int ovWidth = 0;
            if (orientation == OrientationType.縦)
            {
                ovWidth = 20;
            }
            else
            {
                ovHeight = 20;
            }

            using (var g = Graphics.FromImage(image))
            {
                g.FillRectangle(System.Drawing.Brushes.White, g.VisibleClipBounds);

                var bmp = DrawWallImage(bmpNames, orientation);

                // An image larger than the free area is drawn squeezed into it, and a smaller one
                // keeps its size. Example: 縦 with layers 60 wide and 150 high gives rWidth
                // min(110, 60) = 60, rHeight 150, rx (150 - 60) / 2 = 45 and ry 0.
                int rWidth = Math.Min(image.Width - ovWidth * 2, bmp.Width);
                int rHeight = Math.Min(image.Height - ovHeight * 2, bmp.Height);
                int rx = (image.Width - rWidth) / 2;
                int ry = (image.Height - rHeight) / 2;

                g.DrawImage(bmp, rx, ry, rWidth, rHeight);

                string topText = "内";
                string bottomText = "内";

                // Both labels default to the same inner text; only the listed component types
                // change one side, and any other type keeps the defaults.
                switch (type)
                {
                    case ComponentTypes.外壁:
                    case ComponentTypes.屋根:
                        topText = "外";
                        break;
                    case ComponentTypes.ピロティ床:
                        bottomText = "外";
                        break;
                    case ComponentTypes.土間床:
                    case ComponentTypes.地中壁:
                        if (orientation == OrientationType.縦)
                        {
                            // In the vertical layout the two-character label is stacked one
                            // character per line.
                            bottomText = "土" + Environment.NewLine + "壌";
                        }
                        else
                        {
                            bottomText = "土壌";
                        }
                        break;
                }

                // The size is in points, the default unit for this Font constructor.
                Font font = new Font(System.Drawing.SystemFonts.CaptionFont.FontFamily, 12);
                System.Drawing.Brush brush = System.Drawing.Brushes.Black;
                Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);

                // For 縦, the top label sits at the left edge and the bottom one at the right, both
                // centred vertically; the 横 branch below moves them to the top and bottom edges,
                // centred horizontally.
                StringFormat sfTop = new StringFormat()
                {
                    Alignment = StringAlignment.Near,
                    LineAlignment = StringAlignment.Center
                };
                StringFormat sfBottom = new StringFormat()
                {
                    Alignment = StringAlignment.Far,
                    LineAlignment = StringAlignment.Center
                };

                if (orientation == OrientationType.横)
                {
                    sfTop = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Near
                    };
                    sfBottom = new StringFormat()
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Far
                    };
                }
                // 図を描く
                g.DrawString(topText, font, brush, rect, sfTop);
                g.DrawString(bottomText, font, brush, rect, sfBottom);
            }

            return WPFGraphicsUtility.ToBitmapImage(image);
        }

        /// <summary>
        /// Draws the layer bitmaps side by side into one strip. Neighbours share overlap columns,
        /// and for OrientationType.横 the strip is turned at the end. With no names it returns a
        /// 55x150 dashed outline instead.
        /// </summary>
        private static Bitmap DrawWallImage(List<string> bmpNames, OrientationType orientation, int overlap = 1)
        {
            Bitmap image;
            if (bmpNames != null && bmpNames.Count != 0)
            {
                List<Bitmap> bmps = new List<Bitmap>();
                var appFolder = System.IO.Path.Combine(Constant.AppPath, Constant.MaterialPicturesDirectory);
                foreach (var bmpName in bmpNames)
                {
                    //バグ取りのためNULLチェック多数追加
                    string picFileName = System.IO.Path.Combine(appFolder, Constant.DefaultWallImage);
                    if(bmpName != null)
                    {
                        if(File.Exists(System.IO.Path.Combine(appFolder, bmpName)))
                        {
                            picFileName = System.IO.Path.Combine(appFolder, bmpName);
                        }
                    }

                    if (File.Exists(picFileName))
                    {
                        bmps.Add(new Bitmap(picFileName));
                    }
                }

                // Total width subtracts the shared columns. Example: widths 20, 30 and 10 with
                // overlap 1 give 60 - 2 = 58; height is the tallest layer.
                int width = bmps.Sum(l => l.Width);
                if (bmps.Count > 1)
                {
                    width -= (bmps.Count - 1) * overlap;
                }

                int height = bmps.Max(l => l.Height);
                image = new Bitmap(width, height);

                using (var g = Graphics.FromImage(image))
                {
                    int startx = 0;
                    for (int i = 0; i < bmps.Count; i++)
                    {
                        // At each seam, the bytes read from the previous bitmap's right edge and
                        // the current one's left edge are compared pixel by pixel.
                        if (overlap > 0 && i != 0)
                        {
                            //２つの画像の境目の色で薄い方の色を使ったイメージになるようにする
                            int seamHeight = Math.Min(bmps[i - 1].Height, bmps[i].Height);
                            var bd1 = bmps[i - 1].LockBits(new Rectangle(bmps[i - 1].Width - overlap, 0, overlap, seamHeight), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            byte[] copyarr1 = new byte[overlap * seamHeight * 4];
                            System.Runtime.InteropServices.Marshal.Copy(bd1.Scan0, copyarr1, 0, copyarr1.Length);

                            var bd2 = bmps[i].LockBits(new Rectangle(0, 0, overlap, seamHeight), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            byte[] copyarr2 = new byte[overlap * seamHeight * 4];
                            System.Runtime.InteropServices.Marshal.Copy(bd2.Scan0, copyarr2, 0, copyarr2.Length);

                            // Four bytes per pixel in Format32bppArgb memory order: j is blue, j+1
                            // green, j+2 red, j+3 alpha. When the previous pixel's blue+green+red
                            // sum is smaller, its three colour bytes are copied over the current
                            // pixel's; alpha is kept.
                            for (int j = 0; j < copyarr1.Length; j = j + 4)
                            {
                                if (copyarr1[j + 2] + copyarr1[j + 1] + copyarr1[j] < copyarr2[j + 2] + copyarr2[j + 1] + copyarr2[j])
                                {
                                    copyarr2[j + 2] = copyarr1[j + 2];
                                    copyarr2[j + 1] = copyarr1[j + 1];
                                    copyarr2[j] = copyarr1[j];
                                }
                            }

                            System.Runtime.InteropServices.Marshal.Copy(copyarr2, 0, bd2.Scan0, copyarr2.Length);

                            // Both locks are released before drawing, because a locked bitmap
                            // cannot be drawn by Graphics.
                            bmps[i - 1].UnlockBits(bd1);
                            bmps[i].UnlockBits(bd2);
                        }

                        g.DrawImageUnscaledAndClipped(bmps[i], new Rectangle(startx, 0, bmps[i].Width, height));
                        // Advancing by width minus overlap puts the current image's first column
                        // over the previous image's last column, so the merged seam pixels are the
                        // ones shown.
                        startx += bmps[i].Width - overlap;
                    }
                }
            }
            else
            {
                int width = 55;
                int height = 150;
                image = new Bitmap(width, height);
                using (var g = Graphics.FromImage(image))
                {
                    System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black);
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    // width - 1 and height - 1 keep the right and bottom edges of the outline
                    // inside the bitmap.
                    g.DrawRectangle(pen, 0, 0, width - 1, height - 1);
                }
            }

            if (orientation == OrientationType.横)
            {
                // Rotate90FlipX swaps width and height, so layers that ran left to right now run
                // top to bottom.
                image.RotateFlip(RotateFlipType.Rotate90FlipX);
            }

            return image;
        }

        /// <summary>
        /// Returns a 16x16 icon for a material picture, or null when neither the named file nor the
        /// default exists. Blank or missing names fall back to Constant.DefaultWallImage.
        /// </summary>
        public static BitmapImage GetMaterialIcon(string fileName)
        {
            var appFolder = System.IO.Path.Combine(Constant.AppPath, Constant.MaterialPicturesDirectory);

            if (string.IsNullOrWhiteSpace(fileName))
            {
                fileName = Constant.DefaultWallImage;
            }
            else
            {
                //file名ファイルがフォルダにない場合はdefaultを承認する
                if (!File.Exists(System.IO.Path.Combine(appFolder, fileName)))
                {
                    fileName = Constant.DefaultWallImage;
                }
            }

            var path = System.IO.Path.Combine(appFolder, fileName);
            if (!File.Exists(path))
            {
                return null;
            }

            // The cache key is the resolved file name, so every missing name shares the default
            // image's entry.
            if (!materialIcons.ContainsKey(fileName))
            {
                // The callback is handed to WPFGraphicsUtility.FileToBitmapImage and scales
                // DecodePixelWidth by the source width over 34 in integer arithmetic. Example:
                // DecodePixelWidth 16 and a file 68 px wide give 16 * 68 / 34 = 32; the division
                // truncates.
                Action<BitmapImage> optimaze = (image) =>
                {
                    Bitmap bit = new Bitmap(path);
                    //16倍にすると16 → 34 になる。この違いは 16 → 16.0833333333333 みたいなずれが原因でした。。。
                    int reSize = 34;
                    image.DecodePixelWidth = image.DecodePixelWidth * bit.Width / reSize;
                    bit.Dispose();
                };

                // Stored under the resolved name on first request; later calls return the same
                // object.
                materialIcons[fileName] = WPFGraphicsUtility.FileToBitmapImage(path, 16, 16, optimaze);
            }
            return materialIcons[fileName];
        }

        /// <summary>
        /// Cached icon for a component type, keyed by its full URI. An unlisted type gives an empty
        /// path, and the Uri constructor throws on it.
        /// </summary>
        public static BitmapImage Get16x16Icon(ComponentTypes type)
        {
            string iconFullPath = GetStructureIconFullPath(type);
            if (!size16x16Icons.ContainsKey(iconFullPath))
            {
                size16x16Icons[iconFullPath] = new BitmapImage(new Uri(iconFullPath));
                // Freezing makes the image read-only, so the one cached instance can be shared by
                // any element and thread.
                size16x16Icons[iconFullPath].Freeze();
            }
            return size16x16Icons[iconFullPath];
        }

        /// <summary>
        /// Same cache as the component-type overload; a blank file name gives an empty path and the
        /// Uri constructor throws.
        /// </summary>
        public static BitmapImage Get16x16Icon(string fileName)
        {
            string iconFullPath = GetIconFullPath(fileName);
            if (!size16x16Icons.ContainsKey(iconFullPath))
            {
                size16x16Icons[iconFullPath] = new BitmapImage(new Uri(iconFullPath));
                size16x16Icons[iconFullPath].Freeze();
            }
            return size16x16Icons[iconFullPath];
        }

        /// <summary>
        /// Maps each listed component type to its 16x16 bitmap file name. Any other type returns an
        /// empty string, not a path.
        /// </summary>
        public static string GetStructureIconFullPath(ComponentTypes type)
        {
            string fileName = "";
            switch (type)
            {
                case ComponentTypes.窓ガラス:
                    fileName = "窓ガラス.bmp";
                    break;

                case ComponentTypes.外壁:
                    fileName = "外壁.bmp";
                    break;

                case ComponentTypes.屋根:
                    fileName = "屋根.bmp";
                    break;

                case ComponentTypes.ピロティ床:
                    fileName = "ピロティ床.bmp";
                    break;

                case ComponentTypes.内壁:
                    fileName = "内壁.bmp";
                    break;

                // The enum's underscore becomes a middle dot in the file name.
                case ComponentTypes.天井_床:
                    fileName = "天井・床.bmp";
                    break;

                case ComponentTypes.地中壁:
                    fileName = "地中壁.bmp";
                    break;

                case ComponentTypes.土間床:
                    fileName = "土間床.bmp";
                    break;

                default:
                    return "";

            }
            return GetIconFullPath(fileName);
        }

        /// <summary>
        /// Builds an absolute URI under the application base, for example AppUri +
        /// "/Presentation/Image/BmpIcon 16x16/外壁.bmp". Blank input returns an empty string.
        /// </summary>
        public static string GetIconFullPath(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return "";
            }
            return string.Format("{0}/Presentation/Image/BmpIcon 16x16/{1}",
                            Constant.AppUri.AbsoluteUri, fileName);
        }

        /// <summary>
        /// Null or an unlisted roof type returns an empty string. The seven listed types map to
        /// selection pictures 1 to 7 in the same order that GetInputWindowRoofImageFullPath uses
        /// for its input pictures.
        /// </summary>
        public static string GetSelectWindowRoofImageFullPath(WindowRoofType? type)
        {
            if (type == null)
            {
                return "";
            }
            string fileName = "";
            switch (type)
            {
                case WindowRoofType.ひさし_左袖壁_右袖壁:
                    fileName = "庇選択図1.png";
                    break;

                case WindowRoofType.ひさし_左袖壁:
                    fileName = "庇選択図2.png";
                    break;

                case WindowRoofType.ひさし_右袖壁:
                    fileName = "庇選択図3.png";
                    break;

                case WindowRoofType.ひさし:
                    fileName = "庇選択図4.png";
                    break;

                case WindowRoofType.左袖壁_右袖壁:
                    fileName = "庇選択図5.png";
                    break;

                case WindowRoofType.左袖壁:
                    fileName = "庇選択図6.png";
                    break;

                case WindowRoofType.右袖壁:
                    fileName = "庇選択図7.png";
                    break;

                default:
                    return "";
            }
            return string.Format("{0}/Presentation/Image/ひさし/選択図/{1}",
                            Constant.AppUri.AbsoluteUri, fileName);
        }

        /// <summary>
        /// Same type-to-number mapping as GetSelectWindowRoofImageFullPath, but it points at the
        /// .bmp input pictures in a separate folder.
        /// </summary>
        public static string GetInputWindowRoofImageFullPath(WindowRoofType? type)
        {
            if (type == null)
            {
                return "";
            }
            string fileName = "";
            switch (type)
            {
                case WindowRoofType.ひさし_左袖壁_右袖壁:
                    fileName = "庇入力図1.bmp";
                    break;

                case WindowRoofType.ひさし_左袖壁:
                    fileName = "庇入力図2.bmp";
                    break;

                case WindowRoofType.ひさし_右袖壁:
                    fileName = "庇入力図3.bmp";
                    break;

                case WindowRoofType.ひさし:
                    fileName = "庇入力図4.bmp";
                    break;

                case WindowRoofType.左袖壁_右袖壁:
                    fileName = "庇入力図5.bmp";
                    break;

                case WindowRoofType.左袖壁:
                    fileName = "庇入力図6.bmp";
                    break;

                case WindowRoofType.右袖壁:
                    fileName = "庇入力図7.bmp";
                    break;

                default:
                    return "";
            }
            return string.Format("{0}/Presentation/Image/ひさし/入力図/{1}",
                            Constant.AppUri.AbsoluteUri, fileName);
        }

        /// <summary>
        /// Only the three listed blind types have a picture; null or any other value returns an
        /// empty string.
        /// </summary>
        public static string GetGlassImageFullPath(BlindType? type)
        {
            if (type == null)
            {
                return "";
            }
            string fileName = "";
            switch (type)
            {
                case BlindType.なし:
                    fileName = "ガラス ブラインドなし.png";
                    break;

                case BlindType.明色:
                    fileName = "ガラス ブラインド明色.png";
                    break;

                case BlindType.中間色:
                    fileName = "ガラス ブラインド中間色.png";
                    break;

                default:
                    return "";
            }
            return string.Format("{0}/Presentation/Image/ガラス/{1}",
                            Constant.AppUri.AbsoluteUri, fileName);
        }

        /// <summary>
        /// Returns false for keys that type or edit text: digits and letters (D0 to Z form one
        /// range of the Key enum), keypad digits and operators (NumPad0 through Divide), the OEM
        /// punctuation ranges, and Back, Delete, Clear and F2. Navigation keys such as arrows, Tab
        /// and Enter, and other function keys, return true.
        /// </summary>
        public static bool IsAllowKey(KeyEventArgs e)
        {
            bool isAllowed = true;

            if (e.Key >= Key.D0 && e.Key <= Key.Z)
            {
                isAllowed = false;
            }
            else if (e.Key >= Key.NumPad0 && e.Key <= Key.Divide)
            {
                isAllowed = false;
            }
            else if (e.Key >= Key.OemSemicolon && e.Key <= Key.OemFinish ||
                e.Key >= Key.OemCopy && e.Key <= Key.OemClear)
            {
                isAllowed = false;
            }
            else if (e.Key == Key.Back ||
                e.Key == Key.Delete ||
                e.Key == Key.Clear ||
                e.Key == Key.F2)
            {
                isAllowed = false;
            }

            return isAllowed;
        }

        /// <summary>
        /// Returns where to place window so it opens at viewPoint inside the monitor that contains
        /// that point, resizing it when it fits neither below nor above. viewPoint is used in
        /// device pixels (it goes straight to the Screen APIs), and the result is in WPF units. Any
        /// exception is logged and gives (0, 0).
        /// </summary>
        public static Point GetWindowPoint(double rowHeight, System.Windows.Window window, System.Windows.Point viewPoint)
        {
            Point targetPoint;
            System.Windows.Media.CompositionTarget ct = null;
            try
            {
                // DPIの取得
                ct = PresentationSource.FromVisual(AppWindowManager.Get("").MainWindow).CompositionTarget;

                // モニター情報の取得
                System.Drawing.Rectangle monitorRect = System.Windows.Forms.Screen.GetBounds(new System.Drawing.Point((int)viewPoint.X, (int)viewPoint.Y));
                // The monitor rectangle keeps the full bounds' X and Y but takes its width and
                // height from the working area, which leaves out the taskbar.
                var rect = System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point((int)viewPoint.X, (int)viewPoint.Y));
                monitorRect.Height = rect.Height;
                rect = System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point((int)viewPoint.X, (int)viewPoint.Y));
                monitorRect.Width = rect.Width;

                var matrix = ct.TransformToDevice;

                // ウィンドウサイズの取得
                System.Windows.Point winSize = matrix.Transform(new Point(window.Width, window.Height));

                // 返却値オブジェクト生成
                System.Windows.Point retP = new Point(viewPoint.X, viewPoint.Y);

                // ウィンドウの境界線の幅の取得
                System.Drawing.Size frameBorderSize = System.Windows.Forms.SystemInformation.FrameBorderSize;

                // By default the resize border is on the right and bottom; it moves to the top
                // whenever the window is placed above the row.
                Thickness resizeBorderThickness = new Thickness(0, 0, frameBorderSize.Width, frameBorderSize.Height);

                // 下
                if (monitorRect.Y + monitorRect.Height < viewPoint.Y + winSize.Y)
                {
                    matrix = ct.TransformToDevice;
                    // 行の高さの取得 (多少の誤差は発生する)
                    var thickness = matrix.Transform(new System.Windows.Point(0d, rowHeight));
                    var rowHeight2 = thickness.Y;

                    // 上に出力可能な場合、上に出力する
                    if (retP.Y - (rowHeight2 + winSize.Y) >= 0)
                    {
                        // すでに登録されているポイントから、ウィンドウ分と１行分上に位置変更
                        retP.Y -= (rowHeight2 + winSize.Y);

                        resizeBorderThickness.Top = frameBorderSize.Height;
                        resizeBorderThickness.Bottom = 0;
                    }
                    // 上にも出力できない場合
                    else if (retP.Y - rowHeight2 > monitorRect.Y + monitorRect.Height - viewPoint.Y)
                    {
                        // その盤面で最下部のデバイスピクセルを取得
                        matrix = ct.TransformFromDevice;
                        var perfectWinHeight = matrix.Transform(new System.Windows.Point(0d, retP.Y - rowHeight2));
                        // ウィンドウの高さをモニターの限界まで広げる
                        window.Height = perfectWinHeight.Y;

                        // すでに登録されているポイントから、１行分上に位置変更
                        retP.Y -= (rowHeight2 + (retP.Y - rowHeight2));

                        resizeBorderThickness.Top = frameBorderSize.Height;
                        resizeBorderThickness.Bottom = 0;
                    }
                    else
                    {
                        // 左上の座標からモニターの最下部のデバイスピクセルを取得
                        matrix = ct.TransformFromDevice;
                        // Otherwise the window stays below and is shrunk to the height from
                        // viewPoint to the monitor bottom.
                        var perfectWinHeight = matrix.Transform(new System.Windows.Point(0d, (monitorRect.Y + monitorRect.Height) - viewPoint.Y));
                        // ウィンドウの高さをモニターの限界まで広げる
                        window.Height = perfectWinHeight.Y;
                    }
                }

                // 左 (Zero or より右側から利用：基本必要ない)
                if (viewPoint.X < monitorRect.X)
                {
                    retP.X = monitorRect.X;
                }

                // 右
                if (monitorRect.X + monitorRect.Width < viewPoint.X + winSize.X)
                {
                    retP.X = monitorRect.X + monitorRect.Width - winSize.X;
                }

                // A WindowChrome with no caption is applied on every successful call, putting
                // resize borders only on the sides chosen above.
                var chrome = new System.Windows.Shell.WindowChrome();
                chrome.ResizeBorderThickness = resizeBorderThickness;
                chrome.CaptionHeight = 0;

                System.Windows.Shell.WindowChrome.SetWindowChrome(window, chrome);

                // DPIを考慮してポイントを返す
                matrix = ct.TransformFromDevice;
                retP = matrix.Transform(retP);

                targetPoint = retP;
            }
            catch (Exception e)
            {
                // 何もしない感じで…
                ExceptionUtility.DebugException(e, "■■■Exception Infomation■■■\r\n");
                targetPoint = new Point(0, 0);
            }

            return targetPoint;
        }

        /// <summary>
        /// True when the selection covers every visible column, i.e. a whole row. Null, read-only
        /// grids and grids with no selected row give false.
        /// </summary>
        public static bool IsRowSelect(C1FlexGrid grid)
        {
            if (grid == null || grid.IsReadOnly || grid.Selection.Row < 0)
            {
                return false;
            }

            int cnt = 0;
            int colCnt = 0;
            // Hidden columns are left out of both counts. Example: 5 columns with column 0 hidden
            // and selection 1 to 4 give colCnt 4 and cnt 4, so true.
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                // 非表示の列を除外するため
                if (grid.Columns[i].IsVisible)
                {
                    colCnt++;
                    if (i >= grid.Selection.LeftColumn)
                    {
                        if (i <= grid.Selection.RightColumn)
                        {
                            cnt++;
                        }
                    }
                }
            }
            return cnt >= colCnt ? true : false;
        }

        /// <summary>
        /// Raises only a KeyDown for key through the input manager on the active presentation
        /// source, with timestamp 0; no KeyUp follows. With no keyboard device or active source,
        /// nothing happens.
        /// </summary>
        public static void SendKey(Key key)
        {
            if (Keyboard.PrimaryDevice != null && Keyboard.PrimaryDevice.ActiveSource != null)
            {
                // KeyDown
                var e1 = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, key)
                {
                    RoutedEvent = Keyboard.KeyDownEvent
                };
                InputManager.Current.ProcessInput(e1);
            }
        }

        /// <summary>
        /// Pushes the focused TextBox's text to its binding source only when it differs from the
        /// current source value, and then marks the document as changed.
        /// </summary>
        public static void TextUpdateSource()
        {
            //アプリケーション全体から、現在フォーカスがあたっているTextBoxを取得する。
            //TextBoxPropertyからの参照では、なぜか画面全体が更新されてしまため
            TextBox tb = System.Windows.Input.FocusManager.GetFocusedElement(AppWindowManager.Get("").MainWindow) as TextBox;
            if (tb != null)
            {
                string beforeText = null;
                string afterText = null;
                BindingExpression be = tb.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                {
                    // The source value is read through reflection at the binding's resolved source
                    // and property name, giving the model's own value rather than the text box's.
                    var beforeValueObj = ReflectionUtility.GetHierarchicalPropertyValue(be.ResolvedSource, be.ResolvedSourcePropertyName);
                    //数値文字列はStringOrEmptyから変換すると0に正規化されてしまう
                    if (beforeValueObj != null && beforeValueObj.GetType() != typeof(string))
                    {
                        beforeText = beforeValueObj.ToString();
                    }
                    else
                    {
                        beforeText = beforeValueObj as string;
                    }
                    // Empty and null count as equal on both sides. Example: source null and text
                    // "" give null and null, so no update; source 0 and text "0" give "0" and "0",
                    // so no update; source 5 and text "5.0" differ, so the source is updated.
                    if (String.IsNullOrEmpty(beforeText))
                    {
                        beforeText = null;
                    }
                    if (!String.IsNullOrEmpty(tb.Text))
                    {
                        afterText = tb.Text;
                    }


                    //変化あるときだけセットする
                    if (beforeText != afterText)
                    {
                        // The source is updated first and the changed flag set after, so the flag
                        // is raised only for a value that was pushed.
                        be.UpdateSource();
                        AppWindowManager.Get("").IsDocumentDataChanged = true;
                    }
                }
            }
        }

        //ファイル保存時に初期フォルダに移動させる
        //保存成功、キャンセル問わない
        public static string GetCurrentDocumentFolder()
        {
            // Falls back to Constant.AppPath when the stored folder is blank, does not exist, or
            // is not already a normalised full path. A relative setting such as "Docs" expands to
            // a different string under GetFullPath and so falls back.
            string currentFolder = BindManager.Get("").Settings.SettingInfo.CurrentDocumentFolder;
            if (String.IsNullOrWhiteSpace(currentFolder))
            {
                currentFolder = Constant.AppPath;
            }
            else if (!Directory.Exists(currentFolder))
            {
                currentFolder = Constant.AppPath;
            }
            //フォルダーのショートカットが対象だった場合のケア（ショートカットを開こうとする）
            else if (!Path.GetFullPath(currentFolder).Equals(currentFolder))
            {
                currentFolder = Constant.AppPath;
            }

            return currentFolder;
        }

        /// <summary>
        /// Walks up the visual tree, recursively, to the nearest T, counting current itself.
        /// Returns null at the root, for a null start, or on reaching an object that is not a
        /// Visual.
        /// </summary>
        public static T GetVisualParentControl<T>(DependencyObject current) where T : DependencyObject
        {
            T rootControl = current as T;
            if (rootControl == null && current != null)
            {
                Visual visual = current as Visual;
                if (visual != null)
                {
                    rootControl = GetVisualParentControl<T>(VisualTreeHelper.GetParent(visual));
                }
            }

            return rootControl;
        }

        /// <summary>
        /// The window layout that SaveToAppearanceInfo stored under the same key, or null.
        /// </summary>
        public static AppearanceInfo GetAppearanceInfo(System.Windows.Window target, string name = "")
        {
            if (target == null)
            {
                return null;
            }

            string keyName = target.GetType().FullName + name;

            if (BindManager.Get("").Settings.AppearanceInfo.ContainsKey(keyName))
            {
                return BindManager.Get("").Settings.AppearanceInfo[keyName];
            }

            return null;
        }

        /// <summary>
        /// True when the rectangle (screen pixels) overlaps the working area of any screen.
        /// </summary>
        public static bool IsOnScreen(System.Drawing.Rectangle rect)
        {
            return System.Windows.Forms.Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(rect));
        }

        /// <summary>
        /// All visual descendants of parent that are a T, depth first. None for a null parent.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                yield break;
            }

            // Pre-order depth first: each child is yielded before its own descendants. The child
            // count is read again each iteration, so the walk follows the tree as it is during
            // enumeration.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t)
                {
                    yield return t;
                }

                foreach (T descendant in FindVisualChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// The grids in parent named name, or, when that name belongs to another element (a
        /// container), the grids inside it. The logical tree, which XAML builds with the page, is
        /// searched besides the visual tree, so a page never shown (no visual tree yet) or a tab
        /// not selected is searched too.
        /// </summary>
        public static IEnumerable<C1FlexGrid> GetFlexGridControl(DependencyObject parent, string name)
        {
            // The matches are gathered into a list before anything is yielded. A grid that carries
            // the name is returned itself, without searching inside it.
            foreach (FrameworkElement element in findChildren<FrameworkElement>(parent).Where(x => x.Name == name).ToList())
            {
                if (element is C1FlexGrid grid)
                {
                    yield return grid;
                    continue;
                }

                foreach (C1FlexGrid inner in findChildren<C1FlexGrid>(element))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// The visual descendants of parent that are a T, then its logical descendants not among them.
        /// </summary>
        private static List<T> findChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            // Visual matches come first in visual order; logical descendants missing from that
            // list are appended, so an element reachable both ways appears once.
            var found = FindVisualChildren<T>(parent).ToList();
            parent.OperateLogicalChildren(x => { if (x is T t && !found.Contains(t)) found.Add(t); });
            return found;
        }
    }
}
