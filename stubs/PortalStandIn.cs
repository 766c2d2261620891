// Inlocuitorul portalului (portal-spital.example): un server HTTP mic, pe aceasta masina, care
// raspunde ca portalul la login, config, file/xml|xsd/<nume> si upload, din folderul sau de date
// (users.txt, xml/, xsd/ si inbox/ pentru ce primeste).
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace PortalStandIn
{
	public class Portal
	{
		private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
		private const string BadToken = "V|fail|Sesiune invalida, autentificati-va din nou.";
		private string folder;
		private Hashtable tokens = Hashtable.Synchronized(new Hashtable());
		private HttpListener listener = new HttpListener();

		public Portal(string folder)
		{
			this.folder = folder;
			Directory.CreateDirectory(Path.Combine(folder, "inbox"));
		}

		/// <summary>Utilizare: PortalStandIn.exe PORT FOLDER_DATE</summary>
		public static void Main(string[] args)
		{
			new Portal(args[1]).Start(int.Parse(args[0]));
			Console.WriteLine("Portal pe http://localhost:" + args[0] + "/ din " + args[1] + ". Ctrl+C opreste.");
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start(int port)
		{
			listener.Prefixes.Add("http://localhost:" + port + "/");
			listener.Start();
			Thread thread = new Thread(serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		private void serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				int status = 200;
				byte[] answer;
				try
				{
					answer = handle(context.Request, ref status);
				}
				catch (Exception ex)
				{
					status = 500;
					answer = Encoding.UTF8.GetBytes(ex.Message);
				}
				Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + status);
				context.Response.StatusCode = status;
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
		}

		private byte[] handle(HttpListenerRequest request, ref int status)
		{
			string action = request.Url.AbsolutePath.TrimStart('/');
			byte[] body;
			using (MemoryStream ms = new MemoryStream())
			{
				request.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			byte[] zip = null;
			NameValueCollection fields = request.ContentType != null && request.ContentType.StartsWith("multipart/form-data")
				? readMultipart(body, request.ContentType.Substring(request.ContentType.IndexOf("boundary=") + 9), out zip)
				: HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));

			if (action == "login")
				return text(login(fields["email"], fields["secret"]));
			bool tokenOk = fields["secret"] != null && tokens.ContainsKey(fields["secret"]);
			if (action == "config")
				return text(tokenOk ? configList() : BadToken);
			if (action == "upload")
				return text(tokenOk ? upload(fields, zip) : BadToken);
			string[] parts = action.Split('/');
			if (parts.Length == 3 && parts[0] == "file" && (parts[1] == "xml" || parts[1] == "xsd"))
			{
				string path = Path.Combine(Path.Combine(folder, parts[1]), parts[2]);
				if (!tokenOk)
					status = 403;
				else if (File.Exists(path))
					return File.ReadAllBytes(path);
				else
					status = 404;
				return new byte[0];
			}
			status = 404;
			return new byte[0];
		}

		private static byte[] text(string s)
		{
			return Encoding.UTF8.GetBytes(s);
		}

		private string login(string email, string password)
		{
			foreach (string line in File.ReadAllLines(Path.Combine(folder, "users.txt")))
			{
				string[] user = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (!line.StartsWith("#") && user.Length == 2 && user[0] == email && user[1] == password)
				{
					string token = Guid.NewGuid().ToString("N");
					tokens[token] = email;
					return "L|ok|" + token;
				}
			}
			return "L|fail|E-mail sau parola gresita.";
		}

		/// <summary>"C|nume|sha1" pentru fiecare configurare, "S|nume|sha1" pentru fiecare schema.</summary>
		private string configList()
		{
			ArrayList lines = new ArrayList();
			foreach (string file in Directory.GetFiles(Path.Combine(folder, "xml")))
				lines.Add("C|" + Path.GetFileName(file) + "|" + sha1(file));
			foreach (string file in Directory.GetFiles(Path.Combine(folder, "xsd")))
				lines.Add("S|" + Path.GetFileName(file) + "|" + sha1(file));
			return string.Join("\n", (string[])lines.ToArray(typeof(string)));
		}

		private static string sha1(string file)
		{
			using (SHA1 hash = SHA1.Create())
				return Convert.ToBase64String(hash.ComputeHash(File.ReadAllBytes(file)));
		}

		/// <summary>
		/// Fiecare intrare "I|cod|versiune|idTabel|fisier" primeste o linie
		/// "R|cod|versiune|idTabel|fentryN|101|fisier|Primit", sau 102 cu motivul refuzului.
		/// </summary>
		private string upload(NameValueCollection fields, byte[] zipBytes)
		{
			Hashtable published = new Hashtable();
			foreach (string file in Directory.GetFiles(Path.Combine(folder, "xml")))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(file);
				published[doc.DocumentElement.GetAttribute("code") + "|" + doc.DocumentElement.GetAttribute("version")] = file;
			}

			ArrayList lines = new ArrayList();
			ZipFile zip = zipBytes != null ? new ZipFile(new MemoryStream(zipBytes)) : null;
			for (int i = 1; fields["fentry" + i] != null; i++)
			{
				string[] entry = fields["fentry" + i].Split('|');
				if (entry.Length != 5 || entry[0] != "I")
				{
					lines.Add("R||||fentry" + i + "|102||Intrare invalida");
					continue;
				}
				string fileName = Path.GetFileName(entry[4]);
				ZipEntry zipEntry = zip != null ? zip.GetEntry(fileName) : null;
				string code = "101", message = "Primit";
				if (zipEntry == null)
				{
					code = "102";
					message = "Fisierul lipseste din arhiva";
				}
				else if (zipEntry.Size == 0)
				{
					code = "102";
					message = "Fisierul este gol";
				}
				else if (!published.ContainsKey(entry[1] + "|" + entry[2]))
				{
					code = "102";
					message = "Configurare necunoscuta " + entry[1] + " " + entry[2];
				}
				else
				{
					using (Stream input = zip.GetInputStream(zipEntry))
					using (Stream output = File.Create(Path.Combine(Path.Combine(folder, "inbox"), fileName)))
						input.CopyTo(output);
				}
				lines.Add("R|" + entry[1] + "|" + entry[2] + "|" + entry[3] + "|fentry" + i + "|" + code + "|" + fileName + "|" + message);
			}
			return string.Join("\n", (string[])lines.ToArray(typeof(string)));
		}

		/// <summary>Campurile unui formular multipart/form-data; partea "file" iese in zip.</summary>
		private static NameValueCollection readMultipart(byte[] body, string boundary, out byte[] zip)
		{
			NameValueCollection fields = new NameValueCollection();
			zip = null;
			foreach (string part in Latin1.GetString(body).Split(new string[] { "--" + boundary }, StringSplitOptions.None))
			{
				int headEnd = part.IndexOf("\r\n\r\n");
				if (headEnd < 0)
					continue;
				string head = part.Substring(0, headEnd);
				string value = part.Substring(headEnd + 4, part.Length - headEnd - 6);
				int nameAt = head.IndexOf("name=\"") + 6;
				string name = head.Substring(nameAt, head.IndexOf('"', nameAt) - nameAt);
				if (name == "file")
					zip = Latin1.GetBytes(value);
				else
					fields.Add(name, Encoding.UTF8.GetString(Latin1.GetBytes(value)));
			}
			return fields;
		}
	}
}
