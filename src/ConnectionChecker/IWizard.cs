/*
 * Declares the test-step indices and the wizard surface that pages use to advance, reach the Next
 * button and toggle cancel.
 */
using System.Windows.Forms;

namespace ConnectionChecker
{
	public enum TestIndex
	{
		None,
		ConnectProxy,
		ConnectInternet,
		ConnectAccessServer,
	}

	public interface IWizard
	{
		Button NextButton { get; }

		void GotoNextPage();
		void EnableCancel(bool enable);
	}
}
