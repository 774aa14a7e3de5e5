/*
 * Holds one reading: a label, two float values, and a time whose text form is built whenever the
 * time is set.
 */
using System;

internal sealed class ReadingRecord
{
	private string label;
	private string stampText;
	private float primaryValue;
	private float secondaryValue;
	private DateTime recordedAt;

	internal ReadingRecord()
	{
	}

	internal DateTime RecordedAt()
	{
		return this.recordedAt;
	}

	internal void RecordedAt(DateTime value)
	{
		this.recordedAt = value;
		// Setting the time also rebuilds stampText from the year through the second, so
		// StampText() stays null until this setter runs. MarketDataProcessor uses that null to
		// choose between its two insert calls.
		this.stampText = string.Format(StringResources.DecodeString(-1158583097), new object[] { this.recordedAt.Year, this.recordedAt.Month, this.recordedAt.Day, this.recordedAt.Hour, this.recordedAt.Minute, this.recordedAt.Second });
	}

	internal string Label()
	{
		return this.label;
	}

	internal void Label(string value)
	{
		this.label = value;
	}

	internal float PrimaryValue()
	{
		return this.primaryValue;
	}

	internal void PrimaryValue(float value)
	{
		this.primaryValue = value;
	}

	internal float SecondaryValue()
	{
		return this.secondaryValue;
	}

	internal void SecondaryValue(float value)
	{
		this.secondaryValue = value;
	}

	internal string StampText()
	{
		return this.stampText;
	}

	public override string ToString()
	{
		string format = StringResources.DecodeString(-1158583060);
		return string.Format(format, new object[] { this.label, this.primaryValue, this.secondaryValue, this.stampText });
	}
}
