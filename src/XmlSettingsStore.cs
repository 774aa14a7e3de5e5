/*
 * Keeps the program's settings in one XML file beside its executable, with a one-generation
 * backup. It offers static operations on sections of that file: groups of entries, a current name,
 * a list of server endpoints, plain value lists, and registered named lists with an active one.
 * Most operations take a lock on the type object, load the whole document through LoadDocument,
 * edit it in memory and write it back through SaveDocument, which first copies the old file to the
 * backup path. The paths are worked out once by ResolvePaths and cached in static fields that the
 * other methods depend on. The registered-name and active-name methods instead load and save the
 * settings file directly, with no backup fallback or backup copy.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;
internal class XmlSettingsStore
{
    public XmlSettingsStore()
    {
    }
    /// <summary>
    /// Null until ResolvePaths first runs, and ResolvePaths uses that null as its sign that the
    /// paths are not yet worked out.
    /// </summary>
    private static string settingsPath = null;
    /// <summary>
    /// Set in the same branch as settingsPath, so it is only meaningful once ResolvePaths has run.
    /// </summary>
    private static string backupPath = null;

    /// <summary>
    /// Decoded when the type is initialized. It names the root element of files created here and is
    /// the fallback parent wherever a section is missing. Because it is a writable static,
    /// assigning it changes the root used by later creations and lookups.
    /// </summary>
    internal static string RootElementName = StringResources.DecodeString(-1158652550);

    /// <summary>
    /// Works out both paths on the first call and caches them. Later calls return the cached
    /// settingsPath without touching backupPath. This method takes no lock of its own.
    /// </summary>
    private static string ResolvePaths()
    {
        if (settingsPath != null)
        {
            return settingsPath;
        }
        else
        {
            // CodeBase is given as a URI; its local path is the folder of the program's file.
            string l = System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            settingsPath = System.IO.Path.Combine(l, StringResources.DecodeString(-1158652571));
            backupPath = System.IO.Path.Combine(l, StringResources.DecodeString(-1158652647));
            return settingsPath;
        }
    }

    /// <summary>
    /// Resolves first, so a caller never sees null just because no other method has run yet.
    /// </summary>
    internal static string GetSettingsPath()
    {
        ResolvePaths();
        return settingsPath;
    }

    /// <summary>
    /// Plain name of the defaults shipped beside the program. A settings file made on a first
    /// start takes a copy of the sections under its root.
    /// </summary>
    internal const string DefaultsFileName = "MelroRa.defaults.xml";

    /// <summary>
    /// Creates the settings file when neither it nor its backup exists: a root element named
    /// RootElementName holding a copy of the sections in the shipped defaults, if present.
    /// </summary>
    internal static void EnsureConfigFile()
    {
        // Monitor locks are re-entrant, so the methods here that call each other while holding
        // this same lock do not block themselves.
        lock (typeof(XmlSettingsStore))
        {
            ResolvePaths();
            // An existing backup on its own is enough to skip creation, because LoadDocument can
            // recover from the backup when the main file is gone.
            if (System.IO.File.Exists(settingsPath) || System.IO.File.Exists(backupPath))
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement(RootElementName);
            document.AppendChild(root);
            // The defaults file is looked up in the same folder as the settings file.
            string defaults = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(settingsPath), DefaultsFileName);
            if (System.IO.File.Exists(defaults))
            {
                XmlDocument shipped = new XmlDocument();
                // With a null resolver, external DTDs or entities referenced by the shipped file
                // are not fetched while loading.
                shipped.XmlResolver = null;
                shipped.Load(defaults);
                // Only the direct children of the shipped root are copied; the shipped root
                // element's own attributes are not.
                foreach (XmlNode section in shipped.DocumentElement.ChildNodes)
                {
                    // Nodes owned by another XmlDocument cannot be appended directly, so
                    // ImportNode with deep = true copies each whole subtree into this document
                    // first.
                    root.AppendChild(document.ImportNode(section, true));
                }
            }
            // Without a defaults file, the saved file holds just the empty root element.
            document.Save(settingsPath);
        }
    }

    /// <summary>
    /// Returns a fresh in-memory copy that callers edit and pass to SaveDocument. It also resolves
    /// the paths (through EnsureConfigFile), which SaveDocument relies on.
    /// </summary>
    internal static System.Xml.XmlDocument LoadDocument()
    {
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        document.XmlResolver = null;
        // Runs before Load so that a first start has a file to read.
        EnsureConfigFile();
        try
        {
            // A failure of any kind here (missing, locked or malformed file) falls through to the
            // backup.
            document.Load(settingsPath);
        }
        catch
        {
            // If the backup also fails, this second exception reaches the caller and the first one
            // is discarded.
            document.Load(backupPath);
        }
        return document;
    }

    /// <summary>
    /// Uses the cached paths and takes no lock. It must therefore follow a ResolvePaths call, which
    /// LoadDocument makes, and run under the callers' lock.
    /// </summary>
    internal static void SaveDocument(System.Xml.XmlDocument e)
    {
        try
        {
            // Overwrites the backup with the file as it stood before this save, so only one
            // earlier generation is kept. Any copy failure, such as no settings file yet, is
            // ignored and the save still goes ahead.
            System.IO.File.Copy(settingsPath, backupPath, true);
        }
        catch
        {
        }
        e.Save(settingsPath);
    }

    /// <summary>
    /// Finds the group element whose name attribute equals i exactly (case-sensitive). The outer
    /// loop does not stop at a match, so if several groups share the name, the last one in document
    /// order is read. Each child of that group becomes one TickerInfo. An unknown group, or no
    /// groups at all, gives an empty list.
    /// </summary>
    internal static List<TickerInfo> ReadEntries(string i)
    {
        List<TickerInfo> list = new List<TickerInfo>();
        lock (typeof(XmlSettingsStore))
        {
            XmlDocument xd = LoadDocument();
            XmlNodeList lstfavorites = xd.GetElementsByTagName(StringResources.DecodeString(-1158652623));
            if (lstfavorites != null && lstfavorites.Count != 0)
            {
                XmlNode node_gu = null;
                foreach (XmlNode xn in lstfavorites)
                {
                    foreach (XmlAttribute xa in xn.Attributes)
                    {
                        if (string.Compare(xa.Name, StringResources.DecodeString(-1158650325)) == 0 && string.Compare(xa.Value, i) == 0)
                        {
                            node_gu = xn;
                            break;
                        }
                    }
                }
                if (node_gu != null)
                {
                    // Every child node adds an entry, even one with neither attribute; that child
                    // yields a TickerInfo with nothing set.
                    foreach (XmlNode xn1 in node_gu.ChildNodes)
                    {
                        TickerInfo m = new TickerInfo();
                        foreach (XmlAttribute xa in xn1.Attributes)
                        {
                            // Only the lowered name is compared, so attribute names that differ
                            // only in case within the file are treated alike.
                            string attributeName = xa.Name.ToLower();
                            if (attributeName == StringResources.DecodeString(-1158650139))
                            {
                                // Values are uppercased and trimmed on reading, so a stored " abc
                                // " comes back as "ABC"; the other attribute gets the same
                                // treatment.
                                m.SetDescription(xa.Value.ToUpper().Trim());
                            }
                            else if (attributeName == StringResources.DecodeString(-1158650094))
                            {
                                m.SetExchange(xa.Value.ToUpper().Trim());
                            }
                        }
                        list.Add(m);
                    }
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Looks up the first group with exactly the name i. Within it, finds the first child whose two
    /// attributes equal xcode and xtype ignoring case, removes that child and saves. Returns false
    /// without saving when either the group or the entry is not found.
    /// </summary>
    internal static bool RemoveEntry(string i, string xcode, string xtype)
    {
        bool xok = false;
        lock (typeof(XmlSettingsStore))
        {
            XmlDocument xd = LoadDocument();
            XmlNodeList lstfavorites = xd.GetElementsByTagName(StringResources.DecodeString(-1158652623));
            if (lstfavorites != null && lstfavorites.Count != 0)
            {
                XmlNode node_gu = null;
                foreach (XmlNode xn in lstfavorites)
                {
                    bool ok = false;
                    foreach (XmlAttribute xa in xn.Attributes)
                    {
                        if (string.Compare(xa.Name, StringResources.DecodeString(-1158650325)) == 0 && string.Compare(xa.Value, i) == 0)
                        {
                            node_gu = xn;
                            ok = true;
                            break;
                        }
                    }
                    // Unlike ReadEntries, this stops at the first matching group.
                    if (ok) { break; }
                }
                if (node_gu != null)
                {
                    XmlNode node_rem = null;
                    foreach (XmlNode xn1 in node_gu.ChildNodes)
                    {
                        string xxcode = null;
                        string xxtype = null;
                        foreach (XmlAttribute xa in xn1.Attributes)
                        {
                            string attributeName = xa.Name.ToLower();
                            if (attributeName == StringResources.DecodeString(-1158650139))
                            {
                                xxtype = xa.Value;
                            }
                            else if (attributeName == StringResources.DecodeString(-1158650094))
                            {
                                xxcode = xa.Value;
                            }
                        }
                        // xcode is compared with the attribute that ReadEntries passes to
                        // SetExchange, and xtype with the one passed to SetDescription, both
                        // ignoring case ("ab" matches "AB"). String.Compare treats two nulls as
                        // equal, so a child lacking an attribute matches a null argument.
                        if (string.Compare(xcode, xxcode, true) == 0 && string.Compare(xxtype, xtype, true) == 0)
                        {
                            node_rem = xn1;
                            break;
                        }
                    }
                    if (node_rem != null)
                    {
                        node_gu.RemoveChild(node_rem);
                        xok = true;
                    }

                }
            }
            // Saving only on a change leaves both the file and its backup untouched when nothing
            // was removed.
            if (xok)
            {
                SaveDocument(xd);
            }

        }
        return xok;
    }

    /// <summary>
    /// Reads group i's current entries through ReadEntries, re-entering the same lock. It refuses
    /// when the group already holds 300 or more entries, or when the same pair exists ignoring
    /// case. Otherwise it appends a new child to the group and saves. Also returns false when the
    /// group does not exist.
    /// </summary>
    internal static bool AddEntry(string i, string xcode, string xtype)
    {

        bool xok = false;

        lock (typeof(XmlSettingsStore))
        {
            XmlDocument xd = null;
            // ReadEntries hands back uppercased, trimmed values, and the arguments are not
            // trimmed. So "abc" matches a stored "ABC", but " abc" with a leading space does not.
            List<TickerInfo> alx = ReadEntries(i);
            // With 299 entries one more is accepted; at 300 the add is refused and false is
            // returned.
            if (alx.Count < 300)
            {
                bool exists = false;
                if (alx != null)
                {
                    if (alx.Count > 0)
                    {
                        foreach (TickerInfo fa in alx)
                        {
                            if (string.Compare(xcode, fa.GetExchange(), true) == 0 && string.Compare(xtype, fa.GetDescription(), true) == 0)
                            {
                                exists = true;
                                break;
                            }
                        }
                    }
                }

                if (!exists)
                {
                    ResolvePaths();
                    // The document is loaded a second time after ReadEntries, and this second copy
                    // is the one that gets edited and saved.
                    xd = LoadDocument();
                    XmlNodeList lstfavorites = xd.GetElementsByTagName(StringResources.DecodeString(-1158652623));
                    if (lstfavorites != null && lstfavorites.Count != 0)
                    {
                        XmlNode node_gu = null;
                        // As in ReadEntries, the last group with the exact name wins, so the entry
                        // lands in the same group the duplicate check read.
                        foreach (XmlNode xn in lstfavorites)
                        {
                            foreach (XmlAttribute xa in xn.Attributes)
                            {
                                if (string.Compare(xa.Name, StringResources.DecodeString(-1158650325)) == 0 && string.Compare(xa.Value, i) == 0)
                                {
                                    node_gu = xn;
                                    break;
                                }
                            }
                        }
                        if (node_gu != null)
                        {
                            // The values are stored exactly as passed; uppercasing only happens
                            // when ReadEntries reads them back.
                            XmlElement xtemp = xd.CreateElement(StringResources.DecodeString(-1158652639));
                            XmlAttribute xcode1 = xd.CreateAttribute(StringResources.DecodeString(-1158650094));
                            xcode1.Value = xcode;
                            XmlAttribute xtype1 = xd.CreateAttribute(StringResources.DecodeString(-1158650139));
                            xtype1.Value = xtype;
                            xtemp.Attributes.Append(xcode1);
                            xtemp.Attributes.Append(xtype1);
                            node_gu.AppendChild(xtemp);
                            xok = true;
                        }
                    }
                }
            }

            if (xok)
            {
                SaveDocument(xd);
            }
        }

        return xok;
    }

    /// <summary>
    /// Returns the name attribute of every group element anywhere in the document, in document
    /// order and including duplicates. Group elements without that attribute contribute nothing.
    /// </summary>
    internal static List<string> ListNames()
    {
        lock (typeof(XmlSettingsStore))
        {
            List<string> lst1 = new List<string>();
            XmlDocument xd = LoadDocument();
            XmlNodeList lstgovernments = xd.GetElementsByTagName(StringResources.DecodeString(-1158652623));
            if (lstgovernments != null && lstgovernments.Count != 0)
            {
                foreach (XmlNode xn in lstgovernments)
                {
                    foreach (XmlAttribute xa in xn.Attributes)
                    {
                        if (string.Compare(xa.Name, StringResources.DecodeString(-1158650325)) == 0)
                        {
                            string code = xa.Value;
                            lst1.Add(code);
                        }
                    }
                }
            }
            return lst1;
        }
    }

    /// <summary>
    /// Throws ConfigException when the name already exists ignoring case; the message is the
    /// decoded text followed by the name. Otherwise it appends a new named group element to the
    /// first container element, creating the container under the root when it is missing, and
    /// saves. Returns true whenever it reaches the end.
    /// </summary>
    internal static bool CreateGroup(string i)
    {
        lock (typeof(XmlSettingsStore))
        {
            bool xok = false;
            XmlDocument xd = null;
            // ListNames loads its own copy of the document, re-entering the lock this method
            // already holds.
            List<string> xlst = ListNames();
            foreach (string xcode in xlst)
            {
                if (string.Compare(xcode, i, true) == 0)
                {
                    throw new ConfigException(StringResources.DecodeString(-1158652627) + i);
                }
            }
            xd = LoadDocument();
            XmlNodeList lstgovernments = xd.GetElementsByTagName(StringResources.DecodeString(-1158652422));
            XmlElement xtemp1 = null;
            // With no container yet, the first RootElementName element is used as parent, or one
            // is created as the document root. A new container is then added beneath it.
            if (lstgovernments == null || lstgovernments.Count == 0)
            {
                lstgovernments = xd.GetElementsByTagName(RootElementName);
                if (lstgovernments == null || lstgovernments.Count == 0)
                {
                    xtemp1 = xd.CreateElement(RootElementName);
                    xd.AppendChild(xtemp1);
                }
                else
                {
                    // When RootElementName occurs more than once, the first one in document order
                    // is used.
                    xtemp1 = (XmlElement)lstgovernments[0];
                }
                XmlElement xtemp2 = xd.CreateElement(StringResources.DecodeString(-1158652422));
                xtemp1.AppendChild(xtemp2);
                xtemp1 = xtemp2;
            }
            else
            {
                xtemp1 = (XmlElement)lstgovernments[0];
            }
            // New groups always go into the first container, while the lookups elsewhere search
            // the whole document.
            XmlElement xtemp = xd.CreateElement(StringResources.DecodeString(-1158652623));
            XmlAttribute xcode1 = xd.CreateAttribute(StringResources.DecodeString(-1158650325));
            xcode1.Value = i;
            xtemp.Attributes.Append(xcode1);
            xtemp1.AppendChild(xtemp);
            xok = true;

            if (xok)
            {
                SaveDocument(xd);
            }
            return xok;
        }
    }

    /// <summary>
    /// Matches both the attribute name and its value ignoring case, unlike ReadEntries. Removes the
    /// first match from the parent of the first group element found, then saves. Returns false when
    /// no group matches.
    /// </summary>
    internal static bool RemoveGroup(string i)
    {
        lock (typeof(XmlSettingsStore))
        {
            bool xok = false;
            XmlDocument xd = LoadDocument();
            XmlNodeList lstgovernments = xd.GetElementsByTagName(StringResources.DecodeString(-1158652623));
            XmlNode xtemp1 = null;
            if (lstgovernments != null && lstgovernments.Count != 0)
            {
                xtemp1 = lstgovernments[0].ParentNode;

                XmlNode node_gu = null;

                foreach (XmlNode xn in lstgovernments)
                {
                    bool okl = false;
                    foreach (XmlAttribute xa in xn.Attributes)
                    {
                        if (string.Compare(xa.Name, StringResources.DecodeString(-1158650325), true) == 0 && string.Compare(xa.Value, i, true) == 0)
                        {
                            node_gu = xn;
                            okl = true;
                            break;
                        }
                    }
                    if (okl) { break; }
                }
                if (node_gu != null)
                {
                    xtemp1.RemoveChild(node_gu);
                    xok = true;
                }
            }

            if (xok)
            {
                SaveDocument(xd);
            }
            return xok;
        }
    }

    /// <summary>
    /// Returns the name attribute of the first element with this tag. Returns null when the element
    /// or the attribute is missing.
    /// </summary>
    internal static string ReadCurrentName()
    {
        string x = null;
        lock (typeof(XmlSettingsStore))
        {
            XmlDocument xd = LoadDocument();
            XmlNodeList lstgovernments = xd.GetElementsByTagName(StringResources.DecodeString(-1158652434));
            if (lstgovernments != null && lstgovernments.Count != 0)
            {
                XmlNode xtemp = lstgovernments[0];
                XmlAttribute name = xtemp.Attributes[StringResources.DecodeString(-1158650325)];
                if (name != null)
                {
                    x = name.Value;
                }
            }
        }
        return x;
    }

    /// <summary>
    /// Sets or creates that attribute, adding the element under the first root element when it is
    /// missing. Always saves, and returns i unchanged.
    /// </summary>
    internal static string WriteCurrentName(string i)
    {
        lock (typeof(XmlSettingsStore))
        {
            XmlDocument xd = LoadDocument();
            XmlNode xtemp = null;
            XmlNodeList lstgovernments = xd.GetElementsByTagName(StringResources.DecodeString(-1158652434));
            if (lstgovernments == null || lstgovernments.Count == 0)
            {
                lstgovernments = xd.GetElementsByTagName(RootElementName);
                if (lstgovernments == null || lstgovernments.Count == 0)
                {
                    xtemp = xd.CreateElement(RootElementName);
                    xd.AppendChild(xtemp);
                }
                else
                {
                    xtemp = (XmlElement)lstgovernments[0];
                }
                XmlElement xtemp1 = xd.CreateElement(StringResources.DecodeString(-1158652434));
                xtemp.AppendChild(xtemp1);
                xtemp = xtemp1;
            }
            else
            {
                xtemp = lstgovernments[0];
            }
            XmlAttribute code = xtemp.Attributes[StringResources.DecodeString(-1158650325)];
            // An existing attribute is updated in place, so the element keeps a single copy of it.
            if (code != null)
            {
                code.Value = i;
            }
            else
            {
                code = xd.CreateAttribute(StringResources.DecodeString(-1158650325));
                code.Value = i;
                xtemp.Attributes.Append(code);
            }
            SaveDocument(xd);
        }
        return i;
    }

    /// <summary>
    /// Reads only the children of the first items section, and every child becomes one
    /// ServerEndpoint. Three lowered attribute names are routed to SetHost, SetPort and SetLabel.
    /// Any other attribute is logged as a warning under its original name and otherwise skipped.
    /// </summary>
    internal static List<ServerEndpoint> ReadConfigItems()
    {
        lock (typeof(XmlSettingsStore))
        {
            List<ServerEndpoint> list = new List<ServerEndpoint>();
            XmlDocument xd = LoadDocument();
            XmlNodeList lstItems = xd.GetElementsByTagName(StringResources.DecodeString(-1158645309));
            if (lstItems != null && lstItems.Count != 0)
            {
                foreach (XmlNode xn in lstItems[0].ChildNodes)
                {
                    ServerEndpoint he = new ServerEndpoint();
                    foreach (XmlAttribute xa in xn.Attributes)
                    {
                        string attributeName = xa.Name.ToLower();
                        if (attributeName == StringResources.DecodeString(-1158650094))
                        {
                            he.SetHost(xa.Value);
                        }
                        else if (attributeName == StringResources.DecodeString(-1158650325))
                        {
                            he.SetPort(xa.Value);
                        }
                        else if (attributeName == StringResources.DecodeString(-1158650139))
                        {
                            he.SetLabel(xa.Value);
                        }
                        else
                        {
                            Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158652543), new object[] { xa.Name });
                        }
                    }
                    list.Add(he);
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Replaces the whole items section with one element per endpoint. A missing section is created
    /// under DocumentElement; with no DocumentElement, nothing is written or saved.
    /// </summary>
    internal static void WriteConfigItems(List<ServerEndpoint> r)
    {
        lock (typeof(XmlSettingsStore))
        {
            bool xok = false;
            XmlDocument xd = LoadDocument();
            XmlNodeList lstItems = xd.GetElementsByTagName(StringResources.DecodeString(-1158645309));
            XmlNode node_items = null;
            if (lstItems == null || lstItems.Count == 0)
            {
                if (xd.DocumentElement != null)
                {
                    XmlElement xtemp1111 = xd.CreateElement(StringResources.DecodeString(-1158645309));
                    xd.DocumentElement.AppendChild(xtemp1111);
                    node_items = xtemp1111;
                }
            }
            else
            {
                node_items = lstItems[0];
            }
            if (node_items != null)
            {
                // RemoveAll also drops the section's own attributes. An empty list leaves an empty
                // section.
                node_items.RemoveAll();
                foreach (ServerEndpoint he in r)
                {
                    // Each element gets the host, port and label attributes under the same names
                    // that ReadConfigItems maps back.
                    XmlElement xtemp1111 = xd.CreateElement(StringResources.DecodeString(-1158652509));
                    node_items.AppendChild(xtemp1111);
                    XmlAttribute host = xd.CreateAttribute(StringResources.DecodeString(-1158650094));
                    host.Value = he.GetHost();
                    xtemp1111.Attributes.Append(host);
                    XmlAttribute port = xd.CreateAttribute(StringResources.DecodeString(-1158650325));
                    port.Value = he.GetPort();
                    xtemp1111.Attributes.Append(port);
                    XmlAttribute label = xd.CreateAttribute(StringResources.DecodeString(-1158650139));
                    label.Value = he.GetLabel();
                    xtemp1111.Attributes.Append(label);
                }
                xok = true;
            }
            if (xok)
            {
                SaveDocument(xd);
            }
        }
    }

    /// <summary>
    /// Reads a fixed section through ReadListSection. The string overload below writes that same
    /// section through WriteListSection, not the endpoint section.
    /// </summary>
    internal static List<string> ListPrimaryValues()
    {
        return ReadListSection(StringResources.DecodeString(-1158652499));
    }
    internal static bool WriteConfigItems(List<string> i)
    {
        return WriteListSection(StringResources.DecodeString(-1158652499), i);
    }
    /// <summary>
    /// Uses the first element anywhere whose tag is i, and yields one string per child. The string
    /// is the matching attribute's value uppercased and trimmed, or null when the child lacks that
    /// attribute. A missing section gives an empty list.
    /// </summary>
    internal static List<string> ReadListSection(string i)
    {
        lock (typeof(XmlSettingsStore))
        {
            List<string> lst1 = new List<string>();
            XmlDocument xd = LoadDocument();
            XmlNodeList lstgovernments = xd.GetElementsByTagName(i);
            if (lstgovernments != null && lstgovernments.Count != 0)
            {
                XmlNode node_gu = lstgovernments[0];
                foreach (XmlNode xn1 in node_gu.ChildNodes)
                {
                    string code = null;
                    foreach (XmlAttribute xa in xn1.Attributes)
                    {
                        if (xa.Name.ToLower() == StringResources.DecodeString(-1158650094))
                        {
                            code = xa.Value.ToUpper().Trim();
                        }
                    }
                    lst1.Add(code);
                }
            }
            return lst1;
        }
    }
    /// <summary>
    /// Replaces section i with one element per string, keeping the order and storing the values as
    /// given. Creates the section under the document element, or under a new root, when it is
    /// missing. Always saves and returns true.
    /// </summary>
    internal static bool WriteListSection(string i, List<string> j)
    {
        lock (typeof(XmlSettingsStore))
        {
            bool xok = false;
            XmlDocument xd = LoadDocument();
            XmlNodeList lstgovernments = xd.GetElementsByTagName(i);
            XmlElement xtemp1 = null;
            XmlNode node_gu = null;
            if (lstgovernments == null || lstgovernments.Count == 0)
            {
                if (xd.DocumentElement == null)
                {
                    xtemp1 = xd.CreateElement(RootElementName);
                    xd.AppendChild(xtemp1);
                }
                else
                {
                    xtemp1 = xd.DocumentElement;
                }
                XmlElement xtemp2 = xd.CreateElement(i);
                xtemp1.AppendChild(xtemp2);
                node_gu = xtemp2;
            }
            else
            {
                node_gu = (XmlElement)lstgovernments[0];
            }
            // RemoveAll clears the section's attributes as well as its children.
            node_gu.RemoveAll();
            for (int x = 0; x < j.Count; x++)
            {
                string x1 = j[x];
                // Uses the same element name as the entries that AddEntry writes.
                XmlElement xtemp = xd.CreateElement(StringResources.DecodeString(-1158652639));
                XmlAttribute xcode1 = xd.CreateAttribute(StringResources.DecodeString(-1158650094));
                xcode1.Value = x1;
                xtemp.Attributes.Append(xcode1);
                node_gu.AppendChild(xtemp);
            }
            xok = true;

            if (xok)
            {
                SaveDocument(xd);
            }
            return xok;
        }
    }

    /// <summary>
    /// Reads and writes the settings file directly, skipping EnsureConfigFile, the backup fallback
    /// and the backup copy. Does nothing when the file is missing but still returns i. Otherwise it
    /// sets or creates the attribute on the active element, adding that element under the first
    /// root when needed.
    /// </summary>
    internal static string SaveActiveName(string i)
    {
        lock (typeof(XmlSettingsStore))
        {
            ResolvePaths();
            if (settingsPath != null && System.IO.File.Exists(settingsPath))
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(settingsPath);
                XmlNode xtemp = null;
                XmlNodeList lstgovernments = xd.GetElementsByTagName(StringResources.DecodeString(-1158652327));
                if (lstgovernments == null || lstgovernments.Count == 0)
                {
                    lstgovernments = xd.GetElementsByTagName(RootElementName);
                    if (lstgovernments == null || lstgovernments.Count == 0)
                    {
                        xtemp = xd.CreateElement(RootElementName);
                        xd.AppendChild(xtemp);
                    }
                    else
                    {
                        xtemp = (XmlElement)lstgovernments[0];
                    }
                    XmlElement xtemp1 = xd.CreateElement(StringResources.DecodeString(-1158652327));
                    xtemp.AppendChild(xtemp1);
                    xtemp = xtemp1;
                }
                else
                {
                    xtemp = lstgovernments[0];
                }
                XmlAttribute code = xtemp.Attributes[StringResources.DecodeString(-1158650325)];
                if (code != null)
                {
                    code.Value = i;
                }
                else
                {
                    code = xd.CreateAttribute(StringResources.DecodeString(-1158650325));
                    code.Value = i;
                    xtemp.Attributes.Append(code);
                }
                xd.Save(settingsPath);
            }
        }
        return i;
    }
    /// <summary>
    /// Returns null when the file, the element or the attribute is missing. A parse error
    /// propagates, since there is no fallback to the backup here.
    /// </summary>
    internal static string ReadActiveName()
    {
        string x = null;
        lock (typeof(XmlSettingsStore))
        {
            ResolvePaths();
            if (settingsPath != null && System.IO.File.Exists(settingsPath))
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(settingsPath);
                XmlNodeList lstgovernments = xd.GetElementsByTagName(StringResources.DecodeString(-1158652327));
                if (lstgovernments != null && lstgovernments.Count != 0)
                {
                    XmlNode xtemp = lstgovernments[0];
                    XmlAttribute name = xtemp.Attributes[StringResources.DecodeString(-1158650325)];
                    if (name != null)
                    {
                        x = name.Value;
                    }
                }
            }
        }
        return x;
    }

    /// <summary>
    /// Gives an empty list when the file is missing. Otherwise it collects the name attribute of
    /// every registered element anywhere in the document, matching the attribute name
    /// case-sensitively.
    /// </summary>
    internal static List<string> ListRegisteredNames()
    {
        lock (typeof(XmlSettingsStore))
        {
            List<string> lst1 = new List<string>();
            ResolvePaths();
            if (!string.IsNullOrEmpty(settingsPath) && System.IO.File.Exists(settingsPath))
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(settingsPath);
                XmlNodeList lstgovernments = xd.GetElementsByTagName(StringResources.DecodeString(-1158652300));
                if (lstgovernments != null && lstgovernments.Count != 0)
                {
                    foreach (XmlNode xn in lstgovernments)
                    {
                        foreach (XmlAttribute xa in xn.Attributes)
                        {
                            if (string.Compare(xa.Name, StringResources.DecodeString(-1158650325)) == 0)
                            {
                                string code = xa.Value;
                                lst1.Add(code);
                            }
                        }
                    }
                }
            }
            return lst1;
        }
    }
    /// <summary>
    /// Throws ConfigException, with the same message prefix as CreateGroup, when the name is
    /// already registered ignoring case. Then it appends a named element to the first container,
    /// creating the container under the root when needed, and saves directly with no backup.
    /// Returns true.
    /// </summary>
    internal static bool RegisterName(string i)
    {
        lock (typeof(XmlSettingsStore))
        {
            bool xok = false;

            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            List<string> xlst = ListRegisteredNames();
            foreach (string xcode in xlst)
            {
                if (string.Compare(xcode, i, true) == 0)
                {
                    throw new ConfigException(StringResources.DecodeString(-1158652627) + i);
                }
            }
            ResolvePaths();
            if (string.IsNullOrEmpty(settingsPath) || !System.IO.File.Exists(settingsPath))
            {
                // CreateText makes a new file. The text written is built from decoded fragments
                // around two copies of RootElementName, and it must parse as XML for the Load
                // below to succeed.
                System.IO.StreamWriter sf = System.IO.File.CreateText(settingsPath);
                sf.WriteLine(StringResources.DecodeString(-1158652398) + RootElementName + StringResources.DecodeString(-1158652390) + RootElementName + StringResources.DecodeString(-1158652362));
                sf.Close();
            }
            xd.Load(settingsPath);
            XmlNodeList lstgovernments = xd.GetElementsByTagName(StringResources.DecodeString(-1158652354));
            XmlElement xtemp1 = null;
            if (lstgovernments == null || lstgovernments.Count == 0)
            {
                lstgovernments = xd.GetElementsByTagName(RootElementName);
                if (lstgovernments == null || lstgovernments.Count == 0)
                {
                    xtemp1 = xd.CreateElement(RootElementName);
                    xd.AppendChild(xtemp1);
                }
                else
                {
                    xtemp1 = (XmlElement)lstgovernments[0];
                }
                XmlElement xtemp2 = xd.CreateElement(StringResources.DecodeString(-1158652354));
                xtemp1.AppendChild(xtemp2);
                xtemp1 = xtemp2;
            }
            else
            {
                xtemp1 = (XmlElement)lstgovernments[0];
            }
            XmlElement xtemp = xd.CreateElement(StringResources.DecodeString(-1158652300));
            XmlAttribute xcode1 = xd.CreateAttribute(StringResources.DecodeString(-1158650325));
            xcode1.Value = i;
            xtemp.Attributes.Append(xcode1);
            xtemp1.AppendChild(xtemp);
            xok = true;

            if (xok)
            {
                xd.Save(settingsPath);
            }

            return xok;
        }
    }

    /// <summary>
    /// Searches only the direct children of the first container, ignoring case, and removes the
    /// first match. Returns false without saving when the file, the container or the name is
    /// missing.
    /// </summary>
    internal static bool UnregisterName(string i)
    {
        lock (typeof(XmlSettingsStore))
        {
            bool xok = false;

            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            ResolvePaths();
            if (!string.IsNullOrEmpty(settingsPath) && System.IO.File.Exists(settingsPath))
            {
                xd.Load(settingsPath);

                XmlNodeList lstgovernments = xd.GetElementsByTagName(StringResources.DecodeString(-1158652354));
                if (lstgovernments != null && lstgovernments.Count != 0)
                {
                    XmlNode xtemp1 = lstgovernments[0];

                    XmlNode node_gu = null;
                    XmlNodeList xxx = xtemp1.ChildNodes;

                    // The loop breaks right after a match, so the node is removed only once the
                    // enumeration over the children has stopped.
                    foreach (XmlNode xn in xxx)
                    {
                        bool pass = false;
                        foreach (XmlAttribute xa in xn.Attributes)
                        {
                            if (string.Compare(xa.Name, StringResources.DecodeString(-1158650325), true) == 0 && string.Compare(xa.Value, i, true) == 0)
                            {
                                node_gu = xn;
                                pass = true;
                                break;
                            }
                        }
                        if (pass)
                        {
                            break;
                        }
                    }
                    if (node_gu != null)
                    {
                        xtemp1.RemoveChild(node_gu);
                        xok = true;
                    }
                }
            }
            if (xok)
            {
                xd.Save(settingsPath);
            }
            return xok;
        }
    }

    /// <summary>
    /// Looks through registered elements anywhere in the document for an exact, case-sensitive
    /// name; with several matches, the last one wins. Each child yields its uppercased, trimmed
    /// value, or null when it lacks the attribute. A missing file gives an empty list.
    /// </summary>
    internal static List<string> ReadNamedList(string i)
    {
        lock (typeof(XmlSettingsStore))
        {
            List<string> lst1 = new List<string>();

            XmlDocument xd = null;
            ResolvePaths();
            if (settingsPath != null && System.IO.File.Exists(settingsPath))
            {
                xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(settingsPath);
                XmlNodeList lstgovernments = xd.GetElementsByTagName(StringResources.DecodeString(-1158652300));
                if (lstgovernments != null && lstgovernments.Count != 0)
                {
                    XmlNode node_gu = null;
                    foreach (XmlNode xn in lstgovernments)
                    {
                        foreach (XmlAttribute xa in xn.Attributes)
                        {
                            if (string.Compare(xa.Name, StringResources.DecodeString(-1158650325)) == 0 && string.Compare(xa.Value, i) == 0)
                            {
                                node_gu = xn;
                                break;
                            }
                        }
                    }
                    if (node_gu != null)
                    {
                        foreach (XmlNode xn1 in node_gu.ChildNodes)
                        {
                            string code = null;
                            foreach (XmlAttribute xa in xn1.Attributes)
                            {
                                if (xa.Name.ToLower() == StringResources.DecodeString(-1158650094))
                                {
                                    code = xa.Value.ToUpper().Trim();
                                }
                            }
                            lst1.Add(code);
                        }

                    }
                }
            }
            return lst1;
        }
    }

    /// <summary>
    /// Reads the active name, then the list registered under it. Gives an empty list when there is
    /// no name or it is empty. The two calls lock and load separately.
    /// </summary>
    internal static List<string> ReadActiveList()
    {
        List<string> list = new List<string>();
        string path = ReadActiveName();
        if (!string.IsNullOrEmpty(path))
        {
            list = ReadNamedList(path);
        }
        return list;
    }

    /// <summary>
    /// Registers i first if it is not registered yet (ignoring case), then replaces that element's
    /// children with one element per string in r. The element is looked up only among the direct
    /// children of the first container, ignoring case. Returns false without saving when it is not
    /// found there.
    /// </summary>
    internal static bool WriteNamedList(string i, List<string> r)
    {
        lock (typeof(XmlSettingsStore))
        {
            bool xok = false;
            bool ok1 = false;
            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            List<string> c1 = ListRegisteredNames();
            foreach (string text in c1)
            {
                if (string.Compare(text, i, true) == 0)
                {
                    ok1 = true;
                    break;
                }
            }
            if (!ok1)
            {
                // RegisterName saves on its own and creates the file when missing, so the document
                // loaded below already contains the new element.
                RegisterName(i);
            }
            ResolvePaths();
            if (string.IsNullOrEmpty(settingsPath) || !System.IO.File.Exists(settingsPath))
            {
                System.IO.StreamWriter sf = System.IO.File.CreateText(settingsPath);
                sf.WriteLine(StringResources.DecodeString(-1158652398) + RootElementName + StringResources.DecodeString(-1158652390) + RootElementName + StringResources.DecodeString(-1158652362));
                sf.Close();
            }
            xd.Load(settingsPath);
            XmlNodeList lstgovernments = xd.GetElementsByTagName(StringResources.DecodeString(-1158652354));
            XmlNode xtemp = null;
            XmlNode node_gu = null;
            if (lstgovernments != null && lstgovernments.Count != 0)
            {
                xtemp = lstgovernments[0];

                node_gu = null;
                foreach (XmlNode xn in xtemp.ChildNodes)
                {
                    // Looks the attribute up by name; children without it are skipped.
                    XmlAttribute xa = xn.Attributes[StringResources.DecodeString(-1158650325)];
                    if (xa != null && string.Compare(xa.Value.ToString(), i, true) == 0)
                    {
                        node_gu = xn;
                        break;
                    }
                }
                if (node_gu != null)
                {
                    // RemoveAll removes every attribute too, including the name, so the lookup
                    // below finds none and writes i back. For example, a stored "Main" rewritten
                    // with "MAIN" becomes "MAIN", and any other attributes on the element are
                    // lost.
                    node_gu.RemoveAll();
                    XmlAttribute code = node_gu.Attributes[StringResources.DecodeString(-1158650325)];
                    if (code == null)
                    {
                        code = xd.CreateAttribute(StringResources.DecodeString(-1158650325));
                        code.Value = i;
                        node_gu.Attributes.Append(code);
                    }
                    foreach (string xcode in r)
                    {
                        // Each value goes into its own element exactly as given; ReadNamedList
                        // uppercases it when reading.
                        XmlElement gu = xd.CreateElement(StringResources.DecodeString(-1158652197));
                        XmlAttribute code1 = xd.CreateAttribute(StringResources.DecodeString(-1158650094));
                        code1.Value = xcode;
                        gu.Attributes.Append(code1);
                        node_gu.AppendChild(gu);
                    }
                    xok = true;
                }
            }
            if (xok)
            {
                xd.Save(settingsPath);
            }
            return xok;
        }
    }
}
