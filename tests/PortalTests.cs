/*
 * Runs the client's server dialog against a local Portal that serves a private copy of its folder
 * on a free port, so a test can delete parts of it without affecting others. Log messages are
 * gathered into a list for the asserts. xUnit builds a new instance per test, so each test gets
 * its own folder, port and portal, which Dispose stops.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using Brarolio.lorrevex;
using Brarolio.lorrevex.srv;
using ICSharpCode.SharpZipLib.Zip;
using PortalStandIn;
using Xunit;

namespace Brarolio.Tests
{
	/// <summary>
	/// Against the portal stand-in, started for each test on a free port over a copy of its folder.
	/// </summary>
	public class PortalTests : IDisposable
	{
		private string portalFolder = TestData.NewFolder();
		private string serverUri;
		private Portal portal;
		private ArrayList messages = new ArrayList();

		public PortalTests()
		{
			TestData.CopyFolder(TestData.PortalFolder, portalFolder);
			int port = TestData.FreePort();
			serverUri = "http://localhost:" + port + "/";
			portal = new Portal(portalFolder);
			portal.Start(port);
			Log.Initialize(delegate(string message, int percent, int maximum) { messages.Add(message); });
		}

		public void Dispose()
		{
			portal.Stop();
		}

		/// <summary>
		/// Returns options whose config folders already hold the portal's xml and xsd files,
		/// pointed at this portal with the given password; FormServerProcess takes no options
		/// argument, so the first test ignores the return value.
		/// </summary>
		private AppOptions signIn(string password)
		{
			AppOptions ao = TestData.OptionsWithConfigs();
			ao.ServerUri = serverUri;
			ao.Email = TestData.Email;
			ao.Password = password;
			return ao;
		}

		[Fact]
		public void StartRunWithAWrongPasswordEndsWithThePortalsMessage()
		{
			signIn("parola-veche");

			new FormServerProcess()._runAllAtBegin();

			// A wrong password ends the run with the portal's own error text as the last log
			// message.
			Assert.Equal("E-mail sau parola gresita.", messages[messages.Count - 1]);
		}

		[Fact]
		public void StartRunInStepWithThePortalChangesNothing()
		{
			AppOptions ao = signIn(TestData.Password);
			// Each entry is a path plus its contents in Base64, so any change to a file name or
			// its bytes makes the two arrays differ.
			Func<string[]> configFiles = () => Directory.GetFiles(ao.PathConfig, "*", SearchOption.AllDirectories)
				.Select(f => f + " " + Convert.ToBase64String(File.ReadAllBytes(f))).ToArray();
			string[] before = configFiles();

			new FormServerProcess()._runAllAtBegin();

			Assert.Equal(new string[] { "Conectare la server " + serverUri, "Dialogul cu serverul s-a incheiat cu succes!" }, messages.ToArray());
			Assert.Equal(before, configFiles());
		}

		[Fact]
		public void StartRunKeepsTheConfigsWhenTheFileListFails()
		{
			AppOptions ao = signIn(TestData.Password);
			// Removing the portal's xml folder makes its file listing fail; the two config files
			// copied by OptionsWithConfigs must still be there afterwards.
			Directory.Delete(Path.Combine(portalFolder, "xml"), true);

			new FormServerProcess()._runAllAtBegin();

			Assert.Equal("Eroare conectare la server: verificati adresa!", messages[messages.Count - 1]);
			Assert.Equal(2, Directory.GetFiles(ao.PathConfig, "*", SearchOption.AllDirectories).Length);
		}

		[Fact]
		public void UploadAnswers101ForAFileInTheZipAnd102ForOneMissing()
		{
			AppOptions ao = signIn(TestData.Password);
			ListFileClass lf = new ListFileClass(TestData.Sample);
			lf.Transformer = FileTransformerCollection.LoadFromFolder(ao.PathConfigXML).Analyze(TestData.Sample);
			lf.TransformAndConcat();
			string sqlName = Path.GetFileName(lf.DestinationFilePath);
			string zipPath = Path.Combine(TestData.NewFolder(), "trimis.zip");
			using (ZipOutputStream zos = new ZipOutputStream(File.Create(zipPath)))
			{
				zos.SetLevel(4);
				byte[] sql = File.ReadAllBytes(lf.DestinationFilePath);
				ZipEntry entry = new ZipEntry(sqlName);
				entry.Size = sql.Length;
				zos.PutNextEntry(entry);
				zos.Write(sql, 0, sql.Length);
			}
			// fentry1 names the SQL file that is in the zip and fentry2 a file that is not, so
			// each gets its own answer line.
			NameValueCollection entries = new NameValueCollection();
			entries.Add("fentry1", "I|SIUI-RL|1.0|" + lf.TableCodeID + "|" + sqlName);
			entries.Add("fentry2", "I|SIUI-RL|1.0|" + lf.TableCodeID + "|lipsa.sql");
			Server srv = new Server(serverUri.TrimEnd('/'));
			// The third |-separated field of the login answer is used as the upload token.
			string token = Encoding.UTF8.GetString(srv.Post("/login", ao.Email, ao.Password)).Split('|')[2];

			string[] answer = Encoding.UTF8.GetString(srv.UploadZipFile("upload", ao.Email, token, entries, zipPath)).Split('\n');

			// Two elements after splitting on newline means exactly two answer lines and no
			// trailing newline.
			Assert.Equal(2, answer.Length);
			Assert.Equal(new string[] { "R", "SIUI-RL", "1.0", lf.TableCodeID.ToString(), "fentry1", "101", sqlName, "Primit" }, answer[0].Split('|'));
			Assert.Equal("102", answer[1].Split('|')[5]);
			Assert.Equal("lipsa.sql", answer[1].Split('|')[6]);
			// Code 101 also means the portal stored the file in its inbox byte for byte.
			Assert.Equal(File.ReadAllBytes(lf.DestinationFilePath), File.ReadAllBytes(Path.Combine(portalFolder, "inbox", sqlName)));
		}
	}
}
