using System;
using System.Windows.Forms;

/// <summary>
/// Dialog around the registration panel: the panel fills the window and sends the router request
/// itself.
/// </summary>
internal sealed class RegistrationForm : Form
{
	private RegistrationPanel panel;

	internal RegistrationForm(string tenantID, string tenantFilter, DataProvider flags, string strAccountID)
	{
		this.panel = new RegistrationPanel(tenantID, tenantFilter, flags, strAccountID);
		this.panel.Dock = DockStyle.Fill;
		this.ClientSize = this.panel.Size;
		this.Controls.Add(this.panel);
		this.FormBorderStyle = FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.StartPosition = FormStartPosition.CenterParent;
		this.Text = LicenseManager.GetProductName();
	}
}
