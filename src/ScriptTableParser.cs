/*
 * Turns a backfill file into SecurityRecord objects. LoadRecordsForFile picks a lookup table in
 * infoDir and one of three readers by the file name's prefix. Each reader scans the table's binary
 * layout for a marker and then reads length-prefixed key and value strings; the key that matches
 * the trimmed file name gives the value stamped on every record. The XML section between two byte
 * markers of the backfill file is copied to a temp file, which ParseRecords turns into records
 * before it is deleted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

#region BackfillUtils
class ScriptTableParser
{
    /// <summary>
    /// Reads a table with 115 bytes between the marker and the first entry. After each entry come
    /// five length-prefixed fields with 6-, 10-, 6-, 10- and 6-byte headers, then 13 more bytes.
    /// Reading stops at the first entry or field that runs past the end, and the entries read so
    /// far are returned.
    /// </summary>
    internal static List<KeyValueEntry> ReadKeyValuePairs(String filePath)
    {
        byte[] mediaList = new byte[9] { 0x73, 0x63, 0x72, 0x69, 0x70, 0x43, 0x6F, 0x64, 0x65 };//scripCode
        // FileShare.ReadWrite lets the table be opened while another process still has it open for
        // writing.
        using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
        List<KeyValueEntry> annotationList = new List<KeyValueEntry>();
        int foundAnnotationFlag = 0;
        if (FindMarker(stream, mediaList))
        {
            // Seeking past the end does not throw; the next ReadByte then returns -1 and the loop
            // ends with whatever was collected.
            stream.Seek(stream.Position + 115, SeekOrigin.Begin);
            while (true)
            {
                string name1;
                string name2;
                // Only the first entry has its lead bytes checked, so a table that fails that
                // check yields an empty list.
                if (!ReadEntry(stream, foundAnnotationFlag == 0, out name1, out name2)) { break; }
                annotationList.Add(new KeyValueEntry(name1, name2));
                if (!SkipField(stream, 6) || !SkipField(stream, 10) || !SkipField(stream, 6)
                    || !SkipField(stream, 10) || !SkipField(stream, 6)) { break; }
                stream.Seek(stream.Position + 13, SeekOrigin.Begin);
                foundAnnotationFlag++;
            }
        }
        return annotationList;
        }
    }

    /// <summary>
    /// Same scheme with another layout: 97 bytes after the marker; after each entry, a flag byte
    /// picks between two field shapes, followed by 8 bytes, three fields with 6-byte headers and 9
    /// more bytes.
    /// </summary>
    internal static List<KeyValueEntry> ReadKeyValuePairsAlt(String filePath)
    {
        byte[] mediaList = new byte[9] { 0x73, 0x63, 0x72, 0x69, 0x70, 0x43, 0x6F, 0x64, 0x65 };//scripCode
        using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
        List<KeyValueEntry> annotationList = new List<KeyValueEntry>();
        int foundAnnotationFlag = 0;
        if (FindMarker(stream, mediaList))
        {
            stream.Seek(stream.Position + 97, SeekOrigin.Begin);
            while (true)
            {
                string name1;
                string name2;
                if (!ReadEntry(stream, foundAnnotationFlag == 0, out name1, out name2)) { break; }
                annotationList.Add(new KeyValueEntry(name1, name2));
                int value = stream.ReadByte(); if (value < 0) { break; }
                // A flag of 6 means fields with 5- and 6-byte headers follow; any other flag means
                // 4 bytes to skip and then one field with a 6-byte header.
                if (value == 6)
                {
                    if (!SkipField(stream, 5) || !SkipField(stream, 6)) { break; }
                }
                else
                {
                    stream.Seek(stream.Position + 4, SeekOrigin.Begin);
                    if (!SkipField(stream, 6)) { break; }
                }
                stream.Seek(stream.Position + 8, SeekOrigin.Begin);
                if (!SkipField(stream, 6) || !SkipField(stream, 6) || !SkipField(stream, 6)) { break; }
                stream.Seek(stream.Position + 9, SeekOrigin.Begin);
                foundAnnotationFlag++;
            }
        }
        return annotationList;
        }
    }

    /// <summary>
    /// Simplest layout: 29 bytes after the marker, then each entry is followed by one field with a
    /// 6-byte header and 9 more bytes.
    /// </summary>
    internal static List<KeyValueEntry> ReadKeyValueRecords(String filePath)
    {
        byte[] mediaList = new byte[9] { 0x73, 0x63, 0x72, 0x69, 0x70, 0x43, 0x6F, 0x64, 0x65 };//scripCode
        using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
        List<KeyValueEntry> annotationList = new List<KeyValueEntry>();
        int foundAnnotationFlag = 0;
        if (FindMarker(stream, mediaList))
        {
            stream.Seek(stream.Position + 29, SeekOrigin.Begin);
            while (true)
            {
                string name1;
                string name2;
                if (!ReadEntry(stream, foundAnnotationFlag == 0, out name1, out name2)) { break; }
                annotationList.Add(new KeyValueEntry(name1, name2));
                if (!SkipField(stream, 6)) { break; }
                stream.Seek(stream.Position + 9, SeekOrigin.Begin);
                foundAnnotationFlag++;
            }
        }
        return annotationList;
        }
    }

    /// <summary>
    /// Copies the bytes from the start of the opening marker through the end of the closing marker
    /// into a new temp file and returns its path. Returns null when the opening marker is absent or
    /// the read comes up short. The caller must delete the returned file.
    /// </summary>
    internal static String ExtractEmbeddedToTempFile(String filePath)
    {
        String file = null;

        byte[] component = new byte[16] { 0x3C, 0x64, 0x69, 0x66, 0x66, 0x67, 0x72, 0x3A, 0x64, 0x69, 0x66, 0x66, 0x67, 0x72, 0x61, 0x6D };//<diffgr:diffgram
        byte[] component1 = new byte[18] { 0x3C, 0x2F, 0x64, 0x69, 0x66, 0x66, 0x67, 0x72, 0x3A, 0x64, 0x69, 0x66, 0x66, 0x67, 0x72, 0x61, 0x6D, 0x3E }; //</diffgr:diffgram>

        FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        if (FindMarker(stream, component))
        {
            // FindMarker leaves the position just past the 16-byte opening marker, so stepping
            // back 16 puts the copy start on its first byte.
            long startMarker = stream.Position - 16;
            // If the closing marker is absent, the stream is left at its end and the copy runs to
            // the end of the file.
            FindMarker(stream, component1);
            long endMarker = stream.Position;
            // The cast to int limits the copied section to int.MaxValue bytes.
            int enumLength = (int)(endMarker - startMarker);
            Byte[] byteArray = new Byte[enumLength];
            stream.Seek(startMarker, SeekOrigin.Begin);
            int fileEnumLength = stream.Read(byteArray, 0, enumLength);
            if (fileEnumLength == enumLength)
            {
                stream.Close();
                file = Path.GetTempFileName();
                // The temp file is new and empty, so OpenOrCreate writes the section from offset
                // zero.
                stream = new FileStream(file, FileMode.OpenOrCreate);
                stream.Write(byteArray, 0, enumLength);
                stream.Close();
            }
        }
        return file;
    }

    /// <summary>
    /// Advances the stream past the marker; false when the stream ends first.
    /// </summary>
    private static bool FindMarker(Stream stream, byte[] marker)
    {
        // Counts how many marker bytes have matched in a row; a mismatch resets the count to zero,
        // and matching resumes with the next byte.
        int position = 0;
        while (position < marker.Length)
        {
            int value = stream.ReadByte();
            if (value < 0) { return false; }
            if (marker[position] == value)
            {
                position++;
            }
            else
            {
                position = 0;
            }
        }
        return true;
    }

    /// <summary>
    /// Reads a field header and returns its last byte, the field length; -1 when the stream ends.
    /// </summary>
    private static int ReadFieldLength(Stream stream, int headerLength)
    {
        // Only the last header byte is returned, so field lengths range from 0 to 255; the earlier
        // header bytes are read and dropped.
        int value = -1;
        for (int i = 0; i < headerLength; i++)
        {
            value = stream.ReadByte();
            if (value < 0) { return -1; }
        }
        return value;
    }

    /// <summary>
    /// Each byte is widened to one char, so byte values map one to one onto U+0000 to U+00FF;
    /// returns null if the stream ends first.
    /// </summary>
    private static string ReadText(Stream stream, int length)
    {
        char[] characterArray = new char[length];
        for (int position = 0; position < length; position++)
        {
            int annotationCharactersFlag = stream.ReadByte();
            if (annotationCharactersFlag < 0) { return null; }
            characterArray[position] = (char)annotationCharactersFlag;
        }
        return new string(characterArray);
    }

    /// <summary>
    /// Reads a field header, then discards as many bytes as its length byte gives; returns false if
    /// the stream ends in either part.
    /// </summary>
    private static bool SkipField(Stream stream, int headerLength)
    {
        int name = ReadFieldLength(stream, headerLength);
        if (name < 0) { return false; }
        for (int i = 0; i < name; i++)
        {
            if (stream.ReadByte() < 0) { return false; }
        }
        return true;
    }

    /// <summary>
    /// An entry is two lead bytes, a 4-byte header ending in the key length, the key, a 6-byte
    /// header ending in the value length, and the value. For example, lead bytes 06 00, a header
    /// ending in 03, three key bytes, a header ending in 02 and two value bytes give a 3-char key
    /// and a 2-char value.
    /// </summary>
    private static bool ReadEntry(Stream stream, bool firstEntry, out string name1, out string name2)
    {
        name1 = null;
        name2 = null;
        int value = stream.ReadByte(); if (value < 0) { return false; }
        // For the first entry the check fails only when neither lead byte is 6.
        int value1 = stream.ReadByte(); if (value1 < 0 || (firstEntry && value != 6 && value1 != 6)) { return false; }
        int name = ReadFieldLength(stream, 4);
        if (name < 0) { return false; }
        name1 = ReadText(stream, name);
        if (name1 == null) { return false; }
        name = ReadFieldLength(stream, 6);
        if (name < 0) { return false; }
        name2 = ReadText(stream, name);
        return name2 != null;
    }

    #endregion

    /// <summary>
    /// Returns null when no prefix matches, the lookup table is missing, no key matches the trimmed
    /// name or parsing throws; it returns an empty list when the XML has no matching elements.
    /// </summary>
    internal static List<SecurityRecord> LoadRecordsForFile(String infoDir, string backfillXmlFile)
    {
        #region LOG
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158657242));
        #endregion
        string backFileName = Path.GetFileName(backfillXmlFile).ToUpper();
        string type = null;
        string annotationValue = null;
        string databaseFilePath = null;
        string trimfileName = null;
        int pos = 0;
        List<SecurityRecord> records = null;
        List<KeyValueEntry> annotationList = null;
        #region START
        // The lookup key drops the first two characters and everything from the first dot:
        // abXYZ.xml becomes ABXYZ.XML and then XYZ. A name shorter than two characters makes
        // Substring throw.
        trimfileName = backFileName.Substring(2);
        pos = trimfileName.IndexOf('.');
        // A dot at index 0 stays in place, because only pos > 0 trims.
        if (pos > 0)
        {
            trimfileName = trimfileName.Substring(0, pos);
        }
        // Prefixes are tried in order and the first match wins; each branch sets the type string,
        // the table file under infoDir and the reader. The second and third branches both use
        // ReadKeyValueRecords, and the last three set the same type string.
        if (backFileName.StartsWith(StringResources.DecodeString(-1158658732)))
        {
            type = StringResources.DecodeString(-1158658704);
            databaseFilePath = StringResources.DecodeString(-1158657074);
            databaseFilePath = Path.Combine(infoDir, databaseFilePath);
            // A missing table only logs; annotationList stays null, so the method returns null.
            if (!File.Exists(databaseFilePath))
            {
                #region LOG
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158657028));
                #endregion
            }
            else
            {
                annotationList = ReadKeyValuePairs(databaseFilePath);
            }
        }
        else if (backFileName.StartsWith(StringResources.DecodeString(-1158658881)))
        {
            type = StringResources.DecodeString(-1158658742);
            databaseFilePath = StringResources.DecodeString(-1158657121);
            databaseFilePath = Path.Combine(infoDir, databaseFilePath);
            if (!File.Exists(databaseFilePath))
            {
                #region LOG
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158657139));
                #endregion
            }
            else
            {
                annotationList = ReadKeyValueRecords(databaseFilePath);
            }
        }
        else if (backFileName.StartsWith(StringResources.DecodeString(-1158658906)))
        {
            type = StringResources.DecodeString(-1158654710);
            databaseFilePath = StringResources.DecodeString(-1158657112);
            databaseFilePath = Path.Combine(infoDir, databaseFilePath);
            if (!File.Exists(databaseFilePath))
            {
                #region LOG
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656930));
                #endregion
            }
            else
            {
                annotationList = ReadKeyValueRecords(databaseFilePath);
            }
        }
        else if (backFileName.StartsWith(StringResources.DecodeString(-1158658749)))
        {
            type = StringResources.DecodeString(-1158654710);
            databaseFilePath = StringResources.DecodeString(-1158656903);
            databaseFilePath = Path.Combine(infoDir, databaseFilePath);
            if (!File.Exists(databaseFilePath))
            {
                #region LOG
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656913));
                #endregion
            }
            else
            {
                annotationList = ReadKeyValuePairs(databaseFilePath);
            }
        }
        else if (backFileName.StartsWith(StringResources.DecodeString(-1158658899)))
        {
            type = StringResources.DecodeString(-1158654710);
            databaseFilePath = StringResources.DecodeString(-1158657014);
            databaseFilePath = Path.Combine(infoDir, databaseFilePath);
            if (!File.Exists(databaseFilePath))
            {
                #region LOG
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656968));
                #endregion
            }
            else
            {
                annotationList = ReadKeyValuePairsAlt(databaseFilePath);
            }
        }
        else
        {
            #region LOG
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656805));
            #endregion
        }
        #endregion
        if (annotationList != null)
        {
            // Keys are compared ignoring case, and the first matching entry supplies the value.
            foreach (KeyValueEntry annotation in annotationList)
            {
                if (string.Compare(trimfileName, annotation.Key, true) == 0)
                {
                    annotationValue = annotation.Value;
                    break;
                }
            }
            if (annotationValue == null)
            {
                #region LOG
                Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158656785));
                #endregion
            }
            else
            {
                // The raw table value goes through SymbolLookup.MapToDisplay before it reaches
                // ParseRecords.
                annotationValue = SymbolLookup.MapToDisplay(annotationValue);
                // This call sits outside the try, so an I/O error while extracting reaches the
                // caller. A null path makes ParseRecords log and return null, because File.Exists
                // is false for null.
                String tempFilePath = ExtractEmbeddedToTempFile(backfillXmlFile);
                try
                {
                    records = ParseRecords(tempFilePath, annotationValue, type);
                }
                catch (Exception e)
                {
                    #region LOG
                    // Any failure in ParseRecords, including malformed XML rejected by
                    // document.Load, is logged here, and records stays null.
                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158656882), e);
                    #endregion
                }
                finally
                {
                    if (tempFilePath != null)
                    {
                        // The temp file is deleted whether parsing succeeded or not.
                        File.Delete(tempFilePath);
                    }
                }
            }
        }
        #region END
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158656864));
        #endregion
        return records;
    }

    /// <summary>
    /// Loads the extracted XML and makes one SecurityRecord per element with the decoded tag name,
    /// starting each with the two given strings as Name and Symbol. Child elements are matched by
    /// name ignoring case. Unknown children are ignored, and a missing child leaves its setter
    /// uncalled.
    /// </summary>
    private static List<SecurityRecord> ParseRecords(String filePath, String type, String annotation)
    {
        #region START
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158656689));
        #endregion
        List<SecurityRecord> records = null;

        #region CHECK IF BACK FILE EXISTS
        if (!File.Exists(filePath))
        {
            #region LOG
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656741), filePath);
            #endregion
        }
        #endregion
        else
        {
            #region LOAD BACKFILL XML
            records = new List<SecurityRecord>();
            XmlDocument document = new XmlDocument();
            // A null XmlResolver keeps Load from fetching external DTDs or entities.
            document.XmlResolver = null;
            document.Load(filePath);
            XmlNodeList crossOverList = document.GetElementsByTagName(StringResources.DecodeString(-1158656714));
            #endregion
            if (crossOverList == null || crossOverList.Count == 0)
            {
                #region LOG
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656729));
                #endregion
            }
            else
            {
                foreach (XmlNode option in crossOverList)
                {
                    #region JOIN FIELDS
                    SecurityRecord bp = new SecurityRecord();
                    bp.Name(type);
                    bp.Symbol(annotation);
                    // The try wraps one element, so a bad value drops only that record and the
                    // remaining elements are still processed.
                    try
                    {
                        foreach (XmlNode child in option.ChildNodes)
                        {
                            if (string.Compare(child.Name, StringResources.DecodeString(-1158656563), true) == 0)
                            {
                                string value = child.InnerText;
                                // Read as four year digits, two month digits and the rest as day:
                                // 12340506 gives 1234, 5 and 6, stored through Volume, Decimals
                                // and Session. No range check is made, and the unchecked casts
                                // keep only the low bits.
                                string year = value.Substring(0, 4);
                                string month = value.Substring(4, 2);
                                string day = value.Substring(6);
                                int iyear = int.Parse(year);
                                int imonth = int.Parse(month);
                                int iday = int.Parse(day);
                                bp.Volume((ushort)iyear);
                                bp.Decimals((byte)imonth);
                                bp.Session((byte)iday);
                            }
                            else if (string.Compare(child.Name, StringResources.DecodeString(-1158656514), true) == 0)
                            {
                                // Split on colons: 9:30:15 gives 9, 30 and 15 for Flags, Category
                                // and Exchange. Fewer than three parts throws, and the record is
                                // dropped.
                                string[] token = child.InnerText.Split(':');
                                int hh = int.Parse(token[0]);
                                int mm = int.Parse(token[1]);
                                int ss = int.Parse(token[2]);
                                bp.Flags((byte)hh);
                                bp.Category((byte)mm);
                                bp.Exchange((byte)ss);
                                bp.Sector((ushort)0);
                                bp.Lot((ushort)0);
                            }
                            else if (string.Compare(child.Name, StringResources.DecodeString(-1158656533), true) == 0)
                            {
                                // float.Parse uses the invariant culture, so the dot is the
                                // decimal separator on every machine.
                                float iStartSS = float.Parse(child.InnerText, CultureInfo.InvariantCulture);
                                bp.Open(iStartSS);
                            }
                            else if (string.Compare(child.Name, StringResources.DecodeString(-1158656623), true) == 0)
                            {
                                float lat = float.Parse(child.InnerText, CultureInfo.InvariantCulture);
                                bp.Bid(lat);
                            }
                            else if (string.Compare(child.Name, StringResources.DecodeString(-1158656610), true) == 0)
                            {
                                float lon = float.Parse(child.InnerText, CultureInfo.InvariantCulture);
                                bp.Ask(lon);
                            }
                            else if (string.Compare(child.Name, StringResources.DecodeString(-1158656629), true) == 0)
                            {
                                float alt = float.Parse(child.InnerText, CultureInfo.InvariantCulture);
                                bp.High(alt);
                            }
                            else if (string.Compare(child.Name, StringResources.DecodeString(-1158656591), true) == 0)
                            {
                                float heading = float.Parse(child.InnerText, CultureInfo.InvariantCulture);
                                bp.Low(heading);
                            }
                        }
                        // Reached only when every child parsed, so a failed element never adds a
                        // partly filled record.
                        records.Add(bp);
                    }
                    catch (Exception e)
                    {
                        #region LOG
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158656579), e);
                        #endregion
                    }
                    #endregion
                }
            }
        }
        #region END
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158656421));
        #endregion
        // Null only when the file was missing; otherwise a list, possibly empty.
        return records;
    }
}
