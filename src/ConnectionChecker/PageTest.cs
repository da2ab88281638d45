/*
 * InitPage switches Next off, stores a new TestRunner in the shared context and starts it on the
 * BackgroundWorker. The runner's TestSummary reports arrive through ProgressChanged on the UI
 * thread. There ShowLine adds or updates one tree node per index. Cancel sets Results.Cancelled
 * and requests a stop. However the run ends, completion calls GotoNextPage.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NLog;

namespace ConnectionChecker
{
	/// <summary>
	/// Runs the tests on a background worker and shows each reported line, VPN attempts under
	/// their parent line. When the run ends the wizard moves on by itself.
	/// </summary>
	public class PageTest : UserControl, IWizardPage
	{
		private static Logger log = LogManager.GetCurrentClassLogger();
		private readonly BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
		private readonly TreeView treeTests = new TreeView { Dock = DockStyle.Fill, ShowLines = false, BorderStyle = BorderStyle.None };
		/// <summary>
		/// Nodes by TestSummary.Index, so a later report with the same index rewrites that line
		/// instead of adding one.
		/// </summary>
		private readonly Dictionary<int, TreeNode> lines = new Dictionary<int, TreeNode>();
		private IWizard wizard;
		private WizardContext context;

		public PageTest()
		{
			// The same icons, in the same TestState order, as the results page.
			treeTests.ImageList = new ImageList { ImageStream = (ImageListStreamer)new ComponentResourceManager(typeof(PageResult)).GetObject("treeImages.ImageStream") };
			Controls.Add(treeTests);
			Controls.Add(new Label { Dock = DockStyle.Top, Height = 40, Font = new Font("Tahoma", 12F, FontStyle.Bold), Text = "Testing your connection..." });
			worker.DoWork += (sender, e) => context.Test.Run();
			worker.ProgressChanged += (sender, e) => ShowLine((TestSummary)e.UserState);
			worker.RunWorkerCompleted += worker_RunWorkerCompleted;
		}

		public int GetNextPage()
		{
			return 4;
		}

		public int GetPreviousPage()
		{
			// 0 keeps Back disabled while the tests run.
			return 0;
		}

		public string GetNextButtonText()
		{
			return "Next >";
		}

		public void InitPage(IWizard wizard, WizardContext context)
		{
			this.wizard = wizard;
			this.context = context;
			wizard.NextButton.Enabled = false;
			context.Test = new TestRunner { report = new ReportProgress { worker = worker }, context = context };
			// InitPage runs each time the page is shown. RunWorkerAsync throws
			// InvalidOperationException if the worker is still busy.
			worker.RunWorkerAsync();
		}

		public void Validate(WizardContext context)
		{
		}

		public void Cancel(WizardContext context)
		{
			Results.Cancelled = true;
			// This only requests a stop. The run ends at its next CheckCancelPending, whose
			// OperationCanceledException reaches the completion handler as e.Error.
			worker.CancelAsync();
		}

		private void ShowLine(TestSummary summary)
		{
			TreeNode node, parent;
			if (!lines.TryGetValue(summary.Index, out node))
			{
				// A ParentIndex with no node yet puts the line at the root.
				node = lines[summary.Index] = new TreeNode();
				(lines.TryGetValue(summary.ParentIndex, out parent) ? parent.Nodes : treeTests.Nodes).Add(node);
			}
			node.Text = summary.Title;
			// The TestState value is used directly as the image index.
			node.ImageIndex = node.SelectedImageIndex = (int)summary.State;
			node.EnsureVisible();
		}

		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
				log.Error("Test run ended: " + e.Error);
			// Called on success, cancel and error alike. Validate is empty, so this always moves
			// to page 4.
			wizard.GotoNextPage();
		}
	}
}
