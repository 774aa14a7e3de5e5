/// <summary>
/// Cancel event arguments carrying one object that handlers can replace; the constructor only reads
/// its ref arguments into fields.
/// </summary>
public sealed class ObjectCancelEventArgs : System.ComponentModel.CancelEventArgs
{
    private object myStackCode;
    public ObjectCancelEventArgs(ref object myObj, ref bool cancel)
    {
        this.myStackCode = myObj;
        this.Cancel = cancel;
    }

    public object GetValue()
    {
        return this.myStackCode;
    }

    public void SetValue(object myObj)
    {
        this.myStackCode = myObj;
    }

}
