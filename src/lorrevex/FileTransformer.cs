using System;
using System.Collections;

namespace Brarolio.lorrevex
{
	/// <summary>
	/// Baza tuturor transformatoarelor: recunoaste un fisier si il transforma in fisiere SQL.
	/// </summary>
	public abstract class FileTransformer
	{
		/// <summary>
		/// Calea fisierului de configurare al transformatorului.
		/// </summary>
		protected String configFile;

		public abstract String CodeString { get; }

		public abstract String VersionString { get; }

		public abstract String TypeString { get; }

		public abstract String CanProcessExtension { get; }

		public abstract String ExtensionDescription { get; }

		public abstract bool Analyze(string filePath);

		public abstract ArrayList Transform(string sourceFilePath, int randomId);
	}
}
