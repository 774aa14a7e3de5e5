using System;

/// <summary>
/// The one hub between the program's parts. Program registers the main window as the target;
/// every call is handed to it. Until a target is registered, Dispatch and RouteCommand return null.
/// </summary>
internal static class MessageBus
{
    private static AppController target;

    public static void Register(AppController controller)
    {
        target = controller;
    }

    public static object Dispatch(UiLayer layer, int calledVerb, object sender, object data)
    {
        AppController current = target;
        return (current == null) ? null : current.Dispatch(layer, calledVerb, sender, data);
    }

    public static AsyncCallResult BeginDispatch(AsyncCallback callback, object state, UiLayer layer, int calledVerb, object sender, object data)
    {
        AppController current = target;
        if (current == null)
        {
            AsyncCallResult result = new AsyncCallResult(callback, state, layer, calledVerb, sender, data);
            result.Complete();
            return result;
        }
        return current.BeginDispatch(callback, state, layer, calledVerb, sender, data);
    }

    public static object RouteCommand(UiLayer layer, BackfillFlags source, BackfillFlags destination, int calledVerb, object sender, object data)
    {
        ICommandRouter router = target as ICommandRouter;
        return (router == null) ? null : router.RouteCommand(layer, source, destination, calledVerb, sender, data);
    }

    /// <summary>
    /// Hands the call on without waiting, so a caller holding a lock is never blocked by it.
    /// </summary>
    public static void Post(UiLayer layer, int calledVerb, object sender, object data)
    {
        BeginDispatch(null, null, layer, calledVerb, sender, data);
    }

    /// <summary>
    /// A start-up status line; it is written to the trace, since it comes before the window exists.
    /// </summary>
    public static void Send(string text)
    {
        Diagnostics.LogInfo(text);
    }
}
