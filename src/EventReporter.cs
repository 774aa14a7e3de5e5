internal abstract class EventReporter : AppController
{
	protected EventReporter() {
	}
	/// <summary>
	/// Each subclass decides what Dispatch returns for a given layer, code, sender and payload.
	/// </summary>
	public abstract object Dispatch(UiLayer layer, int code, object sender, object payload);
}
