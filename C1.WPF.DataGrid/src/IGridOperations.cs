/*
 * Contract for an object that exposes state, can reset and apply, and reports whether it is dirty.
 */
using System.Windows;

internal interface IGridOperations
{
	object GetState();
	void Reset();
	void Apply();
	bool IsDirty
	{
		get;
	}
}
