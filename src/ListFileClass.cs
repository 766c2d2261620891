/*
 * Wraps one source file with a replaceable transformer and a random table ID from 10000 to 999998,
 * and reports the file's size as text. TransformAndConcat passes Source and that ID to the
 * transformer, then joins the files it returns into one new temporary .sql file, deleting each
 * piece once copied.
 */
using System;
using System.IO;
using Brarolio.lorrevex;
using System.Collections;

namespace Brarolio
{
	/// <summary>
	/// Represents a file selected by the user for export.
	/// </summary>
	public class ListFileClass
	{
		private FileTransformer transformer;
		private string sourceFilePath;
		private int randomId;

		private string destinationFilePath;
		private bool isTransformed;
		private string niceFileSize;
		/// <summary>
		/// Initializes a new instance of ListFileClass.
		/// </summary>
		/// <param name="sourceFilePath">A full path to the SQL file.</param>
		public ListFileClass(string sourceFilePath)
		{
			this.sourceFilePath = sourceFilePath;
			this.transformer = new UnknownFileTransformer();
			// Generate a random "Table ID" number.
			this.randomId = new Random().Next(10000, 999999);
		}

		public bool IsTransformed
		{
			get { return this.isTransformed; }
		}

		public string DestinationFilePath
		{
			get { return this.destinationFilePath; }
		}

		public int TableCodeID
		{
			get { return this.randomId; }
		}

		public string SourceFileSize
		{
			get
			{
				// The size is worked out once and cached, so later changes to Source do not update
				// it. Example: 1,536,000 bytes becomes 1500 after one division and about 1.46
				// after two, giving "1.5MB".
				if (this.niceFileSize == null)
				{
					FileInfo info = new FileInfo(this.sourceFilePath);
					string [] arr = { "B", "KB", "MB", "GB", "TB" };
					int i = 0;
					double fileSize = info.Length;

					while (fileSize > 1000.0 && i < arr.Length)
					{
						fileSize /= 1024.0;
						++i;
					}

					this.niceFileSize = fileSize.ToString("#.#") + arr[i];
				}

				return this.niceFileSize;
			}
		}

		public void TransformAndConcat()
		{
			// Each call uses a fresh GUID name, so earlier outputs are not overwritten.
			this.destinationFilePath = Path.GetTempPath() + Path.DirectorySeparatorChar + Guid.NewGuid().ToString() + ".sql";
			this.isTransformed = false;

		    ArrayList arr = Transformer.Transform(Source, TableCodeID);

			// On a null result no output file is created and IsTransformed stays false.
			if (arr != null)
			{
				int read;
                byte[] buffer = new byte[16 * 1024];
                using (Stream outputStream = File.OpenWrite(this.destinationFilePath))
				{
					// Pieces are appended in list order through the 16 KB buffer.
					foreach (string file in arr)
					{
					    using (Stream inputStream = File.OpenRead(file))
						{
							while ((read = inputStream.Read(buffer, 0, buffer.Length)) > 0)
							{
							    outputStream.Write(buffer, 0, read);
							}

							inputStream.Close();
						}
						// The transformer's piece is not needed once it is appended.
						File.Delete(file);
					}

					outputStream.Close();
				}

				// This is reached only after every piece has been copied.
				this.isTransformed = true;
			}
		}

		public FileTransformer Transformer
		{
			get { return this.transformer; }
			set { this.transformer = value; }
		}

		public string Source
		{
			get { return this.sourceFilePath; }
			set { this.sourceFilePath = value; }
		}
	}
}
