/*
 * Holds one entry's values: a ScanResult, a display name, an AppController host, an index, a
 * position and a FetchMode state. Each value has a plain getter and setter with no validation and
 * no links between fields. The constructor sets every field from its arguments except position,
 * which starts at 0 until SetPosition changes it.
 */
using System.Windows.Forms;



/// <summary>
/// Служебный класс для стека.
/// </summary>
internal sealed class ModuleSlot
{
    private ScanResult module;
    private string displayName;
    private AppController host;
    private int position;
    private int index;
    private FetchMode state;

    /// <summary>
    /// index and position are separate fields; nothing here keeps them in step.
    /// </summary>
    internal ModuleSlot(ScanResult module, string displayName, AppController host, int index, FetchMode state)
    {
        this.module = module;
        this.displayName = displayName;
        this.host = host;
        this.index = index;
        this.position = 0;
        this.state = state;
    }
    internal ScanResult GetModule()
    {
        return module;
    }
    internal void SetModule(ScanResult module)
    {
        this.module = module;
    }
    internal string GetDisplayName()
    {
        return displayName;
    }
    internal void SetDisplayName(string displayName)
    {
        this.displayName = displayName;
    }
    internal AppController GetHost()
    {
        return host;
    }
    internal void SetHost(AppController host)
    {
        this.host = host;
    }
    internal int GetIndex()
    {
        return index;
    }
    internal void SetIndex(int index)
    {
        this.index = index;
    }
    internal int GetPosition()
    {
        return position;
    }
    internal void SetPosition(int position)
    {
        this.position = position;
    }
    internal FetchMode GetState()
    {
        return state;
    }
    internal void SetState(FetchMode state)
    {
        this.state = state;
    }
}
