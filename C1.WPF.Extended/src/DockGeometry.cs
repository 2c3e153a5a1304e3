/*
 * Static helpers for working with points and transforms relative to one docked side of a rectangle
 * of a given size: reflecting or mirroring a point at that side or within the rectangle, shifting
 * it past the edge, and getting the edge's corners, midpoint and inward direction. They also build
 * a reflection transform about a center and compute a triangle's circumcenter and a rotation about
 * a point. Each method checks the Dock value and falls back to the input point, null or a zero
 * vector when it is not one of the four sides.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using C1.WPF;

internal static class DockGeometry
{
	/// <summary>
	/// Reflects through the origin's axis: Left or Right negates X and Top or Bottom negates Y, for
	/// example Right turns (3, 4) into (-3, 4).
	/// </summary>
	public static Vector2 ReflectAcrossDock(Dock mirroringSide, Vector2 p)
	{
		switch (mirroringSide)
		{
			case Dock.Left:
			case Dock.Right: return new Vector2(-p.X, p.Y);
			case Dock.Top:
			case Dock.Bottom: return new Vector2(p.X, -p.Y);
		}

		return p;
	}
	/// <summary>
	/// Reflects across the line of the chosen edge, for example a width of 100 with Right maps X 80
	/// to 120 and Left maps X 30 to -30.
	/// </summary>
	public static Vector2 ReflectAcrossDockEdge(Size rectSize, Dock mirroringSide, Vector2 p)
	{
		switch (mirroringSide)
		{
			case Dock.Left: return new Vector2(-p.X, p.Y);
			case Dock.Right: return new Vector2(2 * rectSize.Width - p.X, p.Y);
			case Dock.Top: return new Vector2(p.X, -p.Y);
			case Dock.Bottom: return new Vector2(p.X, 2 * rectSize.Height - p.Y);
		}

		return p;
	}
	/// <summary>
	/// Left and Top negate the coordinate, while Right and Bottom subtract it from the width or
	/// height, for example a width of 100 with Right maps X 80 to 20.
	/// </summary>
	public static Vector2 MirrorInsideDockEdge(Size rectSize, Dock mirroringSide, Vector2 p)
	{
		switch (mirroringSide)
		{
			case Dock.Left: return new Vector2(-p.X, p.Y);
			case Dock.Right: return new Vector2(rectSize.Width - p.X, p.Y);
			case Dock.Top: return new Vector2(p.X, -p.Y);
			case Dock.Bottom: return new Vector2(p.X, rectSize.Height - p.Y);
		}

		return p;
	}
	/// <summary>
	/// Only Left and Top shift the point, by one full width or height; for example a width of 100
	/// with Left maps (30, 10) to (-70, 10). Right and Bottom return the point unchanged.
	/// </summary>
	public static Vector2 OffsetFromDockEdge(Size rectSize, Dock reflectSide, Vector2 p)
	{
		switch (reflectSide)
		{
			case Dock.Left: return p - new Vector2(rectSize.Width, 0);
			case Dock.Top: return p - new Vector2(0, rectSize.Height);
		}

		return p;
	}
	/// <summary>
	/// Flips the point inside the rectangle along the side's axis, for example a height of 50 with
	/// Top or Bottom maps Y 10 to 40.
	/// </summary>
	public static Vector2 MirrorWithinBounds(Size rectSize, Dock mirroringSide, Vector2 p)
	{
		switch (mirroringSide)
		{
			case Dock.Left:
			case Dock.Right: return new Vector2(rectSize.Width - p.X, p.Y);
			case Dock.Top:
			case Dock.Bottom: return new Vector2(p.X, rectSize.Height - p.Y);
		}

		return p;
	}


	public static Transform ReflectionTransform(Vector2 normal, Vector2 center, double rightOffset, double bottomOffset)
	{
		var translation = new TranslateTransform { X = -center.X, Y = -center.Y };
		var reflection = new MatrixTransform
		{
			Matrix = new Matrix(1.0 - 2.0 * normal.X * normal.X, -2.0 * normal.X * normal.Y,
								-2.0 * normal.X * normal.Y, 1.0 - 2.0 * normal.Y * normal.Y,
								-rightOffset, -bottomOffset),
		};
		var inverseTranslation = new TranslateTransform { X = center.X, Y = center.Y };

		var transform = new TransformGroup { Children = { translation, reflection, inverseTranslation } };
		return transform;
	}

	/// <summary>
	/// Returns the two end points of the chosen edge, listed with the smaller coordinate first.
	/// </summary>
	public static IEnumerable<Vector2> DockEdgeCorners(Size rectSize, Dock limitingSide)
	{
		switch (limitingSide)
		{
			case Dock.Left: return new Vector2[] { new Vector2(0, 0), new Vector2(0, rectSize.Height) };
			case Dock.Right: return new Vector2[] { new Vector2(rectSize.Width, 0), new Vector2(rectSize.Width, rectSize.Height) };
			case Dock.Top: return new Vector2[] { new Vector2(0, 0), new Vector2(rectSize.Width, 0) };
			case Dock.Bottom: return new Vector2[] { new Vector2(0, rectSize.Height), new Vector2(rectSize.Width, rectSize.Height) };
		}

		return null;
	}

	/// <summary>
	/// Midpoint of the chosen edge, for example a 100 by 50 rectangle with Right gives (100, 25).
	/// </summary>
	public static Vector2 Center(Size rectSize, Dock limitingSide)
	{
		switch (limitingSide)
		{
			case Dock.Left: return new Vector2(0, rectSize.Height / 2);
			case Dock.Right: return new Vector2(rectSize.Width, rectSize.Height / 2);
			case Dock.Top: return new Vector2(rectSize.Width / 2, 0);
			case Dock.Bottom: return new Vector2(rectSize.Width / 2, rectSize.Height);
		}

		return default(Vector2);
	}

	/// <summary>
	/// Unit vector pointing from the chosen edge into the rectangle, with Y growing downward, so
	/// Top gives (0, 1).
	/// </summary>
	public static Vector2 DockDirection(Dock limitingSide)
	{
		switch (limitingSide)
		{
			case Dock.Left: return new Vector2(1, 0);
			case Dock.Right: return new Vector2(-1, 0);
			case Dock.Top: return new Vector2(0, 1);
			case Dock.Bottom: return new Vector2(0, -1);
		}

		return default(Vector2);
	}

	/// <summary>
	/// Solves for the point equally far from a, b and c; det is twice the triangle's signed area,
	/// so collinear points give zero and an infinite result.
	/// </summary>
	public static Vector2 Circumcenter(Vector2 a, Vector2 b, Vector2 c)
	{
		double det = a.X * b.Y + b.X * c.Y + c.X * a.Y - a.X * c.Y - b.X * a.Y - c.X * b.Y;
		if (det == 0)
			return new Vector2(Double.PositiveInfinity, Double.PositiveInfinity);

		double detX = (a.X * a.X + a.Y * a.Y) * b.Y + (b.X * b.X + b.Y * b.Y) * c.Y + (c.X * c.X + c.Y * c.Y) * a.Y
					- (a.X * a.X + a.Y * a.Y) * c.Y - (b.X * b.X + b.Y * b.Y) * a.Y - (c.X * c.X + c.Y * c.Y) * b.Y;
		double detY = (a.X * a.X + a.Y * a.Y) * b.X + (b.X * b.X + b.Y * b.Y) * c.X + (c.X * c.X + c.Y * c.Y) * a.X
		            - (a.X * a.X + a.Y * a.Y) * c.X - (b.X * b.X + b.Y * b.Y) * a.X - (c.X * c.X + c.Y * c.Y) * b.X;

		// For a (0, 0), b (2, 0) and c (0, 2): det is 4, detX is 8 and detY is -8, giving (1, 1),
		// the midpoint of the hypotenuse.
		return new Vector2(0.5 * detX / det, -0.5 * detY / det);
	}

	/// <summary>
	/// Rotates b about a by angle in radians; a positive angle turns +X toward +Y, so a (1, 0), b
	/// (2, 0) and angle π/2 give (1, 1).
	/// </summary>
	public static Vector2 RotatePointAround(Vector2 a, double angle, Vector2 b)
	{
		double sin = Math.Sin(angle);
		double cos = Math.Cos(angle);

		//translate point to origin:
		b -= a;

		//rotate point
		var xnew = b.X * cos - b.Y * sin;
		var ynew = b.X * sin + b.Y * cos;

		//translate point back:
		b = new Vector2(xnew, ynew);
		return b + a;
	}
}
