/*
 * Shows a Windows Forms dialog that collects an email address and a set of ticked module check
 * boxes, checks them, and posts an encrypted request for a license key to a server. The
 * constructor builds the controls, then ApplyLicenseLevel sets which check boxes show, and
 * ApplyTrialBehavior, for futures or index products, shortens the form and hides all of them.
 * Clicking btnReg runs Submit, which calls Validate to get an error text and a comma-separated
 * module list, formats them into a field string, encrypts it with AesCrypto and sends it through
 * PostBytes. Errors and results appear in lblBad; once the server answers with an error, btnReq
 * becomes Close, and Resp then ends the dialog with OK instead of Cancel.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Drawing;

using System.Net;

public sealed class FeedbackForm : Form
{
    /// <summary>
    /// InitializeComponent never assigns this, so it stays null and Dispose skips it.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private Label lblName;
    private Label lblEmail;
    private TextBox txtEml;
    private Label lblDet;
    private CheckBox rbNet;
    private CheckBox rbReh;
    private CheckBox rbReep;
    private CheckBox rbReeg;
    private CheckBox rbRei;
    private Button btnReg;
    private Label lblNote;
    private Label lblBad;
    private Label lblNote2;
    private Button btnReq;
    private CheckBox rbFee;
    private CheckBox rbFea;
    private CheckBox rbRee;
    private CheckBox rbReg;
    private TextBox txtProj;
    private Label lblProj;
    private CheckBox rbTrb;
    private CheckBox rbTrd;
    private CheckBox rbReel;

    public FeedbackForm(string title)
    {
        InitializeComponent();

        lblProj.Text = title;
        txtProj.Text = title;
        TopLevel = true;
        this.TopMost = true;
        // ApplyTrialBehavior must run second so that its hiding of every module box wins over the
        // visibility set here.
        ApplyLicenseLevel();
        ApplyTrialBehavior();
    }

    /// <summary>
    /// Sets visibility only. A hidden box cannot be ticked by the user, so it never adds to the
    /// module count in Validate.
    /// </summary>
    private void ApplyLicenseLevel()
    {
        rbNet.Visible = true;
        rbFea.Visible = true;
        rbFee.Visible = true;
        rbTrb.Visible = true;
        rbTrd.Visible = true;
        rbRee.Visible = false;
        rbReg.Visible = false;
        rbReh.Visible = false;
        rbRei.Visible = true;
        rbReep.Visible = false;
        rbReeg.Visible = false;
        // rbReel is visible from the designer, so it stays shown only when ProductCode is 65.
        if (LicenseManager.ProductCode != 65)
        {
            rbReel.Visible = false;
        }
    }

    private void ApplyTrialBehavior()
    {
        if (LicenseManager.IsFuturesProduct() || LicenseManager.IsIndexProduct())
        {
            // The form loses 85 pixels of height and both buttons and lblBad move up by the same
            // 85, so they stay inside the shorter form; btnReg, for example, moves from y 199 to
            // 114.
            this.Size = new Size(349, this.Height - 85);
            btnReg.Location = new Point(btnReg.Location.X, btnReg.Location.Y - 85);
            btnReq.Location = new Point(btnReq.Location.X, btnReq.Location.Y - 85);
            lblBad.Location = new Point(lblBad.Location.X, lblBad.Location.Y - 85);

            //hide controls not needed when just entering an email for a key or to request a Demo key
            lblDet.Visible = false;
            rbNet.Visible = false;
            rbFea.Visible = false;
            rbFee.Visible = false;
            rbTrb.Visible = false;
            rbTrd.Visible = false;
            rbReel.Visible = false;
            rbRee.Visible = false;
            rbReg.Visible = false;
            rbReh.Visible = false;
            rbRei.Visible = false;
            rbReep.Visible = false;
            rbReeg.Visible = false;

        }
    }


    //function to validate input
    private string Validate(out string wt)
    {

        string RetValue = string.Empty;
        wt = string.Empty;

        if (string.IsNullOrEmpty(txtEml.Text) || txtEml.Text.Length < 6) //if they have made not input then error
        {
            RetValue = "The value entered is not a valid email address";
        }
        else
        {
            int i = 0;
            if (rbNet.Checked) //the checked item contributes to the i value
            {
                i++;
                wt = wt.Length > 0 ? wt + ", Software Network" : "Software Network";

            }

            if (rbReh.Checked)
            {
                i++;
                wt = wt.Length > 0 ? wt + ", Apex Add In" : "Apex Add In";
            }
            if (rbReep.Checked)
            {
                i++;
                wt = wt.Length > 0 ? wt + ", Orion Add In" : "Orion Add In";
            }
            if (rbReeg.Checked)
            {
                i++;
                wt = wt.Length > 0 ? wt + ", Concept Add In" : "Concept Add In";
            }
            if (rbRei.Checked)
            {
                i++;
                wt = wt.Length > 0 ? wt + ", ZenraNix Add In" : "ZenraNix Add In";
            }

            if (rbFee.Checked)
            {
                i++;
                wt = wt.Length > 0 ? wt + ", Function Editor C" : "Function Editor C";
            }

            if (rbFea.Checked)
            {
                i++;
                wt = wt.Length > 0 ? wt + ", Function Editor A" : "Function Editor A";
            }

            if (rbReg.Checked)
            {
                i++;
                wt = wt.Length > 0 ? wt + ", Trading Station All" : "Trading Station All";
            }

            if (rbRee.Checked)
            {
                i++;
                wt = wt.Length > 0 ? wt + ", IPC Add In" : "IPC Add In";
            }

            if (rbTrb.Checked)
            {
                i++;
                wt = wt.Length > 0 ? wt + ", Trader Basic" : "Trader Basic";
            }

            if (rbTrd.Checked)
            {
                i++;
                wt = wt.Length > 0 ? wt + ", Trader Desktop" : "Trader Desktop";
            }

            if (rbReel.Checked)
            {
                i++;
                wt = wt.Length > 0 ? wt + ", Alpha Point Add In" : "Alpha Point Add In";
            }

            // Futures and index products replace wt with a fixed trial name whatever was ticked,
            // and skip the zero-module error.
            if (LicenseManager.IsFuturesProduct()) { wt = "Trial Terminal"; }
            else if (LicenseManager.IsIndexProduct()) { wt = "Trial IPC"; }
            else if (i == 0)
            {
                RetValue = "You must select a module to request a key for";
                return RetValue;
            }

            // For those trial products the boxes are hidden, so i is normally 0 and the request
            // goes on to the email check.
            if (i > 2)
            {
                RetValue = "No more than 2 modules must be selected to request a key for";
            }
            else
            {
                try
                {
                    //validate the email
                    System.Net.Mail.MailAddress m = new System.Net.Mail.MailAddress(txtEml.Text);
                }
                catch (Exception d)
                {
                    // The MailAddress constructor throws on a malformed address, and its exception
                    // message becomes the text shown in lblBad.
                    RetValue = d.Message;
                }
            }

        }
        return RetValue;
    }


    //function to kick off the request for a key
    private void Submit(object sender, EventArgs e)
    {

        string strPostType = null;

        string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        //validate the input
        string RetValue = Validate(out strPostType);

        //if no apparent issue
        if (RetValue.Length > 0) //something like input error
        {
            lblBad.Text = RetValue;
            return;
        }
        else if (String.IsNullOrEmpty(strPostType))
        {
            lblBad.Text = "No module selected";
            return;
        }
        else
        {
            int _seed = 0;
            _seed = ConfigStore2.GetVersionNumber();
            string url = MessageBuilder.BuildTagMessage();
            string licenseKey = LicenseManager.GetLicenseKey();

            //build the request body
            string p = String.Format("@name={0}&@proj={1}&@email={2}&@mod={3}&@seed={4}&@strVer={5}", lblProj.Text, licenseKey, txtEml.Text, strPostType, _seed, version);
            string s = string.Empty;

            string hashingKey = "<passphrase>";
            // The whole field string is encrypted, and these encrypted bytes, not the plain text,
            // become the request body.
            byte[] hashByte = AesCrypto.EncryptToBytes(p, hashingKey, "<salt>", StringResources.DecodeString(-1158664160), 2, "iv", 256);

            s = PostBytes(url, hashByte);

            // PostBytes returns null on any exception, so network failures and an empty reply both
            // end here.
            if (String.IsNullOrEmpty(s))
            {
                lblBad.Text = "Unable to submit request";
                return;
            }

            // A reply starting with "error" in any letter case disables submitting and relabels
            // btnReq, which makes Resp return OK.
            if (s.ToLower().StartsWith("error"))
            {
                lblBad.Text = "Review email, click Close to close";
                btnReg.Enabled = false;
                btnReq.Text = "Close";

                return;
            }
            else
            {
                lblBad.Text = "Unable to submit request";
                return;
            }

        }

    }

    //function to process response from Post and update UI
    private void Resp(object sender, EventArgs e)
    {
        //close win, btn button shows close
        if (string.Compare(btnReq.Text, "Close", true) == 0)
        {
            this.DialogResult = DialogResult.OK;
            return;
        }
        //window shows which button used
        this.DialogResult = DialogResult.Cancel;

    }

    //function used to make a Post request
    public string PostText(string url, string data)
    {
        try
        {
            byte[] bytes = Encoding.ASCII.GetBytes(data);

            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
            req.Method = "Post";
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = bytes.Length;

            Stream os = req.GetRequestStream();
            os.Write(bytes, 0, bytes.Length); // Push it out there.
            HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
            StreamReader sr = new StreamReader(resp.GetResponseStream());

            string result =  sr.ReadToEnd();
            return result;

        }
        catch 
        {
            return null;
        }

    }


    //function used to make a Post request from Submit(...) function
    public string PostBytes(string url, byte[] bytes)
    {
        try
        {
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
            req.Method = "Post";
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = bytes.Length;

            Stream os = req.GetRequestStream();
            os.Write(bytes, 0, bytes.Length); // Push it out there.
            HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
            StreamReader sr = new StreamReader(resp.GetResponseStream());

            string result = sr.ReadToEnd();
            return result;

        }
        catch
        {
            return null;
        }

    }

    private void rbRee_CheckedChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Releases the components container, then the form's own resources through the base class.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates and positions every control; most texts come from StringResources.DecodeString.
    /// btnReg is wired to Submit and btnReq to Resp, and this must run before any field is used, as
    /// the constructor does.
    /// </summary>
    private void InitializeComponent()
    {
        this.lblName = new System.Windows.Forms.Label();
        this.lblEmail = new System.Windows.Forms.Label();
        this.txtEml = new System.Windows.Forms.TextBox();
        this.lblDet = new System.Windows.Forms.Label();
        this.rbNet = new System.Windows.Forms.CheckBox();
        this.rbReh = new System.Windows.Forms.CheckBox();
        this.rbReep = new System.Windows.Forms.CheckBox();
        this.rbReeg = new System.Windows.Forms.CheckBox();
        this.rbRei = new System.Windows.Forms.CheckBox();
        this.btnReg = new System.Windows.Forms.Button();
        this.lblNote = new System.Windows.Forms.Label();
        this.lblBad = new System.Windows.Forms.Label();
        this.lblNote2 = new System.Windows.Forms.Label();
        this.btnReq = new System.Windows.Forms.Button();
        this.rbFee = new System.Windows.Forms.CheckBox();
        this.rbFea = new System.Windows.Forms.CheckBox();
        this.rbRee = new System.Windows.Forms.CheckBox();
        this.rbReg = new System.Windows.Forms.CheckBox();
        this.txtProj = new System.Windows.Forms.TextBox();
        this.lblProj = new System.Windows.Forms.Label();
        this.rbTrb = new System.Windows.Forms.CheckBox();
        this.rbTrd = new System.Windows.Forms.CheckBox();
        this.rbReel = new System.Windows.Forms.CheckBox();
        this.SuspendLayout();
        // 
        // lblName
        // 
        this.lblName.AutoSize = true;
        this.lblName.Location = new System.Drawing.Point(9, 10);
        this.lblName.Name = "lblName";
        this.lblName.Size = new System.Drawing.Size(32, 13);
        this.lblName.TabIndex = 0;
        this.lblName.Text = StringResources.DecodeString(-1158623945);
        // 
        // lblEmail
        // 
        this.lblEmail.AutoSize = true;
        this.lblEmail.Location = new System.Drawing.Point(9, 32);
        this.lblEmail.Name = "lblEmail";
        this.lblEmail.Size = new System.Drawing.Size(32, 13);
        this.lblEmail.TabIndex = 0;
        this.lblEmail.Text = StringResources.DecodeString(-1158623693);
        // 
        // txtEml
        // 
        this.txtEml.Location = new System.Drawing.Point(98, 32);
        this.txtEml.Name = "txtEml";
        this.txtEml.Size = new System.Drawing.Size(208, 20);
        this.txtEml.TabIndex = 1;
        // 
        // lblDet
        // 
        this.lblDet.AutoSize = true;
        this.lblDet.Location = new System.Drawing.Point(9, 61);
        this.lblDet.Name = "lblDet";
        this.lblDet.Size = new System.Drawing.Size(112, 13);
        this.lblDet.TabIndex = 0;
        this.lblDet.Text = StringResources.DecodeString(-1158640765);
        // 
        // rbNet
        // 
        this.rbNet.AutoSize = true;
        this.rbNet.Location = new System.Drawing.Point(30, 102);
        this.rbNet.Name = "rbNet";
        this.rbNet.Size = new System.Drawing.Size(55, 17);
        this.rbNet.TabIndex = 2;
        this.rbNet.Text = "Software Network";
        this.rbNet.UseVisualStyleBackColor = true;
        // 
        // rbReh
        // 
        this.rbReh.AutoSize = true;
        this.rbReh.Location = new System.Drawing.Point(136, 124);
        this.rbReh.Name = "rbReh";
        this.rbReh.Size = new System.Drawing.Size(48, 17);
        this.rbReh.TabIndex = 2;
        this.rbReh.Text = "Apex Add In";
        this.rbReh.UseVisualStyleBackColor = true;
        this.rbReh.Visible = false;
        // 
        // rbReep
        // 
        this.rbReep.AutoSize = true;
        this.rbReep.Location = new System.Drawing.Point(136, 140);
        this.rbReep.Name = "rbReep";
        this.rbReep.Size = new System.Drawing.Size(78, 17);
        this.rbReep.TabIndex = 2;
        this.rbReep.Text = "Orion Add In";
        this.rbReep.UseVisualStyleBackColor = true;
        this.rbReep.Visible = false;
        // 
        // rbReeg
        // 
        this.rbReeg.AutoSize = true;
        this.rbReeg.Location = new System.Drawing.Point(226, 140);
        this.rbReeg.Name = "rbReeg";
        this.rbReeg.Size = new System.Drawing.Size(62, 17);
        this.rbReeg.TabIndex = 2;
        this.rbReeg.Text = StringResources.DecodeString(-1158640568);
        this.rbReeg.UseVisualStyleBackColor = true;
        this.rbReeg.Visible = false;
        // 
        // rbRei
        // 
        this.rbRei.AutoSize = true;
        this.rbRei.Location = new System.Drawing.Point(226, 101);
        this.rbRei.Name = "rbRei";
        this.rbRei.Size = new System.Drawing.Size(52, 17);
        this.rbRei.TabIndex = 2;
        this.rbRei.Text = StringResources.DecodeString(-1158663279);
        this.rbRei.UseVisualStyleBackColor = true;
        // 
        // btnReg
        // 
        this.btnReg.Location = new System.Drawing.Point(83, 199);
        this.btnReg.Name = "btnReg";
        this.btnReg.Size = new System.Drawing.Size(75, 23);
        this.btnReg.TabIndex = 3;
        this.btnReg.Text = StringResources.DecodeString(-1158636501);
        this.btnReg.UseVisualStyleBackColor = true;
        this.btnReg.Click += new System.EventHandler(this.Submit);
        // 
        // lblNote
        // 
        this.lblNote.AutoSize = true;
        this.lblNote.Location = new System.Drawing.Point(12, 167);
        this.lblNote.Name = "lblNote";
        this.lblNote.Size = new System.Drawing.Size(50, 13);
        this.lblNote.TabIndex = 0;
        this.lblNote.Text = StringResources.DecodeString(-1158652255);
        // 
        // lblBad
        // 
        this.lblBad.ForeColor = System.Drawing.Color.Red;
        this.lblBad.Location = new System.Drawing.Point(64, 151);
        this.lblBad.Name = "lblBad";
        this.lblBad.Size = new System.Drawing.Size(267, 43);
        this.lblBad.TabIndex = 0;
        this.lblBad.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // lblNote2
        // 
        this.lblNote2.AutoSize = true;
        this.lblNote2.Location = new System.Drawing.Point(-64, 163);
        this.lblNote2.Name = "lblNote2";
        this.lblNote2.Size = new System.Drawing.Size(50, 13);
        this.lblNote2.TabIndex = 0;
        this.lblNote2.Text = StringResources.DecodeString(-1158652255);
        // 
        // btnReq
        // 
        this.btnReq.Location = new System.Drawing.Point(165, 199);
        this.btnReq.Name = "btnReq";
        this.btnReq.Size = new System.Drawing.Size(75, 23);
        this.btnReq.TabIndex = 3;
        this.btnReq.Text = StringResources.DecodeString(-1158658615);
        this.btnReq.UseVisualStyleBackColor = true;
        this.btnReq.Click += new System.EventHandler(this.Resp);
        // 
        // rbFee
        // 
        this.rbFee.AutoSize = true;
        this.rbFee.Location = new System.Drawing.Point(30, 81);
        this.rbFee.Name = "rbFee";
        this.rbFee.Size = new System.Drawing.Size(77, 17);
        this.rbFee.TabIndex = 2;
        this.rbFee.Text = StringResources.DecodeString(-1158645474);
        this.rbFee.UseVisualStyleBackColor = true;
        // 
        // rbFea
        // 
        this.rbFea.AutoSize = true;
        this.rbFea.Location = new System.Drawing.Point(124, 81);
        this.rbFea.Name = "rbFea";
        this.rbFea.Size = new System.Drawing.Size(104, 17);
        this.rbFea.TabIndex = 2;
        this.rbFea.Text = StringResources.DecodeString(-1158645388);
        this.rbFea.UseVisualStyleBackColor = true;
        // 
        // rbRee
        // 
        this.rbRee.AutoSize = true;
        this.rbRee.Location = new System.Drawing.Point(226, 124);
        this.rbRee.Name = "rbRee";
        this.rbRee.Size = new System.Drawing.Size(79, 17);
        this.rbRee.TabIndex = 5;
        this.rbRee.Text = "IPC Add In";
        this.rbRee.UseVisualStyleBackColor = true;
        this.rbRee.Visible = false;
        this.rbRee.CheckedChanged += new System.EventHandler(this.rbRee_CheckedChanged);
        // 
        // rbReg
        // 
        this.rbReg.AutoSize = true;
        this.rbReg.Location = new System.Drawing.Point(294, 140);
        this.rbReg.Name = "rbReg";
        this.rbReg.Size = new System.Drawing.Size(48, 17);
        this.rbReg.TabIndex = 4;
        this.rbReg.Text = StringResources.DecodeString(-1158612197);
        this.rbReg.UseVisualStyleBackColor = true;
        this.rbReg.Visible = false;
        // 
        // txtProj
        // 
        this.txtProj.BackColor = System.Drawing.SystemColors.Control;
        this.txtProj.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.txtProj.Location = new System.Drawing.Point(98, 5);
        this.txtProj.Name = "txtProj";
        this.txtProj.Size = new System.Drawing.Size(208, 23);
        this.txtProj.TabIndex = 6;
        // 
        // lblProj
        // 
        this.lblProj.Location = new System.Drawing.Point(133, 51);
        this.lblProj.Name = "lblProj";
        this.lblProj.Size = new System.Drawing.Size(81, 23);
        this.lblProj.TabIndex = 7;
        this.lblProj.Text = StringResources.DecodeString(-1158674268);
        this.lblProj.Visible = false;
        // 
        // rbTrb
        // 
        this.rbTrb.AutoSize = true;
        this.rbTrb.Location = new System.Drawing.Point(226, 81);
        this.rbTrb.Name = "rbTrb";
        this.rbTrb.Size = new System.Drawing.Size(98, 17);
        this.rbTrb.TabIndex = 2;
        this.rbTrb.Text = StringResources.DecodeString(-1158645571);
        this.rbTrb.UseVisualStyleBackColor = true;
        // 
        // rbTrd
        // 
        this.rbTrd.AutoSize = true;
        this.rbTrd.Location = new System.Drawing.Point(124, 102);
        this.rbTrd.Name = "rbTrd";
        this.rbTrd.Size = new System.Drawing.Size(68, 17);
        this.rbTrd.TabIndex = 8;
        this.rbTrd.Text = StringResources.DecodeString(-1158645609);
        this.rbTrd.UseVisualStyleBackColor = true;
        // 
        // rbReel
        // 
        this.rbReel.AutoSize = true;
        this.rbReel.Location = new System.Drawing.Point(30, 124);
        this.rbReel.Name = "rbReel";
        this.rbReel.Size = new System.Drawing.Size(49, 17);
        this.rbReel.TabIndex = 2;
        this.rbReel.Text = "Alpha Point Add In";
        this.rbReel.UseVisualStyleBackColor = true;
        // 
        // FeedbackForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(343, 225);
        this.Controls.Add(this.rbTrd);
        this.Controls.Add(this.lblProj);
        this.Controls.Add(this.txtProj);
        this.Controls.Add(this.rbRee);
        this.Controls.Add(this.rbReg);
        this.Controls.Add(this.btnReq);
        this.Controls.Add(this.btnReg);
        this.Controls.Add(this.rbReel);
        this.Controls.Add(this.rbTrb);
        this.Controls.Add(this.rbFea);
        this.Controls.Add(this.rbReep);
        this.Controls.Add(this.rbFee);
        this.Controls.Add(this.rbRei);
        this.Controls.Add(this.rbReeg);
        this.Controls.Add(this.rbReh);
        this.Controls.Add(this.rbNet);
        this.Controls.Add(this.txtEml);
        this.Controls.Add(this.lblDet);
        this.Controls.Add(this.lblBad);
        this.Controls.Add(this.lblNote2);
        this.Controls.Add(this.lblNote);
        this.Controls.Add(this.lblEmail);
        this.Controls.Add(this.lblName);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Name = "FeedbackForm";
        this.Text = StringResources.DecodeString(-1158640436);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
