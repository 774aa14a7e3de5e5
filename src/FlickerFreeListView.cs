/*
 * A ListView that paints through a double buffer and screens the notify messages it receives.
 */
using System.Windows.Forms;

internal sealed class FlickerFreeListView : ListView
{
    public FlickerFreeListView()
        : base()
    {
        base.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        base.SetStyle(ControlStyles.EnableNotifyMessage, true);
    }

    protected override void OnNotifyMessage(Message m)
    {
        // Message 20 is WM_ERASEBKGND; every other message goes on to the base handler.
        if (m.Msg != 20)
        {
            base.OnNotifyMessage(m);
        }
    }
}
