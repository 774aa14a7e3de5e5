/*
 * Handles three request kinds sent through Dispatch: a recent-day record lookup, end-of-day
 * history generation and a current-data import. Each branch unpacks its arguments from an object
 * array, runs the matching private method and reports progress to the sending AppController
 * through ConsoleLog dispatches. History for a symbol list is written by ReportExporter into a
 * temporary CSV file, which is handed to one of three importers chosen by the entry scope and then
 * deleted. Failures inside the history and current branches are caught and logged rather than
 * passed to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Windows.Forms;

internal sealed class QuoteRequestHandler : EventReporter
{
	/// <summary>
	/// Returns the record list only for GetNSESymbols; for every other layer the result stays
	/// false, so callers of the history and current branches get no status from the return value.
	/// </summary>
	public override object Dispatch(UiLayer layer, int code, object sender, object args)
	{
		object result = false;
		Diagnostics.Log(TraceCategory.Trace, "Begin {0}", new object[]
		{
			layer
		});
		if (layer == UiLayer.GetNSESymbols)
		{
			result = this.LoadRecentRecords();
		}
		else if (layer == UiLayer.GetEODHistory)
		{
			AppController controller = sender as AppController;
			try
			{
				// GetEODHistory needs exactly seven items in this order: symbol, from date, to
				// date, symbol list, source, scope, category; a non-DateTime in either date slot
				// throws on the cast and is logged by the catch below.
				object[] parameters = args as object[];
				if (parameters == null || parameters.Length != 7)
				{
					Diagnostics.Log(TraceCategory.Error, "Wrong parameters count recived for GetEODHistory", new object[0]);
				}
				else
				{
					string symbol = parameters[0] as string;
					DateTime fromDate = (DateTime)parameters[1];
					DateTime toDate = (DateTime)parameters[2];
					List<KeyValuePair<string, string>> symbols = parameters[3] as List<KeyValuePair<string, string>>;
					string source = parameters[4] as string;
					string scope = parameters[5] as string;
					string category = parameters[6] as string;
					// A null list selects the single-symbol overload; a non-null list, even an
					// empty one, goes to the list overload, which then aborts.
					if (symbols == null)
					{
						this.GetHistory(symbol, fromDate, toDate, controller, source, scope, category);
					}
					else
					{
						this.GetHistory(symbol, fromDate, toDate, symbols, controller, source, scope, category);
					}
					controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Job Done");
				}
			}
			catch (Exception ex)
			{
				// The controller may be null or fail here, so this report is swallowed to let the
				// Diagnostics logging below still run.
				try
				{
					controller.Dispatch(UiLayer.ConsoleLog, -1, this, string.Format("Error: {0}  Stack:\n {1}", ex.Message, ex.StackTrace));
				}
				catch
				{
				}
				Diagnostics.Log(TraceCategory.Error, "Error on GetEODHistory", new object[0]);
				Diagnostics.LogMessageException("EX:", ex);
			}
		}
		else if (layer == UiLayer.GetCurrent)
		{
			try
			{
				// GetCurrent needs three items, but only the first, the symbol, is read.
				object[] parameters = args as object[];
				if (parameters == null || parameters.Length != 3)
				{
					Diagnostics.Log(TraceCategory.Error, "Wrong parameters count recived for GetEODHistory", new object[0]);
				}
				else
				{
					string symbol = parameters[0] as string;
					AppController controller = sender as AppController;
					if (string.IsNullOrEmpty(symbol))
					{
						Diagnostics.Log(TraceCategory.Error, "GetCurrent recived empty symbol", new object[0]);
						controller.Dispatch(UiLayer.ConsoleLog, -1, this, "GetCurrent recived empty symbol");
					}
					else
					{
						this.GetCurrentData(symbol, controller);
					}
					controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Job Done");
				}
			}
			catch (Exception ex)
			{
				Diagnostics.Log(TraceCategory.Error, "Error on GetEODHistory", new object[0]);
				Diagnostics.LogMessageException("EX:", ex);
			}
		}
		Diagnostics.Log(TraceCategory.Trace, "End {0}", new object[]
		{
			layer
		});
		return result;
	}

	/// <summary>
	/// Builds a StoredEntry from scope, symbol, category and source and lets ReportExporter write
	/// the report starting at fromDate.
	/// </summary>
	private void GetHistory(string symbol, DateTime fromDate, DateTime toDate, AppController controller, string source, string scope, string category)
	{
		controller.Dispatch(UiLayer.ConsoleLog, -1, this, "GetHistory Started");
		if (symbol == null || symbol.Length == 0)
		{
			controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Symbol is empty. Aborted!");
			Diagnostics.Log(TraceCategory.Error, "Symbol is empty. Aborted!", new object[0]);
		}
		else
		{
			StoredEntry entry = new StoredEntry();
			entry.SetScope(scope);
			entry.SetName(symbol);
			entry.SetCategory(category);
			entry.SetValue(source);
			ReportExporter exporter = new ReportExporter(controller);
			exporter.WriteReport(fromDate, symbol, entry);
		}
	}

	private void GetHistory(string symbol, DateTime fromDate, DateTime toDate, List<KeyValuePair<string, string>> symbols, AppController controller, string source, string scope, string category)
	{
		controller.Dispatch(UiLayer.ConsoleLog, -1, this, "GetHistory Started, Count :" + symbols.Count.ToString());
		if (symbols == null || symbols.Count == 0)
		{
			controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Symbols list is empty. Aborted!");
			Diagnostics.Log(TraceCategory.Error, "Symbols list is empty. Aborted!", new object[0]);
		}
		else
		{
			StoredEntry entry = new StoredEntry();
			entry.SetScope(scope);
			entry.SetName(symbol);
			entry.SetCategory(category);
			entry.SetValue(source);
			// GetTempFileName creates an empty file; deleting it leaves a fresh unique path for
			// WriteReportEntries to write to.
			string path = Path.GetTempFileName();
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			ReportExporter exporter = new ReportExporter(controller);
			exporter.WriteReportEntries(symbols, fromDate, path, entry);
			// Scope picks the importer, compared case-insensitively; any other scope imports
			// nothing, but the temp file is still deleted and the StatusUpdate is still sent.
			if (string.Compare(entry.GetScope(), "Script", true) == 0)
			{
				controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Calling CSVImportFromFileWin...");
				DesktopAutomation.ExecuteScriptFile(symbol, path, ImportMode.Csv);
			}
			else if (string.Compare(entry.GetScope(), "DJSharedScript", true) == 0)
			{
				controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Calling VendorImportFromFile...");
				ZenranixWriter writer = new ZenranixWriter(symbol);
				writer.ImportCsvFile(path);
				writer.Dispose();
			}
			else if (string.Compare(entry.GetScope(), "StandardCSV", true) == 0)
			{
				DataLoader.ImportStandardCsv(symbol, source.ToUpper(), path);
			}
			File.Delete(path);
			controller.BeginDispatch(null, null, UiLayer.StatusUpdate, 1, null, null);
		}
	}

	private void GetCurrentData(string symbol, AppController controller)
	{
		controller.Dispatch(UiLayer.ConsoleLog, -1, this, "GetCurrentData Started");
		Diagnostics.Log(TraceCategory.Info, "GetCurrentData Started", new object[0]);
		StoredEntry entry = EntryStore.FindEntry(symbol);
		if (entry == null || string.IsNullOrEmpty(entry.GetValue()))
		{
			Diagnostics.Log(TraceCategory.Warning, "New Symbol, Symbol: {0}", new object[]
			{
				symbol
			});
		}
		else
		{
			// The calendar for the entry's source maps the current time to a trading date; a
			// weekend date or an hour before 9 stops here, so Monday 08:30 logs Out of Trade
			// Hours.
			Calendar calendar = CalendarFactory.GetCalendar(entry.GetValue());
			DateTime dateTime = calendar.GetTradingDateBasedonTime(DateTime.Now);
			if (dateTime.DayOfWeek == DayOfWeek.Saturday || dateTime.DayOfWeek == DayOfWeek.Sunday || dateTime.Hour < 9)
			{
				controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Out of Trade Hours");
				Diagnostics.Log(TraceCategory.Error, "Out of Trade Hours", new object[0]);
			}
			else if (string.Compare(entry.GetValue(), "esasysco", true) == 0)
			{
				if (string.Compare(entry.GetCategory(), "UST_1", true) == 0)
				{
					FeedImporter importer = new FeedImporter(controller);
					importer.ImportFile(symbol, dateTime);
					return;
				}
			}
			else if (string.Compare(entry.GetValue(), "esalmeti", true) == 0)
			{
				if (string.Compare(entry.GetCategory(), "UST_1", true) == 0)
				{
					ReportProcessor processor = new ReportProcessor(controller);
					processor.ProcessReportFile(symbol, dateTime);
					return;
				}
			}
			else
			{
				Diagnostics.Log(TraceCategory.Warning, "GetCurrentData Unkwon Symbol Type, Type: {0}", new object[]
				{
					entry.GetValue()
				});
			}
		}
	}

	/// <summary>
	/// Walks back one day at a time from now for at most seven days, skipping weekends, and stops
	/// at the first day whose load returns more than 100 records. On a Sunday, Sunday and Saturday
	/// are skipped and Friday is loaded; 150 records are returned at once, while 40 moves on to
	/// Thursday. If no day passes, the last loaded day's list is returned.
	/// </summary>
	private List<DataRecord> LoadRecentRecords()
	{
		List<DataRecord> result = null;
		MarketDataClient client = new MarketDataClient(this);
		DateTime dateTime = DateTime.Now;
		while (dateTime > DateTime.Now.AddDays(-7.0))
		{
			if (dateTime.DayOfWeek == DayOfWeek.Saturday || dateTime.DayOfWeek == DayOfWeek.Sunday)
			{
				dateTime = dateTime.AddDays(-1.0);
			}
			else
			{
				result = client.LoadDayRecords(dateTime);
				if (result.Count > 100)
				{
					break;
				}
				dateTime = dateTime.AddDays(-1.0);
			}
		}
		return result;
	}
}
