/*
 * Holds one symbol's snapshot: its symbol, description, last update time, volume and a list of
 * FeedData items, each read and written through a getter and setter method pair of the same name.
 */
using AceWCFFeed;
using System;
using System.Collections.Generic;

internal sealed class FeedSnapshot
{
	private string symbol;
	private DateTime lastUpdated;
	private long volume;
	private string description;
	/// <summary>
	/// Starts as an empty list. FeedItems() returns this same instance, so a caller's edits show up
	/// here, and the setter replaces it outright, null included.
	/// </summary>
	private List<FeedData> feedItems = new List<FeedData>();

	internal FeedSnapshot()
	{
	}

	internal string Symbol()
	{
		return this.symbol;
	}

	internal void Symbol(string value)
	{
		this.symbol = value;
	}

	internal string Description()
	{
		return this.description;
	}

	internal void Description(string value)
	{
		this.description = value;
	}

	internal DateTime LastUpdated()
	{
		return this.lastUpdated;
	}

	internal void LastUpdated(DateTime value)
	{
		this.lastUpdated = value;
	}

	internal long Volume()
	{
		return this.volume;
	}

	internal void Volume(long value)
	{
		this.volume = value;
	}

	internal List<FeedData> FeedItems()
	{
		return this.feedItems;
	}

	internal void FeedItems(List<FeedData> value)
	{
		this.feedItems = value;
	}
}
