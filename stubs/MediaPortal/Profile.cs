// Stand-in of the MediaPortal host's configuration folder and settings file, not the real ones:
// just the members that the yrWeather plug-in, the runner and the tests call.
using System;
using System.IO;
using System.Xml;
using MediaPortal.Configuration;

namespace MediaPortal.Configuration
{
	public static class Config
	{
		public enum Dir
		{
			Config,
		}

		/// <summary>
		/// The folder that holds config/. The runner keeps the current directory; tests choose their own.
		/// </summary>
		public static string BasePath = Environment.CurrentDirectory;

		public static string GetFolder(Dir path)
		{
			return Path.Combine(BasePath, "config");
		}

		public static string GetFile(Dir path, string fileName)
		{
			return Path.Combine(GetFolder(path), fileName);
		}
	}
}

namespace MediaPortal.Profile
{
	/// <summary>
	/// An XML file of sections and entries:
	/// &lt;profile&gt;&lt;section name="..."&gt;&lt;entry name="..."&gt;value&lt;/entry&gt;&lt;/section&gt;&lt;/profile&gt;.
	/// Changes are written when the object is disposed.
	/// </summary>
	public class Settings : IDisposable
	{
		readonly string _fileName;
		readonly XmlDocument _document = new XmlDocument();
		bool _changed = false;

		public Settings(string fileName)
		{
			_fileName = fileName;
			if (File.Exists(fileName))
			{
				_document.Load(fileName);
			}
			else
			{
				_document.AppendChild(_document.CreateElement("profile"));
			}
		}

		public string GetValueAsString(string section, string entry, string strDefault)
		{
			XmlElement value = Find(Find(_document.DocumentElement, "section", section, false), "entry", entry, false);
			return value == null ? strDefault : value.InnerText;
		}

		public void SetValue(string section, string entry, object objValue)
		{
			Find(Find(_document.DocumentElement, "section", section, true), "entry", entry, true).InnerText = objValue.ToString();
			_changed = true;
		}

		public void Dispose()
		{
			if (_changed)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(_fileName));
				_document.Save(_fileName);
				_changed = false;
			}
		}

		static XmlElement Find(XmlElement parent, string tag, string name, bool create)
		{
			if (parent == null)
			{
				return null;
			}
			foreach (XmlElement child in parent.SelectNodes(tag))
			{
				if (child.GetAttribute("name") == name)
				{
					return child;
				}
			}
			if (!create)
			{
				return null;
			}
			XmlElement added = parent.OwnerDocument.CreateElement(tag);
			added.SetAttribute("name", name);
			return (XmlElement)parent.AppendChild(added);
		}
	}

	/// <summary>
	/// The host's own settings file, MediaPortal.xml in the Config folder.
	/// </summary>
	public class MPSettings : Settings
	{
		public MPSettings() : base(Config.GetFile(Config.Dir.Config, "MediaPortal.xml"))
		{
		}
	}
}
