using System;
using System.IO;

namespace Brarolio.lorrevex
{
	/// <summary>
	/// Scrie comenzile INSERT ale unui fisier de iesire, cate una pe linie.
	/// </summary>
	public class XmlSqlFileWriter
	{
		private StreamWriter writer;
		private string insertCommand;

		public XmlSqlFileWriter(string id, StreamWriter writer, string insertCommand)
		{
			this.writer = writer;
			this.insertCommand = insertCommand;
		}

		/// <summary>
		/// Scrie comanda de inserare cu valorile randului, de exemplu ('a','b').
		/// </summary>
		public void Write(string row)
		{
			writer.WriteLine(insertCommand + " VALUES " + row + ";");
		}

		public void CloseWriter()
		{
			writer.Flush();
			writer.Close();
		}
	}
}
