/*
 * Static Rect helpers; Union works on the copy of rect1 passed by value, so the caller's
 * rectangles stay unchanged.
 */
using System.Windows;

namespace C1.WPF
{
  static class RectEx
  {
    public static Rect Empty => Rect.Empty;

    internal static void Inflate(ref Rect rect, double width, double height)
    {
    }

    internal static Rect Union(Rect rect1, Rect rect2)
    {
      rect1.Union(rect2);
      return rect1;
    }
  }
}
