/// <summary>
/// Declares no members beyond a public parameterless constructor, so an instance carries only its
/// type.
/// </summary>
internal sealed class EmptyMarker
{
	public EmptyMarker() {
	}
}
