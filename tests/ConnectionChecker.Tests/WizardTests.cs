/*
 * Drives FormWizard by clicking its buttons and reads its private currentPage and context fields
 * through reflection. Page 2 holds the input boxes, a Next click there moves to page 3 and starts
 * the run, and the wizard moves itself to page 4 when the run ends. Validation warnings open as
 * separate forms that block the click, so NextWarns closes them from a WinForms timer. The
 * constructor resets Results and shows a new wizard for each test.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ConnectionChecker.Tests
{
	/// <summary>
	/// Drives the real wizard form under Xvfb.
	/// </summary>
	public class WizardTests : IDisposable
	{
		private readonly FormWizard wizard;

		public WizardTests()
		{
			Support.ResetResults();
			wizard = new FormWizard();
			wizard.Show();
		}

		public void Dispose()
		{
			wizard.Dispose();
		}

		/// <summary>
		/// The value is read by reflection, so renaming the field makes GetField return null and
		/// every use here throws.
		/// </summary>
		private int CurrentPage
		{
			get { return (int)typeof(FormWizard).GetField("currentPage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard); }
		}

		/// <summary>
		/// Single throws if the name is missing or found twice anywhere in the wizard's control
		/// tree.
		/// </summary>
		private T Find<T>(string name) where T : Control
		{
			return (T)wizard.Controls.Find(name, true).Single();
		}

		/// <summary>
		/// Returns the first button anywhere in the tree whose text matches exactly; First throws
		/// if there is none.
		/// </summary>
		private Button Button(string text)
		{
			return AllControls(wizard).OfType<Button>().First(b => b.Text == text);
		}

		private static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
		{
			// Depth-first, with each control listed before its children, so buttons inside nested
			// panels are found too.
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
		}

		/// <summary>
		/// Clicks Next and closes the warning that Helpers.ValidationWarning may show.
		/// </summary>
		private bool NextWarns()
		{
			bool warned = false;
			// This is the WinForms Timer, so its Tick runs on the UI thread through the message
			// loop a modal box runs. It can close the box while PerformClick is still blocked. Any
			// open form other than the wizard counts as a warning.
			var timer = new Timer { Interval = 200 };
			timer.Tick += (sender, e) =>
			{
				foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f != wizard).ToList())
				{
					warned = true;
					box.Close();
				}
			};
			timer.Start();
			wizard.NextButton.PerformClick();
			// The timer is stopped once the click returns, so later steps do not have their forms
			// closed.
			timer.Stop();
			return warned;
		}

		private void WaitForPage(int page, TimeSpan timeout)
		{
			var watch = Stopwatch.StartNew();
			// DoEvents pumps messages so the finished run can move the wizard on. If the timeout
			// passes, the assert reports the page actually reached.
			while (CurrentPage != page && watch.Elapsed < timeout)
				Application.DoEvents();
			Assert.Equal(page, CurrentPage);
		}

		[Fact]
		public void WalksThePagesAndBack()
		{
			Assert.Equal(1, CurrentPage);
			Assert.False(Button("< Back").Enabled);
			wizard.NextButton.PerformClick();
			Assert.Equal(2, CurrentPage);
			Assert.Equal("Start the test >", wizard.NextButton.Text);
			Button("< Back").PerformClick();
			Assert.Equal(1, CurrentPage);
			wizard.NextButton.PerformClick();
			// Two clicks from page 1 reach page 3, which starts the run; the test then waits up to
			// 120 seconds for page 4.
			wizard.NextButton.PerformClick();
			Assert.Equal(3, CurrentPage);
			WaitForPage(4, TimeSpan.FromSeconds(120));
			Assert.Equal("Finish", wizard.NextButton.Text);
			// Mono has no GetBestInterface: the local step fails.
			Assert.Equal("No active network connection found.", Find<Label>("lblActiveNic").Text);
			Assert.Contains("Checking your local network connection...", Support.LogText());
		}

		/// <summary>
		/// Each row leaves one group incomplete: a proxy user without a server, a proxy password
		/// without a user, an account alone, an account and user without a password, and a user and
		/// password without an account. Every row must warn and stay on page 2.
		/// </summary>
		[Theory]
		[InlineData("", "bob", "", "", "", "")]
		[InlineData("proxy:3128", "", "secret", "", "", "")]
		[InlineData("", "", "", "acme", "", "")]
		[InlineData("", "", "", "acme", "joe", "")]
		[InlineData("", "", "", "", "joe", "pw")]
		public void InputPageKeepsBadInput(string proxy, string proxyUser, string proxyPassword, string account, string user, string password)
		{
			wizard.NextButton.PerformClick();
			Find<TextBox>("txtProxyServer").Text = proxy;
			Find<TextBox>("txtProxyUser").Text = proxyUser;
			Find<TextBox>("txtProxyPassword").Text = proxyPassword;
			Find<TextBox>("txtT2MAccount").Text = account;
			Find<TextBox>("txtT2MUsername").Text = user;
			Find<TextBox>("txtT2MPassword").Text = password;
			Assert.True(NextWarns());
			Assert.Equal(2, CurrentPage);
		}

		[Fact]
		public void InputPageTicksClearsAndFillsTheContext()
		{
			wizard.NextButton.PerformClick();
			var cbProxy = Find<CheckBox>("cbProxy");
			Find<TextBox>("txtProxyServer").Text = "proxy:3128";
			// Typing a server ticks the proxy box, and unticking it clears the server.
			Assert.True(cbProxy.Checked);
			cbProxy.Checked = false;
			Assert.Equal("", Find<TextBox>("txtProxyServer").Text);

			Find<TextBox>("txtProxyServer").Text = " proxy:3128 ";
			Find<TextBox>("txtT2MAccount").Text = "acme";
			Find<TextBox>("txtT2MUsername").Text = "joe";
			Find<TextBox>("txtT2MPassword").Text = " pw ";
			Assert.True(Find<CheckBox>("cbT2MAccount").Checked);
			// Validate trims " proxy:3128 " to "proxy:3128" but stores the password " pw " with
			// its spaces.
			var context = (WizardContext)typeof(FormWizard).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard);
			AllControls(wizard).OfType<PageInput>().Single().Validate(context);
			Assert.Equal("proxy:3128", context.ProxyServer);
			Assert.Equal("acme", context.T2MAccount);
			Assert.Equal(" pw ", context.T2MPassword);
			Assert.True(context.HasProxy && context.HasMisaLioLogin);
		}
	}
}
