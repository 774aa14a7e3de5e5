using System;
using System.Windows.Forms;

/// <summary>
/// Base of the panels that a window or dialog hosts. A panel answers its host through Dispatch;
/// BeginDispatch runs Dispatch on a pool thread.
/// </summary>
internal abstract class ClientFormBase : UserControl, AppController
{
    protected ClientFormBase()
    {
    }

    public virtual object Dispatch(UiLayer layer, int calledVerb, object sender, object data)
    {
        return null;
    }

    public virtual AsyncCallResult BeginDispatch(AsyncCallback callback, object state, UiLayer layer, int calledVerb, object sender, object data)
    {
        return AsyncCallResult.Queue(this, callback, state, layer, calledVerb, sender, data);
    }
}
