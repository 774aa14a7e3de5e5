/*
 * Reads the latest date from a comma-separated order file, with a probe to check whether copying
 * is possible first. CanRunProbe asks FileDownloader to copy a fixed folder under Program Files
 * (x86) to a fresh temp file and reports whether that worked. ReadLatestBuildDate copies the order
 * file to a temp file, reads the third field of each line as month/day/year and returns the latest
 * date found. Both methods swallow every exception and delete their temp file, so callers only
 * ever see false or the default date.
 */
using System;
using System.Linq;
using System.IO;

internal sealed class BuildDateReader
{
    internal static bool CanRunProbe()
    {
        // Stays false unless the download call returns true; an exception from the call also
        // leaves it false.
        bool _gotIt = false;

        string smartDir = @"C:\Program Files (x86)\Smart\";
        // Path.GetTempFileName creates an empty file on disk, so the finally block has to delete
        // it whether or not the download succeeds.
        string targetFileName = Path.GetTempFileName();

        try
        {
            if (FileDownloader.DownloadFile(smartDir, targetFileName, 2))
            {
                _gotIt = true;
            }
        }
        catch
        {
        }
        finally
        {
            if (File.Exists(targetFileName))
                File.Delete(targetFileName);
        }

        return _gotIt;
    }

    internal static DateTime ReadLatestBuildDate()
    {
        // Sentinel returned on every failure path and the floor of the maximum search; only a
        // parsed date later than it replaces it.
        DateTime orderFileDate = new DateTime(2000, 1, 1);
        string smartData = @"C:\Program Files (x86)\Smart\Order.csv";
        string tmpPath = Path.GetTempFileName();
        FileStream _fileRead = null;
        StreamReader _reader = null;
        try
        {
            // A failed copy returns the sentinel at once; the finally block still deletes the temp
            // file.
            if (!FileDownloader.DownloadFileWithRetry(smartData, tmpPath, 2, false))
            {
                Diagnostics.Log(TraceCategory.Error, "Tought copying, but drive is full Order file", new object[0]);
                return orderFileDate;
            }

            _fileRead = new FileStream(tmpPath, FileMode.Open, FileAccess.Read);
            _reader = new StreamReader(_fileRead);
            string line = null;
            int nRec = 0;
            // Every line is processed, a header included, and each is logged before parsing.
            while ((line = _reader.ReadLine()) != null)
            {
                line = line.Trim();
                Diagnostics.Log(TraceCategory.Info, line, new object[0]);
                string[] fields = line.Split(",".ToCharArray());
                // A short line is logged and skipped rather than ending the scan.
                if (fields == null || fields.Length < 9)
                {
                    Diagnostics.Log(TraceCategory.Error, "Not enough field in the line from Order.csv file", new object[0]);
                    ++nRec;
                    continue;
                }

                string dateValue = fields[2];

                if (!string.IsNullOrEmpty(dateValue))
                {
                    dateValue = dateValue.Trim();
                    // Strips one leading and one trailing double quote, so a quoted M/D/Y value
                    // loses its quotes before splitting.
                    if (dateValue[0] == '"')
                    {
                        dateValue = dateValue.Substring(1);
                    }

                    if (dateValue[dateValue.Length - 1] == '"')
                    {
                        dateValue = dateValue.Substring(0, dateValue.Length - 1);
                    }

                    string[] fs = dateValue.Split('/');
                    int month = 0, day = 0, year = 0;

                    // A non-numeric part ends the whole scan, not just this line, and the method
                    // returns the latest date collected so far.
                    if (Int32.TryParse(fs[0], out month) == false)
                    {
                        Diagnostics.Log(TraceCategory.Error, "Unable to parse month from Order.csv file content {0}", new object[] { fs[0] });
                        return orderFileDate;
                    }

                    if (Int32.TryParse(fs[1], out day) == false)
                    {
                        Diagnostics.Log(TraceCategory.Error, "Unable to parse day from Order.csv file content {0}", new object[] { fs[1] });
                        return orderFileDate;
                    }

                    if (Int32.TryParse(fs[2], out year) == false)
                    {
                        Diagnostics.Log(TraceCategory.Error, "Unable to parse year from Order.csv file content {0}", new object[] { fs[2] });
                        return orderFileDate;
                    }

                    // An out-of-range month or day makes the constructor throw; the empty catch
                    // absorbs it and the maximum so far is returned. A two-digit year is taken
                    // literally, so year 21 gives a date far before the sentinel and never wins.
                    DateTime fileDt = new DateTime(year, month, day);
                    if (orderFileDate < fileDt)
                        orderFileDate = fileDt;

                    ++nRec;
                }
            }
        }
        catch
        {
        }
        finally
        {
            if (_fileRead != null)
            {
                _fileRead.Close();
                _fileRead.Dispose();
            }

            if (_reader != null)
            {
                _reader.Dispose();
            }

            // Deleting comes after both handles are released, since File.Delete fails on a file
            // that is still open.
            if (File.Exists(tmpPath))
                File.Delete(tmpPath);
        }

        return orderFileDate;
    }
}
