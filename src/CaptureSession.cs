using System.Collections.Generic;
using System.Threading;

internal sealed partial class CaptureSession : EventReporter
{
	internal CaptureSession() {
		this.vv();
	}

	private WorkerThread worker;
	/// <summary>
	/// Starts unsignalled, so anything waiting on stopSignal blocks until it is set.
	/// </summary>
	private ManualResetEvent stopSignal = new ManualResetEvent(false);

	private List<List<Sample>> pendingBatches = new List<List<Sample>>();

	private ComWorker comWorker;

	private string folder;

	private ServiceState state;

	private bool started;

	private bool stopping;
}
