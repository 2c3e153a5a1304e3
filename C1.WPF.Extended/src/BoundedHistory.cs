using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Represents the generic class which can save history of element.
/// </summary>
/// <typeparam name="T"></typeparam>
class BoundedHistory<T>
{
	int _capacity;
	/// <summary>
	/// Gets the maximum count of saved elements.
	/// </summary>
	public int Capacity
	{
		get { return _capacity; }
		private set { _capacity = value; }
	}

	List<T> _list = new List<T>();
	
	/// <summary>
	/// Initializes an instance of <see cref="BoundedHistory{T}"/> class
	/// </summary>
	/// <param name="capacity"></param>
	public BoundedHistory(int capacity)
	{
		Capacity = capacity;
	}
	/// <summary>
	/// Adds an item to the List.
	/// </summary>
	/// <param name="item"></param>
	public void Add(T item)
	{
		// Evicts the oldest entry once full. A capacity of zero or less never matches Count, so
		// the history then grows without limit.
		if (Capacity > 0 && _list.Count == Capacity)
		{
			_list.RemoveAt(0);
		}
		// Duplicates are not filtered; callers use Contains and MoveToEnd to avoid repeats.
		_list.Add(item);
	}
	/// <summary>
	/// Clears history.
	/// </summary>
	public void Clear()
	{
		_list.Clear();
	}
	/// <summary>
	/// Determines whether an element is in the history.
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	public bool Contains(T item)
	{
		return _list.Contains(item);
	}

	/// <summary>
	/// Moves the specified element to the end of the history, if it is in that history.
	/// </summary>
	/// <param name="item"></param>
	public void MoveToEnd(T item)
	{
		if(_list.Contains(item))
		{
			// Remove drops only the first occurrence, so with duplicates an earlier copy stays
			// behind.
			_list.Remove(item);
			_list.Add(item);
		}
	}

	/// <summary>
	/// Returns copied list.
	/// </summary>
	/// <returns></returns>
	public System.Collections.Generic.IList<T> ToList()
	{
		// Returns a snapshot; changing it does not affect the history.
		return new List<T>(_list);
	}

	/// <summary>
	/// Returns count of the items in the list.
	/// </summary>
	public int Count
	{
		get { return _list.Count; }
	}
}
