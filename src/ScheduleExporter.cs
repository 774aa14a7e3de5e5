/*
 * Builds lists of daily price records (symbol, name, date, open, high, low, close, volume) from
 * downloaded pages, zip archives and CSV text, and writes them as formatted lines to text files.
 * ExportSchedule runs two passes over one temporary file. The first pass loads a date range for
 * each feed entry through LoadEntriesInRange. The second loads one archive per day through
 * FetchEntriesForDate, skipping days already listed. After each pass the file goes to one of three
 * importers chosen by the scope of a StoredEntry, then is deleted. The page loaders slice text at
 * markers found by StringTagHelper, and RecoverDate turns the date cells into numbers. Progress
 * goes to the controller's console through Dispatch and to Diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

internal sealed class ScheduleExporter
{
	/// <summary>
	/// Controller that receives every console message this class sends through Dispatch. It is set
	/// only by the constructor and is read by most methods.
	/// </summary>
	AppController tVal;

	internal ScheduleExporter(AppController baseWin)
	{
		tVal = baseWin;
	}

	internal List<DataRecord> QueryEntries(DateTime surDate)
	{
		return null;
	}

	/// <summary>
	/// Exports the range from surDate to enDat in two passes, each written to the same temporary
	/// path and then imported into rottDir. The scope string of property picks the importer. If
	/// property is null, nothing is loaded or imported.
	/// </summary>
	internal void ExportSchedule(DateTime surDate, DateTime enDat, string rottDir, StoredEntry property)
	{
		string tmpF_tve = Path.GetTempFileName();
		DesktopAutomation tmpWrI_tve = new DesktopAutomation();
		StreamWriter mainF = new StreamWriter(tmpF_tve);
		if (property == null)
			return;
		// Each entry's RawValue is used as the identifier passed to LoadEntriesInRange, so every
		// entry costs at least one page request.
		List<LocalizedEntry> trans = FeedDataLoader.LoadFeedsForSection(StringResources.DecodeString(-1158658742));
		foreach (LocalizedEntry oti in trans)
		{
			tVal.Dispatch(UiLayer.ConsoleLog, -1, null, StringResources.DecodeString(-1158661732) + oti.RawValue());
			List<DataRecord> xlstData = LoadEntriesInRange(oti.RawValue(), surDate, enDat);
			// A null or empty result is logged and skipped, so one feed with no data does not stop
			// the others.
			if (xlstData == null || xlstData.Count == 0)
			{
				tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661711) + oti.RawValue());
				Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158661546), oti.RawValue());
				continue;
			}
			tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661512) + oti.RawValue() + StringResources.DecodeString(-1158661522) + xlstData.Count.ToString());
			Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158661608), oti.RawValue(), xlstData.Count);
			foreach (DataRecord comItem in xlstData)
			{
				// Date text is month, day and year joined by the same decoded separator, with no
				// zero padding. For example, month 3, day 7 and year 2012 give "3", the separator,
				// "7", the separator, "2012".
				String strDate = comItem.GetDate().Month.ToString() + StringResources.DecodeString(-1158655281) + comItem.GetDate().Day.ToString() + StringResources.DecodeString(-1158655281) + comItem.GetDate().Year.ToString();
				// The decoded format receives eight arguments in a fixed order: symbol, name,
				// date, open, high, low, close, volume. All three file writers in this class use
				// the same format and order.
				String tmpStr = String.Format(StringResources.DecodeString(-1158645971), comItem.GetSymbol(), comItem.GetName(), strDate, comItem.GetOpen(), comItem.GetHigh(), comItem.GetLow(), comItem.GetClose(), comItem.GetVolume());
				mainF.WriteLine(tmpStr);
			}
		}
		// The writer must be flushed and disposed before an importer reads the path; otherwise
		// buffered lines would not yet be in the file.
		mainF.Flush();
		mainF.Dispose();
		// Case-insensitive compare (ignoreCase true) against three decoded scope names. If none
		// matches, the file is deleted without being imported.
		if (String.Compare(property.GetScope(), StringResources.DecodeString(-1158646321), true) == 0)
		{
			tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661576));
			DesktopAutomation.ExecuteScriptFile(rottDir, tmpF_tve, ImportMode.Append);
			tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661419));
		}
		else if (String.Compare(property.GetScope(), StringResources.DecodeString(-1158645711), true) == 0)
		{
			tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661389));
			ZenranixWriter tabW_tve = new ZenranixWriter(rottDir);
			tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661419));
			tabW_tve.ImportCsvFile(tmpF_tve);
			tabW_tve.Dispose();
		}
		else if (String.Compare(property.GetScope(), StringResources.DecodeString(-1158645471), true) == 0)
		{
			DataLoader.ImportStandardCsv(rottDir, StringResources.DecodeString(-1158658742), tmpF_tve);
		}
		File.Delete(tmpF_tve);
		// The second pass never starts before this fixed earliest day, whatever surDate the caller
		// gave.
		if (surDate < new DateTime(2008, 3, 1))
			surDate = new DateTime(2008, 3, 1);
		// Days that already have an entry in this list are skipped in the loop below. Only year,
		// month and day are compared, so the time of day is ignored.
		List<DatedLabel> posArr = FeedDataLoader.LoadDatedEntries(StringResources.DecodeString(-1158658742));
		mainF = new StreamWriter(tmpF_tve);
		// Every branch advances surDate by one day, and the loop stops once surDate is no longer
		// earlier than enDat. For example, starting on day 1 with enDat on day 3 at the same time
		// of day processes days 1 and 2 only.
		while (surDate < enDat)
		{
			bool hasF = false;
			foreach (DatedLabel posI in posArr)
				if (posI.Stamp().Day == surDate.Day && posI.Stamp().Month == surDate.Month && posI.Stamp().Year == surDate.Year)
				{
					hasF = true;
					break;
				}
			if (hasF)
			{
				surDate = surDate.AddDays(1.0);
				continue;
			}
			tVal.Dispatch(UiLayer.ConsoleLog, -1, null, StringResources.DecodeString(-1158661400) + surDate.ToShortDateString());
			Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158661494), surDate.ToString());
			// FetchEntriesForDate returns an empty list on failure, so the empty check is the case
			// that matters here.
			List<DataRecord> tmpAvl = FetchEntriesForDate(surDate);
			if (tmpAvl == null || tmpAvl.Count == 0)
			{
				// The date is advanced before the weekday test, so the warning is skipped when the
				// advanced date is a Saturday or Sunday, and the advanced date is the one logged.
				surDate = surDate.AddDays(1.0);
				if (surDate.DayOfWeek != DayOfWeek.Saturday && surDate.DayOfWeek != DayOfWeek.Sunday)
				{
					tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661711) + surDate.ToString());
					Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158661546), surDate.ToString());
				}
			}
			else
			{
				tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661443) + tmpAvl.Count.ToString());
				Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158661301), tmpAvl.Count);
				// Advancing here does not change the records, because FetchEntriesForDate has
				// already stamped each one with the date it was asked for.
				surDate = surDate.AddDays(1.0);
				foreach (DataRecord comItem in tmpAvl)
				{
					String strDate = comItem.GetDate().Month.ToString() + StringResources.DecodeString(-1158655281) + comItem.GetDate().Day.ToString() + StringResources.DecodeString(-1158655281) + comItem.GetDate().Year.ToString();
					String tmpStr = String.Format(StringResources.DecodeString(-1158645971), comItem.GetSymbol(), comItem.GetName(), strDate, comItem.GetOpen(), comItem.GetHigh(), comItem.GetLow(), comItem.GetClose(), comItem.GetVolume());
					mainF.WriteLine(tmpStr);
				}
			}
		}
		mainF.Flush();
		mainF.Dispose();
		// The second pass uses the same three-way scope choice as the first. Its file is deleted
		// at the end whether or not a scope matched.
		if (String.Compare(property.GetScope(), StringResources.DecodeString(-1158646321), true) == 0)
		{
			tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661360));
			DesktopAutomation.ExecuteScriptFile(rottDir, tmpF_tve, ImportMode.Append);
		}
		else if (String.Compare(property.GetScope(), StringResources.DecodeString(-1158645711), true) == 0)
		{
			tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661360));
			ZenranixWriter tabW_tve = new ZenranixWriter(rottDir);
			tabW_tve.ImportCsvFile(tmpF_tve);
			tabW_tve.Dispose();
		}
		else if (String.Compare(property.GetScope(), StringResources.DecodeString(-1158645471), true) == 0)
		{
			DataLoader.ImportStandardCsv(rottDir, StringResources.DecodeString(-1158658742), tmpF_tve);
		}
		File.Delete(tmpF_tve);
	}

	/// <summary>
	/// Downloads the archive for one day, extracts it, and parses its single file into records
	/// dated surDate. Every failure is logged and yields an empty list, never null. Both temporary
	/// paths are removed at the end.
	/// </summary>
	internal List<DataRecord> FetchEntriesForDate(DateTime surDate)
	{
		string archF_tve = Path.GetTempFileName();
		// GetTempFileName creates a file at this path. It is deleted at once so the name can serve
		// as the extraction directory.
		string outDir_tve = Path.GetTempFileName();
		List<DataRecord> empty_tve = new List<DataRecord>();
		if (File.Exists(outDir_tve))
			File.Delete(outDir_tve);
		// On a failed download the method only logs, falls through to cleanup and returns the
		// empty list.
		if (!DownloadDailyArchive(surDate, archF_tve))
		{
			tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661364) + surDate.ToShortDateString());
			Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158661161), surDate);
		}
		else
		{
			bool unpacked_tve = true;
			try
			{
				ZipHelper.ExtractArchive(archF_tve, outDir_tve, null, false);
			}
			catch (Exception e_tve)
			{
				tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661121) + surDate.ToShortDateString());
				Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158661239), surDate);
				Diagnostics.LogMessageException(StringResources.DecodeString(-1158661026), e_tve);
				unpacked_tve = false;
			}
			if (unpacked_tve)
			{
				// The extraction must have produced the directory; otherwise nothing is parsed.
				if (!Directory.Exists(outDir_tve))
				{
					tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661008));
					Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661008));
				}
				else
				{
					string[] isoList_tve = Directory.GetFiles(outDir_tve);
					// Exactly one extracted file is required. Zero files or several files are both
					// reported as an error and yield no records.
					if (isoList_tve == null || isoList_tve.Length != 1)
					{
						tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661095));
						Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661095));
					}
					else
					{
						StreamReader sysIn_tve = new StreamReader(isoList_tve[0]);
						try
						{
							string tmpStr_tve = null;
							int count_tve = 0;
							while ((tmpStr_tve = sysIn_tve.ReadLine()) != null)
							{
								// The first line is treated as a header and skipped. count_tve
								// grows only for the header and for added records, so it serves
								// only to detect the first line.
								if (count_tve == 0)
								{
									count_tve++;
									continue;
								}
								tmpStr_tve = tmpStr_tve.Trim();
								// Each line is split on any character of the decoded delimiter
								// string. Lines with fewer than 13 fields are skipped. Fields 0,
								// 1, 4, 5, 6, 7 and 11 give symbol, name, open, high, low, close
								// and volume.
								string[] tmpStrArr_tve = tmpStr_tve.Split(StringResources.DecodeString(-1158650266).ToCharArray());
								if (tmpStrArr_tve == null || tmpStrArr_tve.Length < 13)
									continue;
								string itCode_tve = tmpStrArr_tve[0].Trim();
								string itName_tve = tmpStrArr_tve[1].Trim();
								string openT_tve = tmpStrArr_tve[4].Trim();
								string highT_tve = tmpStrArr_tve[5].Trim();
								string lowT_tve = tmpStrArr_tve[6].Trim();
								string closeT_tve = tmpStrArr_tve[7].Trim();
								string volT_tve = tmpStrArr_tve[11].Trim();

								float openN_tve = 0.0f;
								float highN_tve = 0.0f;
								float lowN_tve = 0.0f;
								float closeN_tve = 0.0f;
								int volN_tve = 0;

								// Close is the only required price; a row whose close fails to
								// parse is dropped. Single.TryParse uses the current culture, so
								// the decimal separator follows system settings.
								if (!Single.TryParse(closeT_tve, out closeN_tve))
								{
									Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158661071), closeT_tve);
									continue;
								}

								// A missing open, high or low falls back to the close. For
								// example, a blank open with close "12.5" stores open 12.5. A bad
								// volume becomes 0.
								if (!Single.TryParse(openT_tve, out openN_tve))
								{
									Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660901), openT_tve);
									openN_tve = closeN_tve;
								}
								if (!Single.TryParse(highT_tve, out highN_tve))
								{
									Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660866), highT_tve);
									highN_tve = closeN_tve;
								}
								if (!Single.TryParse(lowT_tve, out lowN_tve))
								{
									Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660991), lowT_tve);
									lowN_tve = closeN_tve;
								}
								if (!Int32.TryParse(volT_tve, out volN_tve))
								{
									Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660955), volT_tve);
									volN_tve = 0;
								}

								DataRecord newI_tve = new DataRecord();
								newI_tve.SetSymbol(itCode_tve);
								newI_tve.SetName(itName_tve);
								newI_tve.SetClose(closeN_tve);
								newI_tve.SetHigh(highN_tve);
								newI_tve.SetLow(lowN_tve);
								newI_tve.SetOpen(openN_tve);
								newI_tve.SetVolume(volN_tve);
								// The record date is the requested day, not a column of the file.
								newI_tve.SetDate(surDate);

								empty_tve.Add(newI_tve);

								count_tve++;
							}
						}
						catch (Exception e_tve)
						{
							tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158660796) + surDate.ToShortDateString());
							Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660842), surDate);
							Diagnostics.LogMessageException(StringResources.DecodeString(-1158661026), e_tve);
						}
						sysIn_tve.Dispose();
					}
				}
			}
		}
		// Cleanup has its own try block, so a failed delete is only logged and the parsed list is
		// still returned.
		try
		{
			if (File.Exists(archF_tve))
				File.Delete(archF_tve);
			if (Directory.Exists(outDir_tve))
				Directory.Delete(outDir_tve, true);
		}
		catch (Exception e_tve)
		{
			Diagnostics.LogMessageException(StringResources.DecodeString(-1158661026), e_tve);
		}
		return empty_tve;
	}

	/// <summary>
	/// Downloads the archive for fileTime into the file named by urlDir. The URL comes from a
	/// decoded template with a day, month and two-digit-year token put in place of a decoded
	/// placeholder. If that download fails, it tries once more with a decoded substring removed
	/// from the URL.
	/// </summary>
	private bool DownloadDailyArchive(DateTime fileTime, string urlDir)
	{
		String dirN_tve = StringResources.DecodeString(-1158660827);
		bool succ_tve = false;
		DateTime wTim_tve = fileTime;
		String strT_tve = null;
		String strDay_tve = wTim_tve.Day.ToString();
		String strMon_tve = wTim_tve.Month.ToString();
		String strYar_tve = wTim_tve.Year.ToString();
		// Day and month of one digit get a decoded prefix, so day 5 becomes that prefix followed
		// by "5". Two-digit values are left as they are.
		if (strDay_tve.Length == 1)
			strDay_tve = StringResources.DecodeString(-1158661843) + strDay_tve;
		if (strMon_tve.Length == 1)
			strMon_tve = StringResources.DecodeString(-1158661843) + strMon_tve;
		// Keeps the last two digits of a four-digit year; 2012 becomes "12". The token order is
		// day, month, year.
		strYar_tve = strYar_tve.Substring(2, 2);
		strT_tve = strDay_tve + strMon_tve + strYar_tve;
		String urlF_tve = dirN_tve.Replace(StringResources.DecodeString(-1158660639), strT_tve);
		// Any existing file at the destination is removed first, so a failed download leaves no
		// file from an earlier call.
		if (File.Exists(urlDir))
			File.Delete(urlDir);
		succ_tve = FileDownloader.DownloadFile(urlF_tve, urlDir, 3);
		if (!succ_tve)
		{
			urlF_tve = urlF_tve.Replace(StringResources.DecodeString(-1158660720), String.Empty);
			succ_tve = FileDownloader.DownloadFile(urlF_tve, urlDir, 3);
		}
		return succ_tve;
	}

	/// <summary>
	/// Overwrites outFile with the records from LoadTrackEntries, one formatted line per record in
	/// list order.
	/// </summary>
	internal void SaveTrackEntriesToFile(string itemCode, DateTime surtDate, DateTime enDate, string outFile)
	{
		StreamWriter sysW_tve = new StreamWriter(outFile);
		List<DataRecord> tmpAvl = LoadTrackEntries(itemCode, surtDate, enDate);
		foreach (DataRecord comItem in tmpAvl)
		{
			String strDate = comItem.GetDate().Month.ToString() + StringResources.DecodeString(-1158655281) + comItem.GetDate().Day.ToString() + StringResources.DecodeString(-1158655281) + comItem.GetDate().Year.ToString();
			String tmpStr = String.Format(StringResources.DecodeString(-1158645971), comItem.GetSymbol(), comItem.GetName(), strDate, comItem.GetOpen(), comItem.GetHigh(), comItem.GetLow(), comItem.GetClose(), comItem.GetVolume());
			sysW_tve.WriteLine(tmpStr);
		}
		sysW_tve.Flush();
		sysW_tve.Dispose();
	}

	/// <summary>
	/// Only the month and year of each date are used, so whole months are fetched even when the
	/// days are narrower.
	/// </summary>
	internal List<DataRecord> LoadTrackEntries(string itemCode, DateTime surtDate, DateTime enDate)
	{
		return LoadEntriesForMonths(itemCode, surtDate.Month, surtDate.Year, enDate.Month, enDate.Year);
	}

	/// <summary>
	/// Fetches one page per month from staM/staY through endM/endY, inclusive. For example, 11/2011
	/// to 2/2012 visits months 11 and 12 of 2011, then 1 and 2 of 2012, four pages in all. If the
	/// start is after the end, nothing is fetched and the list is empty.
	/// </summary>
	internal List<DataRecord> LoadEntriesForMonths(string itemCode, int staM, int staY, int endM, int endY)
	{
		List<DataRecord> tmpCVar = new List<DataRecord>();

		for (int i = staY; i <= endY; i++)
		{
			int wsM_tve = 0;
			int weM_tve = 0;
			if (i == staY)
				wsM_tve = staM;
			else
				wsM_tve = 1;
			if (i == endY)
				weM_tve = endM;
			else
				weM_tve = 12;
			for (int j = wsM_tve; j <= weM_tve; j++)
			{
				String outFile_tve = Path.GetTempFileName();
				// A month whose download fails is logged and skipped. Its temporary file is
				// removed so it is not left behind.
				if (!DownloadMonthPage(itemCode, j, i, outFile_tve))
				{
					tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158660707) + j.ToString() + StringResources.DecodeString(-1158660696) + i.ToString());
					Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660517), j, i);
					if (File.Exists(outFile_tve))
						File.Delete(outFile_tve);
					continue;
				}
				StreamReader sysR_tve = new StreamReader(outFile_tve);
				String tmpStr_tve = null;
				String allString_tve = sysR_tve.ReadToEnd();
				int doneCi_tve = 0;
				int count_tve = 0;
				// The whole page is read into memory and the temporary file is deleted before
				// parsing, so parse errors cannot leave it behind.
				sysR_tve.Dispose();
				if (File.Exists(outFile_tve))
					File.Delete(outFile_tve);
				try
				{
					tmpStr_tve = allString_tve;
					// Moves forward through the text six times (ti from 0 to 5), each time keeping
					// the text from FindTagIndex's returned index on. FindTagIndexFrom then cuts
					// the rest at its returned index. A -1 here makes Substring throw, which the
					// outer catch logs, so the month then yields no records.
					for (int ti = 0; ti <= 5; ti++)
					{
						doneCi_tve = StringTagHelper.FindTagIndex(StringResources.DecodeString(-1158661830), tmpStr_tve);
						tmpStr_tve = tmpStr_tve.Substring(doneCi_tve, tmpStr_tve.Length - doneCi_tve);
					}
					doneCi_tve = StringTagHelper.FindTagIndexFrom(StringResources.DecodeString(-1158661830), tmpStr_tve, 0);
					tmpStr_tve = tmpStr_tve.Substring(0, doneCi_tve);
					allString_tve = tmpStr_tve;
					// Each iteration cuts one row segment into eachTup_tve and removes it from
					// allString_tve. The loop ends when FindTagIndex returns -1.
					while (true)
					{
						String eachTup_tve = null;
						doneCi_tve = StringTagHelper.FindTagIndex(StringResources.DecodeString(-1158661850), allString_tve);
						if (doneCi_tve == -1)
							break;
						tmpStr_tve = allString_tve;
						tmpStr_tve = tmpStr_tve.Substring(doneCi_tve, tmpStr_tve.Length - doneCi_tve);
						allString_tve = tmpStr_tve;
						doneCi_tve = StringTagHelper.FindTagIndexFrom(StringResources.DecodeString(-1158661850), allString_tve, 0);
						eachTup_tve = allString_tve.Substring(0, doneCi_tve);
						allString_tve = allString_tve.Substring(doneCi_tve, allString_tve.Length - doneCi_tve);
						count_tve++;

						// The first two row segments are skipped. From the third on, each segment
						// is parsed as one record.
						if (count_tve > 2)
						{
							try
							{
								int valCoI_tve = 0;
								bool errO_tve = false;
								String xdateS_tve = null;
								String openS_tve = null;
								String highS_tve = null;
								String lowS_tve = null;
								String closeS_tve = null;
								// Volume starts from a decoded default, which is kept when a row
								// has fewer than seven cells.
								String volS_tve = StringResources.DecodeString(-1158661843);

								// Cells are counted from 1. Cell 1 is the date, 2 to 5 are open,
								// high, low and close, and 7 is the volume; cell 6 and any past 7
								// are ignored. Each cell has its tags stripped and a decoded
								// substring removed.
								while (true)
								{
									String eachVal_tve = null;
									String tupI_tve = null;
									doneCi_tve = StringTagHelper.FindTagIndex(StringResources.DecodeString(-1158661675), eachTup_tve);
									if (doneCi_tve == -1)
										break;
									tupI_tve = eachTup_tve;
									tupI_tve = tupI_tve.Substring(doneCi_tve, tupI_tve.Length - doneCi_tve);
									eachTup_tve = tupI_tve;
									doneCi_tve = StringTagHelper.FindTagIndexFrom(StringResources.DecodeString(-1158661675), eachTup_tve, 0);
									eachVal_tve = eachTup_tve.Substring(0, doneCi_tve);
									eachVal_tve = StringTagHelper.StripTags(eachVal_tve);
									eachVal_tve = eachVal_tve.Replace(StringResources.DecodeString(-1158660591), String.Empty);
									eachTup_tve = eachTup_tve.Substring(doneCi_tve, eachTup_tve.Length - doneCi_tve);
									valCoI_tve++;
									switch (valCoI_tve)
									{
										case 1:
											xdateS_tve = eachVal_tve;
											break;
										case 2:
											openS_tve = eachVal_tve.Trim();
											break;
										case 3:
											highS_tve = eachVal_tve.Trim();
											break;
										case 4:
											lowS_tve = eachVal_tve.Trim();
											break;
										case 5:
											closeS_tve = eachVal_tve.Trim();
											break;
										case 7:
											volS_tve = eachVal_tve.Trim();
											break;
									}
								}
								if (errO_tve)
								{
									Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158660580));
									continue;
								}
								int resYea_tve = 0;
								int resMon_tve = 0;
								int resDay_tve = 0;
								// The three-part overload is used, so the date cell must hold a
								// day, a month word and a year. Any failure skips the row.
								if (!RecoverDate(xdateS_tve, out resYea_tve, out resMon_tve, out resDay_tve))
								{
									tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158660547) + xdateS_tve);
									Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660391), xdateS_tve);
									continue;
								}
								DateTime tmpDT_tve = new DateTime(resYea_tve, resMon_tve, resDay_tve);
								float openV_tve = 0.0f;
								float highV_tve = 0.0f;
								float lowV_tve = 0.0f;
								float closeV_tve = 0.0f;
								int volV_tve = 0;
								// Every numeric field is required here; a single bad value drops
								// the row, unlike the close fallback used in FetchEntriesForDate.
								if (!Single.TryParse(openS_tve, out openV_tve))
								{
									Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660901), openS_tve);
									continue;
								}
								if (!Single.TryParse(highS_tve, out highV_tve))
								{
									Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660866), highS_tve);
									continue;
								}
								if (!Single.TryParse(lowS_tve, out lowV_tve))
								{
									Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660991), lowS_tve);
									continue;
								}
								if (!Single.TryParse(closeS_tve, out closeV_tve))
								{
									Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158661071), closeS_tve);
									continue;
								}
								if (!Int32.TryParse(volS_tve, out volV_tve))
								{
									Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660955), volS_tve);
									continue;
								}
								DataRecord newI_tve = new DataRecord();
								// The symbol is the requested itemCode and the name is left empty.
								newI_tve.SetSymbol(itemCode);
								newI_tve.SetName(String.Empty);
								newI_tve.SetClose(closeV_tve);
								newI_tve.SetHigh(highV_tve);
								newI_tve.SetLow(lowV_tve);
								newI_tve.SetOpen(openV_tve);
								newI_tve.SetVolume(volV_tve);
								newI_tve.SetDate(tmpDT_tve);
								tmpCVar.Add(newI_tve);
							}
							catch (Exception e)
							{
								Diagnostics.LogMessageException(StringResources.DecodeString(-1158660358), e);
							}
						}
					}
				}
				catch (Exception e)
				{
					Diagnostics.LogMessageException(StringResources.DecodeString(-1158660358), e);
				}
			}
		}
		return tmpCVar;
	}

	/// <summary>
	/// Parses text of the form day, month word, year after two decoded substitutions and a split on
	/// spaces. It returns true only when exactly three parts parse, despite the flag's name. All
	/// outputs stay 0 otherwise.
	/// </summary>
	private bool RecoverDate(string str, out int year, out int month, out int day)
	{
		bool fail_tve = false;
		year = 0;
		month = 0;
		day = 0;
		if (!String.IsNullOrEmpty(str))
		{
			str = str.Replace(StringResources.DecodeString(-1158660458), StringResources.DecodeString(-1158660452));
			str = str.Replace(StringResources.DecodeString(-1158660476), StringResources.DecodeString(-1158660452));
			string[] strArray_tve = str.Split(' ');
			if (strArray_tve.Length != 3)
			{
				Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660429), str);
			}
			else
			{
				int iDayV_tve = 0;
				int iYearV_tve = 0;
				int iMonV_tve = 0;
				// The day and the year must be integers; either failing leaves all outputs 0 and
				// returns false.
				if (!Int32.TryParse(strArray_tve[0], out iDayV_tve))
				{
					Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660271), strArray_tve[0]);
				}
				else if (!Int32.TryParse(strArray_tve[2], out iYearV_tve))
				{
					Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660271), strArray_tve[2]);
				}
				else
				{
					// The month word is lowercased and tested with StartsWith against twelve
					// decoded prefixes in order; the first match sets months 1 to 12. The month is
					// always in range, but the day and year are not range-checked, so callers
					// building a DateTime may throw.
					strArray_tve[1] = strArray_tve[1].ToLower();
					if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660237)))
						iMonV_tve = 1;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660231)))
						iMonV_tve = 2;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660249)))
						iMonV_tve = 3;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660243)))
						iMonV_tve = 4;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660325)))
						iMonV_tve = 5;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660351)))
						iMonV_tve = 6;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660337)))
						iMonV_tve = 7;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660299)))
						iMonV_tve = 8;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660317)))
						iMonV_tve = 9;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660311)))
						iMonV_tve = 10;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660137)))
						iMonV_tve = 11;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660131)))
						iMonV_tve = 12;
					else
					{
						Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660149), strArray_tve[1]);
						return fail_tve;
					}
					year = iYearV_tve;
					month = iMonV_tve;
					day = iDayV_tve;
					fail_tve = true;
				}
			}
		}
		return fail_tve;
	}

	/// <summary>
	/// Two-part version of RecoverDate: a day and a month word, with no year. It also reports
	/// failures to the console, and returns true only on success.
	/// </summary>
	private bool RecoverDate(string str, out int month, out int day)
	{
		bool fail_tve = false;
		month = 0;
		day = 0;
		if (!String.IsNullOrEmpty(str))
		{
			str = str.Replace(StringResources.DecodeString(-1158660458), StringResources.DecodeString(-1158660452));
			str = str.Replace(StringResources.DecodeString(-1158660476), StringResources.DecodeString(-1158660452));
			string[] strArray_tve = str.Split(' ');
			// Exactly two space-separated parts are required; any other count logs a warning and
			// returns false.
			if (strArray_tve.Length != 2)
			{
				Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660429), str);
			}
			else
			{
				int iDayV_tve = 0;
				int iMonV_tve = 0;
				if (!Int32.TryParse(strArray_tve[0], out iDayV_tve))
				{
					tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158658377) + strArray_tve[0]);
					Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660271), strArray_tve[0]);
				}
				else
				{
					strArray_tve[1] = strArray_tve[1].ToLower();
					if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660237)))
						iMonV_tve = 1;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660231)))
						iMonV_tve = 2;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660249)))
						iMonV_tve = 3;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660243)))
						iMonV_tve = 4;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660325)))
						iMonV_tve = 5;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660351)))
						iMonV_tve = 6;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660337)))
						iMonV_tve = 7;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660299)))
						iMonV_tve = 8;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660317)))
						iMonV_tve = 9;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660311)))
						iMonV_tve = 10;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660137)))
						iMonV_tve = 11;
					else if (strArray_tve[1].StartsWith(StringResources.DecodeString(-1158660131)))
						iMonV_tve = 12;
					else
					{
						tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158660127) + strArray_tve[1]);
						Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660149), strArray_tve[1]);
						return fail_tve;
					}
					month = iMonV_tve;
					day = iDayV_tve;
					fail_tve = true;
				}
			}
		}
		return fail_tve;
	}

	/// <summary>
	/// Fills three decoded placeholders in a URL template with fileName, the month and the year,
	/// with no zero padding (month 3 stays "3"). It then downloads the page into the file named by
	/// urlDir, after deleting any file already there.
	/// </summary>
	private bool DownloadMonthPage(String fileName, int mon, int year, string urlDir)
	{
		String urlF_tve = StringResources.DecodeString(-1158660198);
		bool succ_tve = false;
		if (File.Exists(urlDir))
			File.Delete(urlDir);
		urlF_tve = urlF_tve.Replace(StringResources.DecodeString(-1158662083), fileName);
		urlF_tve = urlF_tve.Replace(StringResources.DecodeString(-1158668272), mon.ToString());
		urlF_tve = urlF_tve.Replace(StringResources.DecodeString(-1158668282), year.ToString());
		succ_tve = FileDownloader.DownloadFile(urlF_tve, urlDir, 3);
		return succ_tve;
	}

	/// <summary>
	/// Overwrites outFile with the records from LoadEntriesInRange for surtStrt, using the same
	/// line format as the other writers.
	/// </summary>
	internal void SaveEntriesToFile(string surtStrt, DateTime strt, DateTime end, string outFile)
	{
		StreamWriter sysW_tve = new StreamWriter(outFile);
		List<DataRecord> tmpAvl = LoadEntriesInRange(surtStrt, strt, end);
		foreach (DataRecord comItem in tmpAvl)
		{
			String strDate = comItem.GetDate().Month.ToString() + StringResources.DecodeString(-1158655281) + comItem.GetDate().Day.ToString() + StringResources.DecodeString(-1158655281) + comItem.GetDate().Year.ToString();
			String tmpStr = String.Format(StringResources.DecodeString(-1158645971), comItem.GetSymbol(), comItem.GetName(), strDate, comItem.GetOpen(), comItem.GetHigh(), comItem.GetLow(), comItem.GetClose(), comItem.GetVolume());
			sysW_tve.WriteLine(tmpStr);
		}
		sysW_tve.Flush();
		sysW_tve.Dispose();
	}

	/// <summary>
	/// Requests day pages repeatedly, starting at surDate and moving forward until surDate passes
	/// enDat. The loop runs at least once, even when the start is already after the end. A failed
	/// download ends the whole loop and returns what has been collected so far.
	/// </summary>
	internal List<DataRecord> LoadEntriesInRange(string fileName, DateTime surDate, DateTime enDat)
	{
		List<DataRecord> empty_tve = new List<DataRecord>();
		do
		{
			int haveCo_tve = 0;
			string tmpDir_tve = Path.GetTempFileName();
			if (!DownloadDayPage(fileName, surDate.Day, surDate.Month, surDate.Year, tmpDir_tve))
			{
				tVal.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158668235) + surDate.ToShortDateString());
				Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158668072), surDate.Day, surDate.Month, surDate.Year);
				if (File.Exists(tmpDir_tve))
					File.Delete(tmpDir_tve);
				break;
			}
			StreamReader sTrain_tve = new StreamReader(tmpDir_tve);
			String tmpStr_tve = null;
			String allString_tve = sTrain_tve.ReadToEnd();
			int doneCi_tve = 0;
			int count_tve = 0;
			sTrain_tve.Dispose();
			if (File.Exists(tmpDir_tve))
				File.Delete(tmpDir_tve);
			try
			{
				tmpStr_tve = allString_tve;
				// Same slicing as LoadEntriesForMonths, but the marker step runs four times (ti
				// from 0 to 3) instead of six.
				for (int ti = 0; ti <= 3; ti++)
				{
					doneCi_tve = StringTagHelper.FindTagIndex(StringResources.DecodeString(-1158661830), tmpStr_tve);
					tmpStr_tve = tmpStr_tve.Substring(doneCi_tve, tmpStr_tve.Length - doneCi_tve);
				}
				doneCi_tve = StringTagHelper.FindTagIndexFrom(StringResources.DecodeString(-1158661830), tmpStr_tve, 0);
				tmpStr_tve = tmpStr_tve.Substring(0, doneCi_tve);
				allString_tve = tmpStr_tve;
				while (true)
				{
					String eachTup_tve = null;
					doneCi_tve = StringTagHelper.FindTagIndex(StringResources.DecodeString(-1158661850), allString_tve);
					if (doneCi_tve == -1)
						break;
					tmpStr_tve = allString_tve;
					tmpStr_tve = tmpStr_tve.Substring(doneCi_tve, tmpStr_tve.Length - doneCi_tve);
					allString_tve = tmpStr_tve;
					doneCi_tve = StringTagHelper.FindTagIndexFrom(StringResources.DecodeString(-1158661850), allString_tve, 0);
					eachTup_tve = allString_tve.Substring(0, doneCi_tve);
					allString_tve = allString_tve.Substring(doneCi_tve, allString_tve.Length - doneCi_tve);
					count_tve++;
					// Only the first row segment is skipped on day pages.
					if (count_tve > 1)
					{
						try
						{
							int valCoI_tve = 0;
							bool errO_tve = false;
							String xdateS_tve = null;
							String openS_tve = null;
							String highS_tve = null;
							String lowS_tve = null;
							String closeS_tve = null;
							String volS_tve = StringResources.DecodeString(-1158661843);
							while (true)
							{
								String eachVal_tve = null;
								String tupI_tve = null;
								// At most five cells are read: date, open, high, low, close. No
								// cell sets the volume, so it always comes from the decoded
								// default.
								if (valCoI_tve > 5)
									break;
								doneCi_tve = StringTagHelper.FindTagIndex(StringResources.DecodeString(-1158661675), eachTup_tve);
								if (doneCi_tve == -1)
								{
									Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158668129));
									break;
								}
								tupI_tve = eachTup_tve;
								tupI_tve = tupI_tve.Substring(doneCi_tve, tupI_tve.Length - doneCi_tve);
								eachTup_tve = tupI_tve;
								doneCi_tve = StringTagHelper.FindTagIndexFrom(StringResources.DecodeString(-1158661675), eachTup_tve, 0);
								if (doneCi_tve == -1)
								{
									Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158668147), eachTup_tve);
									break;
								}
								eachVal_tve = eachTup_tve.Substring(0, doneCi_tve);
								eachVal_tve = StringTagHelper.StripTags(eachVal_tve);
								eachVal_tve = eachVal_tve.Replace(StringResources.DecodeString(-1158660591), String.Empty);
								eachTup_tve = eachTup_tve.Substring(doneCi_tve, eachTup_tve.Length - doneCi_tve);
								valCoI_tve++;
								switch (valCoI_tve)
								{
									case 1:
										xdateS_tve = eachVal_tve;
										break;
									case 2:
										openS_tve = eachVal_tve.Trim();
										break;
									case 3:
										highS_tve = eachVal_tve.Trim();
										break;
									case 4:
										lowS_tve = eachVal_tve.Trim();
										break;
									case 5:
										closeS_tve = eachVal_tve.Trim();
										break;
								}
							}
							if (errO_tve)
							{
								Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158660580));
								continue;
							}
							int resYea_tve = 0;
							int resMon_tve = 0;
							int resDay_tve = 0;
							// The two-part overload gives a month and day only, and the year is
							// inferred from surDate. A month equal to or after the start month
							// takes the start year; an earlier month takes the next year. For
							// example, a start in month 12 and a row in month 1 gives the start
							// year plus one.
							if (!RecoverDate(xdateS_tve, out resMon_tve, out resDay_tve))
							{
								Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660391), xdateS_tve);
								continue;
							}
							if (resMon_tve == surDate.Month)
								resYea_tve = surDate.Year;
							else if (resMon_tve < surDate.Month)
								resYea_tve = surDate.Year + 1;
							else
								resYea_tve = surDate.Year;
							DateTime tmpDT_tve = new DateTime(resYea_tve, resMon_tve, resDay_tve);
							float openV_tve = 0.0f;
							float highV_tve = 0.0f;
							float lowV_tve = 0.0f;
							float closeV_tve = 0.0f;
							int volV_tve = 0;
							// A bad open, high, low or volume is only logged and stays 0. A bad
							// close drops the row.
							if (!Single.TryParse(openS_tve, out openV_tve))
							{
								Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660901), openS_tve);
							}
							if (!Single.TryParse(highS_tve, out highV_tve))
							{
								Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660866), highS_tve);
							}
							if (!Single.TryParse(lowS_tve, out lowV_tve))
							{
								Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660991), lowS_tve);
							}
							if (!Single.TryParse(closeS_tve, out closeV_tve))
							{
								Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158661071), closeS_tve);
								continue;
							}
							if (!Int32.TryParse(volS_tve, out volV_tve))
							{
								Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660955), volS_tve);
							}
							DataRecord newI_tve = new DataRecord();
							// Both the symbol and the name are the requested identifier.
							newI_tve.SetSymbol(fileName);
							newI_tve.SetName(fileName);
							newI_tve.SetClose(closeV_tve);
							newI_tve.SetHigh(highV_tve);
							newI_tve.SetLow(lowV_tve);
							newI_tve.SetOpen(openV_tve);
							newI_tve.SetVolume(volV_tve);
							newI_tve.SetDate(tmpDT_tve);
							empty_tve.Add(newI_tve);
							haveCo_tve++;
						}
						catch (Exception e)
						{
							tVal.Dispatch(UiLayer.ConsoleLog, -1, this, e.Message);
							Diagnostics.LogMessageException(StringResources.DecodeString(-1158667948), e);
						}
					}
				}
			}
			catch (Exception e)
			{
				Diagnostics.LogMessageException(StringResources.DecodeString(-1158667948), e);
			}
			// The next request starts the day after the last record collected so far. If this page
			// added nothing, 15 more days are added. For example, a last record on day 20 followed
			// by an empty page moves the start to day 21 plus 15.
			if (empty_tve.Count > 0)
			{
				surDate = empty_tve[empty_tve.Count - 1].GetDate();
				surDate = surDate.AddDays(1.0);
			}
			if (haveCo_tve == 0)
				surDate = surDate.AddDays(15.0);
		} while (surDate <= enDat);
		return empty_tve;
	}

	/// <summary>
	/// Fills four decoded placeholders in a URL template with fileName, day, month and year
	/// (unpadded), then downloads the page into the file named by urlDir. Unlike DownloadMonthPage,
	/// it does not delete an existing file first.
	/// </summary>
	private bool DownloadDayPage(String fileName, int day, int mon, int year, string urlDir)
	{
		String urlF_tve = StringResources.DecodeString(-1158667919);
		urlF_tve = urlF_tve.Replace(StringResources.DecodeString(-1158662083), fileName);
		urlF_tve = urlF_tve.Replace(StringResources.DecodeString(-1158667806), day.ToString());
		urlF_tve = urlF_tve.Replace(StringResources.DecodeString(-1158668272), mon.ToString());
		urlF_tve = urlF_tve.Replace(StringResources.DecodeString(-1158668282), year.ToString());
		return FileDownloader.DownloadFile(urlF_tve, urlDir, 3);
	}

	/// <summary>
	/// Downloads CSV text for rItemCode between strt and end and parses it into records. Any
	/// exception stops parsing and is logged, and the rows parsed so far are returned.
	/// </summary>
	internal List<DataRecord> LoadCsvEntries(string rItemCode, DateTime strt, DateTime end)
	{
		List<DataRecord> empty_tve = new List<DataRecord>();
		String dirArray_tve = rItemCode;
		String fileName_tve = StringResources.DecodeString(-1158667886);
		// Both bounds use the same decoded format, with the arguments day, month, year.
		String startS_tve = String.Format(StringResources.DecodeString(-1158667675), strt.Day, strt.Month, strt.Year);
		String endS_tve = String.Format(StringResources.DecodeString(-1158667675), end.Day, end.Month, end.Year);
		// The code is cut to seven characters, or the decoded pad is appended until the length
		// reaches seven. Every occurrence of the pad, including any already in the code, is then
		// replaced by another decoded string.
		if (dirArray_tve.Length > 7)
			dirArray_tve = dirArray_tve.Substring(0, 7);
		while (dirArray_tve.Length < 7)
		{
			dirArray_tve += StringResources.DecodeString(-1158660452);
		}
		dirArray_tve = dirArray_tve.Replace(StringResources.DecodeString(-1158660452), StringResources.DecodeString(-1158667774));
		// Three decoded placeholders in the decoded template receive the start, the end and the
		// normalised code.
		fileName_tve = fileName_tve.Replace(StringResources.DecodeString(-1158667768), startS_tve);
		fileName_tve = fileName_tve.Replace(StringResources.DecodeString(-1158667713), endS_tve);
		fileName_tve = fileName_tve.Replace(StringResources.DecodeString(-1158667736), dirArray_tve);
		try
		{
			string strHttp = FileDownloader.DownloadText(fileName_tve);
			String allString_tve = strHttp;
			// Lines are split on CR and LF with empty entries dropped. The loop starts at index 1,
			// so the first line is skipped as a header.
			string[] allItemList = allString_tve.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			for (int itemIndx_tve = 1; itemIndx_tve < allItemList.Length; itemIndx_tve++)
			{
				String strDate_tve = allItemList[itemIndx_tve];
				// Fields 0 to 4 are date, open, high, low and close. A line with fewer than five
				// fields throws IndexOutOfRangeException, which ends the whole parse through the
				// outer catch.
				String[] element_tve = strDate_tve.Split(',');
				String dateS_tve = element_tve[0];
				String openS_tve = element_tve[1];
				String highS_tve = element_tve[2];
				String lowS_tve = element_tve[3];
				String closeS_tve = element_tve[4];
				int recDay_tve = 0;
				int recMon_tve = 0;
				int recYear_tve = 0;
				float openV_tve = 0.0f;
				float highV_tve = 0.0f;
				float lowV_tve = 0.0f;
				float closeV_tve = 0.0f;
				int volV_tve = 0;
				// The date is lowercased and its hyphens are turned into spaces, so "day-Mon-year"
				// text splits into the three parts the three-part RecoverDate expects.
				dateS_tve = dateS_tve.ToLower();
				dateS_tve = dateS_tve.Replace('-', ' ');
				// The first failing field logs a warning and skips the row. Volume is never read
				// and stays 0.
				if (!RecoverDate(dateS_tve, out recYear_tve, out recMon_tve, out recDay_tve))
				{
					Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660391), dateS_tve);
				}
				else if (!Single.TryParse(openS_tve, out openV_tve))
				{
					Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660901), openS_tve);
				}
				else if (!Single.TryParse(highS_tve, out highV_tve))
				{
					Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660866), highS_tve);
				}
				else if (!Single.TryParse(lowS_tve, out lowV_tve))
				{
					Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660991), lowS_tve);
				}
				else if (!Single.TryParse(closeS_tve, out closeV_tve))
				{
					Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158661071), closeS_tve);
				}
				else
				{
					DateTime tmpDT_tve = new DateTime(recYear_tve, recMon_tve, recDay_tve);
					DataRecord newI_tve = new DataRecord();
					// Both the symbol and the name are the normalised code, not the caller's
					// rItemCode.
					newI_tve.SetSymbol(dirArray_tve);
					newI_tve.SetName(dirArray_tve);
					newI_tve.SetClose(closeV_tve);
					newI_tve.SetHigh(highV_tve);
					newI_tve.SetLow(lowV_tve);
					newI_tve.SetOpen(openV_tve);
					newI_tve.SetVolume(volV_tve);
					newI_tve.SetDate(tmpDT_tve);
					empty_tve.Add(newI_tve);
				}
			}
		}
		catch (Exception e_tve)
		{
			Diagnostics.LogException(e_tve);
		}
		return empty_tve;
	}
}
