using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Brarolio.lorrevex;
using Xunit;

// AppOptions and Log are one instance per program, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brarolio.Tests
{
	/// <summary>
	/// The sample report, the configs that the portal stand-in publishes, and fresh folders.
	/// </summary>
	internal static class TestData
	{
		public static readonly string Root = findRoot();
		public static readonly string PortalFolder = Path.Combine(Root, "stubs", "portal");
		public static readonly string Sample = Path.Combine(Root, "samples", "raport-lunar-siui.xml");
		public const string Email = "statistica@spital-judetean.example";
		public const string Password = "parola2026";

		private static string findRoot()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Brarolio.slnx")))
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			return dir;
		}

		public static string NewFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "brarolio-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// Options on a new data folder whose config folders hold what the portal publishes, as
		/// after a start run.
		/// </summary>
		public static AppOptions OptionsWithConfigs()
		{
			AppOptions ao = AppOptions.Initialize(NewFolder());
			CopyFolder(Path.Combine(PortalFolder, "xml"), ao.PathConfigXML);
			CopyFolder(Path.Combine(PortalFolder, "xsd"), ao.PathConfigXSD);
			return ao;
		}

		public static void CopyFolder(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach (string dir in Directory.GetDirectories(from))
				CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
		}

		/// <summary>The sample report with one change, written to a new folder.</summary>
		public static string SampleVariant(string name, string oldText, string newText)
		{
			string path = Path.Combine(NewFolder(), name);
			File.WriteAllText(path, File.ReadAllText(Sample).Replace(oldText, newText));
			return path;
		}

		public static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
