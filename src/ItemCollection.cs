/*
 * Copies a collection into a CollectionBase while holding the source collection's monitor, then
 * offers membership and index lookup.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Threading;

[DefaultMember("Item")]
public sealed class ItemCollection : CollectionBase
{
	internal ItemCollection(ICollection items)
	{
		ICollection lockObject;
		Monitor.Enter(lockObject = items);
		try
		{
			foreach (object item in items)
			{
				// The first item is appended and each later one is inserted just before the
				// current last, so [A,B,C] becomes [A], then [B,A], then [B,C,A].
				if (this.List.Count == 0)
				{
					this.List.Add(item);
				}
				else
				{
					this.List.Insert(this.List.Count - 1, item);
				}
			}
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
	}

	public bool Contains(object item)
	{
		return this.List.Contains(item);
	}

	public object GetItemAt(int index)
	{
		return this.List[index];
	}
}
