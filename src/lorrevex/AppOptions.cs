/*
 * Keeps the portal address, e-mail and password in one shared instance, stored in optiuni.xml in
 * the data folder, and derives the config, config/xml and config/xsd paths from that folder.
 * Initialize must be called first, because it sets the paths, loads any saved file and publishes
 * the instance; until then Instance is null. Save rewrites the whole file from the current values.
 */
using System;
using System.IO;
using System.Xml;

namespace Brarolio.lorrevex
{
	/// <summary>
	/// Optiunile aplicatiei, pastrate intre rulari in fisierul optiuni.xml din folderul de date.
	/// </summary>
	public class AppOptions
	{
		private static AppOptions instance;
		private string optionsFile;
		private string pathConfig;
		private string serverUri = "http://portal-spital.example/";
		private string email = "";
		private string password = "";

		/// <summary>
		/// Creeaza optiunile pentru folderul de date si citeste ce a pastrat o rulare anterioara.
		/// </summary>
		public static AppOptions Initialize(string appData)
		{
			AppOptions ao = new AppOptions();
			ao.optionsFile = Path.Combine(appData, "optiuni.xml");
			ao.pathConfig = Path.Combine(appData, "config");
			if (File.Exists(ao.optionsFile))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(ao.optionsFile);
				// If a saved file lacks the server, email or parola element, the indexer gives
				// null and this line throws, so Initialize fails instead of keeping the defaults.
				ao.serverUri = doc.DocumentElement["server"].InnerText;
				ao.email = doc.DocumentElement["email"].InnerText;
				ao.password = doc.DocumentElement["parola"].InnerText;
			}
			instance = ao;
			return ao;
		}

		public static AppOptions Instance
		{
			get { return instance; }
		}

		public string PathConfig
		{
			get { return pathConfig; }
		}

		public string PathConfigXML
		{
			get { return Path.Combine(pathConfig, "xml"); }
		}

		public string PathConfigXSD
		{
			get { return Path.Combine(pathConfig, "xsd"); }
		}

		public string ServerUri
		{
			get { return serverUri; }
			set { serverUri = value; }
		}

		public string Email
		{
			get { return email; }
			set { email = value; }
		}

		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		/// <summary>
		/// Pastreaza optiunile pentru rularile urmatoare.
		/// </summary>
		public void Save()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("optiuni");
			doc.AppendChild(root);
			root.AppendChild(doc.CreateElement("server")).InnerText = serverUri;
			root.AppendChild(doc.CreateElement("email")).InnerText = email;
			root.AppendChild(doc.CreateElement("parola")).InnerText = password;
			// Creates the data folder on the first save, when it may not exist yet; if the folder
			// already exists, CreateDirectory does nothing.
			Directory.CreateDirectory(Path.GetDirectoryName(optionsFile));
			doc.Save(optionsFile);
		}
	}
}
