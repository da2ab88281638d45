/*
 * A fixed-size dialog that tells the user this build is outdated and links to Url. The caller sets
 * Url before showing it, because the link text is copied from Url only when the form loads. A
 * click on the link passes Url to Process.Start, which opens it in the default handler.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace ConnectionChecker
{
	/// <summary>
	/// Tells that this build is below the mandatory version and links to the download page at Url.
	/// </summary>
	public class FormOutdatedVersion : Form
	{
		/// <summary>
		/// Must be set before Show or ShowDialog. A change made after the form has loaded does not
		/// reach the link text.
		/// </summary>
		public string Url;
		private readonly LinkLabel linkDownload = new LinkLabel { Location = new Point(12, 50), AutoSize = true };

		public FormOutdatedVersion()
		{
			var lblOutdated = new Label
			{
				Text = "This version of Connection Checker is outdated. Please download the latest version:",
				Location = new Point(12, 15),
				Size = new Size(400, 30)
			};
			var btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(337, 85) };
			Text = "MisaLio Connection Checker";
			ClientSize = new Size(424, 120);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = MinimizeBox = false;
			AcceptButton = btnOk;
			Controls.AddRange(new Control[] { lblOutdated, linkDownload, btnOk });
			linkDownload.LinkClicked += linkDownload_LinkClicked;
		}

		protected override void OnLoad(EventArgs e)
		{
			linkDownload.Text = Url;
			base.OnLoad(e);
		}

		private void linkDownload_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try {
				// Any failure, not only a missing browser, falls through to the message below,
				// which shows the address so the user can type it in by hand.
				Process.Start(Url);
			} catch {
				MessageBox.Show("Failed to open your browser. Please navigate to:\n"
				                + Url,
				                "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
