/// <summary>
/// Holds a name and a value, both public and initially null.
/// </summary>
sealed class TextPair
{
	public string Name;
	public string Value;

	public TextPair()
	{
	}
}
