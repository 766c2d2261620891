using System;
using System.Collections;
using System.IO;

namespace Brarolio.lorrevex
{
	/// <summary>
	/// Transformatoarele incarcate din configurarile XML primite de la portal.
	/// </summary>
	public class FileTransformerCollection : IEnumerable
	{
		private ArrayList transformers = new ArrayList();

		/// <summary>
		/// Creeaza cate un transformator pentru fiecare configurare *.xml din folder. O configurare
		/// care nu se poate incarca este trecuta in log si sarita.
		/// </summary>
		public static FileTransformerCollection LoadFromFolder(string folder)
		{
			FileTransformerCollection res = new FileTransformerCollection();
			foreach (string configFile in Directory.GetFiles(folder, "*.xml"))
			{
				try
				{
					res.transformers.Add(new SiuiXmlFileTransformer(configFile));
				}
				catch (Exception ex)
				{
					Log.Instance.Push("Configurare invalida " + Path.GetFileName(configFile) + ": " + ex.Message);
				}
			}
			return res;
		}

		/// <summary>
		/// Primul transformator care recunoaste fisierul; daca nu exista, unul necunoscut.
		/// </summary>
		public FileTransformer Analyze(string filePath)
		{
			foreach (FileTransformer transformer in transformers)
			{
				try
				{
					if (transformer.Analyze(filePath))
						return transformer;
				}
				catch (Exception ex)
				{
					Log.Instance.Push("Eroare la analiza " + Path.GetFileName(filePath) + ": " + ex.Message);
				}
			}
			return new UnknownFileTransformer();
		}

		public IEnumerator GetEnumerator()
		{
			return transformers.GetEnumerator();
		}
	}
}
