/// <summary>
/// Holds three integers, each read and written through a pair of overloaded methods named for it.
/// All three start at zero, and no range is checked.
/// </summary>
internal sealed class IndexSet
{

	private int primary;

	private int secondary;

	private int tertiary;
	internal IndexSet() {
	}
	public int PrimaryIndex() {
		return this.primary;
	}
	public void PrimaryIndex(int value) {
		this.primary = value;
	}
	public int SecondaryIndex() {
		return this.secondary;
	}
	public void SecondaryIndex(int value) {
		this.secondary = value;
	}
	public int TertiaryIndex() {
		return this.tertiary;
	}
	public void TertiaryIndex(int value) {
		this.tertiary = value;
	}
}
