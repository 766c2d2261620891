using System;
using System.Collections;
using System.Xml;

namespace Brarolio.lorrevex
{
	/// <summary>
	/// Ce se retine despre un element al raportului cat timp acesta este citit: numele, adancimea,
	/// atributele si parintele, fara a tine tot documentul in memorie.
	/// </summary>
	public class XmlNodeHelper
	{
		private XmlNodeHelper parent;
		private int depth;
		private string completePath;
		private Hashtable attributes = new Hashtable();

		/// <summary>
		/// Citeste elementul pe care sta cititorul.
		/// </summary>
		public static XmlNodeHelper FromReader(XmlReader reader, XmlNodeHelper parent)
		{
			XmlNodeHelper node = new XmlNodeHelper();
			node.parent = parent;
			node.depth = reader.Depth;
			node.completePath = (parent != null ? parent.CompletePath : "") + "/" + reader.LocalName;
			while (reader.MoveToNextAttribute())
				node.attributes[reader.LocalName] = reader.Value;
			reader.MoveToElement();
			return node;
		}

		public XmlNodeHelper Parent
		{
			get { return parent; }
		}

		public int Depth
		{
			get { return depth; }
		}

		/// <summary>
		/// Numele elementelor de la radacina pana la acesta, fiecare dupa un "/", de exemplu
		/// "/raport/pacient/internare".
		/// </summary>
		public string CompletePath
		{
			get { return completePath; }
		}

		/// <summary>
		/// Valoarea atributului cu numele dat; un atribut care lipseste da "".
		/// </summary>
		public string this[string name]
		{
			get { return attributes.ContainsKey(name) ? (string)attributes[name] : ""; }
		}
	}
}
