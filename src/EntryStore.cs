using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The workspace entries (StoredEntry), kept in the settings file as one element per entry under
/// the "Entries" section, in the order they were added. Names, categories and tags match ignoring
/// case.
/// </summary>
internal sealed class EntryStore : XmlSettingsStore
{
    private const string Section = "Entries";
    private const string Element = "Entry";

    internal static List<StoredEntry> LoadEntries()
    {
        lock (typeof(XmlSettingsStore))
        {
            List<StoredEntry> entries = new List<StoredEntry>();
            XmlNode section = FindSection(LoadDocument(), false);
            if (section != null)
            {
                foreach (XmlNode node in section.ChildNodes)
                {
                    if (node.Name == Element)
                    {
                        StoredEntry entry = new StoredEntry();
                        entry.SetName(ReadAttribute(node, "Name"));
                        entry.SetValue(ReadAttribute(node, "Value"));
                        entry.SetCategory(ReadAttribute(node, "Category"));
                        entry.SetScope(ReadAttribute(node, "Scope"));
                        entry.SetTag(ReadAttribute(node, "Tag"));
                        entries.Add(entry);
                    }
                }
            }
            return entries;
        }
    }

    /// <summary>
    /// Replaces every stored entry with the given ones.
    /// </summary>
    internal static void SaveEntries(List<StoredEntry> entries)
    {
        lock (typeof(XmlSettingsStore))
        {
            XmlDocument document = LoadDocument();
            XmlNode section = FindSection(document, true);
            section.RemoveAll();
            foreach (StoredEntry entry in entries)
            {
                AppendEntry(section, entry.GetName(), entry.GetValue(), entry.GetCategory(), entry.GetScope(), entry.GetTag());
            }
            SaveDocument(document);
        }
    }

    /// <summary>
    /// Adds an entry after the stored ones.
    /// </summary>
    internal static void SaveEntryExtended(string name, string value, string category, string scope, string tag)
    {
        lock (typeof(XmlSettingsStore))
        {
            XmlDocument document = LoadDocument();
            AppendEntry(FindSection(document, true), name, value, category, scope, tag);
            SaveDocument(document);
        }
    }

    /// <summary>
    /// Removes the first entry with this name and category. Nothing is saved when none matches.
    /// </summary>
    internal static void RemoveEntry(string name, string category)
    {
        lock (typeof(XmlSettingsStore))
        {
            XmlDocument document = LoadDocument();
            XmlNode section = FindSection(document, false);
            if (section == null)
            {
                return;
            }
            foreach (XmlNode node in section.ChildNodes)
            {
                if (node.Name == Element && string.Compare(ReadAttribute(node, "Name"), name, true) == 0 && string.Compare(ReadAttribute(node, "Category"), category, true) == 0)
                {
                    section.RemoveChild(node);
                    SaveDocument(document);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// The first entry with this name, or null.
    /// </summary>
    internal static StoredEntry FindEntry(string name)
    {
        foreach (StoredEntry entry in LoadEntries())
        {
            if (string.Compare(entry.GetName(), name, true) == 0)
            {
                return entry;
            }
        }
        return null;
    }

    /// <summary>
    /// True when an entry already has this tag; tags are the keys users give their entries.
    /// </summary>
    internal static bool HasEntryOfKind(string tag)
    {
        foreach (StoredEntry entry in LoadEntries())
        {
            if (string.Compare(entry.GetTag(), tag, true) == 0)
            {
                return true;
            }
        }
        return false;
    }

    private static void AppendEntry(XmlNode section, string name, string value, string category, string scope, string tag)
    {
        XmlElement node = section.OwnerDocument.CreateElement(Element);
        node.SetAttribute("Name", name);
        node.SetAttribute("Value", value);
        node.SetAttribute("Category", category);
        node.SetAttribute("Scope", scope);
        node.SetAttribute("Tag", tag);
        section.AppendChild(node);
    }

    private static string ReadAttribute(XmlNode node, string name)
    {
        XmlAttribute attribute = node.Attributes[name];
        return (attribute == null) ? string.Empty : attribute.Value;
    }

    private static XmlNode FindSection(XmlDocument document, bool create)
    {
        foreach (XmlNode child in document.DocumentElement.ChildNodes)
        {
            if (child.Name == Section)
            {
                return child;
            }
        }
        return create ? document.DocumentElement.AppendChild(document.CreateElement(Section)) : null;
    }
}
