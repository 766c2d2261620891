using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace Brarolio.lorrevex.srv
{
	/// <summary>
	/// Clientul portalului: fiecare actiune este un POST la adresa serverului + actiune. O cerere
	/// esuata arunca o exceptie, pe care o prind apelantii.
	/// </summary>
	public class Server
	{
		private string uri;

		public Server(string uri)
		{
			this.uri = uri.EndsWith("/") ? uri : uri + "/";
		}

		private string actionUri(string action)
		{
			return uri + action.TrimStart('/');
		}

		/// <summary>
		/// Trimite campurile email si secret (parola la "login", altfel tokenul) ca formular.
		/// </summary>
		public byte[] Post(string action, string email, string secret)
		{
			NameValueCollection fields = new NameValueCollection();
			fields.Add("email", email);
			fields.Add("secret", secret);
			using (WebClient client = new WebClient())
			{
				return client.UploadValues(actionUri(action), "POST", fields);
			}
		}

		/// <summary>
		/// Trimite multipart/form-data: campurile email, secret si fiecare intrare (fentry1,
		/// fentry2, ...), apoi arhiva zip ca fisierul "file".
		/// </summary>
		public byte[] UploadZipFile(string action, string email, string token, NameValueCollection entries, string zipPath)
		{
			string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
			NameValueCollection fields = new NameValueCollection();
			fields.Add("email", email);
			fields.Add("secret", token);
			fields.Add(entries);

			MemoryStream body = new MemoryStream();
			StringBuilder head = new StringBuilder();
			foreach (string name in fields.Keys)
			{
				head.Append("--" + boundary + "\r\n");
				head.Append("Content-Disposition: form-data; name=\"" + name + "\"\r\n\r\n");
				head.Append(fields[name] + "\r\n");
			}
			head.Append("--" + boundary + "\r\n");
			head.Append("Content-Disposition: form-data; name=\"file\"; filename=\"" + Path.GetFileName(zipPath) + "\"\r\n");
			head.Append("Content-Type: application/zip\r\n\r\n");
			byte[] bytes = Encoding.UTF8.GetBytes(head.ToString());
			body.Write(bytes, 0, bytes.Length);
			bytes = File.ReadAllBytes(zipPath);
			body.Write(bytes, 0, bytes.Length);
			bytes = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
			body.Write(bytes, 0, bytes.Length);

			using (WebClient client = new WebClient())
			{
				client.Headers.Add("Content-Type", "multipart/form-data; boundary=" + boundary);
				return client.UploadData(actionUri(action), "POST", body.ToArray());
			}
		}
	}
}
