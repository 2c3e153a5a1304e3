/// <summary>
/// Two internal enumerations: a three-state display marker and a node kind.
/// </summary>
internal enum DisplayState
{
	None = 0,
	First = 1,
	Second = 2,
}

internal enum NodeKind
{
	Normal = 0,
	Parent = 1,
	Root = 2,
	Leaf = 3,
}
