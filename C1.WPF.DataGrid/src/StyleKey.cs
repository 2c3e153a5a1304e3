using System.Windows;

/// <summary>
/// Composite key made of a value and an optional style.
/// </summary>
internal sealed class StyleKey
{
   private object _key;
   private Style _style;

   public StyleKey(object key, Style style)
   {
      _key = key;
      _style = style;
   }

   public override bool Equals(object obj)
   {
      // The key must be non-null, since Equals is called on it directly; a null style equals only
      // a null style.
      StyleKey other = obj as StyleKey;
      return other != null && _key.Equals(other._key) && object.Equals(_style, other._style);
   }

   public override int GetHashCode()
   {
      int hash = _key.GetHashCode();
      // A null style adds nothing to the hash, which stays consistent with Equals because only
      // null matches null.
      if (_style != null)
      {
         hash ^= _style.GetHashCode();
      }
      return hash;
   }
}
