using System;

namespace C1.WPF
{
	/// <summary>
	/// Defines an anchor match for two <see cref="Anchor"/> objects
	/// </summary>
	public struct AnchorMatching
	{
		/// <summary>
		/// The struct's default value holds the default Anchor in both fields.
		/// </summary>
		private Anchor _fixedAnchor;
		private Anchor _moveableAnchor;
		/// <summary>
		/// The anchor of <see cref=" MoveableElement "/> to match <see cref="FixedElementAnchor"/>
		/// </summary>
		public Anchor MoveableElementAnchor
		{
			get { return _moveableAnchor; }
			set { _moveableAnchor = value; }
		}
		/// <summary>
		/// The fixed anchor of <see cref="FixedElement"/> to match <see cref="MoveableElementAnchor"/>
		/// </summary>
		public Anchor FixedElementAnchor
		{
			get { return _fixedAnchor; }
			set { _fixedAnchor = value; }
		}

		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
		/// <returns>
		/// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			// The argument is cast without a type check, so passing null or an object of another
			// type throws instead of returning false.
			return ((AnchorMatching)obj).FixedElementAnchor == this.FixedElementAnchor &&
				((AnchorMatching)obj).MoveableElementAnchor == this.MoveableElementAnchor;				
		}

		/// <summary>
		/// Serves as a hash function for a particular type. 
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// The two anchor hashes are combined with bitwise OR. Swapping the fixed and moveable
			// anchors gives the same hash, but Equals still tells those pairs apart.
			return this.FixedElementAnchor.GetHashCode() | this.MoveableElementAnchor.GetHashCode();
		}

		/// <summary>
		/// Determines whether the specified <see cref="AnchorMatching"/> instances are considered equal.
		/// </summary>
		/// <param name="am1"> Specified instance to comparse</param>
		/// <param name="am2">Instance to compare</param>
		/// <returns><b>True</b> if <paramref name="am1"/> and <paramref name="am2"/> have the same value; otherwise, false.</returns>
		public static bool operator ==(AnchorMatching am1, AnchorMatching am2)
		{
			// Both operators route through Equals, so they compare the two anchors and nothing
			// else.
			return am1.Equals(am2);
		}

		/// <summary>
		/// Determines whether the specified <see cref="AnchorMatching"/> instances are not considered equal.
		/// </summary>
		/// <param name="am1">Instance to compare </param>
		/// <param name="am2">Instance to compare</param>
		/// <returns><b>True</b> if <paramref name="am1"/> and <paramref name="am2"/> do not have the same value; otherwise, false.</returns>
		public static bool operator !=(AnchorMatching am1, AnchorMatching am2)
		{
			return !am1.Equals(am2);
		}
	}
}
