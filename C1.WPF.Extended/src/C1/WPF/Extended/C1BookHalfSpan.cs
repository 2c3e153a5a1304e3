using System.Windows;
using System.Windows.Controls;
using C1.WPF.Extended;

namespace C1.WPF.Extended
{
	/// <summary>
	/// Represents the part of C1BookSpan, which are locked to the corresponding parts of the span. Properties of an instance refer to a C1BookSpan containing it.
	/// </summary>
	[System.ComponentModel.LicenseProviderAttribute()]
	public class C1BookHalfSpan : ContentPresenter
	{
		private Dock _dock;

		/// <summary>
		/// Gets or sets the value indicating boundaries of C1BookSpan which the instance should coincide.
		/// </summary>
		public Dock Dock
		{
			get { return _dock; }
			set
			{
				_dock = value;
				UpdateAlignment();
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1BookHalfSpan"/> class.
		/// </summary>
		public C1BookHalfSpan()
		{
			// Dock starts at its default value, Left, so a new instance is left-aligned and
			// stretched vertically.
			UpdateAlignment();
		}

		private void UpdateAlignment()
		{
			switch (Dock)
			{
				case Dock.Left:
					HorizontalAlignment = HorizontalAlignment.Left;
					VerticalAlignment = VerticalAlignment.Stretch;
					break;
				case Dock.Top:
					HorizontalAlignment = HorizontalAlignment.Stretch;
					VerticalAlignment = VerticalAlignment.Top;
					break;
				case Dock.Right:
					HorizontalAlignment = HorizontalAlignment.Right;
					VerticalAlignment = VerticalAlignment.Stretch;
					break;
				case Dock.Bottom:
					HorizontalAlignment = HorizontalAlignment.Stretch;
					VerticalAlignment = VerticalAlignment.Bottom;
					break;
			}
		}

		/// <summary>
		/// This doubles the size along the axis the half is docked on, so the content is laid out
		/// as if it had the whole span. For example, a Left-docked half given 300×400 hands its
		/// content 600×400, while a Top- or Bottom-docked half doubles the height instead.
		/// </summary>
		private Size ExtendSize(Size size)
		{
			if (HorizontalAlignment != HorizontalAlignment.Stretch)
				size.Width += size.Width;
			if (VerticalAlignment != VerticalAlignment.Stretch)
				size.Height += size.Height;
			return size;
		}

		/// <summary>
		/// Measures the child content of C1BookHalfSpan as part of the layout pass.
		/// </summary>
		/// <param name="availableSize">Constraints for this command.</param>
		/// <returns>The size that is required to lay out the child content.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			// Alignment is re-derived from Dock before each pass because the alignment properties
			// are public. If they were changed, ExtendSize would double the wrong axis.
			UpdateAlignment();
			Size result = base.MeasureOverride(ExtendSize(availableSize));
			// A finite constraint is reported back unchanged so the half fills its slot. Only an
			// infinite one falls back to the content's measured size.
			return new Size(double.IsPositiveInfinity(availableSize.Width) ? result.Width : availableSize.Width,
				double.IsPositiveInfinity(availableSize.Height) ? result.Height : availableSize.Height);
		}

		/// <summary>
		/// Arranges the child element of C1BookHalfSpan as part of the layout pass.
		/// </summary>
		/// <param name="finalSize">Constraints for this command.</param>
		/// <returns>The size that is required to lay out the child content.</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			UpdateAlignment();
			return base.ArrangeOverride(ExtendSize(finalSize));
		}
	}
}
