/*
 * Collects details of a business enquiry in a WinForms user control, checks them and posts them as
 * JSON to a URL the caller supplies. A click on the send button runs ValidateInput, which calls
 * GetCategories. It then fills a JSON template with field text passed through EscapeJson and posts
 * it through RegistrationPanel.PostRequest with a signed query string. The enquirySent flag
 * carries state between clicks: once a reply contains "email sent", later clicks post nothing.
 * InitializeComponent creates every control, so it must run before the constructor touches any of
 * them.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Text;

/// <summary>
/// Get whereis enquiry details.
/// Compile the request.
/// Send the request.
/// </summary>
public sealed class SubmissionFormControl : UserControl
{
    /// <summary>
    /// Base URL for the post; each send appends a query string with process, siteid and hash to it.
    /// </summary>
    private string submitUrl;
    // Indicator to say whether the enquiry has been sent or not.
    private bool enquirySent;
    private IContainer components = null;
    private CheckBox readAgreeChk;
    private LinkLabel termsLink;
    private TextBox commentsTb;
    private Label commentsLb;
    private Button sendBtn;
    private TextBox emailTb;
    private Label emailLb;
    private TextBox businessNameTb;
    private Label businessNameLb;
    private Label notifyLb;
    private PictureBox whereisPb;
    private PictureBox logoPb;

    /// <summary>
    /// Starts as DataProvider.Invalid and is replaced by the constructor's region argument.
    /// </summary>
    private DataProvider provider = DataProvider.Invalid;

    private ComboBox requestFormatCb;
    private Label requestLb;
    private Label addressLb;
    private TextBox addressTb;
    private Label countryTownLb;
    private TextBox countryTownTb;
    private Label businessPhoneLb;
    private TextBox businessPhoneTb;
    private Label cellphoneLb;
    private TextBox cellphoneTb;
    private Label requestExpLb;
    private Label regionsLb;
    private CheckBox northChk;
    private CheckBox northEastChk;
    private CheckBox southChk;
    private CheckBox southWestChk;
    private CheckBox eastChk;
    private CheckBox westChk;
    private CheckBox southEastChk;
    private CheckBox northWestChk;

    internal SubmissionFormControl ( string businessName, string email, DataProvider region, string postUrl, string logoSource ) {
        submitUrl = postUrl;
        // Creates every child control, so it must come before the text boxes and combo box are
        // assigned below.
        InitializeComponent ();
        businessNameTb.Text = businessName;
        emailTb.Text = email;
        provider = region;
        // Index 0 is the "Select an item" placeholder, which ValidateInput rejects, so the user
        // must pick a real request type.
        requestFormatCb.SelectedIndex = 0;
        // Show our identity.
        string logoPath = BackupManager.GetBackupPath();
        // ProtectFile is given the caller's logo source and the path GetBackupPath returned, and
        // the picture box then loads its image from that same path.
        BackupManager.ProtectFile ( logoSource, logoPath );

        logoPb.Image = System.Drawing.Image.FromFile ( logoPath );
    }

    private void requestFormatCb_SelectedIndexChanged(object o, EventArgs e) {
    }

    // Validate all the items.
    private string ValidateInput() {
        // Stays null while every check passes, so a null return means the input is valid; each
        // failed check appends its message, with a newline first once a message is already
        // present, so an empty name and an empty email give two lines.
        string strerr = null;
        if ( string.IsNullOrEmpty ( businessNameTb.Text ) == true ){
            if ( strerr != null )
                strerr += Environment.NewLine;
            strerr += "You must enter a business name.";
        }
        if ( string.IsNullOrEmpty ( emailTb.Text ) == true )
        {
            if (strerr != null)
                strerr += Environment.NewLine;
            strerr += "You must enter your email.";
        }
        // A missing item, empty text or the placeholder text all count as no selection; the
        // placeholder comparison ignores case.
        if ( requestFormatCb.SelectedItem == null || string.IsNullOrEmpty ( requestFormatCb.SelectedItem.ToString () ) == true || string.Compare ( "Select an item", requestFormatCb.SelectedItem.ToString (), true ) == 0 )
        {
            if (strerr != null)
                strerr += Environment.NewLine;
            strerr += "You must enter a subject line for your business.";
        }
        if ( string.IsNullOrEmpty ( addressTb.Text ) == true ) {
            if ( strerr != null )
                strerr += Environment.NewLine;
            strerr += "Address is invalid, please enter 'nil' if once not avaliable.";
        }
        if ( string.IsNullOrEmpty ( countryTownTb.Text ) == true )
        {
            if (strerr != null)
                strerr += Environment.NewLine;
            strerr += "Country/Town is invalid, please enter 'nil' if once not avaliable.";
        }
        if ( string.IsNullOrEmpty ( cellphoneTb.Text ) == true )
        {
            if (strerr != null)
                strerr += Environment.NewLine;
            strerr += "Phone Number is invalid, please enter 'nil' if once not avaliable.";
        }
        if ( string.IsNullOrEmpty ( businessPhoneTb.Text ) == true )
        {
            if (strerr != null)
                strerr += Environment.NewLine;
            strerr += "Mobile Number is invalid, please enter 'nil' if once not avaliable.";
        }
        // The agreement box is required only while it is visible.
        if ( readAgreeChk.Checked == false && readAgreeChk.Visible == true )
        {
            if (strerr != null)
                strerr += Environment.NewLine;
            strerr += "You have not read and agreed with the 'whereis' approval terms for problem free communications";
        }

        // GetCategories returns null when no visible box is checked, and that fails this check.
        string categories = GetCategories ();
        // Validate the categories.
        if ( string.IsNullOrEmpty ( categories ) == true ) {
            if ( strerr != null )
                strerr += Environment.NewLine;

            strerr += "You have not selected a category for your business.\nPlease select atleast one option.";
        }
        return strerr;
    }

    // Provides details on our terms etc.
    private void termsLink_LinkClicked(object o, LinkLabelLinkClickedEventArgs e) {
        // If no page name is configured the click does nothing; otherwise the page opens in a
        // separate BrowserForm that does not block this control.
        TextPair termsPage = ConfigSections.GetSection4 ();
        if ( string.IsNullOrEmpty ( termsPage.Name ) == true )
            return;

        BrowserForm helpForm = new BrowserForm ( termsPage.Name );
        helpForm.Show ();
    }

    // Get whereis categories.
    private string GetCategories() {
        // Builds a comma-separated list in the fixed order West, North, East, SouthWest,
        // NorthWest, South, NorthEast, SouthEast, whatever the on-screen layout; for example,
        // South and North checked give "North, South". Checked boxes that are hidden are skipped,
        // and null is returned when no box qualifies.
        string categories = null;
        if ( westChk.Checked == true && westChk.Visible == true ) {
            categories += categories == null ? "West" : ", West";
        }
        if ( northChk.Checked == true && northChk.Visible == true ) {
            categories += categories == null ? "North" : ", North";
        }
        if ( eastChk.Checked == true && eastChk.Visible == true ) {
            categories += categories == null ? "East" : ", East";
        }
        if ( southWestChk.Checked == true && southWestChk.Visible == true ) {
            categories += categories == null ? "SouthWest" : ", SouthWest";
        }
        if ( northWestChk.Checked == true && northWestChk.Visible == true ) {
            categories += categories == null ? "NorthWest" : ", NorthWest";
        }
        if ( southChk.Checked == true && southChk.Visible == true ) {
            categories += categories == null ? "South" : ", South";
        }
        if ( northEastChk.Checked == true && northEastChk.Visible == true ) {
            categories += categories == null ? "NorthEast" : ", NorthEast";
        }
        if ( southEastChk.Checked == true && southEastChk.Visible == true ) {
            categories += categories == null ? "SouthEast" : ", SouthEast";
        }
        return categories;
    }

    // Make text safe to place inside a JSON string value.
    private static string EscapeJson ( string value ) {
        // Null becomes an empty string, so the template placeholder is still replaced.
        if ( value == null )
            return string.Empty;
        StringBuilder sb = new StringBuilder ( value.Length );
        foreach ( char c in value ) {
            switch ( c ) {
                case '"': sb.Append ( "\\\"" ); break;
                case '\\': sb.Append ( "\\\\" ); break;
                case '\n': sb.Append ( "\\n" ); break;
                case '\r': sb.Append ( "\\r" ); break;
                case '\t': sb.Append ( "\\t" ); break;
                default:
                    if ( c < ' ' )
                        sb.Append ( "\\u" ).Append ( ((int)c).ToString ( "x4" ) );
                    else
                        sb.Append ( c );
                    break;
            }
        }
        return sb.ToString ();
    }

    // Send whereis enquiry.
    private void sendBtn_Click(object o, EventArgs e) {
        // Check if we are allowed to send.
        if ( enquirySent == true ) {
            // After a successful send, further clicks pause the UI thread for three seconds and
            // post nothing.
            Thread.Sleep ( 3000 );
            return;
        }
        // Check if all the information appears valid.
        string strerr = ValidateInput ();
        // All messages from ValidateInput appear in one box, and nothing is sent.
        if ( strerr != null ) {
            MessageBox.Show ( strerr, "Check on Required information!!!" );
            return;
        }
        // Prepare request.
        string request = "{\"customValues\":[{\"key\":\"ItemType\",\"value\":\"whereis\"},{\"key\":\"State\",\"value\":\"{0}\"},{\"key\":\"Categories\", \"value\": \"{1}\"}], \"lastName\":\"{2}\",\"firstName\":\"{3}\",\"email\":\"{4}\",\"street1\":\"{5}\",\"country\":\"{6}\",\"city\":\"{7}\",\"phone\":\"{8}\",\"mobile\":\"{9}\", \"comment\": \"{10}\"}";
        // The numbered placeholders are filled by plain string replacement, not string.Format, so
        // the literal JSON braces in the template need no escaping.
        string categories = GetCategories ();
        string comments = commentsTb.Text;
        if ( comments == null )
            comments = string.Empty;
        // Both lastName and firstName receive the business name.
        request = request.Replace ( "{2}", EscapeJson ( businessNameTb.Text ) );
        request = request.Replace ( "{3}", EscapeJson ( businessNameTb.Text ) );
        request = request.Replace ( "{4}", EscapeJson ( emailTb.Text ) );
        request = request.Replace ( "{1}", EscapeJson ( categories ) );
        // SelectedItem cannot be null here because ValidateInput has already rejected a missing
        // selection.
        request = request.Replace ( "{0}", EscapeJson ( requestFormatCb.SelectedItem.ToString () ) );
        request = request.Replace ( "{5}", EscapeJson ( addressTb.Text ) );
        request = request.Replace ( "{6}", EscapeJson ( countryTownTb.Text ) );
        // The same Country/Town text fills both country and city.
        request = request.Replace ( "{7}", EscapeJson ( countryTownTb.Text ) );
        // phone takes the business phone box and mobile takes the cellphone box.
        request = request.Replace ( "{8}", EscapeJson ( businessPhoneTb.Text ) );
        request = request.Replace ( "{9}", EscapeJson ( cellphoneTb.Text ) );
        request = request.Replace ( "{10}", EscapeJson ( comments ) );

        // The signature depends only on the length of the finished request: the decimal string of
        // this sum goes to Crc32.Md5Signature, and its result becomes the hash query parameter.
        int hash = request.Length + 67529752;
        string signature = Crc32.Md5Signature ( hash.ToString () );
        // The URL is submitUrl followed by process=Live, the product code as siteid and the
        // signature as hash; the JSON request is passed to PostRequest along with it.
        string genkey = submitUrl + "?process=Live&siteid=" + LicenseManager.ProductCode.ToString () + "&hash=" + signature;
        string encEmail = RegistrationPanel.PostRequest ( genkey, request );
        // Success means the reply contains "email sent" in any letter case, anywhere in the text;
        // only then is enquirySent set.
        if ( string.IsNullOrEmpty ( encEmail ) == false && encEmail.ToLower ().IndexOf ( "email sent" ) >= 0 ) {
            notifyLb.Text = "Your enquiry has been sent to whereis";
            enquirySent = true;
        } else {
            // Any other reply, including an empty one, is shown after a prefix and leaves
            // enquirySent false, so the user can send again.
            notifyLb.Text = "Test Results from whereis Processing:" + encEmail;
        }
    }

    // Cleanup of resources.
    protected override void Dispose ( bool disposing ) {
        // components holds designer-created components; the child controls are disposed by the
        // base class through the Controls collection.
        if ( disposing && (components != null) ) {
            components.Dispose ();
        }
        base.Dispose(disposing);
    }

    // Code to draw interface items.
    private void InitializeComponent() {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SubmissionFormControl));
        readAgreeChk = new CheckBox();
        termsLink = new LinkLabel();
        commentsTb = new TextBox();
        commentsLb = new Label();
        sendBtn = new Button();
        emailTb = new TextBox();
        emailLb = new Label();
        businessNameTb = new TextBox();
        businessNameLb = new Label();
        notifyLb = new Label();
        whereisPb = new PictureBox();
        logoPb = new PictureBox();
        requestFormatCb = new ComboBox();
        requestLb = new Label();
        addressLb = new Label();
        addressTb = new TextBox();
        countryTownLb = new Label();
        countryTownTb = new TextBox();
        businessPhoneLb = new Label();
        businessPhoneTb = new TextBox();
        cellphoneLb = new Label();
        cellphoneTb = new TextBox();
        requestExpLb = new Label();
        regionsLb = new Label();
        northChk = new CheckBox();
        northEastChk = new CheckBox();
        southChk = new CheckBox();
        southWestChk = new CheckBox();
        eastChk = new CheckBox();
        westChk = new CheckBox();
        southEastChk = new CheckBox();
        northWestChk = new CheckBox();
        ((ISupportInitialize)(whereisPb)).BeginInit();
        ((ISupportInitialize)(logoPb)).BeginInit();
        SuspendLayout();
        // 
        // readAgreeChk
        // 
        readAgreeChk.AutoSize = true;
        readAgreeChk.Location = new Point(132, 421);
        readAgreeChk.Name = "readAgreeChk";
        readAgreeChk.Size = new Size(15, 14);
        readAgreeChk.TabIndex = 22;
        readAgreeChk.UseVisualStyleBackColor = true;
        // 
        // termsLink
        // 
        termsLink.AutoSize = true;
        termsLink.Location = new Point(154, 421);
        termsLink.Name = "termsLink";
        termsLink.Size = new Size(167, 13);
        termsLink.TabIndex = 21;
        termsLink.TabStop = true;
        termsLink.Text = "Read our Approval and Help Page";
        termsLink.LinkClicked += termsLink_LinkClicked;
        // 
        // commentsTb
        // 
        commentsTb.Location = new Point(132, 353);
        commentsTb.Multiline = true;
        commentsTb.Name = "textBox1";
        commentsTb.ScrollBars = ScrollBars.Both;
        commentsTb.Size = new Size(351, 65);
        commentsTb.TabIndex = 16;
        // 
        // commentsLb
        // 
        commentsLb.AutoSize = true;
        commentsLb.Location = new Point(16, 370);
        commentsLb.Name = "comments";
        commentsLb.Size = new Size(49, 13);
        commentsLb.TabIndex = 19;
        commentsLb.Text = "Comments";
        // 
        // sendBtn
        // 
        sendBtn.Location = new Point(19, 445);
        sendBtn.Name = "Sendbtn";
        sendBtn.Size = new Size(110, 23);
        sendBtn.TabIndex = 17;
        sendBtn.Text = "Send whereis Details...";
        sendBtn.UseVisualStyleBackColor = true;
        sendBtn.Click += sendBtn_Click;
        // 
        // emailTb
        // 
        emailTb.Location = new Point(132, 176);
        emailTb.Name = "emailTB";
        emailTb.Size = new Size(350, 20);
        emailTb.TabIndex = 20;
        // 
        // emailLb
        // 
        emailLb.AutoSize = true;
        emailLb.Location = new Point(16, 178);
        emailLb.Name = "nameLbl";
        emailLb.Size = new Size(32, 13);
        emailLb.TabIndex = 14;
        emailLb.Text = "Email";
        // 
        // businessNameTb
        // 
        businessNameTb.Location = new Point(132, 155);
        businessNameTb.Name = "businessNameTB";
        businessNameTb.Size = new Size(350, 20);
        businessNameTb.TabIndex = 18;
        // 
        // businessNameLb
        // 
        businessNameLb.AutoSize = true;
        businessNameLb.Location = new Point(16, 157);
        businessNameLb.Name = "businessNameLb";
        businessNameLb.Size = new Size(32, 13);
        businessNameLb.TabIndex = 15;
        businessNameLb.Text = "Name";
        // 
        // notifyLb
        // 
        notifyLb.ForeColor = Color.Red;
        notifyLb.Location = new Point(135, 439);
        notifyLb.Name = "nofifylb";
        notifyLb.Size = new Size(347, 37);
        notifyLb.TabIndex = 23;
        notifyLb.Text = "[To be filled with process messages]";
        // 
        // whereisPb
        // 
        whereisPb.BackColor = Color.Transparent;
        whereisPb.Image = ((Image)(resources.GetObject("ehd.Image")));
        whereisPb.Location = new Point(19, 38);
        whereisPb.Name = "whereispb";
        whereisPb.Size = new Size(153, 65);
        whereisPb.SizeMode = PictureBoxSizeMode.CenterImage;
        whereisPb.TabIndex = 24;
        whereisPb.TabStop = false;
        // 
        // logoPb
        // 
        logoPb.BackColor = Color.Transparent;
        logoPb.Image = ((Image)(resources.GetObject("ehe.Image")));
        logoPb.Location = new Point(195, 2);
        logoPb.Name = "logopb";
        logoPb.Size = new Size(150, 150);
        logoPb.SizeMode = PictureBoxSizeMode.StretchImage;
        logoPb.TabIndex = 24;
        logoPb.TabStop = false;
        // 
        // requestFormatCb
        // 
        requestFormatCb.FormattingEnabled = true;
        requestFormatCb.Items.AddRange(new object[]{"Select an item",
        "Optin Request",
        "Optout Request",
        "Info Update",
        "PayPal Listing"});
        requestFormatCb.Location = new Point(132, 246);
        requestFormatCb.Name = "requestFormatCb";
        requestFormatCb.Size = new Size(350, 21);
        requestFormatCb.TabIndex = 25;
        requestFormatCb.SelectedIndexChanged += requestFormatCb_SelectedIndexChanged;
        // 
        // requestLb
        // 
        requestLb.AutoSize = true;
        requestLb.Location = new Point(16, 247);
        requestLb.Name = "RequestcatLb";
        requestLb.Size = new Size(47, 13);
        requestLb.TabIndex = 14;
        requestLb.Text = "Request";
        // 
        // addressLb
        // 
        addressLb.AutoSize = true;
        addressLb.Location = new Point(15, 270);
        addressLb.Name = "cpslbl";
        addressLb.Size = new Size(73, 13);
        addressLb.TabIndex = 14;
        addressLb.Text = "Physical Address";
        // 
        // addressTb
        // 
        addressTb.Location = new Point(132, 268);
        addressTb.Name = "textBox2";
        addressTb.Size = new Size(350, 20);
        addressTb.TabIndex = 20;
        // 
        // countryTownLb
        // 
        countryTownLb.AutoSize = true;
        countryTownLb.Location = new Point(16, 291);
        countryTownLb.Name = "cslbl";
        countryTownLb.Size = new Size(115, 13);
        countryTownLb.TabIndex = 14;
        countryTownLb.Text = "Physical Country / Town";
        // 
        // countryTownTb
        // 
        countryTownTb.Location = new Point(132, 289);
        countryTownTb.Name = "textBox3";
        countryTownTb.Size = new Size(350, 20);
        countryTownTb.TabIndex = 20;
        // 
        // businessPhoneLb
        // 
        businessPhoneLb.AutoSize = true;
        businessPhoneLb.Location = new Point(15, 312);
        businessPhoneLb.Name = "label3";
        businessPhoneLb.Size = new Size(97, 13);
        businessPhoneLb.TabIndex = 14;
        businessPhoneLb.Text = "Business Phone No.";
        // 
        // businessPhoneTb
        // 
        businessPhoneTb.Location = new Point(132, 310);
        businessPhoneTb.Name = "businessPhoneTb";
        businessPhoneTb.Size = new Size(350, 20);
        businessPhoneTb.TabIndex = 20;
        // 
        // cellphoneLb
        // 
        cellphoneLb.AutoSize = true;
        cellphoneLb.Location = new Point(15, 333);
        cellphoneLb.Name = "cellphonelb";
        cellphoneLb.Size = new Size(119, 13);
        cellphoneLb.TabIndex = 14;
        cellphoneLb.Text = "Cellphone Phone Number";
        // 
        // cellphoneTb
        // 
        cellphoneTb.Location = new Point(132, 331);
        cellphoneTb.Name = "cellphoneTb";
        cellphoneTb.Size = new Size(350, 20);
        cellphoneTb.TabIndex = 20;
        // 
        // requestExpLb
        // 
        requestExpLb.BorderStyle = BorderStyle.FixedSingle;
        requestExpLb.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
        requestExpLb.ForeColor = Color.Blue;
        requestExpLb.Location = new Point(376, 38);
        requestExpLb.Name = "requestExpLb";
        requestExpLb.Padding = new Padding(6, 2, 2, 2);
        requestExpLb.Size = new Size(200, 75);
        requestExpLb.TabIndex = 15;
        requestExpLb.Text = "Finally send your, request with pertinent details for optin service with whereis";
        requestExpLb.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // regionsLb
        // 
        regionsLb.AutoSize = true;
        regionsLb.Location = new Point(16, 213);
        regionsLb.Name = "label1";
        regionsLb.Size = new Size(55, 13);
        regionsLb.TabIndex = 14;
        regionsLb.Text = "Regions *";
        // 
        // northChk
        // 
        northChk.AutoSize = true;
        northChk.Location = new Point(307, 221);
        northChk.Name = "northChk";
        northChk.Size = new Size(93, 17);
        northChk.TabIndex = 31;
        northChk.Text = "North";
        northChk.UseVisualStyleBackColor = true;
        // 
        // northEastChk
        // 
        northEastChk.AutoSize = true;
        northEastChk.Location = new Point(307, 202);
        northEastChk.Name = "northEastChk";
        northEastChk.Size = new Size(68, 17);
        northEastChk.TabIndex = 30;
        northEastChk.Text = "N East";
        northEastChk.UseVisualStyleBackColor = true;
        // 
        // southChk
        // 
        southChk.AutoSize = true;
        southChk.Location = new Point(229, 221);
        southChk.Name = "southChk";
        southChk.Size = new Size(76, 17);
        southChk.TabIndex = 29;
        southChk.Text = "South";
        southChk.UseVisualStyleBackColor = true;
        // 
        // southWestChk
        // 
        southWestChk.AutoSize = true;
        southWestChk.Location = new Point(132, 221);
        southWestChk.Name = "southWestChk";
        southWestChk.Size = new Size(98, 17);
        southWestChk.TabIndex = 26;
        southWestChk.Text = "South West";
        southWestChk.UseVisualStyleBackColor = true;
        // 
        // eastChk
        // 
        eastChk.AutoSize = true;
        eastChk.Location = new Point(229, 202);
        eastChk.Name = "eastChk";
        eastChk.Size = new Size(77, 17);
        eastChk.TabIndex = 27;
        eastChk.Text = "East";
        eastChk.UseVisualStyleBackColor = true;
        // 
        // westChk
        // 
        westChk.AutoSize = true;
        westChk.Location = new Point(132, 202);
        westChk.Name = "westChk";
        westChk.Size = new Size(55, 17);
        westChk.TabIndex = 28;
        westChk.Text = "West";
        westChk.UseVisualStyleBackColor = true;
        // 
        // southEastChk
        // 
        southEastChk.AutoSize = true;
        southEastChk.Location = new Point(400, 221);
        southEastChk.Name = "seChk";
        southEastChk.Size = new Size(49, 17);
        southEastChk.TabIndex = 30;
        southEastChk.Text = "SE";
        southEastChk.UseVisualStyleBackColor = true;
        // 
        // northWestChk
        // 
        northWestChk.AutoSize = true;
        northWestChk.Location = new Point(400, 202);
        northWestChk.Name = "nwChk";
        northWestChk.Size = new Size(101, 17);
        northWestChk.TabIndex = 31;
        northWestChk.Text = "N West";
        northWestChk.UseVisualStyleBackColor = true;
        // 
        // SubmissionFormControl
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = SystemColors.Control;
        Controls.Add(northWestChk);
        Controls.Add(northChk);
        Controls.Add(southEastChk);
        Controls.Add(northEastChk);
        Controls.Add(southChk);
        Controls.Add(southWestChk);
        Controls.Add(eastChk);
        Controls.Add(westChk);
        Controls.Add(requestFormatCb);
        Controls.Add(logoPb);
        Controls.Add(whereisPb);
        Controls.Add(notifyLb);
        Controls.Add(readAgreeChk);
        Controls.Add(termsLink);
        Controls.Add(commentsTb);
        Controls.Add(commentsLb);
        Controls.Add(sendBtn);
        Controls.Add(cellphoneTb);
        Controls.Add(businessPhoneTb);
        Controls.Add(cellphoneLb);
        Controls.Add(countryTownTb);
        Controls.Add(businessPhoneLb);
        Controls.Add(addressTb);
        Controls.Add(countryTownLb);
        Controls.Add(emailTb);
        Controls.Add(addressLb);
        Controls.Add(regionsLb);
        Controls.Add(requestLb);
        Controls.Add(emailLb);
        Controls.Add(businessNameTb);
        Controls.Add(requestExpLb);
        Controls.Add(businessNameLb);
        Name = "whereisCtrl";
        Size = new Size(592, 498);
        ((ISupportInitialize)(whereisPb)).EndInit();
        ((ISupportInitialize)(logoPb)).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
