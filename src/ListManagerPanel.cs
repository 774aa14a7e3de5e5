/// <summary>
/// A page of TabbedForm. It holds no fields of its own, so it always lets the step be left.
/// </summary>
internal sealed class ListManagerPanel : ClientFormBase
{
    internal ListManagerPanel(AppController owner)
    {
    }

    /// <summary>
    /// TabbedForm casts the answer to ExitStep to bool and ignores the one to EnterStep.
    /// </summary>
    public override object Dispatch(UiLayer layer, int action, object sender, object data)
    {
        object result = null;
        if (layer == UiLayer.UIInternal && (ActionKind2)action == ActionKind2.ExitStep)
        {
            result = true;
        }
        return result;
    }
}
