/*
 * Stores a timeout (60 by default), a position, an Instrument source, a TextBox and an active flag
 * for a control, each behind a plain getter and setter with no checks or side effects.
 */
using System.Windows.Forms;

internal sealed class EditorHost : Control
{
    /// <summary>
    /// Starts at 60; SetTimeout replaces it with any value, zero or negative included.
    /// </summary>
    private int displayMember = 60;
    private bool fieldisDown;
    private TextBox fieldtb;
    private Instrument fieldsd;
    private int fieldsl;

    internal EditorHost(Instrument iset, TextBox setting)
    {
        this.fieldsd = iset;
        this.fieldtb = setting;
    }
    
    internal int GetTimeout()
    {
        return this.displayMember;
    }
    
    internal void SetTimeout(int setting)
    {
        this.displayMember = setting;
    }
    
    internal int GetPosition()
    {
        return this.fieldsl;
    }
    
    internal void SetPosition(int icount)
    {
        this.fieldsl = icount;
    }
    
    internal Instrument GetSource()
    {
        return this.fieldsd;
    }
    
    internal void SetSource(Instrument iset)
    {
        this.fieldsd = iset;
    }
    
    internal TextBox GetTextBox()
    {
        return this.fieldtb;
    }
    
    internal void SetTextBox(TextBox settings)
    {
        this.fieldtb = settings;
    }

    internal bool IsActive()
    {
        return this.fieldisDown;
    }
    
    internal void SetActive(bool flag)
    {
        this.fieldisDown = flag;
    }
}
