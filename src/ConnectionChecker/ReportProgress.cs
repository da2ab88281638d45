using System;
using System.ComponentModel;
using NLog;

namespace ConnectionChecker
{
	/// <summary>
	/// One line of the test page. A ParentIndex of 0 puts the line at the root.
	/// </summary>
	public class TestSummary
	{
		public int Index;
		public int ParentIndex;
		public TestState State;
		public string Title;
	}

	/// <summary>
	/// Hands each line of the run to the worker's ProgressChanged and writes it to the log.
	/// Progress without an index writes to the line that NewTest last opened.
	/// </summary>
	public class ReportProgress
	{
		private static Logger log = LogManager.GetCurrentClassLogger();
		public BackgroundWorker worker;
		private int index;

		public int NewTest()
		{
			return ++index;
		}

		public void Progress(TestState state, string title)
		{
			Progress(index, state, title);
		}

		public void Progress(int index, TestState state, string title)
		{
			Progress(new TestSummary { Index = index, State = state, Title = title });
		}

		public void Progress(TestSummary summary)
		{
			log.Info(summary.State + " - " + summary.Title);
			if (worker != null)
				worker.ReportProgress(0, summary);
		}

		public void CheckCancelPending()
		{
			if (worker != null && worker.CancellationPending)
				throw new OperationCanceledException();
		}
	}
}
