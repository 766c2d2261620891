using System;
using System.Collections;

namespace Brarolio.lorrevex
{
	/// <summary>
	/// Transformatorul unui fisier pe care nu il recunoaste niciun alt transformator.
	/// </summary>
	public class UnknownFileTransformer : FileTransformer
	{
		public override String CodeString
		{
			get { return ""; }
		}

		public override String VersionString
		{
			get { return ""; }
		}

		public override String TypeString
		{
			get { return "Necunoscut"; }
		}

		/// <summary>
		/// null: fisierul nu poate fi procesat, deci nu poate fi trimis.
		/// </summary>
		public override String CanProcessExtension
		{
			get { return null; }
		}

		public override String ExtensionDescription
		{
			get { return ""; }
		}

		public override bool Analyze(string filePath)
		{
			return false;
		}

		public override ArrayList Transform(string sourceFilePath, int randomId)
		{
			return null;
		}
	}
}
