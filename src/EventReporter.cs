/// <summary>
/// Base class for handlers of layered messages. Subclasses implement Dispatch, and BeginDispatch
/// passes the same arguments and this reporter to AsyncCallResult.Queue.
/// </summary>
internal abstract class EventReporter : AppController
{
	protected EventReporter() {
	}
	public abstract object Dispatch(UiLayer layer, int code, object sender, object payload);

	public virtual AsyncCallResult BeginDispatch(System.AsyncCallback callback, object state, UiLayer layer, int code, object sender, object payload) {
		return AsyncCallResult.Queue(this, callback, state, layer, code, sender, payload);
	}
}
