/*
 * Receives feed events through Dispatch, turns quote scans into batches of ReadingRecord, and
 * passes them to a background loop that pushes each reading to a QuoteClient. Dispatch queues
 * batches under this object's lock and sets a ManualResetEvent. RunLoop runs on a WorkerThread
 * started by SetRunning; it takes the oldest batch and removes it only once every record is
 * inserted. The state field links the threads: RunLoop sets Running, and Shutdown sets
 * ShuttingDown and waits for RunLoop to clear workerThread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

internal sealed class MarketDataProcessor : EventReporter
{
	private WorkerThread workerThread;
	private ManualResetEvent signal = new ManualResetEvent(false);
	/// <summary>
	/// Batches waiting for RunLoop, oldest first. Dispatch trims it so that no more than three wait
	/// at once.
	/// </summary>
	private List<List<ReadingRecord>> pendingBatches = new List<List<ReadingRecord>>();
	private EngineState state;
	private QuoteClient quoteClient;
	private bool convertOption;

	internal MarketDataProcessor()
	{
		string mode = CredentialStore.LoadTextTwelve();
		bool flag = CredentialStore.LoadToggleEighteen();
		this.convertOption = CredentialStore.LoadToggleTwo();
		// Starts the worker at construction when LoadToggleEighteen is true and the LoadTextTwelve
		// value equals a fixed string, ignoring case.
		if (flag && (string.Compare(mode, StringResources.DecodeString(-1158583162), true) == 0))
		{
			this.SetRunning(true);
		}
	}

	public override object Dispatch(UiLayer kind, int code, object sender, object payload)
	{
		object result = null;
		switch (kind)
		{
			case UiLayer.TickData:
			{
				// Ticks are dropped unless the worker loop is running, so nothing queues while it
				// is stopped.
				if (this.state != EngineState.Running)
				{
					break;
				}
				ScanResult scan = payload as ScanResult;
				if (scan == null)
				{
					break;
				}
				List<ReadingRecord> list = RecordConverter.ConvertQuotes(scan, this.convertOption);
				if ((list != null) && (list.Count > 0))
				{
					MarketDataProcessor lockObject;
					Monitor.Enter(lockObject = this);
					try
					{
						// Trims the queue to two batches before adding, so at most three wait. A
						// slow consumer loses the oldest ticks instead of letting the queue grow.
						while (this.pendingBatches.Count > 2)
						{
							this.pendingBatches.RemoveAt(0);
						}
						this.pendingBatches.Add(list);
					}
					finally
					{
						Monitor.Exit(lockObject);
					}
					this.signal.Set();
				}
				break;
			}
			case UiLayer.Backfill:
				if (CredentialStore.LoadToggleEighteen())
				{
					MarketDataProcessor lockObject;
					Monitor.Enter(lockObject = this);
					try
					{
						List<SecurityRecord> records = payload as List<SecurityRecord>;
						if ((records != null) && (records.Count != 0))
						{
							this.WriteBackfill(records);
						}
						else
						{
							Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158647721));
						}
					}
					finally
					{
						Monitor.Exit(lockObject);
					}
				}
				break;

			case UiLayer.NinjaTraderCommand:
			{
				CommandKind command = (CommandKind) code;
				// Defaults to true, so a Start while running, a Stop while stopped, or any other
				// command code still reports success.
				result = true;
				if ((command == CommandKind.Start) && (this.state != EngineState.Running))
				{
					result = this.SetRunning(true);
				}
				if ((command == CommandKind.Stop) && (this.state == EngineState.Running))
				{
					result = this.SetRunning(false);
				}
				break;
			}
			case UiLayer.ConfigChange:
			{
				this.convertOption = CredentialStore.LoadToggleTwo();
				bool flag = CredentialStore.LoadToggleEighteen();
				// Turning the toggle off stops the worker, but turning it back on does not restart
				// it here.
				if (!flag)
				{
					this.SetRunning(false);
				}
				break;
			}
			case UiLayer.Dispose:
				this.Shutdown();
				break;
		}
		return result;
	}

	private void WriteBackfill(List<SecurityRecord> records)
	{
		FileStream stream = null;
		StreamWriter writer = null;
		try
		{
			string name = records[0].Name();
			string folder = CredentialStore.LoadTextThirteen();
			string fileName = name + StringResources.DecodeString(-1158658938);
			// A missing folder skips the write silently. Nothing has been opened yet, so there is
			// nothing to close.
			if (!Directory.Exists(folder))
			{
				return;
			}
			fileName = Path.Combine(folder, fileName);
			// Deleting first makes each backfill replace the whole file. The seek to the end of
			// the new, empty file therefore lands at offset zero.
			if (File.Exists(fileName))
			{
				File.Delete(fileName);
			}
			stream = new FileStream(fileName, FileMode.OpenOrCreate);
			stream.Seek(0L, SeekOrigin.End);
			writer = new StreamWriter(stream);
			for (int index = 0; index < records.Count; index++)
			{
				SecurityRecord record = records[index];
				// A record is written if its Open is positive, or if ModuleRegistry knows its
				// symbol and name.
				if (!(record.Open() <= 0f) || ModuleRegistry.IsKnownModule(record.Symbol(), record.Name()))
				{
					// It must also have High no greater than Bid, Ask or Low, and Ask no smaller
					// than Bid, High or Low. For example, Bid, Ask, High and Low all 5 passes,
					// while High 6 with Bid 5 is skipped.
					if (!(record.High() > record.Bid()) && !(record.High() > record.Ask()) && !(record.High() > record.Low()) && !(record.Ask() < record.Bid()) && !(record.Ask() < record.High()) && !(record.Ask() < record.Low()))
					{
						writer.WriteLine(string.Format(StringResources.DecodeString(-1158583120), new object[] { record.Volume(), record.Decimals(), record.Session(), record.Flags(), record.Category(), record.Exchange(), record.Bid().ToString(StringResources.DecodeString(-1158674402)), record.Ask().ToString(StringResources.DecodeString(-1158674402)), record.High().ToString(StringResources.DecodeString(-1158674402)), record.Low().ToString(StringResources.DecodeString(-1158674402)), record.Open().ToString(StringResources.DecodeString(-1158582921)) }));
					}
				}
			}
		}
		catch (Exception exception)
		{
			Diagnostics.LogMessageException(StringResources.DecodeString(-1158582914), exception);
		}
		// Cleanup runs after the catch, so whatever was written is flushed and closed even when a
		// write failed.
		if (writer != null)
		{
			writer.Flush();
			stream.Flush();
			writer.Close();
		}
		if (stream != null)
		{
			stream.Dispose();
		}
	}

	private bool SetRunning(bool start)
	{
		bool flag = true;
		MarketDataProcessor lockObject;
		Monitor.Enter(lockObject = this);
		try
		{
			if (start && (this.state != EngineState.Running))
			{
				// The worker sets Running itself while this thread polls every 500 ms. After 21
				// waits, about 10.5 seconds, it logs and returns false, and the worker may still
				// come up later.
				this.workerThread = WorkerThread.Start(new WorkerThread.TaskCallback(this.RunLoop));
				int num = 0;
				while (this.state != EngineState.Running)
				{
					if (num > 20)
					{
						flag = false;
						Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158583020));
						break;
					}
					num++;
					Thread.Sleep(500);
				}
				this.signal.Reset();
			}
			else if (!start)
			{
				// The lock is released while waiting, since the worker needs it to finish.
				Monitor.Exit(lockObject);
				try
				{
					this.Shutdown();
				}
				finally
				{
					Monitor.Enter(lockObject);
				}
				flag = true;
			}
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
		return flag;
	}

	private void RunLoop()
	{
		try
		{
			// Setting Running first is what ends SetRunning's polling wait.
			this.state = EngineState.Running;
			this.quoteClient = new QuoteClient();
			Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158583002));
			this.signal.Set();
			Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158582794), new object[] { this.state });
			while (this.state != EngineState.ShuttingDown)
			{
				// The oldest batch is read under the lock but stays queued until all its records
				// are inserted. A thrown exception therefore leaves it in place, and it is retried
				// on the next pass.
				if (this.pendingBatches.Count > 0)
				{
					try
					{
						List<ReadingRecord> list = null;
						MarketDataProcessor lockObject;
						Monitor.Enter(lockObject = this);
						try
						{
							list = this.pendingBatches[0];
						}
						finally
						{
							Monitor.Exit(lockObject);
						}
						bool failed = false;
						foreach (ReadingRecord record in list)
						{
							// Records whose RecordedAt was never set have no stamp text and go
							// through InsertEntry. Stamped records go through InsertEntryWithTag
							// with that text.
							if (string.IsNullOrEmpty(record.StampText()))
							{
								Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158582908), new object[] { record });
								if (this.quoteClient.InsertEntry(record.Label(), (double) record.PrimaryValue(), (int) record.SecondaryValue()) != -1)
								{
									continue;
								}
								// A -1 from the client sets UnInitialized, stores a fixed text
								// through SaveTextTwelve, and ends the whole loop, not just this
								// batch. The unfinished batch is then cleared with the rest of the
								// queue.
								this.state = EngineState.UnInitialized;
								CredentialStore.SaveTextTwelve(StringResources.DecodeString(-1158582851));
								failed = true;
								break;
							}
							Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158582865), new object[] { record });
							if (this.quoteClient.InsertEntryWithTag(record.Label(), (double) record.PrimaryValue(), (int) record.SecondaryValue(), record.StampText()) == -1)
							{
								this.state = EngineState.UnInitialized;
								CredentialStore.SaveTextTwelve(StringResources.DecodeString(-1158582851));
								failed = true;
								break;
							}
						}
						if (failed)
						{
							break;
						}
						bool flag = true;
						Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158582716), new object[] { list.Count, flag });
						Monitor.Enter(lockObject = this);
						try
						{
							// Removal is by reference, so if Dispatch already trimmed this batch,
							// nothing else is removed.
							this.pendingBatches.Remove(list);
						}
						finally
						{
							Monitor.Exit(lockObject);
						}
					}
					catch (Exception exception)
					{
						Diagnostics.LogMessageException(StringResources.DecodeString(-1158582723), exception);
						if (exception.InnerException != null)
						{
							Diagnostics.LogException(exception.InnerException);
						}
						continue;
					}
				}
				// With nothing queued, the loop waits up to 200 ms for a new batch or for
				// Shutdown's signal, so the ShuttingDown check runs at least that often.
				if (this.pendingBatches.Count <= 0)
				{
					this.signal.Reset();
					this.signal.WaitOne(200);
				}
			}
			// Leftover batches are dropped on exit. Clearing workerThread is what ends Shutdown's
			// wait.
			if (this.pendingBatches != null)
			{
				this.pendingBatches.Clear();
			}
			this.workerThread = null;
		}
		catch (Exception exception2)
		{
			Diagnostics.LogMessageException(StringResources.DecodeString(-1158582541), exception2);
		}
		Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158582653), new object[] { this.pendingBatches.Count, this.state });
	}

	public void Shutdown()
	{
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158647505));
		// A second call while already shutting down returns at once, without waiting for the
		// worker.
		if (this.state != EngineState.ShuttingDown)
		{
			this.state = EngineState.ShuttingDown;
			int num = 0;
			// Each pass sets the signal to wake a waiting loop and sleeps one second. After 31
			// passes, about 31 seconds, it logs and returns, possibly with the worker still
			// running.
			while (this.workerThread != null)
			{
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158647346));
				this.signal.Set();
				this.state = EngineState.ShuttingDown;
				Thread.Sleep(0x3e8);
				num++;
				if (num > 30)
				{
					Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582416));
					break;
				}
			}
			Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158647221));
		}
	}
}
