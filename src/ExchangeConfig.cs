/*
 * Loads two XML configuration documents and caches their contents in static fields for the life of
 * the process: one holds per-data-source file locations and access keys, the other per-exchange
 * settings. Each document's text is fetched once through FileDownloader and kept as a string. The
 * exchange document is also mirrored to a file in the application folder and read from there when
 * the download comes back empty. InitializeExchanges and AddExchangeDetails fill their
 * dictionaries lazily under a lock on the type, and every lookup calls them first, so callers need
 * no explicit setup order. The key and flag readers prefer the downloaded value, store it back,
 * and fall back to the stored copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MelroRa.Utils;

internal sealed class ExchangeConfig : XmlConfigStore2
{
    /// <summary>
    /// Cached text of the main configuration document. It stays null or empty until a download
    /// returns content, so an empty download is retried on the next call.
    /// </summary>
    private static string s__XmlContent;

    /// <summary>
    /// Address passed to FileDownloader for the main document. It is built once by
    /// MessageBuilder.BuildNoticeTag the first time it is needed.
    /// </summary>
    private static string s__ConfigSource;

    /// <summary>
    /// Cached text of the exchange configuration document. It comes either from a download or from
    /// the local copy in the application folder.
    /// </summary>
    private static string s__ExchangesConfigXmlContent;

    /// <summary>
    /// Address passed to FileDownloader for the exchange document. It is built once by
    /// MessageBuilder.BuildWarningTag.
    /// </summary>
    private static string s__ExchangesConfigSource;

    /// <summary>
    /// Location per data source, filled by InitializeExchanges. A null field means not yet
    /// initialized, and a value stored in it may itself be null.
    /// </summary>
    private static Dictionary<DataSource, FileLocation> s__Locations;

    /// <summary>
    /// Exchange entries keyed by the upper-cased element name, filled by AddExchangeDetails. A null
    /// field means not yet loaded.
    /// </summary>
    private static Dictionary<string, Calendar> s__ExchangesDetails;

    public ExchangeConfig()
    {
    }

    static ExchangeConfig()
    {
    }

    /// <summary>
    /// Returns a parsed copy of the main document, downloading its text only while no non-empty
    /// text is cached. A fresh XmlDocument is built on every call, so callers may not share or
    /// modify a cached DOM.
    /// </summary>
    private static XmlDocument GetConfigDocument()
    {
        if (string.IsNullOrEmpty(s__XmlContent))
        {
            if (string.IsNullOrEmpty(s__ConfigSource))
                s__ConfigSource = MessageBuilder.BuildNoticeTag();
            s__XmlContent = FileDownloader.DownloadText(s__ConfigSource);
        }
        // Setting XmlResolver to null stops the parser from fetching external resources that the
        // downloaded text refers to, such as a DTD.
        XmlDocument xmlInfo = new XmlDocument();
        xmlInfo.XmlResolver = null;
        // When nothing was downloaded, the empty document is returned without a root element.
        // GetElementsByTagName on it yields an empty list, so callers fall through to their
        // stored-value paths instead of failing.
        if (!string.IsNullOrEmpty(s__XmlContent))
            xmlInfo.LoadXml(s__XmlContent);
        return xmlInfo;
    }

    /// <summary>
    /// Returns a parsed copy of the exchange document. It is only called from AddExchangeDetails,
    /// inside that method's lock.
    /// </summary>
    private static XmlDocument GetExchangesConfigDocument()
    {
        string _ConfigFilePath;
        if (string.IsNullOrEmpty(s__ExchangesConfigXmlContent))
        {
            // The local copy's path is the application folder combined with a fixed file name. It
            // is computed even when only the download is used, because a successful download is
            // written back to the same path.
            _ConfigFilePath = PathProvider.GetAppFolderPath();
            _ConfigFilePath = System.IO.Path.Combine(_ConfigFilePath, StringResources.DecodeString(-1158655325));
            if (string.IsNullOrEmpty(s__ExchangesConfigSource))
                s__ExchangesConfigSource = MessageBuilder.BuildWarningTag();
            s__ExchangesConfigXmlContent = FileDownloader.DownloadText(s__ExchangesConfigSource);
            // An empty download falls back to the last copy saved on disk; File.ReadAllText throws
            // if that file does not exist yet. A non-empty download overwrites the file, so the
            // next offline start sees the newest content.
            if (string.IsNullOrEmpty(s__ExchangesConfigXmlContent))
                s__ExchangesConfigXmlContent = System.IO.File.ReadAllText(_ConfigFilePath);
            else
                System.IO.File.WriteAllText(_ConfigFilePath, s__ExchangesConfigXmlContent);
        }
        // As in GetConfigDocument, external resolution is turned off, and empty text leaves the
        // document without a root.
        XmlDocument xmlInfo = new XmlDocument();
        xmlInfo.XmlResolver = null;
        if (!string.IsNullOrEmpty(s__ExchangesConfigXmlContent))
            xmlInfo.LoadXml(s__ExchangesConfigXmlContent);
        return xmlInfo;
    }

    /// <summary>
    /// Fills s__Locations once per process from the main document, choosing which elements to read
    /// by product type. For each element found, the first match is turned into a FileLocation. If
    /// that fails, a location previously stored under the same element name is parsed instead; if
    /// it succeeds, its formatted fields are stored for later fallback.
    /// </summary>
    public static void InitializeExchanges()
    {
        // Locking on the type serializes initialization with AddExchangeDetails, which uses the
        // same lock object.
        lock (typeof(ExchangeConfig))
        {
            FileLocation _Location = null;
            // The null test inside the lock makes a second caller return at once after the first
            // has filled the dictionary.
            if (s__Locations != null)
                return;
            // The dictionary is assigned before it is filled. An exception while loading therefore
            // leaves it non-null, and later calls return early without retrying.
            s__Locations = new Dictionary<DataSource, FileLocation>();
            XmlDocument _XmlInfo = GetConfigDocument();
            XmlNodeList _XmlInfo_Nodes = null;
            // Three mutually exclusive branches follow. Products that are neither futures nor
            // index read seven elements. Futures products read only the element mapped to
            // DataSource.Combo. The final else runs only when the product is index but not
            // futures, and reads the element mapped to DataSource.ComboType2.
            if (!LicenseManager.IsFuturesProduct() && !LicenseManager.IsIndexProduct())
            {
                // Only the first element with this tag is used, and a missing element adds no
                // entry for its data source. The same pattern repeats for each tag below.
                _XmlInfo_Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158655141));
                if (_XmlInfo_Nodes != null && _XmlInfo_Nodes.Count > 0)
                {
                    // A null result here means the downloaded node could not be read as a
                    // location, and the persisted copy is tried instead.
                    _Location = FileLocation.FromXmlNode(_XmlInfo_Nodes[0]);
                    if (_Location == null)
                    {
                        // The persisted copy lives under one fixed section, keyed by the element
                        // tag and a single attribute name. Only the first returned value is
                        // parsed.
                        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655141), new string[] { StringResources.DecodeString(-1158655157) });
                        if (_Values != null && _Values.Length > 0)
                            _Location = FileLocation.Parse(_Values[0]);
                    }
                    else
                    {
                        // The location is flattened into one string from its file name, line,
                        // zero-based line and column, using a decoded format string. That string
                        // is written back so the fallback path above can parse it on a later run.
                        string _S = string.Format(StringResources.DecodeString(-1158655109), _Location.FileName(), _Location.Line(), _Location.ZeroBasedLine(), _Location.Column());
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655141), new string[] { StringResources.DecodeString(-1158655157) }, new string[] { _S });
                    }
                    // The entry is added even when both the node and the stored fallback gave no
                    // location, so GetSettings can return null for a source that has an element.
                    // Each branch adds every data source at most once, so Add never meets a
                    // duplicate key.
                    s__Locations.Add(DataSource.MCXDirect, _Location);
                }
                // Same read, fallback and store-back pattern, for the element mapped to
                // DataSource.FnODirect.
                _XmlInfo_Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158655123));
                if (_XmlInfo_Nodes != null && _XmlInfo_Nodes.Count > 0)
                {
                    _Location = FileLocation.FromXmlNode(_XmlInfo_Nodes[0]);
                    if (_Location == null)
                    {
                        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655123), new string[] { StringResources.DecodeString(-1158655157) });
                        if (_Values != null && _Values.Length > 0)
                            _Location = FileLocation.Parse(_Values[0]);
                    }
                    else
                    {
                        string _S = string.Format(StringResources.DecodeString(-1158655109), _Location.FileName(), _Location.Line(), _Location.ZeroBasedLine(), _Location.Column());
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655123), new string[] { StringResources.DecodeString(-1158655157) }, new string[] { _S });
                    }
                    s__Locations.Add(DataSource.FnODirect, _Location);
                }
                // Same pattern for the element mapped to DataSource.NCDEXDirect.
                _XmlInfo_Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158650295));
                if (_XmlInfo_Nodes != null && _XmlInfo_Nodes.Count > 0)
                {
                    _Location = FileLocation.FromXmlNode(_XmlInfo_Nodes[0]);
                    if (_Location == null)
                    {
                        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158650295), new string[] { StringResources.DecodeString(-1158655157) });
                        if (_Values != null && _Values.Length > 0)
                            _Location = FileLocation.Parse(_Values[0]);
                    }
                    else
                    {
                        string _S = string.Format(StringResources.DecodeString(-1158655109), _Location.FileName(), _Location.Line(), _Location.ZeroBasedLine(), _Location.Column());
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158650295), new string[] { StringResources.DecodeString(-1158655157) }, new string[] { _S });
                    }
                    s__Locations.Add(DataSource.NCDEXDirect, _Location);
                }
                // Same pattern for the element mapped to DataSource.CurrencyDer.
                _XmlInfo_Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158655203));
                if (_XmlInfo_Nodes != null && _XmlInfo_Nodes.Count > 0)
                {
                    _Location = FileLocation.FromXmlNode(_XmlInfo_Nodes[0]);
                    if (_Location == null)
                    {
                        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655203), new string[] { StringResources.DecodeString(-1158655157) });
                        if (_Values != null && _Values.Length > 0)
                            _Location = FileLocation.Parse(_Values[0]);
                    }
                    else
                    {
                        string _S = string.Format(StringResources.DecodeString(-1158655109), _Location.FileName(), _Location.Line(), _Location.ZeroBasedLine(), _Location.Column());
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655203), new string[] { StringResources.DecodeString(-1158655157) }, new string[] { _S });
                    }
                    s__Locations.Add(DataSource.CurrencyDer, _Location);
                }
                // Same pattern for the element mapped to DataSource.Equity.
                _XmlInfo_Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158645514));
                if (_XmlInfo_Nodes != null && _XmlInfo_Nodes.Count > 0)
                {
                    _Location = FileLocation.FromXmlNode(_XmlInfo_Nodes[0]);
                    if (_Location == null)
                    {
                        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158645514), new string[] { StringResources.DecodeString(-1158655157) });
                        if (_Values != null && _Values.Length > 0)
                            _Location = FileLocation.Parse(_Values[0]);
                    }
                    else
                    {
                        string _S = string.Format(StringResources.DecodeString(-1158655109), _Location.FileName(), _Location.Line(), _Location.ZeroBasedLine(), _Location.Column());
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158645514), new string[] { StringResources.DecodeString(-1158655157) }, new string[] { _S });
                    }
                    s__Locations.Add(DataSource.Equity, _Location);
                }
                // Same pattern for the element mapped to DataSource.Forex.
                _XmlInfo_Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158650241));
                if (_XmlInfo_Nodes != null && _XmlInfo_Nodes.Count > 0)
                {
                    _Location = FileLocation.FromXmlNode(_XmlInfo_Nodes[0]);
                    if (_Location == null)
                    {
                        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158650241), new string[] { StringResources.DecodeString(-1158655157) });
                        if (_Values != null && _Values.Length > 0)
                            _Location = FileLocation.Parse(_Values[0]);
                    }
                    else
                    {
                        string _S = string.Format(StringResources.DecodeString(-1158655109), _Location.FileName(), _Location.Line(), _Location.ZeroBasedLine(), _Location.Column());
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158650241), new string[] { StringResources.DecodeString(-1158655157) }, new string[] { _S });
                    }
                    s__Locations.Add(DataSource.Forex, _Location);
                }
                // Same pattern for the element mapped to DataSource.Yahoo. It is the last of the
                // seven elements read for products that are neither futures nor index.
                _XmlInfo_Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158655224));
                if (_XmlInfo_Nodes != null && _XmlInfo_Nodes.Count > 0)
                {
                    _Location = FileLocation.FromXmlNode(_XmlInfo_Nodes[0]);
                    if (_Location == null)
                    {
                        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655224), new string[] { StringResources.DecodeString(-1158655157) });
                        if (_Values != null && _Values.Length > 0)
                            _Location = FileLocation.Parse(_Values[0]);
                    }
                    else
                    {
                        string _S = string.Format(StringResources.DecodeString(-1158655109), _Location.FileName(), _Location.Line(), _Location.ZeroBasedLine(), _Location.Column());
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655224), new string[] { StringResources.DecodeString(-1158655157) }, new string[] { _S });
                    }
                    s__Locations.Add(DataSource.Yahoo, _Location);
                }
            }
            else if (LicenseManager.IsFuturesProduct())
            {
                // Futures products read only this element. Locations for the other data sources
                // are never added, so GetSettings returns null for them.
                _XmlInfo_Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158655177));
                if (_XmlInfo_Nodes != null && _XmlInfo_Nodes.Count > 0)
                {
                    _Location = FileLocation.FromXmlNode(_XmlInfo_Nodes[0]);
                    if (_Location == null)
                    {
                        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655177), new string[] { StringResources.DecodeString(-1158655157) });
                        if (_Values != null && _Values.Length > 0)
                            _Location = FileLocation.Parse(_Values[0]);
                    }
                    else
                    {
                        string _S = string.Format(StringResources.DecodeString(-1158655109), _Location.FileName(), _Location.Line(), _Location.ZeroBasedLine(), _Location.Column());
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655177), new string[] { StringResources.DecodeString(-1158655157) }, new string[] { _S });
                    }
                    s__Locations.Add(DataSource.Combo, _Location);
                }
            }
            else
            {
                // Index products read only this element and store it under DataSource.ComboType2.
                _XmlInfo_Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158655195));
                if (_XmlInfo_Nodes != null && _XmlInfo_Nodes.Count > 0)
                {
                    _Location = FileLocation.FromXmlNode(_XmlInfo_Nodes[0]);
                    if (_Location == null)
                    {
                        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655195), new string[] { StringResources.DecodeString(-1158655157) });
                        if (_Values != null && _Values.Length > 0)
                            _Location = FileLocation.Parse(_Values[0]);
                    }
                    else
                    {
                        string _S = string.Format(StringResources.DecodeString(-1158655109), _Location.FileName(), _Location.Line(), _Location.ZeroBasedLine(), _Location.Column());
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655195), new string[] { StringResources.DecodeString(-1158655157) }, new string[] { _S });
                    }
                    s__Locations.Add(DataSource.ComboType2, _Location);
                }
            }
        }
    }

    /// <summary>
    /// Maps a provider to the data source with the same name and returns its location. A provider
    /// value not listed in the switch keeps the initial DataSource.Combo, so it silently gets the
    /// Combo location.
    /// </summary>
    public static FileLocation GetSettings(DataProvider pDataProvider)
    {
        DataSource _DataSource = DataSource.Combo;
        switch (pDataProvider)
        {
            case DataProvider.Combo:
                _DataSource = DataSource.Combo;
                break;
            case DataProvider.ComboType2:
                _DataSource = DataSource.ComboType2;
                break;
            case DataProvider.CurrencyDer:
                _DataSource = DataSource.CurrencyDer;
                break;
            case DataProvider.Equity:
                _DataSource = DataSource.Equity;
                break;
            case DataProvider.FnODirect:
                _DataSource = DataSource.FnODirect;
                break;
            case DataProvider.Forex:
                _DataSource = DataSource.Forex;
                break;
            case DataProvider.MCXDirect:
                _DataSource = DataSource.MCXDirect;
                break;
            case DataProvider.NCDEXDirect:
                _DataSource = DataSource.NCDEXDirect;
                break;
            case DataProvider.Yahoo:
                _DataSource = DataSource.Yahoo;
                break;
        }
        return GetSettings(_DataSource);
    }

    /// <summary>
    /// Returns the location for a data source, or null when none was stored for it. A null is
    /// returned both for sources skipped by the current product branch and for entries whose
    /// location could not be read.
    /// </summary>
    public static FileLocation GetSettings(DataSource pDataSource)
    {
        FileLocation _Location = null;
        // This call makes lookups order-independent: the first lookup triggers loading, and later
        // ones return from InitializeExchanges at once.
        InitializeExchanges();
        if (s__Locations.ContainsKey(pDataSource))
            _Location = s__Locations[pDataSource];
        return _Location;
    }

    /// <summary>
    /// Returns the key attribute of the element that InitializeExchanges maps to
    /// DataSource.MCXDirect. The downloaded value is used when validation is not skipped and the
    /// attribute exists. It is stored under the fixed section before being returned, so the stored
    /// copy always matches the latest download.
    /// </summary>
    public static string ReadPrimaryKey()
    {
        if (!LicenseManager.SkipValidation)
        {
            XmlDocument _XmlInfo = GetConfigDocument();
            // GetConfigDocument never returns null, so this test always passes. A missing element
            // or attribute is what drops control to the stored-value path.
            if (_XmlInfo != null)
            {
                XmlNodeList _Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158655141));
                if (_Nodes != null && _Nodes.Count != 0)
                {
                    XmlNode _Node = _Nodes[0];
                    XmlAttribute _Attribute = _Node.Attributes[StringResources.DecodeString(-1158648747)];
                    if (_Attribute != null)
                    {
                        string _Value = _Attribute.Value;
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655141), new string[] { StringResources.DecodeString(-1158648747) }, new string[] { _Value });
                        return _Value;
                    }
                }
            }
        }
        // Fallback: the last stored key for this element. When nothing is stored, a fixed decoded
        // default is returned rather than null.
        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655141), new string[] { StringResources.DecodeString(-1158648747) });
        if (_Values == null || _Values.Length == 0)
            return StringResources.DecodeString(-1158655010);
        else
            return _Values[0];
    }

    /// <summary>
    /// Same download, store-back and fallback sequence as ReadPrimaryKey. It reads the key
    /// attribute of the element that InitializeExchanges maps to DataSource.FnODirect.
    /// </summary>
    public static string ReadSecondaryKey()
    {
        if (!LicenseManager.SkipValidation)
        {
            XmlDocument _XmlInfo = GetConfigDocument();
            if (_XmlInfo != null)
            {
                XmlNodeList _Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158655123));
                if (_Nodes != null && _Nodes.Count != 0)
                {
                    XmlNode _Node = _Nodes[0];
                    XmlAttribute _Attribute = _Node.Attributes[StringResources.DecodeString(-1158648747)];
                    if (_Attribute != null)
                    {
                        string _Value = _Attribute.Value;
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655123), new string[] { StringResources.DecodeString(-1158648747) }, new string[] { _Value });
                        return _Value;
                    }
                }
            }
        }
        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655123), new string[] { StringResources.DecodeString(-1158648747) });
        if (_Values == null || _Values.Length == 0)
            return StringResources.DecodeString(-1158655010);
        else
            return _Values[0];
    }

    /// <summary>
    /// Same sequence, on the element that InitializeExchanges maps to DataSource.NCDEXDirect. It
    /// also logs the returned key at information level on both the downloaded and the stored path,
    /// but not when the default is returned.
    /// </summary>
    public static string ReadMcxKey()
    {
        if (!LicenseManager.SkipValidation)
        {
            XmlDocument _XmlInfo = GetConfigDocument();
            if (_XmlInfo != null)
            {
                XmlNodeList _Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158650295));
                if (_Nodes != null && _Nodes.Count != 0)
                {
                    XmlNode _Node = _Nodes[0];
                    XmlAttribute _Attribute = _Node.Attributes[StringResources.DecodeString(-1158648747)];
                    if (_Attribute != null)
                    {
                        string _Value = _Attribute.Value;
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158650295), new string[] { StringResources.DecodeString(-1158648747) }, new string[] { _Value });
                        Diagnostics.Log(TraceCategory.Information, StringResources.DecodeString(-1158654984), new object[] { _Value });
                        return _Value;
                    }
                }
            }
        }
        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158650295), new string[] { StringResources.DecodeString(-1158648747) });
        if (_Values == null || _Values.Length == 0)
            return StringResources.DecodeString(-1158655010);
        Diagnostics.Log(TraceCategory.Information, StringResources.DecodeString(-1158654984), new object[] { _Values[0] });
        return _Values[0];
    }

    /// <summary>
    /// Same sequence with logging, on the element that InitializeExchanges maps to
    /// DataSource.CurrencyDer.
    /// </summary>
    public static string ReadNcdexKey()
    {
        if (!LicenseManager.SkipValidation)
        {
            XmlDocument _XmlInfo = GetConfigDocument();
            if (_XmlInfo != null)
            {
                XmlNodeList _Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158655203));
                if (_Nodes != null && _Nodes.Count != 0)
                {
                    XmlNode _Node = _Nodes[0];
                    XmlAttribute _Attribute = _Node.Attributes[StringResources.DecodeString(-1158648747)];
                    if (_Attribute != null)
                    {
                        string _Value = _Attribute.Value;
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655203), new string[] { StringResources.DecodeString(-1158648747) }, new string[] { _Value });
                        Diagnostics.Log(TraceCategory.Information, StringResources.DecodeString(-1158655081), new object[] { _Value });
                        return _Value;
                    }
                }
            }
        }
        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655203), new string[] { StringResources.DecodeString(-1158648747) });
        if (_Values == null || _Values.Length == 0)
            return StringResources.DecodeString(-1158655010);
        Diagnostics.Log(TraceCategory.Information, StringResources.DecodeString(-1158655081), new object[] { _Values[0] });
        return _Values[0];
    }

    /// <summary>
    /// Same sequence with logging, on the element that InitializeExchanges maps to
    /// DataSource.Equity.
    /// </summary>
    public static string ReadCurrencyKey()
    {
        if (!LicenseManager.SkipValidation)
        {
            XmlDocument _XmlInfo = GetConfigDocument();
            if (_XmlInfo != null)
            {
                XmlNodeList _Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158645514));
                if (_Nodes != null && _Nodes.Count != 0)
                {
                    XmlNode _Node = _Nodes[0];
                    XmlAttribute _Attribute = _Node.Attributes[StringResources.DecodeString(-1158648747)];
                    if (_Attribute != null)
                    {
                        string _Value = _Attribute.Value;
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158645514), new string[] { StringResources.DecodeString(-1158648747) }, new string[] { _Value });
                        Diagnostics.Log(TraceCategory.Information, StringResources.DecodeString(-1158655091), new object[] { _Value });
                        return _Value;
                    }
                }
            }
        }
        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158645514), new string[] { StringResources.DecodeString(-1158648747) });
        if (_Values == null || _Values.Length == 0)
            return StringResources.DecodeString(-1158655010);
        Diagnostics.Log(TraceCategory.Information, StringResources.DecodeString(-1158655091), new object[] { _Values[0] });
        return _Values[0];
    }

    /// <summary>
    /// Same sequence with logging, on the element that InitializeExchanges maps to
    /// DataSource.Forex.
    /// </summary>
    public static string ReadForexKey()
    {
        if (!LicenseManager.SkipValidation)
        {
            XmlDocument _XmlInfo = GetConfigDocument();
            if (_XmlInfo != null)
            {
                XmlNodeList _Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158650241));
                if (_Nodes != null && _Nodes.Count != 0)
                {
                    XmlNode _Node = _Nodes[0];
                    XmlAttribute _Attribute = _Node.Attributes[StringResources.DecodeString(-1158648747)];
                    if (_Attribute != null)
                    {
                        string _Value = _Attribute.Value;
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158650241), new string[] { StringResources.DecodeString(-1158648747) }, new string[] { _Value });
                        Diagnostics.Log(TraceCategory.Information, StringResources.DecodeString(-1158655061), new object[] { _Value });
                        return _Value;
                    }
                }
            }
        }
        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158650241), new string[] { StringResources.DecodeString(-1158648747) });
        if (_Values == null || _Values.Length == 0)
            return StringResources.DecodeString(-1158655010);
        Diagnostics.Log(TraceCategory.Information, StringResources.DecodeString(-1158655061), new object[] { _Values[0] });
        return _Values[0];
    }

    /// <summary>
    /// Same sequence with logging, on the element that InitializeExchanges maps to
    /// DataSource.Yahoo.
    /// </summary>
    public static string ReadFnoKey()
    {
        if (!LicenseManager.SkipValidation)
        {
            XmlDocument _XmlInfo = GetConfigDocument();
            if (_XmlInfo != null)
            {
                XmlNodeList _Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158655224));
                if (_Nodes != null && _Nodes.Count != 0)
                {
                    XmlNode _Node = _Nodes[0];
                    XmlAttribute _Attribute = _Node.Attributes[StringResources.DecodeString(-1158648747)];
                    if (_Attribute != null)
                    {
                        string _Value = _Attribute.Value;
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655224), new string[] { StringResources.DecodeString(-1158648747) }, new string[] { _Value });
                        Diagnostics.Log(TraceCategory.Information, StringResources.DecodeString(-1158654883), new object[] { _Value });
                        return _Value;
                    }
                }
            }
        }
        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655224), new string[] { StringResources.DecodeString(-1158648747) });
        if (_Values == null || _Values.Length == 0)
            return StringResources.DecodeString(-1158655010);
        Diagnostics.Log(TraceCategory.Information, StringResources.DecodeString(-1158654883), new object[] { _Values[0] });
        return _Values[0];
    }

    /// <summary>
    /// Same sequence with logging, on the element that InitializeExchanges maps to
    /// DataSource.Combo. The downloaded path and the stored path log with different message
    /// strings.
    /// </summary>
    public static string ReadFeedKey()
    {
        if (!LicenseManager.SkipValidation)
        {
            XmlDocument _XmlInfo = GetConfigDocument();
            if (_XmlInfo != null)
            {
                XmlNodeList _Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158655177));
                if (_Nodes != null && _Nodes.Count != 0)
                {
                    XmlNode _Node = _Nodes[0];
                    XmlAttribute _Attribute = _Node.Attributes[StringResources.DecodeString(-1158648747)];
                    if (_Attribute != null)
                    {
                        string _Value = _Attribute.Value;
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655177), new string[] { StringResources.DecodeString(-1158648747) }, new string[] { _Value });
                        Diagnostics.Log(TraceCategory.Information, StringResources.DecodeString(-1158655091), new object[] { _Value });
                        return _Value;
                    }
                }
            }
        }
        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158655177), new string[] { StringResources.DecodeString(-1158648747) });
        if (_Values == null || _Values.Length == 0)
            return StringResources.DecodeString(-1158655010);
        Diagnostics.Log(TraceCategory.Information, StringResources.DecodeString(-1158654857), new object[] { _Values[0] });
        return _Values[0];
    }

    /// <summary>
    /// Each path builder joins a shared decoded prefix, the user id from ConfigStore and a
    /// builder-specific decoded suffix. The result therefore changes whenever the user id changes.
    /// </summary>
    public static string BuildSocketPath()
    {
        return StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId() + StringResources.DecodeString(-1158654960);
    }

    public static string BuildStreamPath()
    {
        return StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId() + StringResources.DecodeString(-1158654931);
    }

    public static string BuildQuotePath()
    {
        return StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId() + StringResources.DecodeString(-1158654737);
    }

    /// <summary>
    /// Uses the same suffix as BuildQuotePath, so both methods return identical strings for the
    /// same user id.
    /// </summary>
    public static string BuildQuoteSnapshotPath()
    {
        return StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId() + StringResources.DecodeString(-1158654737);
    }

    public static string BuildDepthPath()
    {
        return StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId() + StringResources.DecodeString(-1158654806);
    }

    /// <summary>
    /// Reads a boolean attribute from its own element, following the same download, store-back and
    /// fallback order as the key readers. Every failure case yields false.
    /// </summary>
    public static bool ReadBoolFlag()
    {
        bool _Value = false;
        if (!LicenseManager.SkipValidation)
        {
            XmlDocument _XmlInfo = GetConfigDocument();
            if (_XmlInfo != null)
            {
                XmlNodeList _Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158654620));
                if (_Nodes != null && _Nodes.Count != 0)
                {
                    XmlNode _Node = _Nodes[0];
                    XmlAttribute _Attribute = _Node.Attributes[StringResources.DecodeString(-1158654695)];
                    if (_Attribute != null)
                    {
                        // When the text is not a valid boolean, TryParse leaves _Value false. The
                        // normalized "True" or "False" from ToString is what gets stored, not the
                        // raw attribute text.
                        bool.TryParse(_Attribute.Value, out _Value);
                        WriteAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158654620), new string[] { StringResources.DecodeString(-1158654695) }, new string[] { _Value.ToString() });
                        return _Value;
                    }
                }
            }
        }
        string[] _Values = ReadAttributeValues(StringResources.DecodeString(-1158648041), StringResources.DecodeString(-1158654620), new string[] { StringResources.DecodeString(-1158654695) });
        // A missing stored value or a null first entry returns false without parsing.
        if (_Values == null || _Values.Length == 0 || _Values[0] == null)
            return false;
        bool.TryParse(_Values[0], out _Value);
        return _Value;
    }

    /// <summary>
    /// Returns the index set of the named exchange, or null when the name is not a key. Keys are
    /// upper-cased when loaded and the dictionary compares case-sensitively, so "abc" finds nothing
    /// where "ABC" would.
    /// </summary>
    public static IndexSet GetFeed(string pExchangeDetailsName)
    {
        Calendar _ExchangeDetails = AddExchangeDetails(pExchangeDetailsName);
        if (_ExchangeDetails != null)
            return _ExchangeDetails.GetIndexSet();
        return null;
    }

    /// <summary>
    /// Returns the exchange type of the named exchange. An unknown name, or a failed load, yields
    /// ExchangeType.Stock rather than an error.
    /// </summary>
    public static ExchangeType GetExchangeType(string pExchangeDetailsName)
    {
        Calendar _ExchangeDetails = AddExchangeDetails(pExchangeDetailsName);
        ExchangeType _ExchangeType = ExchangeType.Stock;
        if (_ExchangeDetails != null)
            _ExchangeType = _ExchangeDetails.GetExchangeType();
        return _ExchangeType;
    }

    /// <summary>
    /// Returns all loaded exchange names, each upper-cased, in the dictionary's enumeration order.
    /// The list is a fresh copy, so callers may change it.
    /// </summary>
    public static List<string> GetSymbolNames()
    {
        // The lookup result is discarded; the call only forces the exchange document to be loaded
        // before the keys are read.
        AddExchangeDetails(StringResources.DecodeString(-1158654710));
        List<string> _AllExchangeDetailsName = new List<string>();
        // After a load that found no top-level element, the dictionary is non-null but empty, so
        // an empty list is returned.
        if (s__ExchangesDetails != null)
            _AllExchangeDetailsName = s__ExchangesDetails.Keys.ToList<string>();
        return _AllExchangeDetailsName;
    }

    /// <summary>
    /// Loads every exchange entry on the first call, under the shared type lock, then looks up the
    /// requested name. Once loaded, only the lookup runs, and the name must be upper-case to match.
    /// When the top-level element is missing, this call returns null after logging. The dictionary
    /// is left empty but non-null, so later calls skip loading and also return null.
    /// </summary>
    internal static Calendar AddExchangeDetails(string pExchangeDetailsName)
    {
        Calendar _ExchangeDetails = null;
        lock (typeof(ExchangeConfig))
        {
            if (s__ExchangesDetails == null)
            {
                s__ExchangesDetails = new Dictionary<string, Calendar>();
                XmlDocument _XmlInfo = GetExchangesConfigDocument();
                // Only the first element with this tag is read. Each of its child nodes becomes
                // one exchange entry named after the child's element name.
                XmlNodeList _XmlInfo_Nodes = _XmlInfo.GetElementsByTagName(StringResources.DecodeString(-1158654672));
                if (_XmlInfo_Nodes == null || _XmlInfo_Nodes.Count == 0)
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158654679), new object[0]);
                    Diagnostics.LogWhen(false, StringResources.DecodeString(-1158654679));
                    return _ExchangeDetails;
                }
                // Reading .Value on the four attribute lookups below assumes every child node
                // carries all four attributes.
                foreach (XmlNode _Node in _XmlInfo_Nodes[0].ChildNodes)
                {
                    // Names are upper-cased before use as keys. So "abc" and "ABC" collapse to one
                    // entry, and the second is reported as a duplicate.
                    string _Name = _Node.Name.ToUpper();
                    string _TokenIDMin = _Node.Attributes[StringResources.DecodeString(-1158654570)].Value;
                    string _TokenIDMax = _Node.Attributes[StringResources.DecodeString(-1158654592)].Value;
                    string _Decimal = _Node.Attributes[StringResources.DecodeString(-1158654543)].Value;
                    string _XWaterMarkKey = _Node.Attributes[StringResources.DecodeString(-1158650339)].Value;
                    int Attribute_TokenIDMin = 0;
                    int Attribute_TokenIDMax = 0;
                    int Attribute_Decimal = 0;
                    // A value that fails to parse is logged with the exchange name and left at 0
                    // by TryParse. The entry is still created, for example with a minimum, maximum
                    // or decimal count of 0.
                    if (!int.TryParse(_TokenIDMin, out Attribute_TokenIDMin))
                    {
                        Diagnostics.LogWhen(false, StringResources.DecodeString(-1158654551) + _Name);
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158654551) + _Name, new object[0]);
                    }
                    if (!int.TryParse(_TokenIDMax, out Attribute_TokenIDMax))
                    {
                        Diagnostics.LogWhen(false, StringResources.DecodeString(-1158654443) + _Name);
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158654443) + _Name, new object[0]);
                    }
                    if (!int.TryParse(_Decimal, out Attribute_Decimal))
                    {
                        Diagnostics.LogWhen(false, StringResources.DecodeString(-1158654272) + _Name);
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158654272) + _Name, new object[0]);
                    }
                    // The two token ids and the decimal count are packed, in that order, into the
                    // primary, secondary and tertiary slots of the index set. GetFeed returns this
                    // set.
                    IndexSet _TempIndexSet = new IndexSet();
                    _TempIndexSet.PrimaryIndex(Attribute_TokenIDMin);
                    _TempIndexSet.SecondaryIndex(Attribute_TokenIDMax);
                    _TempIndexSet.TertiaryIndex(Attribute_Decimal);
                    ExchangeType _TempExchangeType = ExchangeType.Stock;
                    try
                    {
                        // Enum.Parse accepts member names and also numeric text. Any value it
                        // rejects, including a null, is caught and replaced by ExchangeType.Stock,
                        // with an error logged.
                        _TempExchangeType = (ExchangeType)Enum.Parse(typeof(ExchangeType), _XWaterMarkKey);
                    }
                    catch
                    {
                        _TempExchangeType = ExchangeType.Stock;
                        Diagnostics.LogWhen(false, StringResources.DecodeString(-1158654323) + _Name);
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158654323) + _Name, new object[0]);
                    }
                    // For duplicate names, the first entry wins and later ones are only logged.
                    if (s__ExchangesDetails.ContainsKey(_Name))
                    {
                        Diagnostics.LogWhen(false, StringResources.DecodeString(-1158654090) + _Name);
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158654090) + _Name, new object[0]);
                    }
                    else
                    {
                        s__ExchangesDetails.Add(_Name, new Calendar(_Name, _TempIndexSet, _TempExchangeType, null, null));
                    }
                }
            }
            // The lookup runs inside the lock, so it cannot see a dictionary that another thread
            // is still filling.
            if (s__ExchangesDetails.ContainsKey(pExchangeDetailsName))
                _ExchangeDetails = s__ExchangesDetails[pExchangeDetailsName];
        }
        return _ExchangeDetails;
    }
}
