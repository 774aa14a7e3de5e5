/*
 * Shows the latest scan result as a grid of quote rows. Dispatch receives tick data and refresh
 * and focus requests. DoDataReceived rebuilds the list view from each ScanResult, and
 * ClearWatchList empties it and the symbol map. Both methods move themselves onto the UI thread
 * with Invoke and then take the lock on this form. The Refresh menu item and the Refresh and Focus
 * requests ask the message bus for new data.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Shows a watch list of live quotes.
/// </summary>
internal sealed class WatchListForm : ClientFormBase
{
    #region Properties

    // Required designer variable.
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.MenuStrip rtomenuStrip;
    private System.Windows.Forms.ToolStripMenuItem feedToolStripMenu;
    private FlickerFreeListView feedListView;
    /// <summary>
    /// Keyed by symbol name; a symbol that has an entry is skipped when rows are built, and the map
    /// is emptied together with the grid.
    /// </summary>
    private Hashtable m_ListMap = new Hashtable();

    #endregion
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="WatchListForm"/> class.
    /// </summary>
    public WatchListForm()
    {
        
        InitializeComponent();
        
        // Create the list view columns
        this.feedListView.Columns.Add( "Symbol", 110, HorizontalAlignment.Left );
        // The column order matches the data slots filled in DoDataReceived, index 0 to 6.
        this.feedListView.Columns.Add( "Event Time", 75, HorizontalAlignment.Right );
        this.feedListView.Columns.Add( "Bid", 70, HorizontalAlignment.Right );
        this.feedListView.Columns.Add( "Ask", 70, HorizontalAlignment.Right );
        this.feedListView.Columns.Add( "High", 70, HorizontalAlignment.Right );
        this.feedListView.Columns.Add( "Low", 70, HorizontalAlignment.Right );
        this.feedListView.Columns.Add( "Last", 70, HorizontalAlignment.Right );
    }

    #endregion
    #region Methods

    /// <summary>
    /// Releases the unmanaged resources used by the System.Windows.Forms.UserControl
    /// and its child controls and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged
    /// resources; <c>false</c> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.feedListView = new FlickerFreeListView();
        this.rtomenuStrip = new System.Windows.Forms.MenuStrip();
        this.feedToolStripMenu = new System.Windows.Forms.ToolStripMenuItem();
        this.rtomenuStrip.SuspendLayout();
        this.SuspendLayout();

        //
        // feedListView
        //

        this.feedListView.BackColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 52 ) ) ) ), ( ( int )( ( ( byte )( 52 ) ) ) ), ( ( int )( ( ( byte )( 52 ) ) ) ) );
        this.feedListView.Dock = System.Windows.Forms.DockStyle.Fill;
        this.feedListView.ForeColor = System.Drawing.Color.White;
        this.feedListView.Location = new System.Drawing.Point( 0, 24 );
        this.feedListView.Name = "FeedListView";
        this.feedListView.Size = new System.Drawing.Size( 381, 290 );
        this.feedListView.TabIndex = 0;
        this.feedListView.UseCompatibleStateImageBehavior = false;
        this.feedListView.View = System.Windows.Forms.View.Details;

        //
        // rtomenuStrip
        //

        this.rtomenuStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
        this.feedToolStripMenu} );
        this.rtomenuStrip.Location = new System.Drawing.Point( 0, 0 );
        this.rtomenuStrip.Name = "RtoMenuStrip";
        this.rtomenuStrip.Size = new System.Drawing.Size( 381, 24 );
        this.rtomenuStrip.TabIndex = 1;
        this.rtomenuStrip.Text = "RtoMenuStrip";

        //
        // FeedToolStripMenu
        //

        this.feedToolStripMenu.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold );
        this.feedToolStripMenu.Name = "FeedToolStripMenu";
        this.feedToolStripMenu.Size = new System.Drawing.Size( 63, 20 );
        this.feedToolStripMenu.Text = "Refresh";
        this.feedToolStripMenu.Click += new System.EventHandler( this.FeedToolStripMenu_Click );

        //
        // UserControlFeed
        //

        this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add( this.feedListView );
        this.Controls.Add( this.rtomenuStrip );
        this.Name = "UserControlFeed";
        this.Size = new System.Drawing.Size( 381, 314 );
        this.rtomenuStrip.ResumeLayout( false );
        this.rtomenuStrip.PerformLayout();
        this.ResumeLayout( false );
        this.PerformLayout();
        
    }

    public override object Dispatch( UiLayer functionType, int intData, object objData1, object objData2 )
    {
        object objOut = null;

        Diagnostics.Log( TraceCategory.Info, "MFLUserControlFeed::__PluginRequestsAction - Plugin Requests Action Entry", new object[0] );

        // TickData carries the ScanResult in objData2; any other object there becomes null through
        // the cast.
        switch( functionType )
        {
        case UiLayer.TickData:
            DoDataReceived( objData2 as ScanResult );
            break;
        // Refresh empties the grid before asking the bus for data; Focus with a nonzero intData
        // only asks, and with zero it does nothing.
        case UiLayer.Refresh:
            ClearWatchList();
            MessageBus.Dispatch( UiLayer.Refresh, 1, this, null );
            break;
        case UiLayer.Focus:
            if( intData != 0 )
            {
                MessageBus.Dispatch( UiLayer.Refresh, 1, this, null );
            }
            break;
        case UiLayer.Selected:
            break;
        default:
            break;
        }

        Diagnostics.Log( TraceCategory.Info, "MFLUserControlFeed::__PluginRequestsAction - Plugin Requests Action Exit", new object[0] );

        return objOut;
    }

    private void DoDataReceived( ScanResult tickData )
    {
        // Move onto the UI thread before touching the list view.
        if( feedListView.InvokeRequired )
        {
            // Invoke runs this same method on the UI thread and waits for it, so the background
            // call returns without touching the control.
            feedListView.Invoke( new PopulateListDelegate( DoDataReceived ), tickData );
            return;
        }

        // TryEnter does not wait, so a tick is dropped while another thread holds the lock on this
        // form; the UI thread can re-enter a lock it already holds.
        if( !Monitor.TryEnter( this ) )
        {
            // If someone still is still in this function don't process - allow them to complete
            return;
        }

        try
        {
            // Each tick replaces the whole grid, so only the latest result is shown.
            feedListView.Items.Clear();
            foreach( QuoteRecord symbol in tickData.GetResults() )
            {
                ListViewItem item = null;

                // Don't create an item if one is already mapped for this symbol
                if( m_ListMap[symbol.GetName()] != null )
                {
                    continue;
                }

                // Initial information for a data row
                string position = symbol.GetTag() as string;
                string[] buidOffer = null;
                string[] data = new string[7];

                // Slot 0 holds the notes text; slots 2, 4, 5 and 6 take the current, min, target
                // and stop price, each formatted with the same resource format string.
                data[0] = symbol.GetNotes();
                data[2] = symbol.GetCurrentPrice().ToString( StringResources.DecodeString( -1158674402 ) );
                data[4] = symbol.GetMinPrice().ToString( StringResources.DecodeString( -1158674402 ) );
                data[5] = symbol.GetTargetPrice().ToString( StringResources.DecodeString( -1158674402 ) );
                data[6] = symbol.GetStopPrice().ToString( StringResources.DecodeString( -1158674402 ) );

                if( position != null )
                {
                    char[] split = { ';' };
                    buidOffer = position.Split( split );
                }

                if( buidOffer != null && buidOffer.Length == 2 )
                {
                    data[1] = buidOffer[0];
                    data[3] = buidOffer[1];
                }

                item = new ListViewItem( data );

                //
                // Add ITEM to the listview
                //

                feedListView.Items.Add( item );

                // Without this, the item's own style overrides the sub-item back colours set
                // below.
                item.UseItemStyleForSubItems = false;

                if( buidOffer != null && buidOffer.Length == 2 )
                {
                    float color = 0.0f;
                    // The sign of the second piece colours sub-items 2 and 3: positive gives dark
                    // green, negative gives red, and zero or unparsable text gives the grid's own
                    // grey, since TryParse leaves 0 on failure.
                    float.TryParse( buidOffer[1], out color );

                    ListViewItem.ListViewSubItem itemSubLast = item.SubItems[2];
                    ListViewItem.ListViewSubItem itemSubDelta = item.SubItems[3];

                    if( color > 0 )
                    {
                        itemSubLast.BackColor = Color.DarkGreen;
                        itemSubDelta.BackColor = Color.DarkGreen;
                    }

                    else if( color < 0 )
                    {
                        itemSubLast.BackColor = Color.Red;
                        itemSubDelta.BackColor = Color.Red;
                    }

                    else
                    {
                        itemSubLast.BackColor = Color.FromArgb( 52, 52, 52 );
                        itemSubDelta.BackColor = Color.FromArgb( 52, 52, 52 );
                    }
                }
            }
        }

        catch( Exception error )
        {
            // Any exception, including one from a null tickData, is logged, and rows added before
            // it stay in the grid.
            Diagnostics.LogMessageException( "MFLUserControlFeed::DoDataReceived", error );
        }

        finally
        {
            // Reached only after a successful TryEnter, because the early return comes before the
            // try.
            Monitor.Exit( this );
        }
    }

    private void ClearWatchList()
    {
        //
        // Move onto the UI thread before touching the list view.
        //

        if( feedListView.InvokeRequired )
        {
            feedListView.Invoke( new ClearListDelegate( ClearWatchList ) );
            return;
        }

        // Same lock as DoDataReceived, so the map is not emptied in the middle of a rebuild.
        lock( this )
        {
            feedListView.Items.Clear();
            m_ListMap.Clear();
        }
    }

    /// <summary>
    /// Asks for data without clearing the grid first, unlike the Refresh request.
    /// </summary>
    private void FeedToolStripMenu_Click( Object sender, EventArgs e )
    {
        //
        // Get next data
        //
        MessageBus.Dispatch( UiLayer.Refresh, 1, this, null );
    }

    /// <summary>
    /// Delegate used for clearing the listview from another thread.
    /// </summary>
    private delegate void ClearListDelegate();

    /// <summary>
    /// Delegate used for updating the listview from another thread.
    /// </summary>
    private delegate void PopulateListDelegate( ScanResult tickData );

    #endregion
}
