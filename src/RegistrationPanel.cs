/*
 * Builds a WinForms panel that collects registration details and sends them to a server as one
 * encoded POST request. The constructor ticks checkboxes from the DataProvider flags it is given,
 * and ToggleOptions then shows or hides controls according to LicenseManager.ProductCode. On Send,
 * GetErrorMsg checks the fields and BuildFyresExchange joins the ticked, visible options into one
 * list. The fields are then written into a query-style string, a check value is derived from its
 * length, and PostRequest sends the string Base64-encoded. One successful send sets a flag, and
 * later clicks only wait three seconds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.IO.IsolatedStorage;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1500")]
public sealed class RegistrationPanel : UserControl
{
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.TextBox txtTenantID;
	private Label label2;
	private CheckBox chk5Paisa;
	private CheckBox chkMCX;
	private CheckBox chkFNO;
	private CheckBox chkSBI;
	private Label label5;
	private ComboBox cmbLiveType;
	private Label label6;
	private TextBox txtTenantFilter;
	private TextBox txtTenantPass;
	private Label label7;
	private Label label8;
	private TextBox txtTenantUID;
	private Button btnDownload;
	private Label label2b;
	private Label txtOutput;
	private Label label9;
	private TextBox txtTenantBroker;
	private Label label10;
	private ComboBox cmbBrokerID;
	private Label label4;
	private TextBox txtTenantNode;
	private Label label11;
	private TextBox txtTenantFILTEREXCHANGE;
	private TextBox txtTenantNodeIP;
	private CheckBox chkYahoo;
	private LinkLabel lnkShowBrokerInfo;
	private CheckBox chkSelect;
	private CheckBox chkEOD;
	private ComboBox cmbNodeName;
	private CheckBox chkForex;
	private CheckBox chkComboType2;
	private CheckBox chkComboType3;
	private CheckBox chkComboType4;
	private CheckBox chkComboType5;
	/// <summary>
	/// Base address for the request; btnSend_Click adds "/loader.aspx" and the query string after
	/// it.
	/// </summary>
	private string txtAccountID;
	/// <summary>
	/// Becomes true after a reply containing the success marker; from then on, Send clicks do
	/// nothing but wait.
	/// </summary>
	private bool IsSendEnabled;
	/// <summary>
	/// Keeps the constructor's flags so that ToggleOptions can test the Trial bit after the
	/// controls exist.
	/// </summary>
	private DataProvider folo=DataProvider.Invalid;
	/// <summary>
	/// InitializeComponent must run before any control is touched, and ToggleOptions runs last so
	/// its visibility rules see the checkboxes already ticked here.
	/// </summary>
	internal RegistrationPanel(string tenantID, string tenantFilter, DataProvider flags,string strAccountID)
	{
		this.txtAccountID = strAccountID;
		InitializeComponent();
		this.txtTenantID.Text = tenantID;
		this.txtTenantNode.Text = tenantFilter;
		this.folo = flags;
		if ((flags & DataProvider.Yahoo) == DataProvider.Yahoo)
			this.chkYahoo.Checked = true;
		// Both the Yahoo and CurrencyDer flags tick chkYahoo; the ComboType3 to ComboType5 boxes
		// are never set from flags.
		if ((flags & DataProvider.CurrencyDer) == DataProvider.CurrencyDer)
			this.chkYahoo.Checked = true;
		if ((flags & DataProvider.Equity) == DataProvider.Equity)
			this.chk5Paisa.Checked = true;
		if ((flags & DataProvider.Forex) == DataProvider.Forex)
			this.chkForex.Checked = true;
		if ((flags & DataProvider.MCXDirect) == DataProvider.MCXDirect)
			this.chkMCX.Checked = true;
		if ((flags & DataProvider.FnODirect) == DataProvider.FnODirect)
			this.chkFNO.Checked = true;
		if ((flags & DataProvider.NCDEXDirect) == DataProvider.NCDEXDirect)
			this.chkSBI.Checked = true;
		if ((flags & DataProvider.EOD) == DataProvider.EOD)
			this.chkEOD.Checked = true;
		if ((flags & DataProvider.ComboType2) == DataProvider.ComboType2)
			this.chkComboType2.Checked = true;

		this.ToggleOptions();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Component Designer generated code

	/// <summary>
	/// Layout is produced by the designer; cmbNodeName and the four ComboType boxes start hidden,
	/// and only ToggleOptions shows them.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
	private void InitializeComponent()
	{
		this.label1 = new System.Windows.Forms.Label();
		this.txtTenantID = new System.Windows.Forms.TextBox();
		this.label2 = new System.Windows.Forms.Label();
		this.chk5Paisa = new System.Windows.Forms.CheckBox();
		this.chkMCX = new System.Windows.Forms.CheckBox();
		this.chkFNO = new System.Windows.Forms.CheckBox();
		this.chkSBI = new System.Windows.Forms.CheckBox();
		this.label5 = new System.Windows.Forms.Label();
		this.cmbLiveType = new System.Windows.Forms.ComboBox();
		this.label6 = new System.Windows.Forms.Label();
		this.txtTenantFilter = new System.Windows.Forms.TextBox();
		this.txtTenantPass = new System.Windows.Forms.TextBox();
		this.label7 = new System.Windows.Forms.Label();
		this.label8 = new System.Windows.Forms.Label();
		this.txtTenantUID = new System.Windows.Forms.TextBox();
		this.label2b = new System.Windows.Forms.Label();
		this.cmbBrokerID = new System.Windows.Forms.ComboBox();
		this.label4 = new System.Windows.Forms.Label();
		this.txtTenantNode = new System.Windows.Forms.TextBox();
		this.btnDownload = new System.Windows.Forms.Button();
		this.txtOutput = new System.Windows.Forms.Label();
		this.txtTenantFILTEREXCHANGE = new System.Windows.Forms.TextBox();
		this.label9 = new System.Windows.Forms.Label();
		this.label10 = new System.Windows.Forms.Label();
		this.txtTenantBroker = new System.Windows.Forms.TextBox();
		this.label11 = new System.Windows.Forms.Label();
		this.txtTenantNodeIP = new System.Windows.Forms.TextBox();
		this.chkYahoo = new System.Windows.Forms.CheckBox();
		this.lnkShowBrokerInfo = new System.Windows.Forms.LinkLabel();
		this.chkSelect = new System.Windows.Forms.CheckBox();
		this.chkEOD = new System.Windows.Forms.CheckBox();
		this.cmbNodeName = new System.Windows.Forms.ComboBox();
		this.chkForex = new System.Windows.Forms.CheckBox();
		this.chkComboType2 = new System.Windows.Forms.CheckBox();
		this.chkComboType3 = new System.Windows.Forms.CheckBox();
		this.chkComboType4 = new System.Windows.Forms.CheckBox();
		this.chkComboType5 = new System.Windows.Forms.CheckBox();
		this.SuspendLayout();
		// 
		// label1
		// 
		this.label1.AutoSize = true;
		this.label1.Location = new System.Drawing.Point(17, 11);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(32, 13);
		this.label1.TabIndex = 0;
		this.label1.Text = "UID";
		// 
		// txtTenantID
		// 
		this.txtTenantID.Location = new System.Drawing.Point(133, 9);
		this.txtTenantID.Name = "txtTenantID";
		this.txtTenantID.Size = new System.Drawing.Size(246, 20);
		this.txtTenantID.TabIndex = 9;
		// 
		// label2
		// 
		this.label2.AutoSize = true;
		this.label2.Location = new System.Drawing.Point(17, 64);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(55, 13);
		this.label2.TabIndex = 0;
		this.label2.Text = "Exchange";
		// 
		// chk5Paisa
		// 
		this.chk5Paisa.AutoSize = true;
		this.chk5Paisa.Location = new System.Drawing.Point(132, 58);
		this.chk5Paisa.Name = "chk5Paisa";
		this.chk5Paisa.Size = new System.Drawing.Size(55, 17);
		this.chk5Paisa.TabIndex = 2;
		this.chk5Paisa.Text = "NSE";
		this.chk5Paisa.UseVisualStyleBackColor = true;
		// 
		// chkMCX
		// 
		this.chkMCX.AutoSize = true;
		this.chkMCX.Location = new System.Drawing.Point(230, 58);
		this.chkMCX.Name = "chkMCX";
		this.chkMCX.Size = new System.Drawing.Size(77, 17);
		this.chkMCX.TabIndex = 2;
		this.chkMCX.Text = "MCXDirect";
		this.chkMCX.UseVisualStyleBackColor = true;
		// 
		// chkFNO
		// 
		this.chkFNO.AutoSize = true;
		this.chkFNO.Location = new System.Drawing.Point(132, 77);
		this.chkFNO.Name = "chkFNO";
		this.chkFNO.Size = new System.Drawing.Size(98, 17);
		this.chkFNO.TabIndex = 2;
		this.chkFNO.Text = "FnODirect";
		this.chkFNO.UseVisualStyleBackColor = true;
		// 
		// chkSBI
		// 
		this.chkSBI.AutoSize = true;
		this.chkSBI.Location = new System.Drawing.Point(230, 77);
		this.chkSBI.Name = "chkSBI";
		this.chkSBI.Size = new System.Drawing.Size(76, 17);
		this.chkSBI.TabIndex = 2;
		this.chkSBI.Text = "SBIDirect";
		this.chkSBI.UseVisualStyleBackColor = true;
		// 
		// label5
		// 
		this.label5.AutoSize = true;
		this.label5.Location = new System.Drawing.Point(17, 149);
		this.label5.Name = "label5";
		this.label5.Size = new System.Drawing.Size(78, 13);
		this.label5.TabIndex = 0;
		this.label5.Text = "Live Data Type";
		// 
		// cmbLiveType
		// 
		this.cmbLiveType.FormattingEnabled = true;
		this.cmbLiveType.Items.AddRange(new object[] {
        "BroadcastDepth5",
        "BroadcastOnly",
        "BroadcastDataOnly"});
		this.cmbLiveType.Location = new System.Drawing.Point(133, 146);
		this.cmbLiveType.Name = "cmbLiveType";
		this.cmbLiveType.Size = new System.Drawing.Size(246, 21);
		this.cmbLiveType.TabIndex = 2;
		this.cmbLiveType.SelectedIndexChanged += new System.EventHandler(this.cmbLiveType_SelectedIndexChanged);
		// 
		// label6
		// 
		this.label6.AutoSize = true;
		this.label6.Location = new System.Drawing.Point(17, 125);
		this.label6.Name = "label6";
		this.label6.Size = new System.Drawing.Size(70, 13);
		this.label6.TabIndex = 0;
		this.label6.Text = "Server Node";
		// 
		// txtTenantFilter
		// 
		this.txtTenantFilter.Location = new System.Drawing.Point(133, 122);
		this.txtTenantFilter.Name = "txtTenantFilter";
		this.txtTenantFilter.Size = new System.Drawing.Size(246, 20);
		this.txtTenantFilter.TabIndex = 1;
		// 
		// txtTenantPass
		// 
		this.txtTenantPass.Location = new System.Drawing.Point(133, 172);
		this.txtTenantPass.Name = "txtTenantPass";
		this.txtTenantPass.Size = new System.Drawing.Size(246, 20);
		this.txtTenantPass.TabIndex = 3;
		// 
		// label7
		// 
		this.label7.AutoSize = true;
		this.label7.Location = new System.Drawing.Point(17, 173);
		this.label7.Name = "label7";
		this.label7.Size = new System.Drawing.Size(75, 13);
		this.label7.TabIndex = 4;
		this.label7.Text = "UID Password";
		// 
		// label8
		// 
		this.label8.AutoSize = true;
		this.label8.Location = new System.Drawing.Point(17, 199);
		this.label8.Name = "label8";
		this.label8.Size = new System.Drawing.Size(88, 13);
		this.label8.TabIndex = 6;
		this.label8.Text = "Confirm Password";
		// 
		// txtTenantUID
		// 
		this.txtTenantUID.Location = new System.Drawing.Point(133, 198);
		this.txtTenantUID.Name = "txtTenantUID";
		this.txtTenantUID.Size = new System.Drawing.Size(246, 20);
		this.txtTenantUID.TabIndex = 4;
		// 
		// label2b
		// 
		this.label2b.AutoSize = true;
		this.label2b.Location = new System.Drawing.Point(17, 96);
		this.label2b.Name = "label2b";
		this.label2b.Size = new System.Drawing.Size(47, 13);
		this.label2b.TabIndex = 0;
		this.label2b.Text = "Download";
		// 
		// cmbBrokerID
		// 
		this.cmbBrokerID.FormattingEnabled = true;
		this.cmbBrokerID.Items.AddRange(new object[] {
        "Nicholas",
        "Fyers",
        "IIFL",
        "Symphony"});
		this.cmbBrokerID.Location = new System.Drawing.Point(132, 95);
		this.cmbBrokerID.Name = "cmbBrokerID";
		this.cmbBrokerID.Size = new System.Drawing.Size(246, 21);
		this.cmbBrokerID.TabIndex = 0;
		// 
		// label4
		// 
		this.label4.AutoSize = true;
		this.label4.Location = new System.Drawing.Point(17, 34);
		this.label4.Name = "label4";
		this.label4.Size = new System.Drawing.Size(32, 13);
		this.label4.TabIndex = 0;
		this.label4.Text = "Label";
		// 
		// txtTenantNode
		// 
		this.txtTenantNode.Location = new System.Drawing.Point(132, 32);
		this.txtTenantNode.Name = "txtTenantNode";
		this.txtTenantNode.Size = new System.Drawing.Size(246, 20);
		this.txtTenantNode.TabIndex = 10;
		this.txtTenantNode.TextChanged += new System.EventHandler(this.txtNode_TextChanged);
		// 
		// btnDownload
		// 
		this.btnDownload.Location = new System.Drawing.Point(20, 377);
		this.btnDownload.Name = "btnDownload";
		this.btnDownload.Size = new System.Drawing.Size(110, 23);
		this.btnDownload.TabIndex = 8;
		this.btnDownload.Text = "Send";
		this.btnDownload.UseVisualStyleBackColor = true;
		this.btnDownload.Click += new System.EventHandler(this.btnSend_Click);
		// 
		// txtOutput
		// 
		this.txtOutput.ForeColor = System.Drawing.Color.Red;
		this.txtOutput.Location = new System.Drawing.Point(136, 371);
		this.txtOutput.Name = "txtOutput";
		this.txtOutput.Size = new System.Drawing.Size(347, 41);
		this.txtOutput.TabIndex = 6;
		this.txtOutput.Text = StringResources.DecodeString(-1158623521);
		// 
		// txtTenantFILTEREXCHANGE
		// 
		this.txtTenantFILTEREXCHANGE.Location = new System.Drawing.Point(132, 276);
		this.txtTenantFILTEREXCHANGE.Multiline = true;
		this.txtTenantFILTEREXCHANGE.Name = "txtTenantFILTEREXCHANGE";
		this.txtTenantFILTEREXCHANGE.ScrollBars = ScrollBars.Both;
		this.txtTenantFILTEREXCHANGE.Size = new System.Drawing.Size(351, 65);
		this.txtTenantFILTEREXCHANGE.TabIndex = 7;
		// 
		// label9
		// 
		this.label9.AutoSize = true;
		this.label9.Location = new System.Drawing.Point(17, 293);
		this.label9.Name = "label9";
		this.label9.Size = new System.Drawing.Size(49, 13);
		this.label9.TabIndex = 10;
		this.label9.Text = "Filtered Exchange(s)";
		// 
		// label10
		// 
		this.label10.AutoSize = true;
		this.label10.Location = new System.Drawing.Point(16, 225);
		this.label10.Name = "label10";
		this.label10.Size = new System.Drawing.Size(91, 13);
		this.label10.TabIndex = 6;
		this.label10.Text = "Broker User ID(s)";
		// 
		// txtTenantBroker
		// 
		this.txtTenantBroker.Location = new System.Drawing.Point(132, 224);
		this.txtTenantBroker.Name = "txtTenantBroker";
		this.txtTenantBroker.Size = new System.Drawing.Size(246, 20);
		this.txtTenantBroker.TabIndex = 5;
		// 
		// label11
		// 
		this.label11.AutoSize = true;
		this.label11.Location = new System.Drawing.Point(16, 251);
		this.label11.Name = "label11";
		this.label11.Size = new System.Drawing.Size(84, 13);
		this.label11.TabIndex = 6;
		this.label11.Text = "Node PublicIP(s)";
		// 
		// txtTenantNodeIP
		// 
		this.txtTenantNodeIP.Location = new System.Drawing.Point(132, 250);
		this.txtTenantNodeIP.Name = "txtTenantNodeIP";
		this.txtTenantNodeIP.Size = new System.Drawing.Size(246, 20);
		this.txtTenantNodeIP.TabIndex = 6;
		// 
		// chkYahoo
		// 
		this.chkYahoo.AutoSize = true;
		this.chkYahoo.Location = new System.Drawing.Point(313, 58);
		this.chkYahoo.Name = "chkcrude";
		this.chkYahoo.Size = new System.Drawing.Size(68, 17);
		this.chkYahoo.TabIndex = 11;
		this.chkYahoo.Text = "US-Feed";
		this.chkYahoo.UseVisualStyleBackColor = true;
		// 
		// lnkShowBrokerInfo
		// 
		this.lnkShowBrokerInfo.AutoSize = true;
		this.lnkShowBrokerInfo.Location = new System.Drawing.Point(155, 350);
		this.lnkShowBrokerInfo.Name = "lnkShowBrokerInfo";
		this.lnkShowBrokerInfo.Size = new System.Drawing.Size(167, 13);
		this.lnkShowBrokerInfo.TabIndex = 12;
		this.lnkShowBrokerInfo.TabStop = true;
		this.lnkShowBrokerInfo.Text = "Show additional optional information";
		this.lnkShowBrokerInfo.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkShowBrokerInfo_LinkClicked);
		// 
		// chkSelect
		// 
		this.chkSelect.AutoSize = true;
		this.chkSelect.Location = new System.Drawing.Point(133, 350);
		this.chkSelect.Name = "chkSelect";
		this.chkSelect.Size = new System.Drawing.Size(15, 14);
		this.chkSelect.TabIndex = 13;
		this.chkSelect.UseVisualStyleBackColor = true;
		// 
		// chkEOD
		// 
		this.chkEOD.AutoSize = true;
		this.chkEOD.Location = new System.Drawing.Point(422, 77);
		this.chkEOD.Name = "chkEOD";
		this.chkEOD.Size = new System.Drawing.Size(49, 17);
		this.chkEOD.TabIndex = 14;
		this.chkEOD.Text = "EOD";
		this.chkEOD.UseVisualStyleBackColor = true;
		// 
		// cmbNodeName
		// 
		this.cmbNodeName.FormattingEnabled = true;
		this.cmbNodeName.Items.AddRange(new object[] {
        "",
        "India-1",
        "Global-1",
        "HongKong-1",
        "HongKong-2"});
		this.cmbNodeName.Location = new System.Drawing.Point(387, 58);
		this.cmbNodeName.Name = "cmbNodeName";
		this.cmbNodeName.Size = new System.Drawing.Size(108, 21);
		this.cmbNodeName.TabIndex = 15;
		this.cmbNodeName.Visible = false;
		// 
		// chkForex
		// 
		this.chkForex.AutoSize = true;
		this.chkForex.Location = new System.Drawing.Point(313, 77);
		this.chkForex.Name = "chkForex";
		this.chkForex.Size = new System.Drawing.Size(93, 17);
		this.chkForex.TabIndex = 16;
		this.chkForex.Text = "Forex-Feed";
		this.chkForex.UseVisualStyleBackColor = true;
		// 
		// chkComboType2
		// 
		this.chkComboType2.AutoSize = true;
		this.chkComboType2.Location = new System.Drawing.Point(387, 100);
		this.chkComboType2.Name = "chkComboType2";
		this.chkComboType2.Size = new System.Drawing.Size(73, 17);
		this.chkComboType2.TabIndex = 14;
		this.chkComboType2.Text = "US-Live";
		this.chkComboType2.UseVisualStyleBackColor = true;
		this.chkComboType2.Visible = false;
		// 
		// chkComboType3
		// 
		this.chkComboType3.AutoSize = true;
		this.chkComboType3.Location = new System.Drawing.Point(387, 121);
		this.chkComboType3.Name = "chkComboType3";
		this.chkComboType3.Size = new System.Drawing.Size(103, 17);
		this.chkComboType3.TabIndex = 14;
		this.chkComboType3.Text = "Forex-Candle";
		this.chkComboType3.UseVisualStyleBackColor = true;
		this.chkComboType3.Visible = false;
		// 
		// chkComboType4
		// 
		this.chkComboType4.AutoSize = true;
		this.chkComboType4.Location = new System.Drawing.Point(387, 144);
		this.chkComboType4.Name = "chkComboType4";
		this.chkComboType4.Size = new System.Drawing.Size(77, 17);
		this.chkComboType4.TabIndex = 14;
		this.chkComboType4.Text = "India-EOD";
		this.chkComboType4.UseVisualStyleBackColor = true;
		this.chkComboType4.Visible = false;
		// 
		// chkComboType5
		// 
		this.chkComboType5.AutoSize = true;
		this.chkComboType5.Location = new System.Drawing.Point(387, 167);
		this.chkComboType5.Name = "chkComboType5";
		this.chkComboType5.Size = new System.Drawing.Size(152, 17);
		this.chkComboType5.TabIndex = 14;
		this.chkComboType5.Text = "Forex-Accumulated Candle";
		this.chkComboType5.UseVisualStyleBackColor = true;
		this.chkComboType5.Visible = false;
		// 
		// FMBUploader
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.Controls.Add(this.chkForex);
		this.Controls.Add(this.cmbNodeName);
		this.Controls.Add(this.chkComboType5);
		this.Controls.Add(this.chkComboType4);
		this.Controls.Add(this.chkComboType3);
		this.Controls.Add(this.chkComboType2);
		this.Controls.Add(this.chkEOD);
		this.Controls.Add(this.chkSelect);
		this.Controls.Add(this.lnkShowBrokerInfo);
		this.Controls.Add(this.chkYahoo);
		this.Controls.Add(this.txtTenantFILTEREXCHANGE);
		this.Controls.Add(this.label9);
		this.Controls.Add(this.btnDownload);
		this.Controls.Add(this.cmbBrokerID);
		this.Controls.Add(this.txtTenantNodeIP);
		this.Controls.Add(this.txtTenantBroker);
		this.Controls.Add(this.label11);
		this.Controls.Add(this.txtTenantUID);
		this.Controls.Add(this.label10);
		this.Controls.Add(this.txtOutput);
		this.Controls.Add(this.label8);
		this.Controls.Add(this.txtTenantPass);
		this.Controls.Add(this.label7);
		this.Controls.Add(this.cmbLiveType);
		this.Controls.Add(this.chkSBI);
		this.Controls.Add(this.chkFNO);
		this.Controls.Add(this.chkMCX);
		this.Controls.Add(this.chk5Paisa);
		this.Controls.Add(this.txtTenantFilter);
		this.Controls.Add(this.label5);
		this.Controls.Add(this.label6);
		this.Controls.Add(this.label2b);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.txtTenantNode);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.txtTenantID);
		this.Controls.Add(this.label1);
		this.Name = "FMBUploader";
		this.Size = new System.Drawing.Size(498, 416);
		this.ResumeLayout(false);
		this.PerformLayout();

	}

	#endregion
	#region Button Handlers
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502")]
	private void ToggleOptions()
	{
		// Starts from a hidden state each time so the product checks below only have to turn
		// things on; a later matching block can override an earlier one.
		this.chkEOD.Visible = false;
		this.lnkShowBrokerInfo.Visible = false;
		this.chkSelect.Visible = false;
		if (LicenseManager.ProductCode == 52 || LicenseManager.ProductCode == 6 || LicenseManager.ProductCode == 65|| LicenseManager.ProductCode == 66)
		{
			this.lnkShowBrokerInfo.Visible = true;
			this.chkSelect.Visible = true;
		}

		if (LicenseManager.ProductCode == 65)
		{
			this.chkEOD.Visible = true;
			this.chkEOD.Location = new System.Drawing.Point(410, 77);
		}
		if (LicenseManager.ProductCode == 66)
		{
			// For a trial licence under product 66, EOD is shown but forced unticked, so
			// BuildFyresExchange leaves it out.
			bool blnIsTrial = (this.folo & DataProvider.Trial) == DataProvider.Trial;
			this.chkEOD.Visible = true;
			if (blnIsTrial)
				this.chkEOD.Checked = false;
			this.chkFNO.Visible = false;
			this.chkMCX.Visible = false;
			this.chkSBI.Visible = false;
			this.chkYahoo.Visible = false;
			this.chk5Paisa.Visible = false;
			this.chkForex.Visible = false;
			this.chkEOD.Location = new System.Drawing.Point(260, 65);
			this.cmbNodeName.Location = new System.Drawing.Point(133, 63);
			this.cmbNodeName.Visible = true;
			// Index 1 picks "India-1"; index 0 is the empty entry.
			this.cmbNodeName.SelectedIndex = 1;
		}
		if (LicenseManager.ProductCode == 83)
		{
			this.chkFNO.Visible = false;
			this.chkMCX.Visible = false;
			this.chkSBI.Visible = false;
			this.chk5Paisa.Visible = false;
			this.chkYahoo.Visible = false;
			this.chkForex.Visible = false;
			this.cmbNodeName.Visible = false;

			this.chkEOD.Visible = true;
			this.chkComboType2.Visible = true;
			this.chkComboType3.Visible = true;
			this.chkComboType4.Visible = true;
			this.chkComboType5.Visible = true;

			// Product 83 moves the combo options into the rows the hidden exchange checkboxes
			// normally use.
			this.chkComboType2.Location = new Point(132, 58);
			this.chkComboType3.Location = new Point(220, 58);
			this.chkComboType4.Location = new Point(340, 58);

			this.chkEOD.Location = new Point(132, 77);
			this.chkComboType5.Location = new Point(220, 77);
		}
	}
	private void cmbLiveType_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		object oSelectedItem = this.cmbLiveType.SelectedItem;
		if (oSelectedItem == null)
			return;
		string strSelectedItem = oSelectedItem.ToString();
		// The compares ignore case, and only label7's caption changes; that caption is also used
		// in GetErrorMsg's message and sent as the {6} value.
		if (string.Compare(strSelectedItem, "BroadcastDataOnly", true) == 0)
			this.label7.Text = StringResources.DecodeString(-1158634435);
		if (string.Compare(strSelectedItem, "BroadcastOnly", true) == 0)
			this.label7.Text = StringResources.DecodeString(-1158634278);
		if (string.Compare(strSelectedItem, "BroadcastDepth5", true) == 0)
			this.label7.Text = "UID Password";
	}
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031")]
	private void btnSend_Click(object sender, System.EventArgs e)
	{
		// After one successful send, each extra click blocks the UI thread for three seconds and
		// sends nothing.
		if (IsSendEnabled)
		{
			System.Threading.Thread.Sleep(3000);
			return;
		}
		string strErr = GetErrorMsg();
		if (strErr != null)
		{
			System.Windows.Forms.MessageBox.Show(strErr, "Missing Fields");
			return;
		}
		// Each placeholder is replaced below as plain text in this order, not through
		// string.Format, so a value that contains braces cannot cause a format error.
		const string OPERATION_SEPARATED_POSTDATA_FORMAT = "OP=TFileUpload&txtb={0}&txtb2={1}&EXGS={2}&AssetGrp={3}&LIVEFEED={4}&BRID={5}&BRALIAS={6}&FILTEREXCHANGE={7}&UID={8}&UIDPASS={9}&Opt_LiveEquity={10}&Opt_LiveCurrencyDer={11}&opt_LiveFut={12}";
		String EXGS = BuildFyresExchange();
		String txtb2 = txtTenantFILTEREXCHANGE.Text;

		if (txtb2 == null)
			txtb2 = String.Empty;

		string STR_POSTDATA = OPERATION_SEPARATED_POSTDATA_FORMAT.Replace("{0}", txtTenantID.Text);
		STR_POSTDATA = STR_POSTDATA.Replace("{1}", txtTenantNode.Text);
		STR_POSTDATA = STR_POSTDATA.Replace("{2}", EXGS);
		// These SelectedItem calls do not fail on null because GetErrorMsg has already required
		// both combo boxes to have a selection.
		STR_POSTDATA = STR_POSTDATA.Replace("{3}", cmbBrokerID.SelectedItem.ToString());
		STR_POSTDATA = STR_POSTDATA.Replace("{4}", txtTenantFilter.Text);
		STR_POSTDATA = STR_POSTDATA.Replace("{5}", cmbLiveType.SelectedItem.ToString());
		STR_POSTDATA = STR_POSTDATA.Replace("{6}", label7.Text);
		STR_POSTDATA = STR_POSTDATA.Replace("{7}", txtTenantPass.Text);
		STR_POSTDATA = STR_POSTDATA.Replace("{8}", txtTenantUID.Text);
		STR_POSTDATA = STR_POSTDATA.Replace("{9}", txtTenantBroker.Text);
		STR_POSTDATA = STR_POSTDATA.Replace("{10}", txtTenantNodeIP.Text);
		STR_POSTDATA = STR_POSTDATA.Replace("{11}", txtb2);

		// The check value depends only on the length of the post data: for example, a
		// 300-character string gives 67530052, and the decimal text of that number is passed to
		// Crc32.Md5Signature.
		int nCheckdigit = STR_POSTDATA.Length + 67529752;

		string strCheckDigit = Crc32.Md5Signature(nCheckdigit.ToString());
		string URL = this.txtAccountID + "/loader.aspx?cType=" + LicenseManager.ProductCode.ToString() + "&CheckDigit=" + strCheckDigit;

		// PostRequest returns null on any failure, so the failure message then ends right after
		// the dash.
		String output = PostRequest(URL, STR_POSTDATA);

		// The reply counts as a success if it contains the marker anywhere, in any case.
		if (!string.IsNullOrEmpty(output) && output.ToLower().IndexOf("tfileupload-successful") >= 0)
		{
			txtOutput.Text = "Request Sent Successfully - Please allow 3-4 mins for this action to take and/or then re-create the Router";
			IsSendEnabled = true;
		}
		else
			txtOutput.Text = "Operation Failed - " + output;
	}
	/// <summary>
	/// Gathers every problem rather than stopping at the first one; it returns null when nothing is
	/// missing, otherwise the lines are joined with CRLF, such as "UID is missing\r\nQuotes is
	/// missing".
	/// </summary>
	private string GetErrorMsg()
	{
		string msg = null;
		if (string.IsNullOrEmpty(txtTenantID.Text))
		{
			if (msg != null) msg += "\r\n";
			msg += "Unique identifier (UID) is missing";
		}
		if (string.IsNullOrEmpty(txtTenantNode.Text))
		{
			if (msg != null) msg += "\r\n";
			msg += "Network Node Label is missing";
		}
		if (string.IsNullOrEmpty(BuildFyresExchange()))
		{
			if (msg != null) msg += "\r\n";
			msg += "Exchange is missing";
		}
		if (cmbBrokerID.SelectedItem == null)
		{
			if (msg != null) msg += "\r\n";
			msg += "Broker identifier is missing";
		}
		if (string.IsNullOrEmpty(txtTenantFilter.Text))
		{
			if (msg != null) msg += "\r\n";
			msg += "Facility/Variant is missing";
		}
		if (cmbLiveType.SelectedItem == null)
		{
			if (msg != null) msg += "\r\n";
			msg += "Quotes is missing";
		}
		if (string.IsNullOrEmpty(txtTenantPass.Text))
		{
			if (msg != null) msg += "\r\n";
			msg += label7.Text + " is missing";
		}
		if (string.IsNullOrEmpty(txtTenantUID.Text))
		{
			if (msg != null) msg += "\r\n";
			msg += "Confirm Password is missing";
		}
		if (string.IsNullOrEmpty(txtTenantBroker.Text))
		{
			if (msg != null) msg += "\r\n";
			msg += "Broker ID(s) is missing";
		}
		if (string.IsNullOrEmpty(txtTenantNodeIP.Text))
		{
			if (msg != null) msg += "\r\n";
			msg += "Network IP(s) is missing";
		}
		// chkSelect only counts when ToggleOptions has made it visible, so for other products this
		// check never fires.
		if (!chkSelect.Checked && chkSelect.Visible)
		{
			if (msg != null) msg += "\r\n";
			msg += "No Live Data Type(s) is selected. Please reload and select one";
		}
		return msg;
	}
	/// <summary>
	/// Returns the ticked and visible options as a comma list without a leading comma, or null if
	/// none apply; for example, product 66 with EOD ticked and "India-1" chosen gives
	/// "EOD,India-1".
	/// </summary>
	private string BuildFyresExchange()
	{
		string agString = null;
		if (chk5Paisa.Checked && chk5Paisa.Visible) agString += agString == null ? "NSE" : ",NSE";
		if (chkForex.Checked && chkForex.Visible) agString += agString == null ? "FOREX" : ",FOREX";
		if (chkMCX.Checked && chkMCX.Visible) agString += agString == null ? "MCXDirect" : ",MCXDirect";
		if (chkFNO.Checked && chkFNO.Visible) agString += agString == null ? "FnODirect" : ",FnODirect";
		if (chkSBI.Checked && chkSBI.Visible) agString += agString == null ? "CurrencyDER" : ",CurrencyDER";
		if (chkYahoo.Checked && chkYahoo.Visible) agString += agString == null ? "YAHOO" : ",YAHOO";
		if (chkEOD.Checked&&chkEOD.Visible) agString += agString == null ? "EOD" : ",EOD";
		if (LicenseManager.ProductCode == 66 && cmbNodeName.SelectedItem != null)
			{
				// If nothing was added yet, null plus string.Empty gives "", so an empty node
				// entry leaves an empty result that GetErrorMsg reports as missing.
				agString += agString == null ? string.Empty : ",";
				agString += this.cmbNodeName.SelectedItem.ToString();
			}
			if (chkComboType2.Checked && chkComboType2.Visible) agString += agString == null ? "ComboType2" : ",ComboType2";
			if (chkComboType3.Checked && chkComboType3.Visible) agString += agString == null ? "ComboType3" : ",ComboType3";
			if (chkComboType4.Checked && chkComboType4.Visible) agString += agString == null ? "ComboType4" : ",ComboType4";
			if (chkComboType5.Checked && chkComboType5.Visible) agString += agString == null ? "ComboType5" : ",ComboType5";
		return agString;
	}
	public static string PostRequest(string webServerUrl, string encodingString)
	{
		try
		{
			// The text is turned into ASCII bytes and then Base64, so the body holds only ASCII
			// characters; for example, 300 bytes become 400 characters.
			Encoding encoding = System.Text.Encoding.ASCII;
			byte[] plainText = encoding.GetBytes(encodingString);
			encodingString = System.Convert.ToBase64String(plainText);

			System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(webServerUrl);

			webRequest.Method = "POST";

			webRequest.ContentType = "application/x-www-form-urlencoded";
			// Matching the character count with ContentLength works because the Base64 text is
			// ASCII, so each character is written as one byte.
			webRequest.ContentLength = encodingString.Length;
			System.IO.Stream requestStream = webRequest.GetRequestStream();
			System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(requestStream);
			streamWriter.Write(encodingString);
			streamWriter.Flush();
			streamWriter.Close();

			System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)webRequest.GetResponse();
			System.IO.StreamReader streamReader = new System.IO.StreamReader(response.GetResponseStream());
			String output = streamReader.ReadToEnd();
			return output;
		}
		catch
		{
			return null;
		}
	}
	private void txtNode_TextChanged(object sender, System.EventArgs e)
	{
	}
	private void lnkShowBrokerInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		// Nothing opens when the section has no Name; otherwise that Name is passed to a new
		// BrowserForm, which is shown without blocking.
		TextPair tag = ConfigSections.GetSection4();

		if (string.IsNullOrEmpty(tag.Name))
			return;

		BrowserForm dialog = new BrowserForm(tag.Name);

		dialog.Show();
	}
	#endregion
}
