/// <summary>
/// A borderless, topmost form with no control box that shows one large centred label, initially a
/// loading message; SetMessage changes its text from any thread, and Confirm sets the dialog result
/// to OK.
/// </summary>
public sealed class MessageForm : System.Windows.Forms.Form
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label messageLabel;

    public MessageForm()
    {
        InitializeComponent();
        this.Text = string.Empty;
        this.ControlBox = false;
        this.TopLevel = true;
        this.TopMost = true;
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.messageLabel = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.messageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 21, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.messageLabel.ForeColor = System.Drawing.Color.White;
        this.messageLabel.Location = new System.Drawing.Point(116, 0);
        this.messageLabel.Margin = new System.Windows.Forms.Padding(0);
        this.messageLabel.Name = "label1";
        this.messageLabel.Size = new System.Drawing.Size(425, 48);
        this.messageLabel.TabIndex = 0;
        this.messageLabel.Text = "Loading , Please wait . . .";
        this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter; 
        // 
        // LoadingForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.SkyBlue;
        this.ClientSize = new System.Drawing.Size(673, 48);
        this.Controls.Add(this.messageLabel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.Name = "LoadingForm";
        this.Text = "LoadingForm";
        this.ResumeLayout(false);
    }
    public void Confirm()
    {
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
    }
    
    public void SetMessage(string s)
    {
        // Invoke reruns SetMessage on the thread that owns the form, where InvokeRequired is
        // false, so the label is only touched there.
        if (this.InvokeRequired)
        {
            SetMessageDelegate handler = new SetMessageDelegate(this.SetMessage);
            this.Invoke(handler, s);
        }
        else
        {
            this.messageLabel.Text = s;
        }
    }
    
    private delegate void SetMessageDelegate(string text);
}
