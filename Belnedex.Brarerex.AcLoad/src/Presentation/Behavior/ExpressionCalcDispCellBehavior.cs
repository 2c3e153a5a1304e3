/*
 * Marks a TextBlock cell red when its text, read as a calculation, fails or falls outside a range.
 * On attach, the behavior rebinds the cell's Text so that every value pushed from the source
 * raises TargetUpdated. Each time that fires, checkValue evaluates the text with an
 * ExpressionCalcClass, passing OuterTemp and InnerTemp as variables when they are set. It then
 * compares the result with MinValue and MaxValue and sets either the error style or the style the
 * cell had when the behavior was attached.
 */
using Belnedex.Brarerex.AcLoad.Common;
using Belnedex.Brarerex.AcLoad.Model.Logic;
using Belnedex.Brarerex.AcLoad.Model.Logic.Calc;
using log4net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace Belnedex.Brarerex.AcLoad.Presentation.Behavior
{
	public class ExpressionCalcDispCellBehavior : Behavior<TextBlock>
	{
		private static ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// OuterTemp and InnerTemp are bound from outside and become expression variables only when
		/// non-null, so an expression naming a missing one depends on how ExpressionCalcClass
		/// treats an unknown variable.
		/// </summary>
		public static readonly DependencyProperty OuterTempProperty = DependencyProperty.Register("OuterTemp", typeof(decimal?), typeof(ExpressionCalcDispCellBehavior), new PropertyMetadata());

		public decimal? OuterTemp
		{
			get
			{
				return (decimal?)GetValue(OuterTempProperty);
			}
			set
			{
				SetValue(OuterTempProperty, value);
			}
		}

		public static readonly DependencyProperty InnerTempProperty = DependencyProperty.Register("InnerTemp", typeof(decimal?), typeof(ExpressionCalcDispCellBehavior), new PropertyMetadata());

		public decimal? InnerTemp
		{
			get
			{
				return (decimal?)GetValue(InnerTempProperty);
			}
			set
			{
				SetValue(InnerTempProperty, value);
			}
		}

		/// <summary>
		/// Each bound is checked only when it has a value, and both are exclusive: with MinValue
		/// 10, a result of exactly 10 is accepted.
		/// </summary>
		public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(decimal?), typeof(ExpressionCalcDispCellBehavior), new PropertyMetadata());

		public decimal? MinValue
		{
			get
			{
				return (decimal?)GetValue(MinValueProperty);
			}
			set
			{
				SetValue(MinValueProperty, value);
			}
		}

		public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(decimal?), typeof(ExpressionCalcDispCellBehavior), new PropertyMetadata());

		public decimal? MaxValue
		{
			get
			{
				return (decimal?)GetValue(MaxValueProperty);
			}
			set
			{
				SetValue(MaxValueProperty, value);
			}
		}

		/// <summary>
		/// Style the TextBlock had at attach time, restored whenever the text is empty or valid
		/// again.
		/// </summary>
		private Style originalStyle;

		public static readonly DependencyProperty ErrorStyleProperty = DependencyProperty.Register("ErrorStyle", typeof(Style), typeof(ExpressionCalcDispCellBehavior), new PropertyMetadata());

		public Style ErrorStyle
		{
			get
			{
				return (Style)GetValue(ErrorStyleProperty);
			}
			set
			{
				SetValue(ErrorStyleProperty, value);
			}
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			TextBlock associatedObject = base.AssociatedObject;
			if (associatedObject == null)
			{
				return;
			}
			originalStyle = associatedObject.Style;
			associatedObject.VerticalAlignment = VerticalAlignment.Center;
			associatedObject.Padding = new Thickness(4.0, 0.0, 0.0, 0.0);
			// Only the path of an existing Text binding is carried into the new binding. Its
			// source, converter, mode and format are not copied, so the new binding resolves
			// against the DataContext.
			Binding binding = BindingOperations.GetBinding(associatedObject, TextBlock.TextProperty);
			if (binding != null)
			{
				string path = binding.Path.Path;
				BindingOperations.ClearBinding(associatedObject, TextBlock.TextProperty);
				Binding binding2 = new Binding(path);
				// Without this flag TargetUpdated would never fire, and checkValue would never run
				// after a source change.
				binding2.NotifyOnTargetUpdated = true;
				// A null source value shows as an empty string, which checkValue treats as nothing
				// to evaluate, so the cell keeps its normal style.
				binding2.TargetNullValue = "";
				associatedObject.SetBinding(TextBlock.TextProperty, binding2);
			}
			// The handler is subscribed even when there was no Text binding, but it then fires
			// only for bindings set up later with notification turned on.
			associatedObject.TargetUpdated += onTargetUpdated;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			TextBlock associatedObject = base.AssociatedObject;
			if (associatedObject != null)
			{
				associatedObject.TargetUpdated -= onTargetUpdated;
			}
		}

		private void onTargetUpdated(object sender, DataTransferEventArgs e)
		{
			TextBlock textBlock = sender as TextBlock;
			if (textBlock != null)
			{
				checkValue(textBlock);
			}
		}

		private void checkValue(TextBlock textBlock)
		{
			bool flag = false;
			object value;
			// A new calculator is built on every update, so variables from an earlier evaluation
			// never carry over.
			if (textBlock.Text != "")
			{
				ExpressionCalcClass expressionCalcClass = new ExpressionCalcClass();
				expressionCalcClass.ClearVariable();
				if (OuterTemp.HasValue)
				{
					expressionCalcClass.AddVariable(Constant.OuterTempVariable, OuterTemp);
				}
				if (InnerTemp.HasValue)
				{
					expressionCalcClass.AddVariable(Constant.InnerTempVariable, InnerTemp);
				}
				expressionCalcClass.Expression = textBlock.Text;
				// Any nonzero CalcError counts as an error. For a valid result, a null Value is
				// compared as 0. Example: with MaxValue 30, a result of 35 sets the flag, while
				// with MinValue -5 a null result (0) does not.
				if (expressionCalcClass.CalcError != 0)
				{
					flag = true;
				}
				else if ((MaxValue.HasValue && (expressionCalcClass.Value ?? 0m) > MaxValue) || (MinValue.HasValue && (expressionCalcClass.Value ?? 0m) < MinValue))
				{
					flag = true;
				}
			}
			// The original Style (or a fresh empty Style) replaces any earlier error style, so the
			// cell returns to its normal look once it is valid again.
			value = originalStyle ?? new Style(typeof(TextBlock));
			if (flag)
			{
				// When no ErrorStyle is bound, the style is looked up as a dynamic resource under
				// the key Constant.TextBlockErrorStyle.
				value = ErrorStyle ?? new DynamicResourceExtension(Constant.TextBlockErrorStyle).ProvideValue(new ServiceProviderDynamicResource());
			}
			textBlock.SetValue(FrameworkElement.StyleProperty, value);
		}
	}
}
