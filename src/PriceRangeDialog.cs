/*
 * A fixed-size modal dialog with two four-decimal inputs, each limited to 0 through 100000000. The
 * caller reads them back through LowValue and HighValue after OK, which closes it through
 * DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks for the low and high prices of an alert on one symbol; both start at the given price.
/// </summary>
internal sealed class PriceRangeDialog : Form
{
    private Label symbolLabel;
    private Label lowLabel;
    private Label highLabel;
    private NumericUpDown lowInput;
    private NumericUpDown highInput;
    private Button okButton;
    private Button cancelButton;

    public PriceRangeDialog(string symbol, float price)
    {
        // This must run first, because Clamp reads the inputs' Minimum and Maximum, and those are
        // set here.
        InitializeComponent();
        Text = symbol;
        symbolLabel.Text = symbol + "  " + price.ToString();
        LowValue(price);
        HighValue(price);
    }

    public float LowValue()
    {
        return (float)lowInput.Value;
    }

    public void LowValue(float value)
    {
        lowInput.Value = Clamp(lowInput, value);
    }

    public float HighValue()
    {
        return (float)highInput.Value;
    }

    public void HighValue(float value)
    {
        highInput.Value = Clamp(highInput, value);
    }

    /// <summary>
    /// The kind of alert asked for; a range between low and high is the one kind there is.
    /// </summary>
    public AlertKind GetSelectedMode()
    {
        return AlertKind.Range;
    }

    private static decimal Clamp(NumericUpDown input, float value)
    {
        // A NaN or infinite price throws OverflowException at this cast. Otherwise a value outside
        // the range is pulled to the nearest bound, so a price of -3 starts at 0.
        decimal d = (decimal)value;
        return Math.Max(input.Minimum, Math.Min(input.Maximum, d));
    }

    private void InitializeComponent()
    {
        symbolLabel = new Label();
        lowLabel = new Label();
        highLabel = new Label();
        lowInput = new NumericUpDown();
        highInput = new NumericUpDown();
        okButton = new Button();
        cancelButton = new Button();
        SuspendLayout();
        symbolLabel.Location = new Point(12, 9);
        symbolLabel.Size = new Size(230, 20);
        lowLabel.Location = new Point(12, 38);
        lowLabel.Size = new Size(60, 20);
        lowLabel.Text = "Low";
        highLabel.Location = new Point(12, 66);
        highLabel.Size = new Size(60, 20);
        highLabel.Text = "High";
        foreach (NumericUpDown input in new NumericUpDown[] { lowInput, highInput })
        {
            input.DecimalPlaces = 4;
            input.Minimum = 0;
            input.Maximum = 100000000;
            input.Size = new Size(150, 20);
        }
        lowInput.Location = new Point(92, 36);
        lowInput.TabIndex = 0;
        highInput.Location = new Point(92, 64);
        highInput.TabIndex = 1;
        okButton.Location = new Point(86, 98);
        okButton.Size = new Size(75, 23);
        okButton.TabIndex = 2;
        okButton.Text = "OK";
        okButton.DialogResult = DialogResult.OK;
        cancelButton.Location = new Point(167, 98);
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 3;
        cancelButton.Text = "Cancel";
        cancelButton.DialogResult = DialogResult.Cancel;
        AcceptButton = okButton;
        CancelButton = cancelButton;
        ClientSize = new Size(254, 133);
        Controls.Add(symbolLabel);
        Controls.Add(lowLabel);
        Controls.Add(highLabel);
        Controls.Add(lowInput);
        Controls.Add(highInput);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        ResumeLayout(false);
        PerformLayout();
    }
}
