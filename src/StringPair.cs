/// <summary>
/// Holds two strings, set through the constructor or setters of the same name. ToString joins them
/// with a fixed separator and writes a null side as empty, so two nulls yield only the separator.
/// </summary>
internal sealed class StringPair
{
	private string first;
	private string second;

	internal StringPair()
	{
	}

	internal StringPair(string firstValue, string secondValue)
	{
		this.first = firstValue;
		this.second = secondValue;
	}

	internal string First()
	{
		return this.first;
	}

	internal void First(string value)
	{
		this.first = value;
	}

	internal string Second()
	{
		return this.second;
	}

	internal void Second(string value)
	{
		this.second = value;
	}

	public override string ToString()
	{
		string str = null;
		return ((((this.first == null) ? string.Empty : this.first) + StringResources.DecodeString(-1158656048)) + ((this.second == null) ? string.Empty : this.second));
	}
}
