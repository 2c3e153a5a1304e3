/*
 * Lays out one page of a turning book. LayoutPage scales the page's normalized PreviewPoint and
 * DropPoint by the whole book size and maps them into the page's own coordinates. It then finds a
 * fold line halfway between the deformed preview point and the clamped drop point. The page is
 * drawn folded along that line through a two-reflection RenderTransform, a Clip that hides the
 * part past the fold, and a ShadowEffect that UpdateEffect tunes to the same line. One-page mode
 * mirrors inside the dock edge instead of across it, and replaces the half-plane clip with a
 * rotated rectangle from GetRectangleGeometry.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using C1.WPF.Extended;
using Dock = C1.WPF.Dock;

internal abstract class PageArranger
{
	public abstract void LayoutPage(C1BookItem bookItem, bool isAnimating, bool isDrop, Size size, PageMode mode);
}

internal class BookPageArranger : PageArranger
{
	private const float ShadowWidth = 8;
	private const float CurvatureRadius = 150;

	public override void LayoutPage(C1BookItem bookItem, bool isAnimating, bool isDrop, Size totalSize, PageMode mode)
	{
		Size itemSize = bookItem.RenderSize;
		// Before the first render the page is assumed to fill half the book: in an 800x600 book a
		// Left or Right page gets 400x600, and a Top or Bottom page gets 800x300.
		if (itemSize.Width == 0d)
			itemSize = (bookItem.Dock == Dock.Left || bookItem.Dock == Dock.Right) ?
				new Size(totalSize.Width / 2, totalSize.Height) : 
				new Size(totalSize.Width, totalSize.Height / 2);
		// Non-previewable pages start unfolded and are only clipped further down while preview and
		// drop points differ.
		if (!bookItem.IsPreviewable)
		{
			bookItem.RenderTransform = null;
			bookItem.Clip = null;
			UpdateEffect(bookItem, DockGeometry.Center(itemSize, bookItem.Dock), DockGeometry.DockDirection(bookItem.Dock), itemSize, isAnimating, isDrop, mode);
			if (bookItem.PreviewPoint == bookItem.DropPoint)
				return;
		}
		// In two-page mode the non-previewable page is measured from the opposite edge of its
		// dock.
		Dock normal = mode == PageMode.OnePage ? bookItem.Dock : (bookItem.IsPreviewable ? bookItem.Dock : GetOppositeDock(bookItem.Dock));
		Vector2 rawPreviewPoint = bookItem.PreviewPoint * totalSize;
		rawPreviewPoint = DockGeometry.ReflectAcrossDockEdge(totalSize, normal, rawPreviewPoint);
		rawPreviewPoint = DockGeometry.MirrorWithinBounds(totalSize, normal, rawPreviewPoint);
		rawPreviewPoint = DockGeometry.OffsetFromDockEdge(itemSize, normal, rawPreviewPoint);
		Vector2 rawDropPoint = DockGeometry.OffsetFromDockEdge(itemSize, normal, bookItem.DropPoint * totalSize);

		// Clamps the drop point so the fold cannot carry the page farther than its own size
		// allows.
		rawDropPoint = GetPreviewablePoint(itemSize, normal, rawPreviewPoint, rawDropPoint, mode);

		Vector2 rawDeformedPoint = (mode == PageMode.OnePage) ? DockGeometry.MirrorInsideDockEdge(itemSize, normal, rawPreviewPoint) : DockGeometry.ReflectAcrossDockEdge(itemSize, normal, rawPreviewPoint);
		// The fold line passes through this midpoint, and vector, below, is its normal.
		Vector2 newDeformPoint = (rawDeformedPoint + rawDropPoint) / 2;
		Vector2 previewPoint = (mode == PageMode.OnePage) ? DockGeometry.MirrorInsideDockEdge(itemSize, normal, newDeformPoint) : DockGeometry.ReflectAcrossDockEdge(itemSize, normal, newDeformPoint);

		Vector2 center = DockGeometry.Center(itemSize, normal);

		// Coinciding points have no difference to normalize, so the direction from the page center
		// is used instead.
		Vector2 vector = (rawDeformedPoint == rawDropPoint)
				? (rawDropPoint - center).Normalized
				: (rawDeformedPoint - rawDropPoint).Normalized;

		// NaN components leave no usable fold direction, so one-page mode keeps the previous
		// layout.
		if (mode == PageMode.OnePage && (double.IsNaN(vector.X) || double.IsNaN(vector.Y)))
			return;

		if (bookItem.IsPreviewable)
		{
			if (mode == PageMode.OnePage)
			{
				// The first reflection flips the page over its dock axis, shifted by the page
				// width for Left and Right docks or by its height for Top and Bottom; the second
				// mirrors it across the fold line.
				bookItem.RenderTransform = new TransformGroup
				{
					Children =
					{
						DockGeometry.ReflectionTransform(DockGeometry.DockDirection(normal), center,
							bookItem.Dock == Dock.Left || bookItem.Dock == Dock.Right ? itemSize.Width : 0,
							bookItem.Dock == Dock.Top || bookItem.Dock == Dock.Bottom ? itemSize.Height : 0),
						DockGeometry.ReflectionTransform(vector, newDeformPoint, 0, 0)
					}
				};
			}
			else
			{
				bookItem.RenderTransform = new TransformGroup
				{
					Children =
					{
						DockGeometry.ReflectionTransform(DockGeometry.DockDirection(normal), center, 0, 0),
						DockGeometry.ReflectionTransform(vector, newDeformPoint, 0, 0)
					}
				};
			}
			Vector2 previewVector = DockGeometry.ReflectAcrossDock(normal, vector);

			// The half-plane clip only applies while dragging in two-page mode; one-page mode sets
			// its own clip after the effect is updated.
			bookItem.Clip = isDrop || (mode == PageMode.OnePage)
			? null : GetClipRegion(previewPoint, previewVector, itemSize);
			UpdateEffect(bookItem, previewPoint, previewVector, itemSize, isAnimating, isDrop, mode);

			if (mode == PageMode.OnePage)
				bookItem.Clip = GetRectangleGeometry(itemSize, bookItem, vector, rawPreviewPoint, previewPoint);
		}
		else
		{
			// The page beneath is clipped on the opposite side of the same fold line, so both
			// pages show a single fold.
			bookItem.Clip = GetClipRegion(
				DockGeometry.MirrorWithinBounds(itemSize, normal, previewPoint), -vector, itemSize);
		}
	}

	private Dock GetOppositeDock(Dock dock)
	{
		switch (dock)
		{
			case Dock.Left:
				return Dock.Right;
			case Dock.Right:
				return Dock.Left;
			case Dock.Top:
				return Dock.Bottom;
			case Dock.Bottom:
				return Dock.Top;
			default:
				return dock;
		}
	}

	/// <summary>
	/// Removes the shadow unless animating or dropping; otherwise reuses or creates a ShadowEffect
	/// and sets it from the fold line.
	/// </summary>
	private static void UpdateEffect(C1BookItem bookItem, Vector2 previewPoint, Vector2 previewVector, Size itemSize, bool isAnimating, bool isDrop, PageMode mode)
	{
		if (!(isAnimating || isDrop))
		{
			bookItem.Effect = null;
			return;
		}

		Size extension = new Size(bookItem.Dock == Dock.Left ? 0 : ShadowWidth, bookItem.Dock == Dock.Top ? 0 : ShadowWidth);
		Size renderedSize = itemSize;
		// An unturned page animating in one-page mode loses ShadowWidth from its content size when
		// its fold normal points exactly along the negative axis, provided the size stays
		// positive.
		if (mode == PageMode.OnePage && isAnimating && !bookItem.IsTurnedOver)
		{
			if (bookItem.Dock == Dock.Left || bookItem.Dock == Dock.Right)
			{
				if (renderedSize.Width > ShadowWidth && previewVector.X == -1)
					renderedSize.Width -= ShadowWidth;
			}
			if (bookItem.Dock == Dock.Top || bookItem.Dock == Dock.Bottom)
			{
				if (renderedSize.Height > ShadowWidth && previewVector.Y == -1)
					renderedSize.Height -= ShadowWidth;
			}
		}
		// Each term is zero on one dock only, so width grows by 8 for Left or Right docks and by
		// 16 for Top or Bottom; height grows the other way round.
		itemSize.Width += extension.Width + ((bookItem.Dock == Dock.Right) ? 0 : ShadowWidth);
		itemSize.Height += extension.Height + ((bookItem.Dock == Dock.Bottom) ? 0 : ShadowWidth);

		Vector2 previewPointWithExtention = previewPoint + new Vector2(extension);

		var shadowEffect = bookItem.Effect as ShadowEffect;
		if (shadowEffect == null)
			bookItem.Effect = shadowEffect = new ShadowEffect();
		shadowEffect.TotalSize = itemSize;
		shadowEffect.ContentSize = renderedSize;
		shadowEffect.ShadowSize = extension;
		shadowEffect.DropPoint = previewVector;
		// This is the signed offset of the fold line along its normal, measured from the padded
		// origin.
		shadowEffect.EffectVector = -previewVector.Dot(previewPointWithExtention);
		shadowEffect.EffectRange = isAnimating ? 0.125F : 0F;

		// One-page mode always uses rate 1; two-page mode uses 400/60000 on drop and 0 otherwise.
		shadowEffect.DropRate = (mode == PageMode.OnePage) ? 1F : (isDrop ? 400F / 60000F : 0);
	}

	#region Utilities

	/// <summary>
	/// Builds a closed rectangle with one side on the line through previewPoint perpendicular to
	/// previewVector. It reaches twice the page's larger side along and across that line, covering
	/// the page on the side previewVector points to; a 300x400 page gives a rectangle 1600 wide and
	/// 800 deep.
	/// </summary>
	private static Geometry GetClipRegion(Vector2 previewPoint, Vector2 previewVector, Size itemSize)
	{
		previewVector = previewVector.Normalized * Math.Max(itemSize.Width, itemSize.Height) * 2;
		Vector2 previewScalar = new Vector2(-previewVector.Y, previewVector.X);

		var geometry = new PathGeometry
		{
			Figures = new PathFigureCollection
			{
				new PathFigure {
					IsClosed = true,
					StartPoint = previewPoint,
					Segments = new PathSegmentCollection
					{
						new PolyLineSegment {
							Points = new PointCollection {
								previewPoint + previewScalar,
								previewPoint + previewScalar + previewVector,
								previewPoint - previewScalar + previewVector,
								previewPoint - previewScalar
							}
						}
					}
				}
			}
		};

		return geometry;
	}

	private static RectangleGeometry GetRectangleGeometry(Size itemSize, C1BookItem bookItem, Vector2 vector, Vector2 deformationVector, Vector2 previewPoint)
	{
		// Top and Bottom docks swap X and Y below so that one set of horizontal formulas serves
		// both orientations.
		bool isVertical = !(bookItem.Dock == Dock.Left || bookItem.Dock == Dock.Right);

		if (isVertical)
		{
			previewPoint.X = previewPoint.X - deformationVector.X;
			previewPoint.Y = vector.Y > 0 ? previewPoint.Y : itemSize.Height - previewPoint.Y;
		}
		else
		{
			previewPoint.Y = previewPoint.Y - deformationVector.Y;
			previewPoint.X = vector.X > 0 ? previewPoint.X : itemSize.Width - previewPoint.X;
		}
		previewPoint *= 2d;

		var d_X = vector.X > 0 ? (1.0d - bookItem.PreviewPoint.X) * itemSize.Width : bookItem.PreviewPoint.X * itemSize.Width;
		var d_Y = vector.Y > 0 ? (1.0d - bookItem.PreviewPoint.Y) * itemSize.Height : bookItem.PreviewPoint.Y * itemSize.Height;

		double cos, vectorAngle, l1, l2;
		RotateTransform mirror;

		if (isVertical)
		{
			var temp = previewPoint.X;
			previewPoint.X = previewPoint.Y;
			previewPoint.Y = temp;

			temp = d_X;
			d_X = d_Y;
			d_Y = temp;

			temp = vector.X;
			vector.X = vector.Y;
			vector.Y = temp;

			temp = itemSize.Width;
			itemSize.Width = itemSize.Height;
			itemSize.Height = temp;
		}
		// The variable cos holds the angle in radians between the fold normal and the X axis. The
		// mirror rotates by twice this angle in degrees, signed by previewPoint.Y; for example,
		// vector (0.707, 0.707) gives about 0.785 rad and a 90 degree rotation.
		cos = Math.Acos((vector.X) > 0 ? vector.X : -vector.X);
		vectorAngle = cos * 180 / Math.PI;
		l1 = ((previewPoint.X) * (previewPoint.X) + (previewPoint.Y) * (previewPoint.Y) + 2 * d_X * previewPoint.X) / (2 * (previewPoint.X + d_X * 2));
		l2 = (d_Y) * (Math.Tan(cos)) + l1;

		mirror = new RotateTransform();

		mirror.Angle = previewPoint.Y > 0 ? vectorAngle * 2 : -vectorAngle * 2;
		if (isVertical)
		{
			mirror.Angle = -mirror.Angle;
			mirror.CenterX = previewPoint.Y > 0 ? 0 : itemSize.Height;
			mirror.CenterY = l2;

			return new RectangleGeometry
			{
				Rect = new Rect(0, l2 * 2 - itemSize.Width, itemSize.Height, itemSize.Width),
				Transform = mirror
			};
		}
		// The rectangle spans x from l2 * 2 - width to l2 * 2 and rotates about x = l2 on its top
		// or bottom edge.
		mirror.CenterX = l2;
		mirror.CenterY = previewPoint.Y > 0 ? 0 : itemSize.Height;

		return new RectangleGeometry
		{
			Rect = new Rect(l2 * 2 - itemSize.Width, 0, itemSize.Width, itemSize.Height),
			Transform = mirror
		};
	}

	/// <summary>
	/// One-page mode folds Left and Right into Left, and Top and Bottom into Top, mirroring origin
	/// to match. Then, for each dock-edge corner, deformPoint is pulled in so it lies no farther
	/// from that corner than origin does.
	/// </summary>
	private static Vector2 GetPreviewablePoint(Size size, Dock dock, Vector2 origin, Vector2 deformPoint, PageMode mode)
	{
		if (mode == PageMode.OnePage)
		{
			switch (dock)
			{
				case Dock.Left:
				case Dock.Right:
					dock = Dock.Left;
					origin.X = size.Width - origin.X;
					break;
				default:
					dock = Dock.Top;
					origin.Y = size.Height - origin.Y;
					break;
			}
		}

		foreach (var vertex in DockGeometry.DockEdgeCorners(size, dock))
		{
			// reduce the length of the vector in case exceeding the maximum.
			var len = (origin - vertex).Length;
			if ((deformPoint - vertex).Length > len)
				deformPoint = vertex + (deformPoint - vertex).Normalized * len;
		}
		return deformPoint;
	}
	#endregion
}
