/*
 * Builds the cells, editors and headers of a C1 FlexGrid so that read-only state, numeric
 * formatting and a clickable search accessory follow settings that the caller supplies. Row and
 * cell read-only state comes from the IsReadOnlyRow and IsReadOnlyCell delegates and the KeyCols
 * set, and IsReadOnly combines them for both background painting and checkbox enabling. A format
 * string is taken from the column Tag, or from a non-empty RowFormat entry that overrides it, and
 * getColFormat parses it into key/value pairs. Those pairs drive editor behaviors (length, digit
 * and range limits) and the display bindings (N or F string formats). Columns registered in
 * SearchCols get a small triangle that selects the cell and calls the registered callback.
 * TargetGrid must be set before such a click, because the handler uses it instead of the sender's
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Presentation.Behavior;
using System.Windows.Interactivity;
using System.Reflection;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content {
	public class C1FlexGridCellFactry : CellFactory {
		/// <summary>
		/// Grid used by the search-click handler for commit, selection and focus; IsReadOnly is
		/// called with it from that handler.
		/// </summary>
		public C1FlexGrid TargetGrid;
		public bool IsDispRowNumber;
		public Brush ReadOnlyBackground;
		/// <summary>
		/// Called as (row, 0) to set whole-row read-only state; a null delegate leaves
		/// Row.IsReadOnly untouched.
		/// </summary>
		public Func<int, int, bool> IsReadOnlyRow;
		/// <summary>
		/// Called as (row, column) only for non-key columns of ordinary rows whose column and row
		/// flags are both false; null means editable.
		/// </summary>
		public Func<int, int, bool> IsReadOnlyCell;

		public override FrameworkElement CreateCellEditor(C1FlexGrid grid, CellType cellType, CellRange rng) {
			var result = base.CreateCellEditor(grid, cellType, rng);
			// setCellEditorSetting itself returns early for multi-cell ranges, so only single-cell
			// editors are changed even when cellType is Cell.
			if (cellType == CellType.Cell || rng.IsSingleCell) {
				// セルエディタ生成時にも実行する。
				// CreateCell時に設定すると、Enter入力のMoveCurrentToNext時の再度編集を行うので
				// その場合に、設定がリセットされてしまう。
				this.setCellEditorSetting(grid, rng, result);
			}
			return result;
		}

		public override void CreateColumnHeaderContent(C1FlexGrid grid, Border bdr, CellRange rng) {
			base.CreateColumnHeaderContent(grid, bdr, rng);
			// Base content may not be a TextBlock; when it is, BlockLineHeight makes every wrapped
			// header line exactly 14 units high.
			var tbk = bdr.Child as TextBlock;
			if (tbk != null) {
				tbk.LineHeight = 14;
				tbk.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
			}
		}

		public override void CreateRowHeaderContent(C1FlexGrid grid, Border bdr, CellRange range) {
			var row = grid.Rows[range.Row];
			// The new-row template keeps the base header and is never numbered.
			if (row is NewRowTemplate) {
				base.CreateRowHeaderContent(grid, bdr, range);
				return;
			}
			if (this.IsDispRowNumber) {
				var tbk = new TextBlock();
				tbk.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
				tbk.VerticalAlignment = System.Windows.VerticalAlignment.Center;
				// Numbers are 1-based: grid row index 0 shows "1".
				tbk.Text = string.Format("{0}", range.Row + 1);
				bdr.Child = tbk;
			}
			else {
				base.CreateRowHeaderContent(grid, bdr, range);
			}
		}

		public override FrameworkElement CreateCell(C1FlexGrid grid, CellType cellType, CellRange rng) {
			// Row read-only state is set whenever a cell of the row is built, so IsReadOnly sees
			// it even when column 0 is scrolled out of view or hidden. The row is always
			// evaluated for column 0.
			if (cellType == CellType.Cell && this.IsReadOnlyRow != null) {
				grid.Rows[rng.Row].IsReadOnly = this.IsReadOnlyRow(rng.Row, 0);
			}
			var result = base.CreateCell(grid, cellType, rng);
			if (cellType == CellType.Cell && rng.IsSingleCell) {
				this.setCellSetting(grid, rng, result);
			}
			return result;
		}

		public override void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange rng, Border bdr) {
			// A disabled grid keeps its base styling, so read-only cells are not painted while it
			// is disabled.
			if (!grid.IsEnabled) {
				return;
			}
			if(cellType != CellType.Cell) {
				return;
			}
			// The background is replaced only when a brush was configured; otherwise read-only
			// cells look like the others.
			if(this.IsReadOnly(grid, rng) && ReadOnlyBackground != null) {
				bdr.Background = ReadOnlyBackground;
			}
		}

		private void bdrSearch_MouseDown(object sender, MouseButtonEventArgs e) {
			var border = sender as Border;
			if (border == null) {
				return;
			}
			// Tag holds the CellRange stored when the accessory was built or retagged in
			// setCellSetting.
			var rng = border.Tag as CellRange?;
			if (!rng.HasValue) {
				return;
			}
			if (this.IsReadOnly(this.TargetGrid, rng.Value)) {
				return;
			}
			// DataGridの現在の左下の座標
			// ※Borderをクリックした時のセルのCustomX、CustomYを基準
			var paramPoint = AlriDex.WPF.WPFUtility.GetLeftUnderPoint(((FrameworkElement)((FrameworkElement)e.OriginalSource).Parent).Parent as UIElement);

			// Gridのイベントの場合、コードで編集中の場合は、まずコミットしないと
			// うまく動かない。
			if ((this.TargetGrid.CollectionView as System.ComponentModel.IEditableCollectionView).IsEditingItem) {
				// An item still in edit is committed before the selection moves and the callback
				// runs.
				this.TargetGrid.FinishEditing();
			}
			this.TargetGrid.Selection = rng.Value;
			this.TargetGrid.Focus();
			// Marking the event handled keeps the grid from processing this click further.
			e.Handled = true;
			// The callback is looked up by column index and gets row, column and the screen point
			// computed above.
			this.SearchCols[rng.Value.Column](rng.Value.Row, rng.Value.Column, paramPoint);
		}

		private void bdrSearch_MouseEnter(object sender, MouseEventArgs e) {
			var border = sender as Border;
			if (border == null || border.Child == null) {
				return;
			}
			border.Child.Opacity = 1;
		}

		private void bdrSearch_MouseLeave(object sender, MouseEventArgs e) {
			var border = sender as Border;
			if (border == null || border.Child == null) {
				return;
			}
			// 0.3 matches the opacity given to the triangle when it is created, so leaving
			// restores the idle look.
			border.Child.Opacity = 0.3;
		}

		/// <summary>
		/// Only the keys are consulted: a listed column skips the new-row and IsReadOnlyCell checks
		/// in IsReadOnly.
		/// </summary>
		public Dictionary<int, string> KeyCols = new Dictionary<int, string>();
		/// <summary>
		/// Column index to callback; a column listed here gets the search accessory and is exempt
		/// from the Cut/Delete blocking in editors.
		/// </summary>
		public Dictionary<int, Action<int, int, System.Windows.Point>> SearchCols = new Dictionary<int, Action<int, int, Point>>();
		public List<int> EnterNoSearchCols = new List<int>();

		public List<string> RowHeaderBinding {
			get;
			set;
		} = new List<string>();

		/// <summary>
		/// Indexed by grid row; rows at or beyond Count, or with a null or empty entry, fall back
		/// to the column Tag.
		/// </summary>
		public List<string> RowFormat {
			get;
			set;
		} = new List<string>();
		
		/// <summary>
		/// Checks in order: column or row flag means read-only; a key column is otherwise editable;
		/// a new-row template cell is read-only; else IsReadOnlyCell decides. Example: a key column
		/// on the new-row template returns false.
		/// </summary>
		public bool IsReadOnly(C1FlexGrid grid, CellRange rng) {
			var result = false;
			var col = grid.Columns[rng.Column];
			var row = grid.Rows[rng.Row];
			if (col.IsReadOnly || row.IsReadOnly) {
				// ※列、行単位の場合、その行全てが読み取り専用の場合ということで、
				// 背景もその設定でいいのだが・・・
				// ↑特に処理必要ないので、IsReadOnly = trueのままいく。
				result = true;
			}
			else if (!this.KeyCols.ContainsKey(col.Index)) {
				// Keyなら、変更できない判定しない。（事前に判定しちゃってる）
				if (row is NewRowTemplate) {
					result = true;
				}
				else if (this.IsReadOnlyCell != null) {
					result = this.IsReadOnlyCell(rng.Row, rng.Column);
				}
			}
			return result;
		}

		/// <summary>
		/// CellEditor設定を行う
		/// </summary>
		/// <param name="grid"></param>
		/// <param name="rng"></param>
		private void setCellEditorSetting(C1FlexGrid grid, CellRange rng, FrameworkElement cellEditor) {
			if (grid == null || !rng.IsSingleCell) {
				return;
			}
			if (!(cellEditor is Border)) {
				return;
			}
			UIElement child = cellEditor;
			// Borderを何段アタッチしているか分からないので、一番奥のコントロールと特定する
			while (child is Border) {
				child = ((Border)child).Child;
			}
			var txt = child as TextBox;
			if (txt == null) {
				return;
			}

			// ValueConverterを使用している場合は、値を不正化するターゲットへの入力を禁止する。
			// 形式変換の対象は、数値や日付型になる事がほとんどだろうから・・・
			if (string.IsNullOrWhiteSpace(grid.Columns[rng.Column].Format) && grid.Columns[rng.Column].ValueConverter != null) {
				if (!SearchCols.ContainsKey(rng.Column)) {
					var cbCut = new CommandBinding(ApplicationCommands.Cut
					, this.cutCmdExecuted, this.cutCmdCanExecute);
					var cbDel = new CommandBinding(ApplicationCommands.Delete
					, this.delCmdExecuted, this.delCmdCanExecute);

					var commands = new List<CommandBinding>();
					commands.Add(cbCut);
					commands.Add(cbDel);
					PresentationUtility.SetCommand(child, commands);
				}
			}
			UIElementBehavior.SetEnterCommand(txt, false);
			//文字列長、数値範囲制限、数値セパレータ設定
			string formatSource = grid.Columns[rng.Column]?.Tag?.ToString();
			if(formatSource == null) {
				formatSource = "";
			}
			// Example: with three RowFormat entries, row 5 uses the column Tag, while row 1 uses
			// RowFormat[1] if it is non-empty.
			if(RowFormat.Count > rng.Row) {
				var rowFormat = RowFormat[rng.Row] ?? "";
				if (rowFormat != "") {
					formatSource = RowFormat[rng.Row];
				}
			}
			if (formatSource != "") {
				var dic = this.getColFormat(formatSource);
				// Byte wins over Int when both are present; the parsed values must be valid
				// numbers, or int.Parse and decimal.Parse throw.
				if (dic.ContainsKey("Byte")) {
					txt.MaxLength = int.Parse(dic["Byte"]);
					Interaction.GetBehaviors(txt).Add(new StringBehavior());
				}
				else if (dic.ContainsKey("Int")) {
					var behaviors = Interaction.GetBehaviors(txt);
					var nb = new NumericBehavior();
					// Example: "Int=5,Dec=2,Min=0" gives IntegerMaxLength 5, DecimalMaxLength 2
					// and MinValue 0, with no maximum.
					nb.IntegerMaxLength = int.Parse(dic["Int"]);
					if (dic.ContainsKey("Dec")) {
						nb.DecimalMaxLength = int.Parse(dic["Dec"]);
					}
					if (dic.ContainsKey("Min")) {
						nb.MinValue = decimal.Parse(dic["Min"]);
					}
					if (dic.ContainsKey("Max")) {
						nb.MaxValue = decimal.Parse(dic["Max"]);
					}
					behaviors.Add(nb);
				}
			}

			// ※ここで、Bindingの設定も合わせて行っているが、ビューモデル側で
			//   判定すれば、余り意味がないかも
			// 明細コントロールのバインディングを取得する
			this.setBindingDecimalFormat(txt);
		}
		/// <summary>
		/// Bindingの使用状況に応じて小数点のグループ化の有無と小数点を指定
		/// </summary>
		/// <param name="txt"></param>
		private void setBindingDecimalFormat(TextBox txt) {
			var behaviors = Interaction.GetBehaviors(txt);
			if (behaviors == null || behaviors.Count <= 0) {
				return;
			}

			// Only the last behavior is inspected; a NumericBehavior earlier in the list is
			// ignored.
			var nb = behaviors[behaviors.Count - 1] as NumericBehavior;
			if (nb == null) {
				// ここに来るのは、数値Behavior逹がAttachされて以外な場合の
				// みであるから、処理を抜ける。
				return;
			}
			var binding = txt.GetBindingExpression(TextBox.TextProperty);
			if (binding == null) {
				return;
			}
			if(binding.ResolvedSourcePropertyName == null) {
				// FReltects使用時は物理的になかったり名前引けなかったりするから。
				return;
			}
			var property = binding.ResolvedSource.GetType().GetProperty(binding.ResolvedSourcePropertyName);
			// The new binding copies only the path, Mode, NotifyOnSourceUpdated and
			// TargetNullValue from the original, and other settings on the old binding are not
			// carried over.
			var newBinding = new Binding(binding.ResolvedSourcePropertyName);
			newBinding.Mode = binding.ParentBinding.Mode;
			newBinding.NotifyOnSourceUpdated = binding.ParentBinding.NotifyOnSourceUpdated;
			newBinding.TargetNullValue = binding.ParentBinding.TargetNullValue;
			// int properties get no format. Others use N with DecimalMaxLength, so 2 gives
			// "{0:N2}" and 1234.5 displays with two decimals and group separators. With 0 the
			// format is "{0:N0}".
			if (property.PropertyType != typeof(int)) {
				if (nb.DecimalMaxLength > 0) {
					newBinding.StringFormat = "{0:N" + nb.DecimalMaxLength.ToString() + "}";
				}
				else {
					newBinding.StringFormat = "{0:N0}";
				}
			}
			txt.SetBinding(TextBox.TextProperty, newBinding);
		}

		private void setCellSetting(C1FlexGrid grid, CellRange rng, FrameworkElement cellControl) {
			if (grid == null || !rng.IsSingleCell) {
				return;
			}
			if (!(cellControl is Border)) {
				return;
			}
			if (this.SearchCols.ContainsKey(rng.Column)) {
				// Draws a 7-wide, 4-high downward triangle as the search accessory.
				var rec = new Polygon();
				// polygonはオシャです・・・
				var points = new PointCollection();
				points.Add(new Point(0, 0));
				points.Add(new Point(7, 0));
				points.Add(new Point((7 / 2.0), 4));
				rec.Name = "polSearch";
				rec.Points = new PointCollection(points);
				rec.Fill = System.Windows.Media.Brushes.Black;
				rec.Opacity = 0.3;
				rec.Margin = new Thickness(4, 0, 4, 0);
				rec.VerticalAlignment = System.Windows.VerticalAlignment.Center;
				var bdr = new Border();
				bdr.Name = "bdrSearch";
				bdr.Child = rec;
				bdr.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
				bdr.Background = System.Windows.Media.Brushes.Transparent;
				bdr.Tag = rng;
				bdr.MouseEnter += this.bdrSearch_MouseEnter;
				bdr.MouseLeave += this.bdrSearch_MouseLeave;
				bdr.MouseDown += this.bdrSearch_MouseDown;
				// コンテンツ直下のコントロールに併せて、アクセサリーを配置する
				if (((Decorator)cellControl).Child is Grid) {
					// Gridの場合は、既存の列の末尾にアクセサリ用のBorderが存在するかいなかの判定をし
					// 存在する場合は、新規の列の追加を行わない。
					// 存在しない場合は、Borderを作成し、列の追加を行う
					// Borderの作成でなく、rec(Polygon)の追加で対応できる様に
					// 見えるが、後々Borderへの依存度を上げそうだよね
					var cntGrid = ((Decorator)cellControl).Child as Grid;
					// If the content Grid already ends with a Border, that Border is retagged with
					// this range and the new one is dropped, so no second accessory column is
					// added.
					if (cntGrid.Children.Count > 0 && cntGrid.Children[(cntGrid.Children.Count - 1)] is Border) {
						((Border)(cntGrid.Children[(cntGrid.Children.Count - 1)])).Tag = bdr.Tag;
					}
					else {
						cntGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = System.Windows.GridLength.Auto });
						bdr.SetValue(Grid.ColumnProperty, cntGrid.ColumnDefinitions.Count - 1);
						cntGrid.Children.Add(bdr);
					}
				}
				else if (((Decorator)cellControl).Child is TextBlock) {
					// 数値項目は、セルコントロールにTextProperty(Bind)、Alignment、TextAlignmentの設定、
					// TextBlockコンテンツの場合は元のバインディングを保持しながらアクセサリのBorder
					// 分のスペースを空ける為に、GridにTextBlockとアクセサリ用Borderを格納する
					var grd = new Grid();
					grd.ColumnDefinitions.Add(new ColumnDefinition() { Width = new System.Windows.GridLength(1, GridUnitType.Star) });
					grd.ColumnDefinitions.Add(new ColumnDefinition() { Width = System.Windows.GridLength.Auto });
					var tbk = new TextBlock();
					var oldTbk = ((Decorator)cellControl).Child as TextBlock;
					// ※HorizontalAlighnmentは、基本はHorizontalAlignment.Leftだが
					//  数値項目の場合は、HorizontalAlignment.Rightを設定されるので・・・・
					tbk.Margin = new Thickness(4, 0, 0, 0);
					tbk.HorizontalAlignment = oldTbk.HorizontalAlignment;
					tbk.VerticalAlignment = oldTbk.VerticalAlignment;
					tbk.TextAlignment = oldTbk.TextAlignment;
					var oldBinding = oldTbk.GetBindingExpression(TextBlock.TextProperty);
					if (oldBinding != null) {
						tbk.SetBinding(TextBlock.TextProperty, oldBinding.ParentBinding);
						// The copied binding is reformatted here, because the TextBlock check at
						// the end of this method no longer finds a TextBlock in this case.
						this.setTextBlockBinding(grid, rng, tbk, oldBinding);
					}
					// 列位置を設定、追加先を１列目に変更
					tbk.SetValue(Grid.ColumnProperty, 0);
					grd.Children.Add(tbk);
					bdr.SetValue(Grid.ColumnProperty, 1);
					grd.Children.Add(bdr);
					((Decorator)cellControl).Child = grd;
					((Border)((Decorator)cellControl)).Padding = new Thickness(0);
				}
			}

			// Checkboxes are enabled or disabled according to IsReadOnly rather than relying on
			// the editor.
			if (((Decorator)cellControl).Child is CheckBox) {
				(((Decorator)cellControl).Child as CheckBox).IsEnabled = !this.IsReadOnly(grid, rng);
			}

			var cellControlTextBlock = ((Border)cellControl).Child as TextBlock;
			if (cellControlTextBlock != null) {
				setTextBlockBinding(grid, rng, cellControlTextBlock);
			}
		}

		/// <summary>
		/// Rebinds only when the format has Int or Dec; the precision is Dec, or 0 when only Int is
		/// given. A Comma key with an empty value ("Comma=") switches from N to F format.
		/// </summary>
		private void setTextBlockBinding(C1FlexGrid grid, CellRange rng, TextBlock tbk, BindingExpression tbkBinding = null) {
			if (grid == null || !rng.IsSingleCell) {
				return;
			}
			if (tbk == null) {
				return;
			}
			int? decimalPrecision = null;
			string formatSource = grid.Columns[rng.Column]?.Tag?.ToString();
			if(formatSource == null) {
				formatSource = "";
			}
			if(RowFormat.Count > rng.Row) {
				var rowFormat = RowFormat[rng.Row] ?? "";
				if (rowFormat != "") {
					formatSource = RowFormat[rng.Row];
				}
			}
			var useComma = true;
			if (formatSource != "") {
				var dic = this.getColFormat(formatSource);
				if (dic.ContainsKey("Int") || dic.ContainsKey("Dec")) {
					if (dic.ContainsKey("Dec")) {
						decimalPrecision = int.Parse(dic["Dec"]);
					}
					else {
						decimalPrecision = 0;
					}
					if (dic.ContainsKey("Comma") && dic["Comma"].Length == 0) {
						useComma = false;
					}
				}
			}
			if (tbkBinding == null) {
				tbkBinding = tbk.GetBindingExpression(TextBlock.TextProperty);
			}
			// Without a resolvable source property name the binding cannot be rebuilt, so the text
			// is left as it is.
			if (tbkBinding == null || tbkBinding.ResolvedSourcePropertyName == null) {
				return;
			}
			var property = tbkBinding.ResolvedSource.GetType().GetProperty(tbkBinding.ResolvedSourcePropertyName);
			if (decimalPrecision.HasValue) {
				var newBinding = new Binding(tbkBinding.ResolvedSourcePropertyName);
				newBinding.Mode = tbkBinding.ParentBinding.Mode;
				newBinding.NotifyOnSourceUpdated = tbkBinding.ParentBinding.NotifyOnSourceUpdated;
				// Formatted numbers are right-aligned even for int properties, which get no string
				// format.
				tbk.TextAlignment = TextAlignment.Right;
				if (property.PropertyType != typeof(int)) {
					if (useComma) {
						newBinding.StringFormat = "{0:N" + decimalPrecision.ToString() + "}";
					}
					else {
						// Without commas the format becomes "{0:F2}"-style, for Dec=2, rather than
						// "N2".
						newBinding.StringFormat = "{0:F" + decimalPrecision.ToString() + "}";
					}
				}
				if (property.PropertyType == typeof(string)) {
					// String-typed sources get StringDecimalConverter in addition to the format.
					newBinding.Converter = new Presentation.ValueConverter.StringDecimalConverter();
				}
				tbk.SetBinding(TextBlock.TextProperty, newBinding);
			}
		}

		/// <summary>
		/// 型の設定解析
		/// </summary>
		/// <param name="formatSource"></param>
		/// <returns></returns>
		private Dictionary<string, string> getColFormat(string formatSource) {
			// Spaces are removed first: "Int = 5, Dec = 2" gives {Int:"5", Dec:"2"} and "Comma="
			// gives {Comma:""}. Each part must contain '=', and a repeated key makes ToDictionary
			// throw.
			var source = (formatSource ?? "").Replace(" ", "");
			if (source == "") {
				return new Dictionary<string, string>();
			}
			else {
				var dic = source.Split(',').Select(part => part.Split('='))
							.ToDictionary(split => split[0], split => split[1]);
				return dic;
			}
		}

		#region Excelとの親和性のない各種コマンド
		/// <summary>
		/// カットコマンド
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cutCmdCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			// Reporting CanExecute false and marking the event handled disables the command on the
			// editor, so the empty Executed handlers never do anything.
			e.CanExecute = false;
			e.Handled = true;
		}
		private void cutCmdExecuted(object target, ExecutedRoutedEventArgs e) {
			// 特に挙動を書かなくても、Copyの挙動しかとらないはず・・・
		}

		/// <summary>
		/// 削除コマンド
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void delCmdCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = false;
			e.Handled = true;
		}
		private void delCmdExecuted(object target, ExecutedRoutedEventArgs e) {

		}
		#endregion
	}
}
