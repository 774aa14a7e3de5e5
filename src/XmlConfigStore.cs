/*
 * Reads and edits a settings XML document from XmlSettingsStore, laid out as root, section
 * element, list element and entries that carry a key attribute and a value attribute. Every lookup
 * goes through FindChild, which matches element names without regard to case. The three
 * attribute-pair methods lock on the XmlSettingsStore type around their load, change and save, so
 * they do not interleave with each other. ListChildNames and RemoveChildElement take no lock. Each
 * call loads the document afresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Xml;

internal sealed class XmlConfigStore : XmlSettingsStore
{
	public XmlConfigStore() {
	}

	/// <summary>
	/// Returns the name of every child node of the section in document order, or an empty list when
	/// the section is missing. Non-element children such as comments appear under their DOM names,
	/// e.g. "#comment".
	/// </summary>
	internal static List<string> ListChildNames(string section) {
		List<string> names = new List<string>();
		XmlDocument document = XmlSettingsStore.LoadDocument();
		XmlNode sectionNode = XmlConfigStore.FindChild(document.DocumentElement, section, null, null, true);
		if (sectionNode != null)
		{
			foreach (XmlNode child in sectionNode.ChildNodes)
			{
				names.Add(child.Name);
			}
		}
		return names;
	}

	/// <summary>
	/// Removes only the first child whose name matches, ignoring case. The document is saved only
	/// when a child was removed.
	/// </summary>
	internal static void RemoveChildElement(string section, string childName) {
		XmlDocument document = XmlSettingsStore.LoadDocument();
		XmlNode sectionNode = XmlConfigStore.FindChild(document.DocumentElement, section, null, null, true);
		if (sectionNode == null)
		{
			return;
		}
		XmlNode child = XmlConfigStore.FindChild(sectionNode, childName, null, null, true);
		if (child != null)
		{
			sectionNode.RemoveChild(child);
			XmlSettingsStore.SaveDocument(document);
		}
	}

	/// <summary>
	/// For each entry, the attribute whose lower-cased name equals the key name supplies the key,
	/// and the one matching the value name supplies the value. Both are upper-cased and trimmed, so
	/// " ab " becomes "AB". Entries whose key is missing or empty are skipped, a missing value
	/// stays null, and duplicate keys are all kept.
	/// </summary>
	internal static List<KeyValuePair<string, string>> ReadAttributePairs(string section, string childName) {
		object lockObject;
		Monitor.Enter(lockObject = typeof(XmlSettingsStore));
		List<KeyValuePair<string, string>> result;
		try
		{
			List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
			XmlNode listNode = null;
			XmlDocument document = XmlSettingsStore.LoadDocument();
			listNode = XmlConfigStore.FindSectionChild(document, section, childName);
			if (listNode != null)
			{
				IEnumerator enumerator = listNode.ChildNodes.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						XmlNode item = (XmlNode)enumerator.Current;
						string key = null;
						string value = null;
						foreach (XmlAttribute attribute in item.Attributes)
						{
							string keyName = attribute.Name.ToLower();
							string keyCandidate = keyName;
							if (keyName != null && keyCandidate == StringResources.DecodeString(-1158649946))
							{
								key = attribute.Value.ToUpper().Trim();
							}
							string valueName = attribute.Name.ToLower();
							string valueCandidate = valueName;
							if (valueName != null && valueCandidate == StringResources.DecodeString(-1158649940))
							{
								value = attribute.Value.ToUpper().Trim();
							}
						}
						if (!string.IsNullOrEmpty(key))
						{
							pairs.Add(new KeyValuePair<string, string>(key, value));
						}
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			result = pairs;
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
		return result;
	}

	/// <summary>
	/// Creates the root, section and list elements when they are missing. It then updates the first
	/// entry whose key matches, ignoring case, or appends a new entry. The key is stored exactly as
	/// given, while ReadAttributePairs returns it upper-cased. The document is always saved and the
	/// result is always true.
	/// </summary>
	internal static bool WriteAttributePair(string section, string childName, KeyValuePair<string, string> pair) {
		object lockObject;
		Monitor.Enter(lockObject = typeof(XmlSettingsStore));
		bool result;
		try
		{
			bool changed = false;
			XmlDocument document = XmlSettingsStore.LoadDocument();
			XmlNode sectionNode = null;
			XmlElement root = null;
			XmlNode listNode = null;
			if (document.DocumentElement == null)
			{
				root = document.CreateElement(XmlSettingsStore.RootElementName);
				document.AppendChild(root);
			}
			else
			{
				root = document.DocumentElement;
			}
			// After a new root has been appended, DocumentElement is that root, so the section
			// search runs under it.
			sectionNode = XmlConfigStore.FindChild(document.DocumentElement, section, null, null, true);
			if (sectionNode == null)
			{
				sectionNode = document.CreateElement(section);
				root.AppendChild(sectionNode);
			}
			listNode = XmlConfigStore.FindChild(sectionNode, childName, null, null, true);
			if (listNode == null)
			{
				XmlElement newList = document.CreateElement(childName);
				sectionNode.AppendChild(newList);
				listNode = newList;
			}
			XmlNode entry = null;
			foreach (XmlNode item in listNode.ChildNodes)
			{
				// Only the first matching entry is changed; any later entry with the same key
				// keeps its old value.
				if (item.Attributes[StringResources.DecodeString(-1158649946)] != null && string.Compare(item.Attributes[StringResources.DecodeString(-1158649946)].Value.ToString(), pair.Key, true) == 0)
				{
					if (item.Attributes[StringResources.DecodeString(-1158649940)] != null)
					{
						item.Attributes[StringResources.DecodeString(-1158649940)].Value = pair.Value;
					}
					else
					{
						XmlAttribute valueAttribute = document.CreateAttribute(StringResources.DecodeString(-1158649940));
						valueAttribute.Value = pair.Value;
						item.Attributes.Append(valueAttribute);
					}
					entry = item;
					break;
				}
			}
			if (entry == null)
			{
				entry = document.CreateElement(StringResources.DecodeString(-1158649768));
				XmlAttribute attribute = document.CreateAttribute(StringResources.DecodeString(-1158649946));
				attribute.Value = pair.Key;
				entry.Attributes.Append(attribute);
				attribute = document.CreateAttribute(StringResources.DecodeString(-1158649940));
				attribute.Value = pair.Value;
				entry.Attributes.Append(attribute);
				listNode.AppendChild(entry);
			}
			changed = true;
			if (changed)
			{
				XmlSettingsStore.SaveDocument(document);
			}
			result = changed;
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
		return result;
	}

	/// <summary>
	/// Removes the first entry whose key attribute matches key, ignoring case. It saves and returns
	/// true only when an entry was removed, and returns false when the section, list or entry is
	/// missing.
	/// </summary>
	internal static bool RemoveAttributeMatch(string section, string childName, string key) {
		object lockObject;
		Monitor.Enter(lockObject = typeof(XmlSettingsStore));
		bool result;
		try
		{
			bool changed = false;
			XmlNode listNode = null;
			XmlDocument document = XmlSettingsStore.LoadDocument();
			listNode = XmlConfigStore.FindSectionChild(document, section, childName);
			if (listNode != null)
			{
				XmlNode match = null;
				foreach (XmlNode item in listNode.ChildNodes)
				{
					if (item.Attributes[StringResources.DecodeString(-1158649946)] != null && string.Compare(item.Attributes[StringResources.DecodeString(-1158649946)].Value.ToString(), key, true) == 0)
					{
						match = item;
						break;
					}
				}
				if (match != null)
				{
					listNode.RemoveChild(match);
					changed = true;
				}
				if (changed)
				{
					XmlSettingsStore.SaveDocument(document);
				}
			}
			result = changed;
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
		return result;
	}

	/// <summary>
	/// Returns null when either the section or the child under it is missing.
	/// </summary>
	private static XmlNode FindSectionChild(XmlDocument document, string section, string childName) {
		XmlNode child = null;
		XmlNode sectionNode = XmlConfigStore.FindChild(document.DocumentElement, section, null, null, true);
		if (sectionNode != null)
		{
			child = XmlConfigStore.FindChild(sectionNode, childName, null, null, true);
		}
		return child;
	}

	/// <summary>
	/// Returns the first child whose name matches. A null parent gives null. With an empty
	/// attributeName the name alone is enough. Otherwise the child must also have an attribute
	/// whose name and value both match, and the scan moves on to later children when it has none.
	/// Every caller here passes no attribute and ignores case.
	/// </summary>
	private static XmlNode FindChild(XmlNode parent, string name, string attributeName, string attributeValue, bool ignoreCase) {
		XmlNode found = null;
		if (parent == null)
		{
			return found;
		}
		IEnumerator enumerator = parent.ChildNodes.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				XmlNode child = (XmlNode)enumerator.Current;
				if (string.Compare(child.Name, name, ignoreCase) == 0)
				{
					if (string.IsNullOrEmpty(attributeName))
					{
						found = child;
						break;
					}
					// Every attribute is checked; any single match marks the child as found.
					foreach (XmlAttribute attribute in child.Attributes)
					{
						if (string.Compare(attribute.Name, attributeName, ignoreCase) == 0 && string.Compare(attribute.Value, attributeValue, ignoreCase) == 0)
						{
							found = child;
						}
					}
					if (found != null)
					{
						break;
					}
				}
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		return found;
	}
}
