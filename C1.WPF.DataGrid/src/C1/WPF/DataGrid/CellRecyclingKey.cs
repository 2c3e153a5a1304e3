/*
 * Builds a value key that decides which recycled cell presenters may be reused. Two keys are equal
 * only when the presenter key, the presenter style, the content key and the content style all
 * match. Styles are compared with object.Equals, so either style may be null. Both recycling keys
 * must be non-null, because Equals and GetHashCode call methods on them.
 */
namespace C1.WPF.DataGrid
{
    internal sealed class CellRecyclingKey
    {
        private object presenterKey;

        private System.Windows.Style presenterStyle;

        private object contentKey;

        private System.Windows.Style contentStyle;

        public CellRecyclingKey(object presenterKey, System.Windows.Style presenterStyle, object contentKey, System.Windows.Style contentStyle)
        {
            this.presenterKey = presenterKey;
            this.presenterStyle = presenterStyle;
            this.contentKey = contentKey;
            this.contentStyle = contentStyle;
        }

        public override bool Equals(object obj)
        {
  C1.WPF.DataGrid.CellRecyclingKey other = obj as C1.WPF.DataGrid.CellRecyclingKey;
  return other != null && this.presenterKey.Equals(other.presenterKey) && object.Equals((object)this.presenterStyle, (object)other.presenterStyle) && this.contentKey.Equals(other.contentKey) && object.Equals((object)this.contentStyle, (object)other.contentStyle);

        }

        public override int GetHashCode()
        {
  int hash = 0;

  // Equal keys XOR the same parts and so give equal hashes; a null style adds nothing to the hash.
  hash ^= this.presenterKey.GetHashCode();

  if ((object)this.presenterStyle != null)
  {
    hash ^= this.presenterStyle.GetHashCode();
  }

  hash ^= this.contentKey.GetHashCode();

  if ((object)this.contentStyle != null)
  {
    hash ^= this.contentStyle.GetHashCode();
  }

  return hash;

        }
    }
}
