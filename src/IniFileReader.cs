using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GalroVex
{
	// The ini files are XML: <ini><section name="Settings"><key name="Language" value="2"/></section></ini>.
	// Section and key names match without regard to case; callers save with XmlDoc.Save(path).
	internal class IniFileReader
	{
		private XmlDocument _xmlDoc = new XmlDocument();
		private bool _bLoaded = true;

		public XmlDocument XmlDoc
		{
			get { return _xmlDoc; }
		}

		public IniFileReader(string sFile)
		{
			try
			{
				if (File.Exists(sFile))
				{
					_xmlDoc.Load(sFile);
				}
			}
			catch (Exception)
			{
				// An unreadable file cannot be read from, and a save replaces it with a new document.
				_bLoaded = false;
				_xmlDoc = new XmlDocument();
			}
			if (_xmlDoc.DocumentElement == null)
			{
				_xmlDoc.AppendChild(_xmlDoc.CreateElement("ini"));
			}
		}

		private XmlElement FindChild(XmlElement parent, string sTag, string sName)
		{
			foreach (XmlNode n in parent.ChildNodes)
			{
				if (n is XmlElement e && e.Name == sTag && string.Compare(e.GetAttribute("name"), sName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return e;
				}
			}
			return null;
		}

		private XmlElement FindSection(string sSection)
		{
			if (!_bLoaded)
			{
				throw new IniFileReaderNotInitializedException();
			}
			return FindChild(_xmlDoc.DocumentElement, "section", sSection);
		}

		// Value of the key, or null when the section or key is missing.
		public string GetIniValue(string sSection, string sKey)
		{
			XmlElement sect = FindSection(sSection);
			XmlElement key = sect == null ? null : FindChild(sect, "key", sKey);
			return key == null ? null : key.GetAttribute("value");
		}

		// Items come as "key=value", the key lower-cased as the settings cache looks keys up.
		public IEnumerable<string> AllItemsInSection(string sSection)
		{
			List<string> items = new List<string>();
			XmlElement sect = FindSection(sSection);
			if (sect != null)
			{
				foreach (XmlNode n in sect.ChildNodes)
				{
					if (n is XmlElement e && e.Name == "key")
					{
						items.Add(e.GetAttribute("name").ToLower() + "=" + e.GetAttribute("value"));
					}
				}
			}
			return items;
		}

		// Changes the document only; the caller saves it.
		public void SetIniValue(string sSection, string sKey, string sValue)
		{
			XmlElement root = _xmlDoc.DocumentElement;
			XmlElement sect = FindChild(root, "section", sSection);
			if (sect == null)
			{
				sect = _xmlDoc.CreateElement("section");
				sect.SetAttribute("name", sSection);
				root.AppendChild(sect);
			}
			XmlElement key = FindChild(sect, "key", sKey);
			if (key == null)
			{
				key = _xmlDoc.CreateElement("key");
				key.SetAttribute("name", sKey);
				sect.AppendChild(key);
			}
			key.SetAttribute("value", sValue ?? "");
		}
	}
}
