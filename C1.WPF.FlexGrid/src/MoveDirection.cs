/// <summary>
/// Directions for moving selection along rows or columns while navigating.
/// </summary>
internal enum MoveDirection
{
	Anchor = 0,
	Stay = 1,
	Advance = 2,
	Retreat = 3,
	Extreme = 4,
	Unspecified = 5,
	Alternate = 6,
	Last = 7,
	First = 8
}
