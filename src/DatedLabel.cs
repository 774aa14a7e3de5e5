/*
 * Pairs a label with a date. ToString renders the short date, a hyphen and then the label; a null
 * label leaves just the date and hyphen.
 */
using System;
using System.Text;

internal sealed class DatedLabel
{
	internal DatedLabel() {
	}

	internal string Label() {
		return this.label;
	}

	internal void Label(string value) {
		this.label = value;
	}

	internal DateTime Stamp() {
		return this.stamp;
	}

	internal void Stamp(DateTime value) {
		this.stamp = value;
	}

	public override string ToString()
	{
		StringBuilder builder = new StringBuilder();
		builder.Append(this.stamp.ToShortDateString());
		builder.Append('-');
		if (this.label != null)
		{
			builder.Append(this.label);
		}
		return builder.ToString();
	}

	private string label;

	private DateTime stamp = new DateTime(1900, 1, 1);
}
