/*
 * Builds a symbol picker for one data provider. The constructor fetches the account and loads the
 * provider's available symbols into a checkable list. It then selects the stored default list and
 * ticks that list's symbols. Ticking an available row adds a mirror row to the selected list and
 * keeps that row in the available row's Tag, so unticking removes exactly that row. Every change
 * goes through OnSelectionChanged, which marks the form modified and tells the owner control. Save
 * or Apply writes the selected rows for the segment through ConfigXml, while the combo box
 * switches between, creates and deletes named lists kept per segment.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Lets the user pick the symbols of one exchange segment into named lists.
/// </summary>
internal sealed class SymbolSelectionForm2 : ClientFormBase
{
    #region Properties

    private AppController ownerControl;
    /// <summary>
    /// Set by OnSelectionChanged and cleared after a save or when a list is created, deleted or
    /// switched to; DoSaveContentString writes only while it is true.
    /// </summary>
    private bool m_Modified;
    private DataProvider m_Provider;
    /// <summary>
    /// True when the account's provider flags include Trial; together with product code 65 or 52 it
    /// caps the selection at ten.
    /// </summary>
    private bool m_IsTrial;
    /// <summary>
    /// Stays false, its default, until the constructor ends, so checks made while loading reach
    /// OnSelectionChanged without marking the form modified or notifying the owner.
    /// </summary>
    private bool m_NotifyChanges;

    // Required designer variable.
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ListView listViewAvailable;
    private System.Windows.Forms.ListView listViewSelected;
    private System.Windows.Forms.Label labelAvailable;
    private System.Windows.Forms.Label labelSelected;
    private System.Windows.Forms.ColumnHeader columnAvailable;
    private System.Windows.Forms.ColumnHeader columnSelected;
    private System.Windows.Forms.Button buttonRemove;
    private System.Windows.Forms.Button buttonClearAll;
    private System.Windows.Forms.Label labelLists;
    private System.Windows.Forms.Button buttonDeleteList;
    private System.Windows.Forms.Button buttonNewList;
    private System.Windows.Forms.ComboBox comboBoxLists;
    /// <summary>
    /// INVALID until DoConfigureControlSymbols derives it from the provider; every ConfigXml call
    /// in the form is keyed by it.
    /// </summary>
    private ExchangeSegment m_Segment = ExchangeSegment.INVALID;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SymbolSelectionForm2"/> class.
    /// </summary>
    internal SymbolSelectionForm2( AppController ownerControl, DataProvider provider )
    {
        this.ownerControl = ownerControl;
        m_Provider = provider;

        this.InitializeComponent();
        // Must follow InitializeComponent, since it fills the list views and combo box created
        // there.
        this.DoConfigureControlSymbols();

        // Reset after loading so the form starts unmodified; change notification is switched on
        // only after all loading checks are done.
        m_Modified = false;
        m_NotifyChanges = true;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Only UIInternal requests are handled; intData selects an ActionKind2, and other layers
    /// return null.
    /// </summary>
    public override object Dispatch( UiLayer functionType, int intData, object objData1, object objData2 )
    {
        object retVal = null;

        UiLayer internalCall = functionType;
        if( internalCall == UiLayer.UIInternal )
        {
            retVal = DoPluginRequestsAction( intData, objData2 );
        }

        return retVal;
    }

    private object DoPluginRequestsAction( int intData, object objData1 )
    {
        object objOut = null;

        ActionKind2 action = (ActionKind2)intData;
        switch( action )
        {
        // Save and Apply share one path; IsPermitted always answers true, and an unlisted action
        // returns null.
        case ActionKind2.Save:
            objOut = DoSaveContentString();
            break;
        case ActionKind2.IsPermitted:
            objOut = true;
            break;
        case ActionKind2.Apply:
            objOut = DoSaveContentString();
            break;
        case ActionKind2.Validate:
            objOut = DoValidateUserInput();
            break;
        }

        return objOut;
    }

    /// <summary>
    /// Fills the available symbols, the saved lists and the current selection.
    /// </summary>
    private void DoConfigureControlSymbols()
    {
        AccountInfo account = null;
        object result;
        // Repeats the registration request until the bus returns an AccountInfo, with no retry
        // limit or pause, so the constructor does not continue before one arrives.
        do
        {
            result = MessageBus.Dispatch( UiLayer.GetRegistrationInfo, -1, this, null );
            account = result as AccountInfo;
        } while( account == null );

        // Bitwise test, so the Trial flag combined with other provider flags still counts as
        // trial.
        if( account != null && ( account.GetProvider() & DataProvider.Trial ) == DataProvider.Trial )
        {
            m_IsTrial = true;
        }

        listViewAvailable.Clear();
        // ListView.Clear removes the designer columns as well as the items, so one column is added
        // back to each list.
        listViewAvailable.Columns.Add( StringResources.DecodeString( -1158650160 ), 220, HorizontalAlignment.Left );
        listViewSelected.Clear();
        listViewSelected.Columns.Add( StringResources.DecodeString( -1158650160 ), 220, HorizontalAlignment.Left );

        List<string> available = null;
        // The segment is needed before the symbol request because the stored lists read below are
        // all keyed by it.
        m_Segment = KeyFactory.GetSegment( m_Provider );

        // Each known provider maps to a fixed intData index from 0 to 6; any other provider leaves
        // available null, so the available list stays empty.
        if( m_Provider == DataProvider.MCXDirect )
        {
            available = MessageBus.Dispatch( UiLayer.GetAvailableSymbolList, 0, this, null ) as List<string>;
        }
        else if( m_Provider == DataProvider.FnODirect )
        {
            available = MessageBus.Dispatch( UiLayer.GetAvailableSymbolList, 1, this, null ) as List<string>;
        }
        else if( m_Provider == DataProvider.NCDEXDirect )
        {
            available = MessageBus.Dispatch( UiLayer.GetAvailableSymbolList, 2, this, null ) as List<string>;
        }
        else if( m_Provider == DataProvider.CurrencyDer )
        {
            available = MessageBus.Dispatch( UiLayer.GetAvailableSymbolList, 3, this, null ) as List<string>;
        }
        else if( m_Provider == DataProvider.Equity )
        {
            available = MessageBus.Dispatch( UiLayer.GetAvailableSymbolList, 4, this, null ) as List<string>;
        }
        else if( m_Provider == DataProvider.Forex )
        {
            available = MessageBus.Dispatch( UiLayer.GetAvailableSymbolList, 5, this, null ) as List<string>;
        }
        else if( m_Provider == DataProvider.Yahoo )
        {
            available = MessageBus.Dispatch( UiLayer.GetAvailableSymbolList, 6, this, null ) as List<string>;
        }

        // Only the first string is used, split on '|', the separator the feed client joins the
        // symbols with. Empty pieces are skipped, so "A||B|" yields A and B.
        if( available != null && available.Count > 0 && available[0] != null )
        {
            string[] symbols = available[0].Split( new char[] { '|' } );
            foreach( string symbol in symbols )
            {
                if( !string.IsNullOrEmpty( symbol ) )
                {
                    ListViewItem item = new ListViewItem( symbol );
                    listViewAvailable.Items.Add( item );
                }
            }
        }

        listViewSelected.HeaderStyle = ColumnHeaderStyle.None;
        listViewAvailable.HeaderStyle = ColumnHeaderStyle.None;

        // Ticks the available rows whose text equals a stored symbol, ignoring case; the ItemCheck
        // handler is not attached yet, so no selected rows are created here.
        List<string> saved = ConfigXml.GetList( m_Segment );
        if( saved != null && saved.Count > 0 )
        {
            foreach( string symbol in saved )
            {
                foreach( ListViewItem item in listViewAvailable.Items )
                {
                    if( string.Compare( symbol, item.Text, true ) == 0 )
                    {
                        item.Checked = true;
                    }
                }
            }
        }

        // When the segment has no named lists, one is created under a resource name, made the
        // default and read back, so the combo box can be filled.
        List<string> entries = ConfigXml.LoadEntries( m_Segment );
        if( entries == null || entries.Count == 0 )
        {
            ConfigXml.ClearEntries( m_Segment, StringResources.DecodeString( -1158650449 ) );
            ConfigXml.SetDefaultEntry( m_Segment, StringResources.DecodeString( -1158650449 ) );
            entries = ConfigXml.LoadEntries( m_Segment );
        }

        foreach( string entry in entries )
        {
            comboBoxLists.Items.Add( entry );
        }

        // Falls back to the first list when no default was stored, and stores that choice as the
        // default.
        string defaultEntry = ConfigXml.GetDefaultEntry( m_Segment );
        if( string.IsNullOrEmpty( defaultEntry ) )
        {
            ConfigXml.SetDefaultEntry( m_Segment, entries[0] );
            defaultEntry = entries[0];
        }

        comboBoxLists.SelectedItem = defaultEntry;
        // Called directly because the handler is attached only after this line. The check handler
        // is attached first, so checks made while loading the list reach listViewAvailable_ItemCheck.
        listViewAvailable.ItemCheck += new ItemCheckEventHandler( listViewAvailable_ItemCheck );
        comboBoxLists_SelectedIndexChanged( this, new EventArgs() );
        comboBoxLists.SelectedIndexChanged += new EventHandler( comboBoxLists_SelectedIndexChanged );
    }

    /// <summary>
    /// Ensures the user has properly inputted the symbol data.
    /// </summary>
    /// <returns>Returns true if validation passes.</returns>
    private bool DoValidateUserInput()
    {
        Boolean ok = true;

        String results = string.Empty;

        if( results.Length > 0 )
        {
            ok = false;
            MessageBox.Show(
                   this,
                   results,
                   StringResources.DecodeString( -1158597328 ),
                   MessageBoxButtons.OK );
        }

        return ok;
    }

    /// <summary>
    /// Saves the selected symbols when they were changed.
    /// </summary>
    /// <returns>Always <b>true</b>.</returns>
    private bool DoSaveContentString()
    {
        // An unchanged form skips the write; either way the caller gets true.
        if( m_Modified )
        {
            List<string> symbols = new List<string>();
            // Rows are written in the selected list's display order, which the designer sets to
            // ascending.
            foreach( ListViewItem item in listViewSelected.Items )
            {
                symbols.Add( item.Text );
            }

            ConfigXml.SaveList( m_Segment, symbols );
            // Cleared so that a later Save or Apply without new changes writes nothing.
            m_Modified = false;
        }

        return true;
    }

    /// <summary>
    /// Releases the unmanaged resources used by the control and optionally the managed resources.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
        if( disposing && ( this.components != null ) )
        {
            this.components.Dispose();
        }

        base.Dispose( disposing );
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.listViewAvailable = new System.Windows.Forms.ListView();
        this.columnAvailable = new System.Windows.Forms.ColumnHeader();
        this.listViewSelected = new System.Windows.Forms.ListView();
        this.columnSelected = new System.Windows.Forms.ColumnHeader();
        this.labelAvailable = new System.Windows.Forms.Label();
        this.labelSelected = new System.Windows.Forms.Label();
        this.buttonRemove = new System.Windows.Forms.Button();
        this.buttonClearAll = new System.Windows.Forms.Button();
        this.labelLists = new System.Windows.Forms.Label();
        this.buttonDeleteList = new System.Windows.Forms.Button();
        this.buttonNewList = new System.Windows.Forms.Button();
        this.comboBoxLists = new System.Windows.Forms.ComboBox();
        this.SuspendLayout();

        //
        // listViewAvailable
        //

        this.listViewAvailable.CheckBoxes = true;
        this.listViewAvailable.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
        this.columnAvailable} );
        this.listViewAvailable.Location = new System.Drawing.Point( 3, 31 );
        this.listViewAvailable.Name = StringResources.DecodeString( -1158596630 );
        this.listViewAvailable.Size = new System.Drawing.Size( 208, 270 );
        this.listViewAvailable.Sorting = System.Windows.Forms.SortOrder.Ascending;
        this.listViewAvailable.TabIndex = 0;
        this.listViewAvailable.UseCompatibleStateImageBehavior = false;
        this.listViewAvailable.View = System.Windows.Forms.View.Details;

        //
        // columnAvailable
        //

        this.columnAvailable.Text = StringResources.DecodeString( -1158650160 );
        this.columnAvailable.Width = 190;

        //
        // listViewSelected
        //

        this.listViewSelected.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
        this.columnSelected} );
        this.listViewSelected.Location = new System.Drawing.Point( 212, 31 );
        this.listViewSelected.Name = StringResources.DecodeString( -1158602727 );
        this.listViewSelected.Size = new System.Drawing.Size( 187, 270 );
        this.listViewSelected.Sorting = System.Windows.Forms.SortOrder.Ascending;
        this.listViewSelected.TabIndex = 0;
        this.listViewSelected.UseCompatibleStateImageBehavior = false;
        this.listViewSelected.View = System.Windows.Forms.View.Details;
        this.listViewSelected.SelectedIndexChanged += new System.EventHandler( this.listViewSelected_SelectedIndexChanged );

        //
        // columnSelected
        //

        this.columnSelected.Text = StringResources.DecodeString( -1158650160 );
        this.columnSelected.Width = 175;

        //
        // labelAvailable
        //

        this.labelAvailable.AutoSize = true;
        this.labelAvailable.Location = new System.Drawing.Point( 7, 12 );
        this.labelAvailable.Name = StringResources.DecodeString( -1158602737 );
        this.labelAvailable.Size = new System.Drawing.Size( 79, 13 );
        this.labelAvailable.TabIndex = 1;
        this.labelAvailable.Text = StringResources.DecodeString( -1158602720 );

        //
        // labelSelected
        //

        this.labelSelected.AutoSize = true;
        this.labelSelected.Location = new System.Drawing.Point( 211, 12 );
        this.labelSelected.Name = StringResources.DecodeString( -1158651922 );
        this.labelSelected.Size = new System.Drawing.Size( 88, 13 );
        this.labelSelected.TabIndex = 1;
        this.labelSelected.Text = StringResources.DecodeString( -1158602533 );

        //
        // buttonRemove
        //

        this.buttonRemove.Enabled = false;
        this.buttonRemove.Location = new System.Drawing.Point( 305, 7 );
        this.buttonRemove.Name = StringResources.DecodeString( -1158602509 );
        this.buttonRemove.Size = new System.Drawing.Size( 60, 23 );
        this.buttonRemove.TabIndex = 3;
        this.buttonRemove.Text = StringResources.DecodeString( -1158665604 );
        this.buttonRemove.UseVisualStyleBackColor = true;
        this.buttonRemove.Click += new System.EventHandler( this.buttonRemove_Click );

        //
        // buttonClearAll
        //

        this.buttonClearAll.Location = new System.Drawing.Point( 84, 7 );
        this.buttonClearAll.Name = StringResources.DecodeString( -1158596535 );
        this.buttonClearAll.Size = new System.Drawing.Size( 73, 23 );
        this.buttonClearAll.TabIndex = 4;
        this.buttonClearAll.Text = StringResources.DecodeString( -1158596524 );
        this.buttonClearAll.UseVisualStyleBackColor = true;
        this.buttonClearAll.Click += new System.EventHandler( this.buttonClearAll_Click );

        //
        // labelLists
        //

        this.labelLists.AutoSize = true;
        this.labelLists.Location = new System.Drawing.Point( 402, 31 );
        this.labelLists.Name = StringResources.DecodeString( -1158651990 );
        this.labelLists.Size = new System.Drawing.Size( 72, 13 );
        this.labelLists.TabIndex = 12;
        this.labelLists.Text = StringResources.DecodeString( -1158596481 );

        //
        // buttonDeleteList
        //

        this.buttonDeleteList.Location = new System.Drawing.Point( 400, 94 );
        this.buttonDeleteList.Name = StringResources.DecodeString( -1158596500 );
        this.buttonDeleteList.Size = new System.Drawing.Size( 88, 23 );
        this.buttonDeleteList.TabIndex = 11;
        this.buttonDeleteList.Text = StringResources.DecodeString( -1158596597 );
        this.buttonDeleteList.UseVisualStyleBackColor = true;
        this.buttonDeleteList.Click += new System.EventHandler( this.buttonDeleteList_Click );

        //
        // buttonNewList
        //

        this.buttonNewList.Location = new System.Drawing.Point( 400, 72 );
        this.buttonNewList.Name = StringResources.DecodeString( -1158596552 );
        this.buttonNewList.Size = new System.Drawing.Size( 88, 23 );
        this.buttonNewList.TabIndex = 10;
        this.buttonNewList.Text = StringResources.DecodeString( -1158596398 );
        this.buttonNewList.UseVisualStyleBackColor = true;
        this.buttonNewList.Click += new System.EventHandler( this.buttonNewList_Click );

        //
        // comboBoxLists
        //

        this.comboBoxLists.FormattingEnabled = true;
        this.comboBoxLists.Location = new System.Drawing.Point( 401, 49 );
        this.comboBoxLists.Name = StringResources.DecodeString( -1158596414 );
        this.comboBoxLists.Size = new System.Drawing.Size( 87, 21 );
        this.comboBoxLists.TabIndex = 9;

        //
        // SymbolSelectionForm2
        //

        this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add( this.labelLists );
        this.Controls.Add( this.buttonDeleteList );
        this.Controls.Add( this.buttonNewList );
        this.Controls.Add( this.comboBoxLists );
        this.Controls.Add( this.buttonClearAll );
        this.Controls.Add( this.buttonRemove );
        this.Controls.Add( this.labelSelected );
        this.Controls.Add( this.labelAvailable );
        this.Controls.Add( this.listViewSelected );
        this.Controls.Add( this.listViewAvailable );
        this.Name = StringResources.DecodeString( -1158602525 );
        this.Size = new System.Drawing.Size( 494, 306 );
        this.ResumeLayout( false );
        this.PerformLayout();
    }

    #endregion

    #region Events

    private void listViewAvailable_ItemCheck( object sender, ItemCheckEventArgs e )
    {
        // Per-provider cap from LicenseManager, replaced by ten for trial accounts with product
        // code 65 or 52; each branch also builds the warning text for its cap.
        int limit = LicenseManager.GetRefreshInterval( m_Provider );
        ListViewItem item = listViewAvailable.Items[e.Index];
        string message = null;

        if( m_IsTrial && ( LicenseManager.ProductCode == 65 || LicenseManager.ProductCode == 52 ) )
        {
            limit = 10;
            message = string.Format( StringResources.DecodeString( -1158602677 ), limit );
        }
        else
        {
            message = StringResources.DecodeString( -1158597288 ) + limit.ToString() + StringResources.DecodeString( -1158597253 );
        }

        // An over-cap check is cancelled by setting NewValue back to Unchecked, so the box never
        // shows as ticked and no row is added.
        if( e.NewValue == CheckState.Checked )
        {
            if( listViewSelected.Items.Count > limit )
            {
                MessageBox.Show( message, StringResources.DecodeString( -1158597360 ) );
                e.NewValue = CheckState.Unchecked;
            }
            else
            {
                // A new row is added rather than the available row itself, because a ListViewItem
                // can belong to only one ListView; the Tag link lets the uncheck branch find it.
                ListViewItem selected = new ListViewItem( item.Text );
                item.Tag = selected;
                listViewSelected.Items.Add( selected );
            }
        }
        else
        {
            // An available row with no Tag has no mirror to remove; the Tag is reset so a later
            // check creates a fresh mirror.
            ListViewItem selected = item.Tag as ListViewItem;
            if( selected != null )
            {
                listViewSelected.Items.Remove( selected );
            }
            item.Tag = null;
        }

        // Raised for every check change, including one that was refused.
        OnSelectionChanged( this, new EventArgs() );
    }

    /// <summary>
    /// Acts only after construction; it sets the modified flag and sends ContentChanged with the
    /// original sender as the last argument.
    /// </summary>
    private void OnSelectionChanged( object sender, EventArgs e )
    {
        if( m_NotifyChanges )
        {
            m_Modified = true;
            ownerControl.Dispatch( UiLayer.UIInternal, (int)ActionKind.ContentChanged, this, sender );
        }
    }

    private void buttonRemove_Click( object sender, EventArgs e )
    {
        // The change is reported before removal, and only when at least one row is selected.
        if( listViewSelected.SelectedItems.Count > 0 )
        {
            OnSelectionChanged( sender, e );
        }

        // SelectedItems is copied first because removing rows changes that collection, which would
        // otherwise still be enumerated.
        List<ListViewItem> items = new List<ListViewItem>();
        foreach( ListViewItem item in listViewSelected.SelectedItems )
        {
            items.Add( item );
        }

        foreach( ListViewItem item in items )
        {
            listViewSelected.Items.Remove( item );
            ListViewItem available = listViewAvailable.FindItemWithText( item.Text );
            if( available != null )
            {
                // Unchecking raises ItemCheck, whose uncheck branch clears the Tag link and
                // reports another change.
                available.Checked = false;
            }
        }
    }

    private void listViewSelected_SelectedIndexChanged( object sender, EventArgs e )
    {
        if( listViewSelected.SelectedItems.Count > 0 )
        {
            buttonRemove.Enabled = true;
            return;
        }

        buttonRemove.Enabled = false;
    }

    /// <summary>
    /// Each uncheck goes through ItemCheck, which removes the matching mirror row, so the selected
    /// list empties as well.
    /// </summary>
    private void buttonClearAll_Click( object sender, EventArgs e )
    {
        foreach( ListViewItem item in listViewAvailable.Items )
        {
            item.Checked = false;
        }

        OnSelectionChanged( sender, e );
    }

    private void buttonNewList_Click( object sender, EventArgs e )
    {
        // With the flag dropped, unsaved edits to the previous list are not written by a later
        // save.
        m_Modified = false;

        TextInputDialog dialog = new TextInputDialog( StringResources.DecodeString( -1158597039 ), StringResources.DecodeString( -1158597048 ), false );
        dialog.ShowDialog();
        if( dialog.IsCancelled() )
        {
            return;
        }

        string name = dialog.GetInputText();
        List<string> entries = ConfigXml.LoadEntries( m_Segment );
        foreach( string entry in entries )
        {
            // Names are compared ignoring case, so "Banks" is rejected when "BANKS" exists;
            // nothing is created on a clash.
            if( string.Compare( entry, name, true ) == 0 )
            {
                MessageBox.Show( StringResources.DecodeString( -1158597021 ) );
                return;
            }
        }

        // The new list is stored empty and made the default before the combo box selects it.
        ConfigXml.SaveListAs( m_Segment, name, new List<string>() );
        ConfigXml.SetDefaultEntry( m_Segment, name );
        comboBoxLists.Items.Add( name );
        // Selecting the name raises SelectedIndexChanged, which unchecks every available row and
        // loads the empty list.
        comboBoxLists.SelectedItem = name;
        listViewSelected.Items.Clear();
    }

    private void buttonDeleteList_Click( object sender, EventArgs e )
    {
        bool removed = false;
        if( comboBoxLists.SelectedItem == null )
        {
            return;
        }

        // The last remaining list cannot be deleted, and the user must also confirm before
        // ConfigXml removes the entry.
        if( comboBoxLists.Items.Count <= 1 )
        {
            MessageBox.Show( StringResources.DecodeString( -1158597081 ), StringResources.DecodeString( -1158658861 ) );
            return;
        }

        string name = comboBoxLists.SelectedItem.ToString();
        if( string.IsNullOrEmpty( name ) )
        {
            return;
        }

        if( MessageBox.Show( StringResources.DecodeString( -1158596924 ) + name, StringResources.DecodeString( -1158596874 ), MessageBoxButtons.OKCancel ) == DialogResult.Cancel )
        {
            return;
        }

        // When ConfigXml reports failure, the combo box is left as it was.
        removed = ConfigXml.RemoveEntry( m_Segment, name );
        if( !removed )
        {
            return;
        }

        m_Modified = false;
        comboBoxLists.Items.Remove( comboBoxLists.SelectedItem );
        // Selecting the first remaining list raises SelectedIndexChanged, which loads that list.
        comboBoxLists.SelectedIndex = 0;
        // Reset again because the reload's check events went through OnSelectionChanged and set
        // the flag.
        m_Modified = false;
    }

    private void comboBoxLists_SelectedIndexChanged( object sender, EventArgs e )
    {
        // Cleared first, but once the ItemCheck handler is attached, the unchecking and checking
        // below set it again through OnSelectionChanged.
        m_Modified = false;
        string name = null;
        if( comboBoxLists.SelectedItem == null )
        {
            return;
        }

        name = comboBoxLists.SelectedItem.ToString();
        if( string.IsNullOrEmpty( name ) )
        {
            return;
        }

        // The chosen list becomes the stored default for the segment, so it is selected the next
        // time the form is built.
        ConfigXml.SetDefaultEntry( m_Segment, name );
        listViewSelected.Items.Clear();
        foreach( ListViewItem item in listViewAvailable.Items )
        {
            item.Checked = false;
        }

        // Each stored symbol ticks the first available row whose text matches ignoring case;
        // symbols missing from the available list are skipped.
        List<string> symbols = ConfigXml.LoadList( m_Segment, name );
        foreach( string symbol in symbols )
        {
            ListViewItem match = null;
            foreach( ListViewItem item in listViewAvailable.Items )
            {
                if( string.Compare( item.Text, symbol, true ) == 0 )
                {
                    match = item;
                    break;
                }
            }

            if( match != null )
            {
                match.Checked = true;
                // While the form is being built the handler is not attached yet (and a list
                // without a window raises no ItemCheck), so the row is added here; otherwise the
                // next save would keep only the symbols ticked after opening.
                if( match.Checked && match.Tag == null )
                {
                    ListViewItem selected = new ListViewItem( match.Text );
                    match.Tag = selected;
                    listViewSelected.Items.Add( selected );
                }
            }
        }
    }

    #endregion
}
