/*
 * Downloads one archive per trading day over HTTP, unpacks it into a temporary folder, and turns
 * its CSV or DBF rows into DataRecord objects. ExportDateRange writes the records for a range of
 * days into one temporary CSV file, then hands that file to one of three importers chosen by the
 * entry's scope. LoadDayRecords and LoadBinaryDayRecords both fetch through DownloadDayFile, which
 * calls OpenSession before requesting an index page and then the day's file. Every request goes
 * through DownloadFileWithReferer, which shares the m_cookies collection so that cookies from
 * earlier responses are sent with later requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Net;
using System.Net.Cache;


/// <summary>
/// Keeps the per-instance HTTP session state, so reusing one instance across days lets
/// OpenSession's warm-up requests run only once.
/// </summary>
sealed class RecordImporter
{
	/// <summary>
	/// Receives console log messages through Dispatch.
	/// </summary>
	private AppController    controller;
	/// <summary>
	/// Set by OpenSession before its warm-up requests run, so later calls skip them even if those
	/// requests failed.
	/// </summary>
	private bool             cmn_visited;
	/// <summary>
	/// Cookies gathered from responses and added to each new request's container; a cookie whose
	/// name is already stored, compared case-insensitively, is not added again, so the first value
	/// kept wins.
	/// </summary>
	private CookieCollection m_cookies = new CookieCollection();

	#region CStructs
	/// <summary>
	/// Sequential layout with Pack = 1 maps the struct byte for byte onto the 32-byte dBASE file
	/// header; only RecordCount, HeaderLength and RecordLength are used by the loader.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	private struct DbfHeader
	{
		public byte Version;
		public byte LastUpdateYear;
		public byte LastUpdateMonth;
		public byte LastUpdateDay;
		public int RecordCount;
		public short HeaderLength;
		public short RecordLength;
		public short Reserved1;
		public byte IncompleteTransaction;
		public byte EncryptionFlag;
		public int FreeRecordThread;
		public long Reserved2;
		public byte MdxFlag;
		public byte LanguageDriver;
		public short Reserved3;
	};

	/// <summary>
	/// One 32-byte field descriptor from the DBF header; with the default Ansi marshalling,
	/// FieldType takes a single byte, and FieldName and Reserved3 take 11 and 7 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	private struct DbfField
	{
		/// <summary>
		/// Compared after upper-casing against the same seven column names that the CSV loader
		/// looks for.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string FieldName;
		public char FieldType;
		public int DataAddress;
		/// <summary>
		/// Byte width of this field in every record; the loader reads exactly this many bytes per
		/// field, in descriptor order.
		/// </summary>
		public byte FieldLength;
		public byte DecimalCount;
		public short Reserved1;
		public byte WorkAreaId;
		public short Reserved2;
		public byte FieldMdxFlag;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
		public Byte[] Reserved3;
		public byte ProductionMdxFlag;
	};
	#endregion

	#region Constructor
	/// <summary>
	/// Setting ServicePointManager.SecurityProtocol is process-wide, so it affects every
	/// HttpWebRequest in the process and not only this instance's requests.
	/// </summary>
	internal RecordImporter(AppController a)
	{
		controller = a;
		ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
	}
	#endregion

	#region Загрузка котировок
	/// <summary>
	/// Processes each day from d0 up to but not including d1; for example, Monday 00:00 to
	/// Wednesday 00:00 loads Monday and Tuesday. A null entry returns before any writing.
	/// </summary>
	internal void ExportDateRange(DateTime d0, DateTime d1, string root_folder, StoredEntry entry)
	{
		// Временный файл для сбора данных
		string src_path = Path.GetTempFileName();

		new DesktopAutomation();
		// Used only by the third importer branch.
		string ticktype = StringResources.DecodeString(-1158656139);

		if(entry == null) return;


		// Открытие выходного потока для записи данных
		controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158671964));
		// All days are written into this single file, and it is imported only after the loop ends.
		StreamWriter fsout = new StreamWriter(src_path);


		// Прогон по всем доступным датам 
		while(d0 < d1)
		{
			// Debug info
			controller.Dispatch(UiLayer.ConsoleLog, -1, null, StringResources.DecodeString(-1158661400) + d0.ToShortDateString());

			// Запрос данных
			var list = LoadDayRecords(d0);

			// A day that yields nothing moves on. The weekend test and the logged date both use
			// the already advanced day, so an empty Friday logs nothing (the next day is Saturday)
			// and an empty Sunday logs Monday's date.
			if(list == null || list.Count == 0) 
			{
				d0 = d0.AddDays(1);

				// Не для сб и вс
				if((d0.DayOfWeek != DayOfWeek.Saturday) && (d0.DayOfWeek != DayOfWeek.Sunday))
				{
					controller.Dispatch(UiLayer.ConsoleLog, -1, null, StringResources.DecodeString(-1158671802) + d0.ToShortDateString());
					Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661546), new object[] { d0.ToString() });
				}

				continue;	
			}

			// Debug info
			controller.Dispatch(UiLayer.ConsoleLog, -1, null, StringResources.DecodeString(-1158671771) + list.Count.ToString());
			Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158671859), new object[] { list.Count });

			// Advanced before writing because each record carries its own date.
			d0 = d0.AddDays(1);

			// Запись данных
			foreach(var item in list)
			{
				// Builds the date as month, day, year joined by one separator, with no zero
				// padding; for example, 7 March 2021 gives 3, 7 and 2021 in that order.
				string dt = item.GetDate().Month.ToString() + StringResources.DecodeString(-1158655281) + item.GetDate().Day.ToString() + StringResources.DecodeString(-1158655281) + item.GetDate().Year.ToString();
				// Nine arguments in a fixed order: symbol, period, date, time, open, high, low,
				// close, volume. The loaders never set period or time, so those come from
				// DataRecord's own values.
				string csv_text = string.Format(
					StringResources.DecodeString(-1158664552),
					item.GetSymbol(),
					item.GetPeriod(),
					dt,
					item.GetTime(),
					item.GetOpen(),
					item.GetHigh(),
					item.GetLow(),
					item.GetClose(),
					item.GetVolume()
				);

				fsout.WriteLine(csv_text);
			}
		}

		// The writer must be flushed and closed before an importer opens the file, or the importer
		// could see an incomplete or locked file.
		fsout.Flush();
		fsout.Dispose();

		// Scope is compared case-insensitively with three names, and the first match picks the
		// importer; if none matches, the file is deleted without being imported.
		if(string.Compare(entry.GetScope(), StringResources.DecodeString(-1158646321), true) == 0)
		{
			controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158671654));
			DesktopAutomation.ExecuteScriptFile(root_folder, src_path, ImportMode.Append);
		}
		else if(string.Compare(entry.GetScope(), StringResources.DecodeString(-1158645711), true) == 0)
		{
			controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661360));
			// The writer is opened on the root folder and disposed right after the import.
			ZenranixWriter ch = new ZenranixWriter(root_folder);
			ch.ImportCsvFile(src_path);
			ch.Dispose();
		}
		else if(string.Compare(entry.GetScope(), StringResources.DecodeString(-1158645471), true) == 0)
		{
			DataLoader.ImportStandardCsv(root_folder, ticktype, src_path);
		}

		// Removes the temporary CSV whichever branch ran.
		if (File.Exists(src_path)) File.Delete(src_path);
	}

	/// <summary>
	/// Returns a list that is empty, not null, when the download, the extraction or the parsing
	/// fails; a day is judged empty purely by its count.
	/// </summary>
	internal List<DataRecord> LoadDayRecords(DateTime d0)
	{
		var list = new List<DataRecord>();
		// GetTempFileName creates empty files; the one at folder is deleted before extraction so
		// its name can be reused for a directory.
		string path    = Path.GetTempFileName();
		string folder  = Path.GetTempFileName();

		// Drops the time of day, so every record is dated at midnight and the URL uses only the
		// calendar date.
		d0 = d0.Date;

		string[] files;
		// A failed download is only logged; control falls through to cleanup and returns the empty
		// list.
		if(!DownloadDayFile(d0, path))
		{
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158671626), new object[] { d0.ToString() });
		}
	    else
	    {
			try
			{
				if(File.Exists(folder)) File.Delete(folder);
				// If extraction throws, the temporary paths are removed and the empty list is
				// returned at once.
				ZipHelper.ExtractArchive(path, folder, null, false);
			}
			catch(Exception ex)
			{
				controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661239) + d0.ToShortDateString());
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661239), new object[] { d0 });
				Diagnostics.LogMessageException(StringResources.DecodeString(-1158661026), ex);
				DeleteTemp(path, folder);
				return list;
			}


			if(!Directory.Exists(folder))
			{
				controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661008));
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661008), new object[0]);
			}
			else 
			{
				files = Directory.GetFiles(folder);
				if(files == null || files.Length == 0)
				{
					controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661095));
					Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661095), new object[0]);
				}
				else 
				{
					foreach(string file in files)
					{
						controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158671717) + Path.GetFileName(file));

						// -1 means the column was not found in the header line.
						int idx_symbol   = -1;
						int idx_open     = -1;
						int idx_high     = -1;
						int idx_low      = -1;
						int idx_close    = -1;
						int idx_volume   = -1;
						int idx_interest = -1;

						string[] lines  = File.ReadAllLines(file);
						if(lines != null && lines.Length > 0)
						{
							string line0 = lines[0];
							// Plain comma split with no quote handling, so a quoted value
							// containing a comma shifts every later column.
							string[] header = line0.Split(',');
							if(header != null)
							{
								for(int col = 0; col < header.Length; col++)
								{
									string optparam = header[col];
									if(optparam != null)
									{
										// Trimming and upper-casing make header case and padding
										// irrelevant; if a name appears twice, the later column
										// wins.
										optparam = optparam.Trim().ToUpper();
										if(optparam == StringResources.DecodeString(-1158671735))      idx_symbol   = col;
										else if(optparam == StringResources.DecodeString(-1158671688)) idx_open     = col;
										else if(optparam == StringResources.DecodeString(-1158671697)) idx_high     = col;
										else if(optparam == StringResources.DecodeString(-1158671522)) idx_low      = col;
										else if(optparam == StringResources.DecodeString(-1158671538)) idx_close    = col;
										else if(optparam == StringResources.DecodeString(-1158671491)) idx_volume   = col;
										else if(optparam == StringResources.DecodeString(-1158671508)) idx_interest = col;
									}
								}

								// All seven columns are required; a file missing any of them is
								// skipped without a further message.
								if(idx_symbol >= 0 && idx_open >= 0 && idx_high >= 0 && idx_low >= 0 && idx_close >= 0 && idx_volume >= 0 && idx_interest >= 0)
								{
									// One try covers the whole row loop, so an exception such as a
									// row with too few columns ends this file but keeps the
									// records already added.
									try
									{
										for(int i = 1; i < lines.Length; i++)
										{
											string line  = lines[i];
											string[] values = line.Split(',');
											if(values != null)
											{
												string symbol   = values[idx_symbol];
												string open     = values[idx_open];
												string high     = values[idx_high];
												string low      = values[idx_low];
												string close    = values[idx_close];
												string volume   = values[idx_volume];
												string interest = values[idx_interest];

												if( symbol == null  || open == null  || high == null  || low == null  || close == null  || volume == null  || interest == null)
												{
													controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158671588));
													continue;
												}
												symbol   = symbol.Trim();
												open     = open.Trim();
												high     = high.Trim();
												low      = low.Trim();
												close    = close.Trim();
												volume   = volume.Trim();
												interest = interest.Trim();

												symbol   = symbol.ToUpper();
												// Only symbols starting with one of two prefixes are
												// kept; all other rows are dropped without logging.
												if(symbol.StartsWith(StringResources.DecodeString(-1158671559)) || (symbol.StartsWith(StringResources.DecodeString(-1158671580))))
												{
													// Drops the first six characters and turns the rest
													// into an expiry-based symbol for the trading day; a
													// null or empty result skips the row.
													string subsymbol = symbol.Substring(6);
													subsymbol = ExpiryCalculator.BuildExpiryCode(subsymbol, d0);
													if(string.IsNullOrEmpty(subsymbol) == false)
													{
														float fopen = 0;
														float fhigh = 0;
														float flow = 0;
														float fclose = 0;
														int ivolume = 0;
														int iinterest = 0;
														// All six values must parse, using the current
														// culture, or the row is dropped silently.
														if(
															float.TryParse(open, out fopen) &&
															float.TryParse(high, out fhigh) &&
															float.TryParse(low, out flow) &&
															float.TryParse(close, out fclose) &&
															int.TryParse(volume, out ivolume) &&
															int.TryParse(interest, out iinterest)
														)
														{
															// A zero or negative price or volume is logged and
															// skipped, for example a volume of 0; open interest
															// is not checked.
															if(fclose <= 0 || fopen <= 0 || fhigh <= 0 || flow <= 0 || ivolume <= 0)
															{
																Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158671401), new object[] { subsymbol });
																continue;
															}

															DataRecord record = new DataRecord();
															record.SetSymbol(subsymbol);
															record.SetClose(fclose);
															record.SetHigh(fhigh);
															record.SetLow(flow);
															record.SetOpen(fopen);
															record.SetVolume(ivolume);
															record.SetOpenInterest(iinterest);
															// The date comes from the requested day, not from
															// the file.
															record.SetDate(d0);
															list.Add(record);
														}
													}
												}
											}
										}
									}
									catch{}
								}
							}
						}
					}
				}
			}
		}
		// Reached on every path except the early return after a failed extraction, which cleans up
		// itself.
		DeleteTemp(path, folder);
		return list;
	}

	/// <summary>
	/// folder may still be the plain temp file, if extraction never ran, or a directory, so both
	/// cases are checked; errors are swallowed so cleanup never throws.
	/// </summary>
	private static void DeleteTemp(string path, string folder)
	{
		try
		{
			if(File.Exists(path)) File.Delete(path);
			if(File.Exists(folder)) File.Delete(folder);
			if(Directory.Exists(folder)) Directory.Delete(folder, true);
		}
		catch{}
	}

	/// <summary>
	/// Same download and extraction as LoadDayRecords, but each extracted file is read as a DBF
	/// table.
	/// </summary>
	internal List<DataRecord> LoadBinaryDayRecords(DateTime d0)
	{
		var list = new List<DataRecord>();
		string path    = Path.GetTempFileName();  
		string folder  = Path.GetTempFileName();

		d0 = d0.Date;
		string[] files;
		if(!DownloadDayFile(d0, path))
		{
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158671626), new object[] { d0.ToString() });
		}
	    else
	    {
			try
			{
				if(File.Exists(folder)) File.Delete(folder);
				ZipHelper.ExtractArchive(path, folder, null, false);
			}
			catch(Exception ex)
			{
				controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661239) + d0.ToShortDateString());
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661239), new object[] { d0 });
				Diagnostics.LogMessageException(StringResources.DecodeString(-1158661026), ex);
				return list;
			}

			if(!Directory.Exists(folder))
			{
				controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661008));
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661008), new object[0]);
			}
			else
			{
				files = Directory.GetFiles(folder);
				if(files == null || files.Length == 0)
				{
					controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661095));
					Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661095), new object[0]);
				}
				else
				{
					foreach(string file in files)
					{
			            System.IO.BinaryReader reader = null;
			            string ext = Path.GetExtension(file);
			            // Files with any other extension are reported and skipped.
			            if(string.Compare(ext, StringResources.DecodeString(-1158671372), true) != 0) 
			            {
			                controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158671391));
			            }
			            else
			            {
			                reader = new System.IO.BinaryReader(System.IO.File.OpenRead(file));

			                // Read DBF header
			                byte[] buf = 
			                reader.ReadBytes(Marshal.SizeOf(typeof(DbfHeader)));
			                // Pinning keeps the buffer's address fixed while PtrToStructure copies
			                // it, and the handle is freed straight away.
			                GCHandle h = GCHandle.Alloc(buf, GCHandleType.Pinned);
			                DbfHeader dbc = (DbfHeader)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(DbfHeader));
			                h.Free();

			                // Read array of field descriptors
			                ArrayList list_idx = new ArrayList();
			                // Descriptors are read until the next byte is 13, the carriage return
			                // that ends the dBASE field list.
			                while(13 != reader.PeekChar())
			                {
			                    buf = reader.ReadBytes(Marshal.SizeOf(typeof(DbfField)));
			                    h = GCHandle.Alloc(buf, GCHandleType.Pinned);
			                    list_idx.Add((DbfField)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(DbfField)));
			                    h.Free();
			                }

			                try
			                {
			                    // Seeking to HeaderLength skips the terminator and any padding, so
			                    // reading starts at the first record.
			                    reader.BaseStream.Seek(dbc.HeaderLength, SeekOrigin.Begin);
			                    for(int i = 0; i < dbc.RecordCount; i++)
			                    {
			                        // Each record is exactly RecordLength bytes, and RecordCount
			                        // of them are read.
			                        buf = reader.ReadBytes(dbc.RecordLength);
			                        BinaryReader data = new BinaryReader(new MemoryStream(buf));
			                        // The first byte of a record is the deletion flag, and '*'
			                        // marks a deleted row.
			                        bool isdeleted = 
			                        data.ReadChar() == '*';

			                        if(isdeleted == false)
			                        {
			                            string symbol   = null;
			                            string open     = null;
			                            string high     = null;
			                            string low      = null;
			                            string close    = null;
			                            string volume   = null;
			                            string interest = null;

			                            // Every field is read in descriptor order, including
			                            // unused ones, so that the offsets of later fields stay
			                            // aligned.
			                            for(int ix = 0; ix < list_idx.Count; ix++)
			                            {
			                                DbfField idx = (DbfField)list_idx[ix];
			                                string val = System.Text.Encoding.ASCII.GetString(
			                                data.ReadBytes(idx.FieldLength));

			                                string name = idx.FieldName.ToUpper();
			                                if(name == StringResources.DecodeString(-1158671735))      symbol   = val;
			                                else if(name == StringResources.DecodeString(-1158671688)) open     = val;
			                                else if(name == StringResources.DecodeString(-1158671697)) high     = val;
			                                else if(name == StringResources.DecodeString(-1158671522)) low      = val;
			                                else if(name == StringResources.DecodeString(-1158671538)) close    = val;
			                                else if(name == StringResources.DecodeString(-1158671491)) volume   = val;
			                                else if(name == StringResources.DecodeString(-1158671508)) interest = val;
			                            }

			                            // A missing field skips only this record; the later fields
			                            // have already been consumed.
			                            if( symbol == null  || open == null  || high == null  || low == null  || close == null  || volume == null  || interest == null)
			                            {
			                                controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158671588));
			                                continue;
			                            }

			                            // Trim ends spaces
			                            symbol   = symbol.Trim();
			                            open     = open.Trim();
			                            high     = high.Trim();
			                            low      = low.Trim();
			                            close    = close.Trim();
			                            volume   = volume.Trim();
			                            interest = interest.Trim();

			                            symbol   = symbol.ToUpper();
			                            // From here on the filtering, parsing and validation are
			                            // the same as in the CSV loader.
			                            if(symbol.StartsWith(StringResources.DecodeString(-1158671559)) || (symbol.StartsWith(StringResources.DecodeString(-1158671580))))
			                            {
			                                string subsymbol = symbol.Substring(6);
			                                subsymbol = ExpiryCalculator.BuildExpiryCode(subsymbol, d0);
			                                if(string.IsNullOrEmpty(subsymbol) == false)
			                                {
			                                    float fopen = 0;
			                                    float fhigh = 0;
			                                    float flow = 0;
			                                    float fclose = 0;
			                                    int ivolume = 0;
			                                    int iinterest = 0;

			                                    if(
			                                        float.TryParse(open, out fopen) &&
			                                        float.TryParse(high, out fhigh) &&
			                                        float.TryParse(low, out flow) &&
			                                        float.TryParse(close, out fclose) &&
			                                        int.TryParse(volume, out ivolume) &&
			                                        int.TryParse(interest, out iinterest)
			                                    )
			                                    {
			                                        if(fclose <= 0 || fopen <= 0 || fhigh <= 0 || flow <= 0 || ivolume <= 0)
			                                        {
			                                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158671401), new object[] { subsymbol });
			                                            continue;                                
			                                        }

			                                        DataRecord record = new DataRecord();
			                                        record.SetSymbol(subsymbol);
			                                        record.SetClose(fclose);
			                                        record.SetHigh(fhigh);
			                                        record.SetLow(flow);
			                                        record.SetOpen(fopen);
			                                        record.SetVolume(ivolume);
			                                        record.SetOpenInterest(iinterest);
			                                        record.SetDate(d0);
			                                        list.Add(record);
			                                    }
			                                }
			                            }
			                        }
			                    }
			                }
			                catch{}
			            }
					}
				}
			}
		}
		return list;
	}
	#endregion

	#region HTTP функции

	/// <summary>
	/// Builds both URLs from templates filled with day, month and a year minus 2000, for example
	/// 2021 gives 21. The index page is fetched with a null path, so its body is read and
	/// discarded; only the file request decides the result.
	/// </summary>
	private bool DownloadDayFile(DateTime d0, string path)
	{
		string index_url = StringResources.DecodeString(-1158671461);
		string file_url  = StringResources.DecodeString(-1158671329);
		int year = d0.Year - 2000;
		index_url = string.Format(index_url, d0.Day, d0.Month, year);
		file_url  = string.Format(file_url, d0.Day, d0.Month, year);

		OpenSession();
		DownloadFileWithReferer(index_url, null, StringResources.DecodeString(-1158671159));
		bool isOk = DownloadFileWithReferer(file_url, path, StringResources.DecodeString(-1158671159));
		return isOk;
	}

	/// <summary>
	/// Requests two pages in turn, and the second uses the first's address as referer; the second
	/// address is also the referer used by DownloadDayFile.
	/// </summary>
	private void OpenSession()
	{
		if(cmn_visited) return;

		cmn_visited = true;
		DownloadFileWithReferer(StringResources.DecodeString(-1158671176), null, StringResources.DecodeString(-1158671008));
		DownloadFileWithReferer(StringResources.DecodeString(-1158671159), null, StringResources.DecodeString(-1158671176));
	}

	/// <summary>
	/// Same as DownloadFileWithReferer with a fixed referer.
	/// </summary>
	internal bool DownloadFile(string uri, string path)
	{
		return DownloadFileWithReferer(uri, path, StringResources.DecodeString(-1158671076));
	}

	/// <summary>
	/// Returns true once a response has been read, even when the body was too large and was not
	/// saved; returns false on any exception. A null path reads the body without writing it.
	/// </summary>
	internal bool DownloadFileWithReferer(string uri, string path, string cmn)
	{
		bool isOk = false;

	    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
		req.Accept            = StringResources.DecodeString(-1158670908);
		req.Referer           = StringResources.DecodeString(-1158670798);
	    req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
	    req.UserAgent         = StringResources.DecodeString(-1158670644);
	    req.KeepAlive         = true;
		req.CachePolicy       = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
		req.AllowAutoRedirect = true;
		req.Expect            = String.Empty;
		// Allows at most ten redirects.
		req.MaximumAutomaticRedirections = 0x0a;
		// Replaces the referer assigned earlier, so the request carries cmn.
		req.Referer           = cmn;
		req.Method            = StringResources.DecodeString(-1158670467);
		req.ContentType       = StringResources.DecodeString(-1158670485);
		// A fresh container for each request, seeded with every stored cookie.
		req.CookieContainer   = new CookieContainer();

		if(m_cookies != null)
		if(m_cookies.Count > 0)
		{
			req.CookieContainer.Add(m_cookies);
		}

	    try
		{
			HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();

			// Replaces the response's cookie list with the container's cookies for the request
			// URI, which holds both the seeded cookies and any the response set.
			rsp.Cookies = req.CookieContainer.GetCookies(req.RequestUri);

			if(rsp.Cookies.Count > 0)
			foreach(Cookie c in rsp.Cookies)
			{
				// Becomes true when a cookie with the same name is already stored; only cookies
				// with new names are added.
				bool notfound = false;
				foreach(Cookie c1 in m_cookies)
				{
					if(String.Compare(c.Name, c1.Name, true) == 0)
					{
						notfound = true;
						break;
					}
				}

				if(!notfound)
				{
					m_cookies.Add(c);
				}
			}

			{
				// A body that fills all 1,048,577 bytes counts as too large, so at most 1,048,576
				// bytes are accepted.
				const int bsize = 1024*1024+1;
				byte[] bl = new byte[bsize];

				int rd = 0;
				while(true)
				{
					// Each read fills only the space left in the buffer, so the loop stops either
					// at the end of the stream or when the buffer is full.
					int ctn = rsp.GetResponseStream().Read(bl, rd, bsize-rd);
					if(ctn == 0) break;

					rd += ctn;

					if(rd >= bsize) break;
				}

				if(rd >= bsize)
				Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158670541), new object[] { rd });
				else
				{
					if(path != null)
					{
					    // OpenOrCreate writes from the start without truncating; since
					    // GetTempFileName leaves the file empty, the file ends up holding exactly
					    // the body.
					    FileStream fs = new FileStream(path, FileMode.OpenOrCreate);
					    fs.Write(bl, 0, rd);
						fs.Flush();
						fs.Close();
					}
				}

				rsp.Close();
				isOk = true;
			}
		}
		catch(Exception ex)
		{
			// Failures are reported to the console and the log, and the caller sees false.
			controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158670547) + ex.Message);
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158670396), new object[0]);

			Diagnostics.LogMessageException(StringResources.DecodeString(-1158670340), ex);
			isOk     = false;
		}

		return isOk;
	}
	#endregion
}
