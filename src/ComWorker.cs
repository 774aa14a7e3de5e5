/*
 * Drives an external charting application through late-bound COM so that batches of samples can be
 * imported into it. SendRecords writes the samples to a temporary file, calls Connect when there
 * is no live connection, and checks that the application's database folder matches dataFolder. It
 * then invokes an import member with that file and the command file made by ResetCommandFile.
 * Connect runs only after ConnectionHolder.TryAcquire succeeds and performs at most one instance
 * check per 10 seconds. comType and comInstance together mark a live connection; failure paths
 * clear them and release the holder, so a later send reconnects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

internal sealed partial class ComWorker : IStatusProvider, IDisposable
{
	/// <summary>
	/// Drops one trailing separator so later case-insensitive folder comparisons match, e.g.
	/// "C:\Data\" becomes "C:\Data". An empty string fails here because index -1 is out of range.
	/// </summary>
	internal ComWorker(string folder) {
		if (folder[folder.Length - 1] == Path.DirectorySeparatorChar)
		{
			folder = folder.Substring(0, folder.Length - 1);
		}
		this.dataFolder = folder;
		this.ResetCommandFile();
	}

	public override string ToString()
	{
		return StringResources.DecodeString(-1158647291);
	}

	/// <summary>
	/// While true, which is the default, SendRecords invokes one extra member after each successful
	/// import.
	/// </summary>
	public bool AutoRestart()
	{
		return this.autoRestart;
	}

	public void AutoRestart(bool value)
	{
		this.autoRestart = value;
	}

	/// <summary>
	/// Deletes any earlier command file, then creates a new temporary file that holds a single
	/// decoded line. SendRecords passes this file's path as the third argument of every import
	/// call.
	/// </summary>
	private void ResetCommandFile()
	{
		if (this.commandFile != null && File.Exists(this.commandFile))
		{
			File.Delete(this.commandFile);
		}
		this.commandFile = Path.GetTempFileName();
		StreamWriter writer = new StreamWriter(this.commandFile);
		writer.WriteLine(StringResources.DecodeString(-1158647240));
		writer.Flush();
		writer.Dispose();
	}

	/// <summary>
	/// Time of the last instance check, which Connect compares against to throttle checks to one
	/// per 10 seconds.
	/// </summary>
	internal DateTime LastRefresh() {
		return this.lastRefresh;
	}

	internal void LastRefresh(DateTime value) {
		this.lastRefresh = value;
	}

	/// <summary>
	/// Connects only when TryAcquire returns true. Every failure path leaves comType and comInstance null,
	/// so the next SendRecords calls Connect again.
	/// </summary>
	private void Connect(string folder)
	{
		Diagnostics.LogInfo(StringResources.DecodeString(-1158647029), new object[0]);
		// The fields are cleared first, so any path that does not finish creating the instance
		// leaves no connection behind.
		this.comInstance = null;
		this.comType = null;
		int visibleCount = 0;
		int killedCount = 0;
		bool registered = false;
		registered = ConnectionHolder.TryAcquire(this);
		if (!registered)
		{
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158647002), new object[0]);
		}
		else
		{
			try
			{
				// Instance checks run at most once per 10 seconds. For example, a check at
				// 12:00:00 blocks one at 12:00:07 but allows one at 12:00:11. A throttled call
				// connects nothing, so Release is called below.
				if (DateTime.Now > this.lastRefresh.AddSeconds(10.0))
				{
					this.lastRefresh = DateTime.Now;
					// Kills processes of the application that have no visible window and counts
					// those that do.
					visibleCount = this.CheckInstances(out killedCount);
					Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646838), new object[] {
						visibleCount,
						killedCount
					});
					// With no visible instance the program is only launched, and nothing connects
					// on this call. The throttle then delays the next attempt, made from a later
					// SendRecords, by at least 10 seconds.
					if (visibleCount == 0)
					{
						Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158646888), new object[0]);
						string programPath = CredentialStore.LoadTextSix();
						if (string.IsNullOrEmpty(programPath) || !File.Exists(programPath))
						{
							MessageBox.Show(StringResources.DecodeString(-1158646853));
						}
						else
						{
							// Quote characters are removed from the folder, which is placed
							// between two decoded strings in the argument text.
							ProcessStartInfo startInfo = new ProcessStartInfo(programPath, StringResources.DecodeString(-1158646758) + folder.Replace("\"", string.Empty) + StringResources.DecodeString(-1158646776));
							startInfo.UseShellExecute = false;
							Process.Start(startInfo);
						}
					}
					else if (!Directory.Exists(folder))
					{
						Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646736), new object[] {
							folder
						});
					}
					else
					{
						if (folder[folder.Length - 1] == Path.DirectorySeparatorChar)
						{
							folder = folder.Substring(0, folder.Length - 1);
						}
						this.comType = Type.GetTypeFromProgID(StringResources.DecodeString(-1158646567));
						this.comInstance = Activator.CreateInstance(this.comType);
						// Reads the application's current folder and trims one trailing separator
						// before the case-insensitive comparison below. The member named at the
						// next step is invoked only if the two folders differ.
						object currentValue = this.comType.InvokeMember(StringResources.DecodeString(-1158646544), BindingFlags.GetProperty, null, this.comInstance, null);
						string currentFolder = currentValue as string;
						if (currentFolder != null && currentFolder.Length > 0 && currentFolder[currentFolder.Length - 1] == Path.DirectorySeparatorChar)
						{
							currentFolder = currentFolder.Substring(0, currentFolder.Length - 1);
						}
						this.comType.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, this.comInstance, null);
						if (string.Compare(folder, currentFolder, true) != 0)
						{
							this.comType.InvokeMember(StringResources.DecodeString(-1158646630), BindingFlags.GetProperty, null, this.comInstance, new object[] {
								folder
							});
						}
						this.activeObject = this.comType.InvokeMember(StringResources.DecodeString(-1158646641), BindingFlags.GetProperty, null, this.comInstance, null);
						try
						{
							// A failure here is only logged and the connection attempt goes on; on
							// success the thread waits one second.
							this.comType.InvokeMember(StringResources.DecodeString(-1158646599), BindingFlags.SetProperty, null, this.comInstance, new object[] {
								true
							});
							Thread.Sleep(1000);
						}
						catch (Exception setError)
						{
							Diagnostics.LogMessageException(StringResources.DecodeString(-1158646613), setError);
						}
						// A second check runs after the instance exists. If it killed any process,
						// every process of the application is killed and the new connection is
						// dropped.
						visibleCount = this.CheckInstances(out killedCount);
						Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646838), new object[] {
							visibleCount,
							killedCount
						});
						if (killedCount > 0)
						{
							this.KillAllInstances();
							this.comInstance = null;
							this.comType = null;
						}
					}
				}
				else
				{
					Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158646442), new object[0]);
				}
			}
			catch (Exception error)
			{
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646415), new object[0]);
				Diagnostics.LogMessageException(StringResources.DecodeString(-1158646613), error);
				this.comType = null;
				this.comInstance = null;
			}
		}
		// Success needs both comInstance and comType. If TryAcquire returned true but either field is
		// still null, Release is called.
		if (registered && (this.comInstance == null || this.comType == null))
		{
			Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158646504), new object[0]);
			ConnectionHolder.Release(this);
		}
		else
		{
			Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158646474), new object[0]);
		}
		Diagnostics.LogInfo(StringResources.DecodeString(-1158646484), new object[0]);
	}

	/// <summary>
	/// Finds windows matching one criterion and walks every process whose name matches, ignoring
	/// case. A process with at least one visible window of its own is counted once. Every other
	/// matching process is killed and polled once per second; after 20 sleeps (about 20 seconds)
	/// the wait stops, and a message is logged and posted to the console layer. killedCount counts
	/// kill attempts, not confirmed exits.
	/// </summary>
	private int CheckInstances(out int killedCount)
	{
		int visibleCount = 0;
		killedCount = 0;
		List<StringPair> criteria = new List<StringPair>();
		StringPair criterion = new StringPair(StringResources.DecodeString(-1158646321), null);
		criteria.Add(criterion);
		List<WindowInfo> windows = WindowFinder.FindWindows(criteria);
		Process[] processes = Process.GetProcesses();
		foreach (Process process in processes)
		{
			Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158646273), new object[] {
				process.ProcessName
			});
			if (string.Compare(process.ProcessName, StringResources.DecodeString(-1158646291), true) == 0)
			{
				bool hasVisibleWindow = false;
				foreach (WindowInfo window in windows)
				{
					Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158646376), new object[] {
						window
					});
					int processId = 0;
					// The API writes the window owner's process id into processId; windows owned
					// by other processes are skipped.
					ComWorker.GetWindowThreadProcessId(window.GetHandle(), out processId);
					if (processId != -1 && process.Id == processId)
					{
						bool visible = ComWorker.IsWindowVisible(window.GetHandle());
						if (visible)
						{
							hasVisibleWindow = true;
							visibleCount++;
							break;
						}
					}
				}
				if (!hasVisibleWindow)
				{
					EnvironmentChecks.DestroyTimer();
					process.Kill();
					killedCount++;
					int waited = 0;
					while (!process.HasExited)
					{
						waited++;
						if (waited > 20)
						{
							Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646390), new object[0]);
							MessageBus.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158646390));
							break;
						}
						Thread.Sleep(1000);
					}
				}
			}
		}
		return visibleCount;
	}

	/// <summary>
	/// Unlike CheckInstances, this kills every process with the application's name whether or not
	/// it has a window, with the same 20-poll wait for each one.
	/// </summary>
	private void KillAllInstances() {
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158646153), new object[0]);
		Process[] processes = Process.GetProcesses();
		foreach (Process process in processes)
		{
			Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158646273), new object[] {
				process.ProcessName
			});
			if (string.Compare(process.ProcessName, StringResources.DecodeString(-1158646291), true) == 0)
			{
				EnvironmentChecks.DestroyTimer();
				process.Kill();
				int waited = 0;
				while (!process.HasExited)
				{
					waited++;
					if (waited > 20)
					{
						Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646390), new object[0]);
						MessageBus.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158646390));
						break;
					}
					Thread.Sleep(1000);
				}
			}
		}
		Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158646163), new object[0]);
	}

	/// <summary>
	/// The record file holds one Sample.ToString line per sample and is written and logged before
	/// the lock is taken. The result is true only when the import call returns without throwing. A
	/// folder mismatch or an exception returns false and drops the connection, so the next call
	/// runs Connect again. The temporary file is deleted after the lock is released.
	/// </summary>
	internal bool SendRecords(List<Sample> samples)
	{
		bool sent = false;
		string recordFile = Path.GetTempFileName();
		StreamWriter writer = new StreamWriter(recordFile);
		foreach (Sample sample in samples)
		{
			writer.WriteLine(sample.ToString());
			Diagnostics.Log(TraceCategory.Info, sample.ToString(), new object[0]);
		}
		writer.Flush();
		writer.Dispose();
		try
		{
			Monitor.Enter(this);
			if (this.comType == null || this.comInstance == null)
			{
				this.Connect(this.dataFolder);
			}
			if (this.comType != null && this.comInstance != null)
			{
				object folderValue = this.comType.InvokeMember(StringResources.DecodeString(-1158646544), BindingFlags.GetProperty, null, this.comInstance, null);
				string currentFolder = folderValue as string;
				bool folderMatches = true;
				// A null folder value from the application counts as a match.
				if (currentFolder != null)
				{
					if (currentFolder[currentFolder.Length - 1] == Path.DirectorySeparatorChar)
					{
						currentFolder = currentFolder.Substring(0, currentFolder.Length - 1);
					}
					if (string.Compare(currentFolder, this.dataFolder, true) != 0)
					{
						Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646262), new object[0]);
						Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646065), new object[] {
							currentFolder,
							this.dataFolder
						});
						// Clearing the connection here makes the next SendRecords run Connect,
						// which sets the application's folder to dataFolder when it differs.
						this.comType = null;
						this.comInstance = null;
						ConnectionHolder.Release(this);
						folderMatches = false;
					}
				}
				if (folderMatches)
				{
					// The arguments are 0, the record file and the command file, in that order.
					this.comType.InvokeMember(StringResources.DecodeString(-1158646018), BindingFlags.GetProperty, null, this.comInstance, new object[] {
						0,
						recordFile,
						this.commandFile
					});
					if (this.autoRestart)
					{
						this.comType.InvokeMember(StringResources.DecodeString(-1158646039), BindingFlags.InvokeMethod, null, this.comInstance, null);
					}
					sent = true;
				}
			}
		}
		catch (Exception error)
		{
			Diagnostics.LogMessageException(StringResources.DecodeString(-1158646120), error);
			this.comInstance = null;
			this.comType = null;
			ConnectionHolder.Release(this);
		}
		finally
		{
			Monitor.Exit(this);
		}
		if (File.Exists(recordFile))
		{
			File.Delete(recordFile);
		}
		return sent;
	}

	/// <summary>
	/// Walks from the securities collection to the security for symbol and on to its price data,
	/// then parses the element count from the text of a count value. With a count of 3, for
	/// example, each of the seven arrays is allocated with length 3 and filled by the COM call. The
	/// method returns null when there is no connection, when the count is zero or negative, or when
	/// anything throws.
	/// </summary>
	internal SampleSeries ReadRecords(string symbol) {
		Diagnostics.LogInfo(StringResources.DecodeString(-1158646093), new object[0]);
		SampleSeries series = null;
		if (this.comInstance != null && (object)this.comType != null)
		{
			try
			{
				object securities = this.comType.InvokeMember(StringResources.DecodeString(-1158646108), BindingFlags.GetProperty, null, this.comInstance, null);
				object security = this.comType.InvokeMember(StringResources.DecodeString(-1158645929), BindingFlags.GetProperty, null, securities, new object[] {
					symbol
				});
				object priceData = this.comType.InvokeMember(StringResources.DecodeString(-1158645923), BindingFlags.GetProperty, null, security, null);
				object countValue = this.comType.InvokeMember(StringResources.DecodeString(-1158645940), BindingFlags.GetProperty, null, priceData, null);
				long count = long.Parse(countValue.ToString());
				if (count > 0L)
				{
					DateTime[] dates = new DateTime[count];
					float[] scales = new float[count];
					float[] readings = new float[count];
					float[] baselines = new float[count];
					float[] tolerances = new float[count];
					int[] indices = new int[count];
					int[] counts = new int[count];
					object[] arguments = new object[] {
						count,
						new VariantWrapper(dates),
						new VariantWrapper(readings),
						new VariantWrapper(baselines),
						new VariantWrapper(tolerances),
						new VariantWrapper(scales),
						new VariantWrapper(indices),
						new VariantWrapper(counts)
					};
					// The count is passed by value and the seven arrays by reference, so the COM
					// method can replace them.
					ParameterModifier byRef = new ParameterModifier(8);
					byRef[0] = false;
					byRef[1] = true;
					byRef[2] = true;
					byRef[3] = true;
					byRef[4] = true;
					byRef[5] = true;
					byRef[6] = true;
					byRef[7] = true;
					ParameterModifier[] modifiers = new ParameterModifier[] {
						byRef
					};
					this.comType.InvokeMember(StringResources.DecodeString(-1158645896), BindingFlags.InvokeMethod, null, priceData, arguments, modifiers, null, null);
					// By-reference results come back in the arguments array, so each array is read
					// from there. The order differs from the declarations: readings come at 2 and
					// scales at 5.
					dates = (DateTime[])arguments[1];
					readings = (float[])arguments[2];
					baselines = (float[])arguments[3];
					tolerances = (float[])arguments[4];
					scales = (float[])arguments[5];
					indices = (int[])arguments[6];
					counts = (int[])arguments[7];
					series = new SampleSeries();
					series.Label = symbol;
					series.Timestamps = dates;
					series.Readings = readings;
					series.Baselines = baselines;
					series.Tolerances = tolerances;
					series.Scales = scales;
					series.Counts = counts;
					series.Indices = indices;
				}
			}
			catch (Exception error)
			{
				Diagnostics.LogMessageException(StringResources.DecodeString(-1158645911), error);
			}
		}
		return series;
	}

	/// <summary>
	/// Invokes a member on the securities collection with argument, then invokes the same member
	/// Connect calls after reading the folder. The result is cast to bool; no connection, an
	/// exception or a result that is not a bool all give false.
	/// </summary>
	internal bool RunStringCommand(string argument) {
		Diagnostics.LogInfo(StringResources.DecodeString(-1158645987), new object[0]);
		bool succeeded = false;
		if (this.comInstance != null && (object)this.comType != null)
		{
			try
			{
				object securities = this.comType.InvokeMember(StringResources.DecodeString(-1158646108), BindingFlags.GetProperty, null, this.comInstance, null);
				object outcome = this.comType.InvokeMember(StringResources.DecodeString(-1158645966), BindingFlags.InvokeMethod, null, securities, new object[] {
					argument
				});
				this.comType.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, this.comInstance, null);
				succeeded = (bool)outcome;
			}
			catch (Exception error)
			{
				Diagnostics.LogMessageException(StringResources.DecodeString(-1158645987), error);
			}
		}
		return succeeded;
	}

	/// <summary>
	/// This works like RunStringCommand but invokes, as a method, the member name ReadRecords uses
	/// to fetch a security.
	/// </summary>
	internal bool RunStringOperation(string argument) {
		Diagnostics.LogInfo(StringResources.DecodeString(-1158645987), new object[0]);
		bool succeeded = false;
		if (this.comInstance != null && (object)this.comType != null)
		{
			try
			{
				object securities = this.comType.InvokeMember(StringResources.DecodeString(-1158646108), BindingFlags.GetProperty, null, this.comInstance, null);
				object outcome = this.comType.InvokeMember(StringResources.DecodeString(-1158645929), BindingFlags.InvokeMethod, null, securities, new object[] {
					argument
				});
				this.comType.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, this.comInstance, null);
				succeeded = (bool)outcome;
			}
			catch (Exception error)
			{
				Diagnostics.LogMessageException(StringResources.DecodeString(-1158645955), error);
			}
		}
		return succeeded;
	}

	/// <summary>
	/// Only the holder is released; comType and comInstance keep their values.
	/// </summary>
	public void Dispose() {
		ConnectionHolder.Release(this);
	}

	/// <summary>
	/// Under the instance lock it drops comInstance and returns true, so IsSuspended then reports
	/// true and the next SendRecords reconnects.
	/// </summary>
	public bool IsAvailable()
	{
		bool result;
		try
		{
			Monitor.Enter(this);
			this.comInstance = null;
			this.comInstance = null;
			result = true;
		}
		finally
		{
			Monitor.Exit(this);
		}
		return result;
	}

	/// <summary>
	/// True while this worker holds no connection to the charting application.
	/// </summary>
	public bool IsSuspended()
	{
		return this.comInstance == null;
	}

	/// <summary>
	/// Stored without a trailing separator, because the constructor trims one.
	/// </summary>
	private string dataFolder;

	private string commandFile;

	private Type comType;

	private object comInstance;

	private object activeObject;

	private bool autoRestart = true;

	/// <summary>
	/// The initial value lies far in the past, so the first Connect is never throttled.
	/// </summary>
	private DateTime lastRefresh = new DateTime(2010, 1, 1);

	/// <summary>
	/// Returns the thread id of the window and writes the id of the process that owns it.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", SetLastError = true)]
	private static extern int GetWindowThreadProcessId(IntPtr windowHandle, out int processId);

	[DllImport("user32.dll", EntryPoint = "IsWindowVisible", SetLastError = true)]
	private static extern bool IsWindowVisible(IntPtr windowHandle);
}
