using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// A WebBrowser that also reports the browser control's new-window requests (NewWindow3, with the
/// address, context and flags; NewWindow2, with the new window's object) and failed navigations
/// (NavigateError, with the address, frame and status), each with a Cancel flag handed back to the
/// control. They come through a sink on the control's event connection point, which exists only
/// where the ActiveX control does (Windows); elsewhere the handlers are kept and never raised.
/// </summary>
public class Instrument : WebBrowser
{
    private EventHandler<TextCancelEventArgs> newWindowHandler;
    private EventHandler<ObjectCancelEventArgs> newWindowObjectHandler;
    private EventHandler<TextCancelEventArgs> navigateErrorHandler;
    private AxHost.ConnectionPointCookie cookie;

    public void HandleNewWindowHook(EventHandler<TextCancelEventArgs> handler)
    {
        this.newWindowHandler += handler;
    }

    public void HandleDocCompleteHook(EventHandler<ObjectCancelEventArgs> handler)
    {
        this.newWindowObjectHandler += handler;
    }

    public void HandleDocCompleteHook(EventHandler<TextCancelEventArgs> handler)
    {
        this.navigateErrorHandler += handler;
    }

    protected override void CreateSink()
    {
        base.CreateSink();
        this.cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, new EventSink(this), typeof(DWebBrowserEvents2));
    }

    protected override void DetachSink()
    {
        if (this.cookie != null)
        {
            this.cookie.Disconnect();
            this.cookie = null;
        }
        base.DetachSink();
    }

    /// <summary>
    /// The members of the browser control's event interface that this class reports.
    /// </summary>
    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        [DispId(251)]
        void NewWindow2([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool cancel);

        [DispId(271)]
        void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object url, [In] ref object frame, [In] ref object statusCode, [In, Out] ref bool cancel);

        [DispId(273)]
        void NewWindow3([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool cancel, [In] uint flags, [In, MarshalAs(UnmanagedType.BStr)] string urlContext, [In, MarshalAs(UnmanagedType.BStr)] string url);
    }

    [ClassInterface(ClassInterfaceType.None)]
    public sealed class EventSink : StandardOleMarshalObject, DWebBrowserEvents2
    {
        private readonly Instrument owner;

        internal EventSink(Instrument owner)
        {
            this.owner = owner;
        }

        public void NewWindow2(ref object ppDisp, ref bool cancel)
        {
            ObjectCancelEventArgs e = new ObjectCancelEventArgs(ref ppDisp, ref cancel);
            if (this.owner.newWindowObjectHandler != null)
            {
                this.owner.newWindowObjectHandler(this.owner, e);
            }
            ppDisp = e.GetValue();
            cancel = e.Cancel;
        }

        public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
        {
            TextCancelEventArgs e = new TextCancelEventArgs(url as string, frame as string, unchecked((uint)Convert.ToInt32(statusCode)));
            e.Cancel = cancel;
            if (this.owner.navigateErrorHandler != null)
            {
                this.owner.navigateErrorHandler(this.owner, e);
            }
            cancel = e.Cancel;
        }

        public void NewWindow3(ref object ppDisp, ref bool cancel, uint flags, string urlContext, string url)
        {
            TextCancelEventArgs e = new TextCancelEventArgs(url, urlContext, flags);
            e.Cancel = cancel;
            if (this.owner.newWindowHandler != null)
            {
                this.owner.newWindowHandler(this.owner, e);
            }
            cancel = e.Cancel;
        }
    }
}
