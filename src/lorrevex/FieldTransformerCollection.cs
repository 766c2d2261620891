using System;
using System.Globalization;

namespace Brarolio.lorrevex
{
	/// <summary>
	/// Transformarile de camp pe care le cere o configurare prin transform="..." parameters="...".
	/// </summary>
	public class FieldTransformerCollection
	{
		private static FieldTransformerCollection instance = new FieldTransformerCollection();

		public static FieldTransformerCollection Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Aplica transformarea cu numele dat. "date": parametrii dau formatul datei primite,
		/// rezultatul este yyyy-MM-dd.
		/// </summary>
		public string Transform(string name, string value, string parameters)
		{
			if (name == "date")
				return DateTime.ParseExact(value, parameters, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			throw new ArgumentException("Transformare necunoscuta: " + name);
		}
	}
}
