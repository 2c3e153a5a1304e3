/*
 * Defines a column whose cells are built from DataTemplates and which is editable only when an
 * editing template is set. The edit steps call back to the PreparingCell, CancelingCell and
 * EndingCell events, with TextBox handling done in between. Cell values are read through
 * GettingCellValue when a handler exists. Otherwise, a TextBlock's Text binding path is followed
 * on the row item. Values are written only through SettingCellValue, and filtering uses a text
 * filter styled from the grid's brushes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace C1.WPF.DataGrid
{
	public class DataGridTemplateColumn : DataGridColumn
	{
		#region Properties

		public DataTemplate CellTemplate { get; set; }

		public DataTemplate CellEditingTemplate { get; set; }
		#endregion

		#region EventHandle

		public event PreparingCellEditEventHandler PreparingCell;

		public event CancellingCellEditEventHandler CancelingCell;

		public event EndingCellEditEventHandler EndingCell;

		public event EventHandler<DataGridGettingCellValueEventArgs> GettingCellValue;

		public event EventHandler<DataGridSettingCellValueEventArgs> SettingCellValue;
		#endregion

		#region Override
		/// <summary>
		/// Must stay in step with GetCellEditingContent, which throws when CellEditingTemplate is
		/// null.
		/// </summary>
		public override bool IsEditable {
			get {
				return CellEditingTemplate != null;
			}
			
		}

		/// <summary>
		/// The template itself is the key, so content is reused only between cells built from the
		/// same template; with no template, all cells share the null key and get a plain
		/// ContentControl.
		/// </summary>
		public override object GetCellContentRecyclingKey(DataGridRow row)
		{
			return CellTemplate;
		}


		public override FrameworkElement CreateCellContent(DataGridRow row)
		{
			if (CellTemplate != null)
			{
				// Yields null if the template's root is not a FrameworkElement.
				var editingElement = CellTemplate.LoadContent() as FrameworkElement;
				return editingElement;
			}
			return new ContentControl();
		}

		public override FrameworkElement GetCellEditingContent(DataGridRow row)
		{
			if (CellEditingTemplate == null)
			{
				throw new NotImplementedException();
			}
			return CellEditingTemplate.LoadContent() as FrameworkElement;
		}

		public override object PrepareCellForEdit(FrameworkElement editingElement)
		{
			if (PreparingCell != null)
			{
				// With several handlers attached, only the last one's return value comes back;
				// with none, the result is null.
				return PreparingCell(editingElement);
			}
			return null;
		}

		public override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
		{
			if (CancelingCell != null)
			{
				CancelingCell(editingElement, uneditedValue);
			}
		}

		public override bool BeginEdit(FrameworkElement editingElement, RoutedEventArgs routedEventArgs)
		{
			// Only the first TextBox found is seeded, with the key or text input that started the
			// edit.
			var textbox = editingElement.GetChildren<TextBox>().FirstOrDefault();

			if (textbox != null)
			{
				if (routedEventArgs is KeyEventArgs)
				{
					string keyString = KeyboardUtil.GetKeyString(routedEventArgs as KeyEventArgs);
					if (keyString != null)
					{
						textbox.SetValue(TextBox.TextProperty, keyString);
						// Places the caret after the first character, so typing continues after
						// the key that started editing.
						textbox.Select(1, 0);
					}
				}
				if (routedEventArgs is TextCompositionEventArgs)
				{
					// Text input replaces the whole text and puts the caret at the end.
					textbox.Text = (routedEventArgs as TextCompositionEventArgs).Text;
					textbox.Select(textbox.Text.Length, 0);
				}
			}

			// Always reports that editing started, whether or not a TextBox was found.
			return true;
		}

		public override void EndEdit(FrameworkElement editingElement)
		{
			if (editingElement != null)
			{
				// Pushes every TextBox's Text binding to its source now, so edits are committed
				// before EndingCell runs even when the binding would otherwise wait.
				var textboxes = editingElement.GetChildren<TextBox>();
				foreach (var textbox in textboxes)
				{
					var textExpression = textbox.GetBindingExpression(TextBox.TextProperty);
					if (textExpression != null)
					{
						textExpression.UpdateSource();
					}
				}
			}
			// Raised even when editingElement is null.
			if (EndingCell != null)
			{
				EndingCell(editingElement);
			}
		}

		public override string GetCellText(DataGridRow row)
		{
			var value = GetCellValue(row);
			if(value != null)
			{
				return value.ToString();
			}
			// A null value yields an empty string rather than null.
			return "";
		}

		public override object GetCellValue(DataGridRow row)
		{
			DataGridGettingCellValueEventArgs args;
			// A handler, when present, fully decides the value, and the template is never loaded.
			if (GettingCellValue != null)
			{
				args = new DataGridGettingCellValueEventArgs(row);
				GettingCellValue(this, args);
				return args.Value;
			}
			// A fresh element is created only to inspect its binding; it is bound and then
			// unbound, and is not shown.
			var content = CreateCellContent(row);

			if (content is TextBlock)
			{
				string result = string.Empty;
				BindCellContent(content, row);

				// Reads the property named by the TextBlock's Text binding path straight from the
				// data item; a TextBlock with no such binding yields an empty string.
				var valueExpression = content.GetBindingExpression(TextBlock.TextProperty);
				if (valueExpression != null)
				{
					var value = row.DataItem.GetPropertyValue<object>(valueExpression.ParentBinding.Path.Path);
					if (value != null)
					{
						result = value.ToString();
					}
				}
				UnbindCellContent(content, row);
				return result;
			}
			else 
			{
				// For any non-TextBlock content, the whole data item is the value.
				return row.DataItem;
			}

		}

		public override void SetCellValue(DataGridRow row, object value)
		{


			// Without a handler, setting a value does nothing.
			if (SettingCellValue != null)
			{
				DataGridSettingCellValueEventArgs args = new DataGridSettingCellValueEventArgs(row, value);
				SettingCellValue(this, args);
			}

		}

		public override IDataGridFilter GetFilter()
		{
			var dataGridFilter = new DataGridFilter();
			var textInput = new DataGridTextFilter();
			textInput.SetBinding(Control.BackgroundProperty, DataGrid, dg => dg.HeaderBackground);
			textInput.SetBinding(Control.ForegroundProperty, DataGrid, dg => dg.HeaderForeground);
			textInput.SetBinding(Control.BorderBrushProperty, DataGrid, dg => dg.BorderBrush);
			textInput.SetBinding(DataGridTextFilter.MouseOverBrushProperty, DataGrid, dg => dg.MouseOverBrush);
			textInput.SetBinding(DataGridTextFilter.PressedBrushProperty, DataGrid, dg => dg.PressedBrush);
			textInput.SetBinding(DataGridTextFilter.SelectedBackgroundProperty, DataGrid, dg => dg.SelectedBackground);
			textInput.SetBinding(DataGridTextFilter.FocusBrushProperty, DataGrid, dg => dg.SelectedBackground);
			// A transparent row background would leave the input area see-through, so white is
			// used in its place.
			textInput.SetBinding(DataGridTextFilter.InputBackgroundProperty, DataGrid, dg => dg.RowBackground, new FuncValueConverter(i => UIElementExtensions.IsTransparentBrush((Brush)i) ? (object)Brushes.White : i));
			textInput.SetBinding(DataGridTextFilter.InputForegroundProperty, DataGrid, dg => dg.RowForeground);
			dataGridFilter.InnerControl = textInput;

			return dataGridFilter;

		}
		#endregion
	}
}
