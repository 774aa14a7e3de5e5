using System.Xml;

/// <summary>
/// Named settings kept as attributes in the settings document: root, then a section element, then
/// one element per setting group whose attributes are the values. Sections and elements match
/// ignoring case, attribute names exactly. Every call loads the document fresh and a write saves it
/// whole, under the same lock as XmlSettingsStore.
/// </summary>
internal class XmlConfigStore2 : XmlSettingsStore
{
    public XmlConfigStore2()
    {
    }

    /// <summary>
    /// Returns one value per name, in the order given, with null for a missing attribute. A missing
    /// section or element gives an empty array, which callers read as "never written".
    /// </summary>
    internal static string[] ReadAttributeValues(string section, string element, string[] names)
    {
        lock (typeof(XmlSettingsStore))
        {
            XmlDocument document = LoadDocument();
            XmlNode sectionNode = FindChild(document.DocumentElement, section);
            XmlNode node = FindChild(sectionNode, element);
            if (node == null)
            {
                return new string[0];
            }
            string[] values = new string[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                XmlAttribute attribute = node.Attributes[names[i]];
                values[i] = (attribute == null) ? null : attribute.Value;
            }
            return values;
        }
    }

    /// <summary>
    /// Sets each named attribute to the value at the same position, creating the root, section and
    /// element as needed, and saves the document. Attributes not named are kept.
    /// </summary>
    internal static bool WriteAttributeValues(string section, string element, string[] names, string[] values)
    {
        lock (typeof(XmlSettingsStore))
        {
            XmlDocument document = LoadDocument();
            XmlNode root = document.DocumentElement;
            if (root == null)
            {
                root = document.AppendChild(document.CreateElement(RootElementName));
            }
            XmlNode sectionNode = FindChild(root, section);
            if (sectionNode == null)
            {
                sectionNode = root.AppendChild(document.CreateElement(section));
            }
            XmlNode node = FindChild(sectionNode, element);
            if (node == null)
            {
                node = sectionNode.AppendChild(document.CreateElement(element));
            }
            for (int i = 0; i < names.Length; i++)
            {
                ((XmlElement)node).SetAttribute(names[i], values[i]);
            }
            SaveDocument(document);
            return true;
        }
    }

    /// <summary>
    /// The first child element of parent whose name matches, ignoring case, or null (also for a
    /// null parent).
    /// </summary>
    private static XmlNode FindChild(XmlNode parent, string name)
    {
        if (parent != null)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && string.Compare(child.Name, name, true) == 0)
                {
                    return child;
                }
            }
        }
        return null;
    }
}
