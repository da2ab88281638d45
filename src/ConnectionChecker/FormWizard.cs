/*
 * Hosts the numbered pages in one form and keeps a single WizardContext that all of them share.
 * Back, Next and Cancel go to whichever page is current. Each page names its own neighbours
 * through GetPreviousPage and GetNextPage. ShowPage swaps the page control, sets the buttons and
 * then calls the page's InitPage. Next first runs the current page's Validate, and a throw from it
 * keeps the user on that page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ConnectionChecker
{
	/// <summary>
	/// The wizard: pages 1 (welcome), 2 (input), 3 (test) and 4 (results) with Back, Next and
	/// Cancel. Page 0 is none: going there closes the program.
	/// </summary>
	public class FormWizard : Form, IWizard
	{
		private readonly WizardContext context = new WizardContext();
		/// <summary>
		/// Keyed by page number. Any number a page returns, other than 0, must be a key here, or
		/// ShowPage throws KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<int, UserControl> pages;
		private readonly Panel panelPage = new Panel { Dock = DockStyle.Fill };
		private readonly Button btnBack = new Button { Text = "< Back" };
		private readonly Button btnNext = new Button { Width = 110 };
		private readonly Button btnCancel = new Button { Text = "Cancel" };
		private int currentPage;

		public FormWizard()
		{
			Text = "MisaLio Connection Checker";
			ClientSize = new Size(579, 511);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			var panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
			panelButtons.Controls.AddRange(new Control[] { btnCancel, btnNext, btnBack });
			Controls.Add(panelPage);
			Controls.Add(panelButtons);
			btnBack.Click += (sender, e) => ShowPage(Page.GetPreviousPage());
			btnNext.Click += (sender, e) => GotoNextPage();
			btnCancel.Click += btnCancel_Click;

			pages = new Dictionary<int, UserControl>
			{
				{ 1, new PageWelcome() },
				{ 2, new PageInput() },
				{ 3, new PageTest() },
				{ 4, new PageResult() }
			};
			ShowPage(1);
		}

		/// <summary>
		/// Every control in pages must implement IWizardPage, or this cast throws
		/// InvalidCastException.
		/// </summary>
		private IWizardPage Page
		{
			get { return (IWizardPage)pages[currentPage]; }
		}

		public Button NextButton
		{
			get { return btnNext; }
		}

		public void GotoNextPage()
		{
			try
			{
				Page.Validate(context);
			}
			catch (Exception)
			{
				// Helpers.ValidationWarning has warned the user: the page stays.
				return;
			}
			ShowPage(Page.GetNextPage());
		}

		public void EnableCancel(bool enable)
		{
			btnCancel.Enabled = enable;
		}

		private void ShowPage(int page)
		{
			if (page == 0)
			{
				Close();
				return;
			}
			currentPage = page;
			// The old page is removed from the panel but not disposed, so a page shown again keeps
			// its controls and the values typed into them.
			panelPage.Controls.Clear();
			pages[page].Dock = DockStyle.Fill;
			panelPage.Controls.Add(pages[page]);
			// Back is disabled wherever the previous page is 0, so the Back button can never close
			// the form.
			btnBack.Enabled = Page.GetPreviousPage() != 0;
			// Next is re-enabled before InitPage runs. A page can therefore switch it off in
			// InitPage, as the test page does, and it stays off.
			btnNext.Enabled = true;
			btnNext.Text = Page.GetNextButtonText();
			Page.InitPage(this, context);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Page.Cancel(context);
			// The test page ends its run first; the results page then ends the program.
			if (!(Page is PageTest))
				Close();
		}
	}
}
