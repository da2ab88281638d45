/*
 * The first wizard page: a fixed description with nothing to validate, initialise or cancel. Next
 * leads to page 2. Back stays disabled because the previous page is 0.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ConnectionChecker
{
	public class PageWelcome : UserControl, IWizardPage
	{
		public PageWelcome()
		{
			Controls.Add(new Label
			{
				Dock = DockStyle.Fill,
				Padding = new Padding(30),
				Font = new Font("Tahoma", 10F),
				Text = "Welcome to the MisaLio Connection Checker.\n\n"
					+ "It checks whether this computer can use the MisaLio remote access service: "
					+ "its local network connection, its Internet access, the MisaLio Access Server "
					+ "and API, and the MisaLio VPN servers over UDP and TCP, directly or through "
					+ "your proxy server.\n\n"
					+ "Click Next to start."
			});
		}

		public int GetNextPage()
		{
			return 2;
		}

		public int GetPreviousPage()
		{
			return 0;
		}

		public string GetNextButtonText()
		{
			return "Next >";
		}

		/// <summary>
		/// Reads nothing from the context, so showing the page again changes nothing.
		/// </summary>
		public void InitPage(IWizard wizard, WizardContext context)
		{
		}

		public void Validate(WizardContext context)
		{
		}

		public void Cancel(WizardContext context)
		{
		}
	}
}
