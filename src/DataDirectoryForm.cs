/*
 * Manages the local database from a small panel. The constructor makes sure the application-data
 * folder exists, records it through AddressPicker and shows it in the folder box. The clear,
 * upload and download buttons stay hidden until a ConfigureButtons request arrives through
 * Dispatch and the controller returns the allowed actions. Each of those buttons first stores the
 * check box and folder text through CredentialStore, then forwards its action to the same
 * AppController that supplied the permissions.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

/// <summary>
/// Lets the user choose the local data folder and clear, upload or download the local database.
/// </summary>
internal sealed class DataDirectoryForm : ClientFormBase
{
    #region Properties

    // Required designer variable.
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button buttonClearDatabase;
    private System.Windows.Forms.Label labelDelDbFolder;
    private System.Windows.Forms.Label labelDownloadDatabase;
    private System.Windows.Forms.Button buttonDownloadFolderBrowse;
    private System.Windows.Forms.TextBox textBoxDownloadFolder;
    private System.Windows.Forms.Label labelDirectory;
    private System.Windows.Forms.Button buttonDownloadDatabase;
    private System.Windows.Forms.Button buttonUploadDatabase;
    private System.Windows.Forms.CheckBox checkBoxCreateDirectory;
    /// <summary>
    /// Controller passed to the constructor; it answers the permission query and receives the
    /// clear, upload and download actions.
    /// </summary>
    private AppController appController;

    #endregion
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DataDirectoryForm"/> class.
    /// </summary>
    public DataDirectoryForm(AppController ownerControl)
    {
        appController = ownerControl;
        InitializeComponent();

        string registryFileName = StringResources.DecodeString(-1158614719);
        string directory = AddressPicker.GetDirectoryNameInAppData();

        // The folder is created only when missing, so the folder box names a folder that exists
        // once the constructor ends.
        if (!System.IO.Directory.Exists(directory))
        {
            System.IO.Directory.CreateDirectory(directory);
        }

        string folder = null;

        // The value read here is only tested for emptiness below; the folder box is filled from
        // the app-data directory whatever it holds.
        AddressPicker.ReadStringFromFile(out folder);
        // The key is written first; when the read value was empty, the next step deletes it again,
        // so it persists only when a value had been read.
        AddressPicker.WriteStringToFile(registryFileName, directory);

        if (string.IsNullOrEmpty(folder))
        {
            AddressPicker.DeleteKeyNameFromFile(registryFileName);
        }

        // These two control values are what databaseManagementUpdate later stores before each
        // action.
        checkBoxCreateDirectory.Checked = true;
        textBoxDownloadFolder.Text = directory;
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
        this.buttonClearDatabase = new System.Windows.Forms.Button();
        this.labelDelDbFolder = new System.Windows.Forms.Label();
        this.labelDownloadDatabase = new System.Windows.Forms.Label();
        this.buttonDownloadFolderBrowse = new System.Windows.Forms.Button();
        this.textBoxDownloadFolder = new System.Windows.Forms.TextBox();
        this.labelDirectory = new System.Windows.Forms.Label();
        this.buttonDownloadDatabase = new System.Windows.Forms.Button();
        this.buttonUploadDatabase = new System.Windows.Forms.Button();
        this.checkBoxCreateDirectory = new System.Windows.Forms.CheckBox();
        this.SuspendLayout();

        //
        // buttonClearDatabase
        //

        this.buttonClearDatabase.Location = new System.Drawing.Point( 328, 6 );
        this.buttonClearDatabase.Name = "buttonClearDatabase";
        this.buttonClearDatabase.Size = new System.Drawing.Size( 75, 23 );
        this.buttonClearDatabase.TabIndex = 3;
        this.buttonClearDatabase.Text = "Clear Database";
        this.buttonClearDatabase.UseVisualStyleBackColor = true;
        this.buttonClearDatabase.Click += new System.EventHandler( this.buttonClearDatabase_Click );

        //
        // labelDelDbFolder
        //

        this.labelDelDbFolder.AutoSize = true;
        this.labelDelDbFolder.Font = new System.Drawing.Font( "Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( ( byte )( 0 ) ) );
        this.labelDelDbFolder.Location = new System.Drawing.Point( 116, 4 );
        this.labelDelDbFolder.Name = "labelDelDbFolder";
        this.labelDelDbFolder.Size = new System.Drawing.Size( 162, 25 );
        this.labelDelDbFolder.TabIndex = 2;
        this.labelDelDbFolder.Text = "Database Management";

        //
        // labelDownloadDatabase
        //

        this.labelDownloadDatabase.Location = new System.Drawing.Point( 23, 117 );
        this.labelDownloadDatabase.Name = "labelDownloadDatabase";
        this.labelDownloadDatabase.Size = new System.Drawing.Size( 374, 129 );
        this.labelDownloadDatabase.TabIndex = 4;
        this.labelDownloadDatabase.Text = "Using the fields above, click Download to download the current local database in" +
            " zip format. You can add this zip file in the Plugin Database Folder to upload f" +
            "or another user. ";

        //
        // buttonDownloadFolderBrowse
        //

        this.buttonDownloadFolderBrowse.Location = new System.Drawing.Point( 269, 77 );
        this.buttonDownloadFolderBrowse.Name = "buttonDownloadFolderBrowse";
        this.buttonDownloadFolderBrowse.Size = new System.Drawing.Size( 134, 22 );
        this.buttonDownloadFolderBrowse.TabIndex = 10;
        this.buttonDownloadFolderBrowse.Text = "Local Download Folder";
        this.buttonDownloadFolderBrowse.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.buttonDownloadFolderBrowse.UseVisualStyleBackColor = true;
        this.buttonDownloadFolderBrowse.Click += new System.EventHandler( this.buttonDownloadFolderBrowse_Click );

        //
        // textBoxDownloadFolder
        //

        this.textBoxDownloadFolder.Location = new System.Drawing.Point( 121, 79 );
        this.textBoxDownloadFolder.Name = "textBoxDownloadFolder";
        this.textBoxDownloadFolder.Size = new System.Drawing.Size( 142, 20 );
        this.textBoxDownloadFolder.TabIndex = 7;

        //
        // labelDirectory
        //

        this.labelDirectory.AutoSize = true;
        this.labelDirectory.Location = new System.Drawing.Point( 23, 81 );
        this.labelDirectory.Name = "labelDirectory";
        this.labelDirectory.Size = new System.Drawing.Size( 84, 13 );
        this.labelDirectory.TabIndex = 6;
        this.labelDirectory.Text = "Well Know Folder";

        //
        // buttonDownloadDatabase
        //

        this.buttonDownloadDatabase.Location = new System.Drawing.Point( 6, 280 );
        this.buttonDownloadDatabase.Name = "buttonDownloadDatabase";
        this.buttonDownloadDatabase.Size = new System.Drawing.Size( 75, 23 );
        this.buttonDownloadDatabase.TabIndex = 12;
        this.buttonDownloadDatabase.Text = "Download";
        this.buttonDownloadDatabase.UseVisualStyleBackColor = true;
        this.buttonDownloadDatabase.Visible = false;
        this.buttonDownloadDatabase.Click += new System.EventHandler( this.buttonDownloadDatabase_Click );

        //
        // buttonUploadDatabase
        //

        this.buttonUploadDatabase.Location = new System.Drawing.Point( 6, 8 );
        this.buttonUploadDatabase.Name = "buttonUploadDatabase";
        this.buttonUploadDatabase.Size = new System.Drawing.Size( 75, 23 );
        this.buttonUploadDatabase.TabIndex = 11;
        this.buttonUploadDatabase.Text = "Upload";
        this.buttonUploadDatabase.UseVisualStyleBackColor = true;
        this.buttonUploadDatabase.Visible = false;
        this.buttonUploadDatabase.Click += new System.EventHandler( this.buttonUploadDatabase_Click );

        //
        // checkBoxCreateDirectory
        //

        this.checkBoxCreateDirectory.AutoSize = true;
        this.checkBoxCreateDirectory.Checked = true;
        this.checkBoxCreateDirectory.CheckState = System.Windows.Forms.CheckState.Checked;
        this.checkBoxCreateDirectory.Location = new System.Drawing.Point( 26, 56 );
        this.checkBoxCreateDirectory.Name = "checkBoxCreateDirectory";
        this.checkBoxCreateDirectory.Size = new System.Drawing.Size( 111, 17 );
        this.checkBoxCreateDirectory.TabIndex = 13;
        this.checkBoxCreateDirectory.Text = "Create Directories";
        this.checkBoxCreateDirectory.UseVisualStyleBackColor = true;

        //
        // DataDirectoryForm
        //

        this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 255 ) ) ) ), ( ( int )( ( ( byte )( 192 ) ) ) ), ( ( int )( ( ( byte )( 255 ) ) ) ) );
        this.Controls.Add( this.checkBoxCreateDirectory );
        this.Controls.Add( this.buttonDownloadDatabase );
        this.Controls.Add( this.buttonUploadDatabase );
        this.Controls.Add( this.buttonDownloadFolderBrowse );
        this.Controls.Add( this.textBoxDownloadFolder );
        this.Controls.Add( this.labelDirectory );
        this.Controls.Add( this.labelDownloadDatabase );
        this.Controls.Add( this.buttonClearDatabase );
        this.Controls.Add( this.labelDelDbFolder );
        this.Name = "MFLUserControlManageDatabase";
        this.Size = new System.Drawing.Size( 410, 314 );
        this.ResumeLayout( false );
        this.PerformLayout();
    }

    /// <summary>
    /// Entry and exit are logged around the request; only UIInternal calls are acted on, and every
    /// other layer returns null.
    /// </summary>
    public override Object Dispatch( UiLayer functionType, int intData, object objData1, object objData2 )
    {
        Object retVal = null;

        Diagnostics.Log( TraceCategory.Info, StringResources.DecodeString( -1158614493 ), new object[] { functionType } );

        UiLayer internalCall = functionType;
        switch( internalCall )
        {
        case UiLayer.UIInternal:
            retVal = DoPluginRequestsAction( intData, objData2 );
            break;
        default:
            break;
        }

        Diagnostics.Log( TraceCategory.Info, StringResources.DecodeString( -1158614333 ), new object[] { functionType } );

        return retVal;
    }

    private object DoPluginRequestsAction( int intData, object objData1 )
    {
        object objOut = null;

        // intData carries an ActionKind; only ConfigureButtons does anything, and the returned
        // object is always null.
        ActionKind action = (ActionKind)intData;
        switch( action )
        {
        case ActionKind.ConfigureButtons:
            DoConfigureButtons();
            break;
        default:
            break;
        }

        return objOut;
    }

    #endregion
    #region Events
    /// <summary>
    /// Shows the buttons for the actions the user is allowed to perform.
    /// </summary>
    private void DoConfigureButtons()
    {
        // Get the actions permitted for this control list
        List<AccountState> permissions = null;
        // The form passes itself as the requester; a result that is not a List<AccountState>
        // becomes null through the cast and is treated as no permissions.
        Object resultsObject = appController.Dispatch( UiLayer.UIInternal,
                                                       (int)ActionKind.GetAllowedActions, this, null );

        permissions = resultsObject as List<AccountState>;

        // Assume the worst
        buttonClearDatabase.Visible = false;
        // All three buttons start hidden, so a null or empty permission list leaves none of them
        // usable.
        buttonUploadDatabase.Visible = false;
        buttonDownloadDatabase.Visible = false;

        if( permissions == null || permissions.Count == 0 )
        {
            return;
        }

        // Each permission can reveal at most one button; repeated entries or other values change
        // nothing.
        foreach( AccountState permission in permissions )
        {
            if( permission == AccountState.Erase )
            {
                buttonClearDatabase.Visible = true;
            }

            if( permission == AccountState.Upload )
            {
                buttonUploadDatabase.Visible = true;
            }

            if( permission == AccountState.Download )
            {
                buttonDownloadDatabase.Visible = true;
            }
        }
    }
    #endregion

    private void buttonClearDatabase_Click( object sender, EventArgs e )
    {
        // Storing first means the options are already saved when the controller handles the clear.
        databaseManagementUpdate();
        appController.Dispatch( UiLayer.UIInternal, (int)ActionKind.ClearDatabase, this, null );
    }

    private void buttonDownloadFolderBrowse_Click( object sender, EventArgs e )
    {
        bool ret = false;

        // The folder box changes only when the out flag comes back false; otherwise it keeps its
        // current text.
        String directory = AddressPicker.GetDirectoryNameFromSelection( out ret );
        if( !ret )
        {
            textBoxDownloadFolder.Text = directory;
        }
    }

    private void buttonDownloadDatabase_Click( object sender, EventArgs e )
    {
        databaseManagementUpdate();
        appController.Dispatch( UiLayer.UIInternal, (int)ActionKind.DownloadDatabase, this, null );
    }

    private void buttonUploadDatabase_Click( object sender, EventArgs e )
    {
        databaseManagementUpdate();
        appController.Dispatch( UiLayer.UIInternal, (int)ActionKind.UploadDatabase, this, null );
    }

    /// <summary>
    /// Shared by all three action buttons, so every action sees the same stored check box state and
    /// folder text.
    /// </summary>
    private void databaseManagementUpdate()
    {
        // Save information for future use...
        CredentialStore.SaveToggleTwenty( checkBoxCreateDirectory.Checked );
        CredentialStore.SaveTextFourteen( textBoxDownloadFolder.Text );
    }
}
