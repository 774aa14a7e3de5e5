/*
 * Manages a file that holds one LogHeader followed by fixed-size PriceBar3 records in time order.
 * The constructors open or create the file, write a header when it is empty, and then find the
 * last record, keeping its position and time. Append overwrites that last record when the incoming
 * bar has the same time and otherwise adds at the end. WriteRecords merges a batch into the tail
 * of the file. Both writers lock the instance while they use the shared stream. The static readers
 * open a file, read the header and every whole record, and then dispose of it.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class RecordLog : IDisposable
{
    FileStream stream;
    /// <summary>
    /// Byte offset and time of the newest record, which Append uses to choose between overwriting
    /// and appending; the offset is -1 until LocateLastRecord runs.
    /// </summary>
    long lastRecordPosition = -1;
    DateTime lastRecordTime;

    /// <summary>
    /// Opens an existing file for shared read and write; a missing file throws rather than being
    /// created.
    /// </summary>
    public RecordLog( string path, string zenranixmasterfilename )
    {
        string fileName = Path.Combine( path, zenranixmasterfilename );
        if ( File.Exists( fileName ) )
        {
            stream = new FileStream( fileName,
                FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite );

        }
        else
            throw new Exception( StringResources.DecodeString(-1158579905) + fileName );

        this.LocateLastRecord(); //save position
    }

    public RecordLog(string datafilepath, string filename, int fileno, bool clear):this(datafilepath, filename, null,fileno, clear)
    {
    }

    public RecordLog(string mspath, string ticker, string requestTickerformat, int fileNameNumber) : this(mspath, ticker, requestTickerformat, fileNameNumber, false)
    {
    }

    /// <summary>
    /// Builds the folder from mspath, a resource sub-folder and a data folder name, creating it if
    /// needed. The data folder name comes from PathProvider when LicenseManager.CheckOnStart is set
    /// and from a resource default otherwise. The file name is the ticker cut to 11 characters,
    /// then the file number, then a resource extension. With clear set, an existing file is
    /// truncated to zero so that a new header is written.
    /// </summary>
    public RecordLog( string mspath, string ticker, string requestTickerformat, int fileNameNumber, bool clear )
    {
        string dataFileName = null;
        string dataFileNamePath = StringResources.DecodeString(-1158579750);
        if (LicenseManager.CheckOnStart)
        {
            dataFileNamePath = PathProvider.GetDataFolderName();
        }
        mspath = Path.Combine( mspath, StringResources.DecodeString(-1158579765) );
        mspath = Path.Combine( mspath, dataFileNamePath );

        if ( !Directory.Exists( mspath ) )
            Directory.CreateDirectory( mspath );

        if (ticker.Length > PriceBar3.MaxSymbolLength())
        {
            ticker = ticker.Substring(0, PriceBar3.MaxSymbolLength()); 
        }
        dataFileName = Path.Combine(mspath, ticker + fileNameNumber + StringResources.DecodeString(-1158579723));

        if ( File.Exists( dataFileName ) )
        {
            stream = new FileStream( dataFileName,
                FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite );
            if(clear == true)
            {
                stream.SetLength(0);
            }
        }
        else
        {
            stream = new FileStream( dataFileName,
            FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite );
        }

        // The status is 4 when requestTickerformat matches a resource format name
        // case-insensitively and 2 otherwise; a null format does not match.
        int fileStatus = 2;
        if (string.Compare(requestTickerformat, StringResources.DecodeString(-1158656139), true) == 0)
        {
            fileStatus = 4;
        }

        //only for new files
        if (stream.Length == 0)
        {
            // The file number goes into the format slot and the status into the precision slot;
            // the same getters return them after ParseHeader.
            LogHeader masterheader = new LogHeader();
            masterheader.SetSymbol(ticker.ToUpper());     //name
            masterheader.SetDescription(string.Empty ); //no details
            masterheader.SetPrecision(fileStatus); // status
            masterheader.SetCreatedUnix(PriceBar3.DateTimeToUnix(DateTime.UtcNow));   // created date
            masterheader.SetFormat(fileNameNumber);         //file no
            masterheader.SetFlags(0);
            masterheader.SetVersion(400);

            byte[] headerdata = masterheader.ToBytes();
            stream.Write(headerdata, 0, headerdata.Length);
            stream.Flush();
        }

        this.LocateLastRecord(); //save position

    }

    public RecordLog(string mspath, string ticker, int fileno) : this(mspath, ticker, fileno, false)
    {
    }
    /// <summary>
    /// When the file is longer than the header, reads its last 44 bytes and, if they parse, keeps
    /// their offset and time. Example: a 148-byte header plus three records makes 280 bytes, so the
    /// last record starts at 236. Otherwise the end of the file is kept as the position and
    /// lastRecordTime is left unchanged.
    /// </summary>
    private void LocateLastRecord()
    {
        if ( stream.Length > LogHeader.HeaderLength() )
        {
            long lastvalidpos = 0;
            stream.Seek( ( -1 ) * PriceBar3.RecordLength(), SeekOrigin.End );
            lastvalidpos = stream.Position;
            byte[] bytesrecord = new byte[PriceBar3.RecordLength()];
            stream.Read( bytesrecord, 0, PriceBar3.RecordLength() );
            PriceBar3 dayRecord = PriceBar3.ReadRecord( 0, bytesrecord );

            if (dayRecord != null)
            {
                lastRecordTime = dayRecord.GetTimestamp();
                lastRecordPosition = lastvalidpos;
            }
            else
            {
                //file must be corrupt
                stream.Seek(0, SeekOrigin.End);
                lastRecordPosition = stream.Position;
            }
        }
        else
        {
            stream.Seek( 0, SeekOrigin.End );
            lastRecordPosition = stream.Position;
        }
    }

    /// <summary>
    /// A bar with the same time as the last record rewrites that record in place. Any other time,
    /// earlier or later, is written at the end and becomes the new last record. The stream may be
    /// anywhere, so it seeks only when needed.
    /// </summary>
    public void Append( PriceBar3 dayRecord )
    {
        if (stream == null)
        {
            return;
        }

        //serialize the data record
        byte[] bytes = dayRecord.ToBytes();
        long directwriteposition = 0;
        lock (this)
        {
            if ( dayRecord.GetTimestamp() == lastRecordTime )
            {
                directwriteposition = lastRecordPosition;
            }
            else
            {
                stream.Seek( 0, SeekOrigin.End );
                lastRecordPosition = stream.Position;
                directwriteposition = lastRecordPosition;
                lastRecordTime = dayRecord.GetTimestamp(); //reset
            }

            if ( stream.Position != directwriteposition )
                stream.Seek( directwriteposition, SeekOrigin.Begin );

            stream.Write( bytes, 0, bytes.Length );
            stream.Flush();
        }

    }

    /// <summary>
    /// Treats records[0] as the earliest incoming bar and the last item as the latest; an empty
    /// list throws on the index. The list passed in is changed, because stored bars newer than the
    /// batch are added to it.
    /// </summary>
    public void WriteRecords( List<PriceBar3> records )
    {

        if (stream == null)
        {
            return;
        }

        lock (this)
        {
            //get last good position
            DateTime firstnewrecord = records[records.Count - 1].GetTimestamp();
            long filepos = 0;
            stream.Seek(0, SeekOrigin.End);
            filepos = stream.Position;


            List<PriceBar3> buffer = new List<PriceBar3>();
            //first loop to move backwards skipping records to be overwritten            
            while (true)
            {
                // Walks back one record at a time from the end, collecting stored bars newer than
                // the latest incoming bar in file order. It stops at the header or at the first
                // bar that is not newer.
                filepos -= PriceBar3.RecordLength();
                if (filepos < LogHeader.HeaderLength())
                    break;

                stream.Seek(filepos, SeekOrigin.Begin);
                byte[] bytesrecord = new byte[PriceBar3.RecordLength()];
                stream.Read(bytesrecord, 0, PriceBar3.RecordLength());
                PriceBar3 olddayrecord = PriceBar3.ReadRecord(0, bytesrecord);
                if ((olddayrecord == null) || (olddayrecord.GetTimestamp() <= firstnewrecord))
                    break;

                if (olddayrecord != null)
                    buffer.Insert(0, olddayrecord);
            }
            // The newer stored bars are placed after the batch so that they survive the truncation
            // below.
            for (int i = 0; i < buffer.Count; i++)
            {
                records.Add(buffer[i]);
            }
            buffer.Clear();

            //second loop to move backwards comparing buffer
            while (true && filepos >= LogHeader.HeaderLength())
            {
                // Steps back over stored bars that are not older than the earliest incoming bar,
                // so the rewrite replaces them. It stops on the newest bar to keep.
                stream.Seek(filepos, SeekOrigin.Begin);
                byte[] bytesrecord = new byte[PriceBar3.RecordLength()];
                stream.Read(bytesrecord, 0, PriceBar3.RecordLength());
                PriceBar3 olddayrecord = PriceBar3.ReadRecord(0, bytesrecord);
                if ((olddayrecord == null) || (olddayrecord.GetTimestamp() < records[0].GetTimestamp()))
                    break;

                filepos -= PriceBar3.RecordLength();
            }

            //setposition, just after the last bar kept
            filepos += PriceBar3.RecordLength();
            if (filepos < 0)
                filepos = 0;

            // set length first for overwrite
            stream.SetLength(filepos);
            //write back all the records
            stream.Seek(0, SeekOrigin.End);
            // Serialising into a MemoryStream turns many small records into one write to the file.
            MemoryStream mem = new MemoryStream();
            for (int i = 0; i < records.Count; i++)
            {
                PriceBar3 rec = records[i];
                byte[] membuff = rec.ToBytes();
                mem.Write(membuff, 0, membuff.Length);
            }
            mem.WriteTo(stream);
            stream.Flush();

            // Points at the start of the last record written, and at its time, for Append.
            lastRecordPosition = stream.Position - PriceBar3.RecordLength(); //point at start of last one - sometimes needed
            lastRecordTime = records[records.Count - 1].GetTimestamp();

        }
    }

    /// <summary>
    /// Opens the file with the constructor that throws when the file is missing. The seek to 0 is
    /// needed because LocateLastRecord has moved the stream. After the header, whole 44-byte
    /// records are read until fewer than 44 bytes remain, and trailing partial bytes are ignored.
    /// masterheader stays null when the file is shorter than the header.
    /// </summary>
    public static List<PriceBar3> ReadAll(string fileformat, string zenranixmasterfilename, out LogHeader masterheader)
    {
        List<PriceBar3> ret = new List<PriceBar3>();
        RecordLog filereader = new RecordLog(fileformat, zenranixmasterfilename);
        masterheader = null;

        byte[] headerbuffer = null;
        int bytesread = 0;
        if (filereader.stream.Length >= LogHeader.HeaderLength())
        {
            filereader.stream.Seek(0, SeekOrigin.Begin);
            headerbuffer = new byte[LogHeader.HeaderLength()];
            bytesread = filereader.stream.Read(headerbuffer, 0, LogHeader.HeaderLength());
            if (bytesread != LogHeader.HeaderLength())
            {
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158579742), new object[0]);

            }
            else //otherwiae okay
            {
                //header
                masterheader = LogHeader.ParseHeader(0, headerbuffer);

                byte[] bytesrecord = null;
                while (filereader.stream.Position + PriceBar3.RecordLength() <= filereader.stream.Length)
                {
                    bytesrecord = new byte[PriceBar3.RecordLength()];
                    bytesread = filereader.stream.Read(bytesrecord, 0, PriceBar3.RecordLength());

                    if (bytesread != PriceBar3.RecordLength())
                    {
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158579812), new object[0]);
                    }
                    else
                    {
                        PriceBar3 dayRecord = PriceBar3.ReadRecord(0, bytesrecord);
                        if (dayRecord != null)
                            ret.Add(dayRecord);
                    }

                }
            }

        }
        filereader.Dispose();
        return ret;

    }

    /// <summary>
    /// Joins ticker, file number and the resource extension, and reads that file from the folder
    /// passed in.
    /// </summary>
    public static List<PriceBar3> ReadSeries( string format, string ticker, int fileno, out LogHeader masterheader )
    {
        string fileName = ticker + fileno.ToString() + StringResources.DecodeString(-1158579723);
        return ReadAll( format, fileName, out masterheader );
    }

    /// <summary>
    /// Constructing and disposing creates the file and its header when missing; an existing file is
    /// kept, since clear is false.
    /// </summary>
    public static void EnsureSeries( string format, string ticker, int fileno )
    {
        RecordLog tempobj = new RecordLog( format, ticker, fileno );
        tempobj.Dispose();
    }

    #region "Implement IDisposable Interface"


    public void Dispose()
    {
        if (stream != null)
        {
            stream.Dispose();
            stream = null;
        }
    }

    /// <summary>
    /// Releases the stream when Dispose was not called.
    /// </summary>
    ~RecordLog()
    {
        if (stream != null)
        {
            //not closed properely, so close okay
            Dispose();
        }
    }


    #endregion
}
