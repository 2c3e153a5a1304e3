using System;
using System.Windows;
using System.Linq;

/// <summary>
/// Mutable value type; copies are independent, so changing a field of a copy leaves the original
/// unchanged.
/// </summary>
internal struct Vector2
{
	public double X;
	public double Y;

	public Vector2(Point v)
	{
		X = v.X;
		Y = v.Y;
	}

	public Vector2(Size v)
	{
		X = v.Width;
		Y = v.Height;
	}

	public Vector2(double x, double y)
	{
		X = x;
		Y = y;
	}

	public Vector2 Normalized
	{
		get
		{
			// A zero-length vector divides by zero and gives NaN components.
			return this / Length;
		}
	}

	public double Length
	{
		get
		{
			return Math.Sqrt(X * X + Y * Y);
		}
	}

	/// <summary>
	/// Adds the specified vectors together.
	/// </summary>
	/// <returns>The sum of the vectors.</returns>
	public static Vector2 operator +(Vector2 v1, Vector2 v2)
	{
		return new Vector2(v1.X + v2.X, v1.Y + v2.Y);
	}

	/// <summary>
	/// Subtracts the second vector from the first.
	/// </summary>
	/// <returns>The difference between the vectors.</returns>
	public static Vector2 operator -(Vector2 v1, Vector2 v2)
	{
		return new Vector2(v1.X - v2.X, v1.Y - v2.Y);
	}

	/// <summary>
	/// Multiplies the specified vectors together by component.
	/// </summary>
	/// <returns>The product of the vectors.</returns>
	public static Vector2 operator *(Vector2 v1, Vector2 v2)
	{
		return new Vector2(v1.X * v2.X, v1.Y * v2.Y);
	}

	/// <summary>
	/// Multiplies the specified vectors together by component.
	/// </summary>
	/// <returns>The product of the vectors.</returns>
	public static Vector2 operator *(Vector2 v1, Size s)
	{
		return new Vector2(v1.X * s.Width, v1.Y * s.Height);
	}

	/// <summary>
	/// Divides the specified vectors by each other by component.
	/// </summary>
	/// <returns>The ratio between the vectors.</returns>
	public static Vector2 operator /(Vector2 v1, Vector2 v2)
	{
		// Component-wise division; a zero component in the divisor gives infinity or NaN for that
		// component.
		return new Vector2(v1.X / v2.X, v1.Y / v2.Y);
	}

	/// <summary>
	/// Divides the specified vectors by each other by component.
	/// </summary>
	/// <returns>The ratio between the vectors.</returns>
	public static Vector2 operator /(Vector2 v1, Size s)
	{
		return new Vector2(v1.X / s.Width, v1.Y / s.Height);
	}

	/// <summary>
	/// Negates the vector.
	/// </summary>
	/// <returns>The negation of the vector.</returns>
	public static Vector2 operator -(Vector2 v)
	{
		return new Vector2(-v.X, -v.Y);
	}

	/// <summary>
	/// Scales a vector up or down by the specified scalar amount.
	/// </summary>
	/// <returns>The scaled vector.</returns>
	public static Vector2 operator *(Vector2 v, double d)
	{
		return new Vector2(v.X * d, v.Y * d);
	}

	/// <summary>
	/// Scales a vector up or down by the specified scalar amount.
	/// </summary>
	/// <returns>The scaled vector.</returns>
	public static Vector2 operator *(double d, Vector2 v)
	{
		return v * d;
	}

	/// <summary>
	/// Scales a vector up or down by the specified scalar amount.
	/// </summary>
	public static Vector2 operator /(Vector2 v, double d)
	{
		// Dividing by 0 multiplies by infinity rather than throwing.
		return v * (1 / d);
	}

	public double Dot(Vector2 v)
	{
		return X * v.X + Y * v.Y;
	}

	/// <summary>
	/// Tests a Vector or equality with a specified Vector.
	/// </summary>
	/// <returns>
	/// true if the specified Vector is equal to the current Vector; false otherwise.
	/// </returns>
	/// <param name="v1">The first Vector.</param>
	/// <param name="v2">The second Vector.</param>
	public static bool operator ==(Vector2 v1, Vector2 v2)
	{
		// Exact floating-point comparison with no tolerance; NaN components make a vector unequal
		// to itself.
		return v1.X == v2.X && v1.Y == v2.Y;
	}

	/// <summary>
	/// Tests a vector for inequality with a specified vector.
	/// </summary>
	/// <returns>true or false.</returns>
	/// <param name="v1">The first vector (left side).</param>
	/// <param name="v2">The second vector (right side).</param>
	public static bool operator !=(Vector2 v1, Vector2 v2)
	{
		return !(v1 == v2);
	}

	/// <summary>
	/// Tests a vector or equality with a specified vector.
	/// </summary>
	/// <returns>
	/// true if the specified object containst the same value as the current Vector;otherwise, false.
	/// </returns>
	public override bool Equals(object obj)
	{
		return obj is Vector2 && this == (Vector2)obj;
	}

	public override int GetHashCode()
	{
		// XOR makes (a, b) and (b, a) hash alike; equal vectors still hash equally.
		return X.GetHashCode() ^ Y.GetHashCode();
	}

	/// <summary>
	/// Gets the signed angle between vectors, in radians [-pi,pi].
	/// </summary>
	public double SignedAngle(Vector2 v)
	{
		Vector2 v1 = Normalized;
		v = v.Normalized;
		// The cross-product sign gives the direction; the dot product is clamped to [-1, 1] so
		// rounding cannot push Acos out of range. A zero vector gives NaN.
		return Math.Sign(v1.Dot(new Vector2(-v.Y, v.X))) * Math.Acos(Math.Min(1, Math.Max(-1, v1.Dot(v))));
	}

	public static implicit operator Point(Vector2 v)
	{
		return new Point(v.X, v.Y);
	}

	public static implicit operator Vector2(Point v)
	{
		return new Vector2(v.X, v.Y);
	}

	public override string ToString()
	{
		return ((Point)this).ToString();
	}
}
