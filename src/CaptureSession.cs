using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

internal sealed partial class CaptureSession : EventReporter
{
	internal CaptureSession() {
		this.StartWorker();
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

	/// <summary>
	/// Reads the charting database folder and, when it exists, starts the worker that imports the
	/// queued samples through a ComWorker for that folder. Without a folder nothing is captured.
	/// </summary>
	private void StartWorker()
	{
		this.folder = CredentialStore.LoadTextFour();
		this.stopping = false;
		this.started = false;
		if (string.IsNullOrEmpty(this.folder) || !Directory.Exists(this.folder))
		{
			this.state = ServiceState.UnInitialized;
			return;
		}
		this.comWorker = new ComWorker(this.folder);
		this.stopSignal.Reset();
		this.worker = WorkerThread.Start(new WorkerThread.TaskCallback(this.RunLoop));
		this.started = true;
	}

	public override object Dispatch(UiLayer layer, int code, object sender, object payload)
	{
		switch (layer)
		{
			case UiLayer.TickData:
			{
				ScanResult scan = payload as ScanResult;
				if (scan == null || this.state != ServiceState.Running)
				{
					break;
				}
				// Only quotes whose price moved or that traded since the last batch are sent.
				List<Sample> samples = new List<Sample>();
				foreach (QuoteRecord quote in scan.GetResults())
				{
					if (!(quote.GetCurrentPrice() <= 0f) && (quote.GetCurrentPrice() != quote.GetPreviousPrice() || !(quote.GetDelta() <= 0f)))
					{
						samples.Add(ToSample(quote.GetName(), quote.GetTimestamp(), quote.GetOpenPrice(), quote.GetHighPrice(), quote.GetLowPrice(), quote.GetClosePrice(), quote.GetVolume(), quote.GetRatio()));
					}
				}
				this.Enqueue(samples);
				break;
			}
			case UiLayer.Backfill:
			{
				List<SecurityRecord> records = payload as List<SecurityRecord>;
				if (records == null || this.state != ServiceState.Running)
				{
					break;
				}
				// The record's slots hold the bar as BarAggregator writes it: the time in Volume to
				// Exchange, open in Bid, high in Ask, low in High, close in Low, volume in Open and
				// the sixth value in Close.
				List<Sample> samples = new List<Sample>();
				foreach (SecurityRecord record in records)
				{
					DateTime time = new DateTime((int)record.Volume(), (int)record.Decimals(), (int)record.Session(), (int)record.Flags(), (int)record.Category(), (int)record.Exchange());
					samples.Add(ToSample(record.Name(), time, record.Bid(), record.Ask(), record.High(), record.Low(), record.Open(), record.Close()));
				}
				this.Enqueue(samples);
				break;
			}
			case UiLayer.ConfigChange:
				// A new folder needs a new ComWorker, so the session starts again.
				if (string.Compare(CredentialStore.LoadTextFour(), this.folder, true) != 0)
				{
					this.Shutdown();
					this.StartWorker();
				}
				break;
			case UiLayer.Dispose:
				this.Shutdown();
				break;
		}
		return null;
	}

	private static Sample ToSample(string name, DateTime time, float open, float high, float low, float close, float volume, float sixth)
	{
		Sample sample = new Sample();
		sample.Name(name);
		sample.Timestamp(time);
		sample.Measure1(open);
		sample.Measure2(high);
		sample.Measure3(low);
		sample.Measure4(close);
		sample.Measure5(volume);
		sample.Measure6(sixth);
		return sample;
	}

	private void Enqueue(List<Sample> samples)
	{
		if (samples.Count == 0)
		{
			return;
		}
		lock (this.pendingBatches)
		{
			this.pendingBatches.Add(samples);
		}
	}

	/// <summary>
	/// Sends the batches in arrival order, one SendRecords each, until Shutdown asks it to stop;
	/// then releases the charting application and sets stopSignal.
	/// </summary>
	private void RunLoop()
	{
		this.state = ServiceState.Running;
		try
		{
			while (!this.stopping)
			{
				List<Sample> batch = null;
				lock (this.pendingBatches)
				{
					if (this.pendingBatches.Count > 0)
					{
						batch = this.pendingBatches[0];
						this.pendingBatches.RemoveAt(0);
					}
				}
				if (batch == null)
				{
					Thread.Sleep(200);
					continue;
				}
				if (!this.comWorker.SendRecords(batch))
				{
					Diagnostics.Log(TraceCategory.Error, "Capture: {0} samples were not imported", new object[] { batch.Count });
				}
			}
		}
		catch (Exception ex)
		{
			Diagnostics.LogMessageException("Capture worker stopped", ex);
		}
		this.comWorker.Dispose();
		this.state = ServiceState.ShuttingDown;
		this.worker = null;
		this.stopSignal.Set();
	}

	/// <summary>
	/// Stops the worker and waits up to 30 seconds for it to finish the batch in hand. Batches still
	/// queued are dropped.
	/// </summary>
	private void Shutdown()
	{
		if (!this.started)
		{
			return;
		}
		this.started = false;
		this.stopping = true;
		if (!this.stopSignal.WaitOne(30000) && this.worker != null)
		{
			this.worker.Dispose();
		}
		lock (this.pendingBatches)
		{
			this.pendingBatches.Clear();
		}
		this.state = ServiceState.UnInitialized;
	}
}
