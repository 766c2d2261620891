using System;
using System.Collections;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Xml;
using System.Xml.Schema;
using System.IO;

namespace Brarolio.lorrevex
{
	/// <summary>
	/// Avalia e transforma um arquivo xml no banco de dados.
	/// </summary>
	internal class SiuiXmlFileTransformer : FileTransformer
	{
		private System.Xml.XmlDocument doc;
		private int hasError;
		private Hashtable pWriters, pNodePaths;
		
		private SiuiXmlFileTransformer()
		{
			doc = null;
		}

		/// <summary>
		/// Inicializa os dados do transformador.
		/// </summary>
		/// <param name="filePath">Caminho para o arquivo de configuração.</param>
		public SiuiXmlFileTransformer(String filePath)
		{
			configFile = filePath;
			Load();
		}

		private void Load()
		{
			doc = new XmlDocument();
			// No resolver is set, so external references in the configuration file are not fetched
			// while it loads.
			doc.XmlResolver = null;
			doc.Load(configFile);
		}

		/// <summary>
		/// Retorna o código da entidade a que corresponde este arquivo.
		/// </summary>
		public override String CodeString
		{
			get { return doc.DocumentElement.Attributes["code"].Value; }
		}
		
		/// <summary>
		/// Retorna a versão da entidade a que corresponde este arquivo.
		/// </summary>
		public override String VersionString
		{
			get { return doc.DocumentElement.Attributes["version"].Value; }
		}
		
		/// <summary>
		/// Retorna o tipo de arquivo que este transformador reconhece.
		/// </summary>
		public override String TypeString
		{
			get { return doc.DocumentElement.Attributes["name"].Value; }
		}
		
		public override String CanProcessExtension
		{
			get { return "xml"; }
		}
		
		public override String ExtensionDescription
		{
			get { return "eXtensible Markup Language";}
		}
		
		/// <summary>
		/// Retorna o "código" dado pelo desenvolverdor ao transformador.
		/// Isto é usada principlamente para identificar mensagens de log.
		/// </summary>
		protected String TransCode
		{
			get { return doc.DocumentElement.Attributes["code"].Value; }
		}
		
		/// <summary>
		/// Retorna o nome (descrição) dado àquele transformador.
		/// </summary>
		protected String TransName
		{
			get { return doc.DocumentElement.Attributes["name"].Value + " " +
					 doc.DocumentElement.Attributes["version"].Value; }
		}
		
		/// <summary>
		/// Verifica se a entrada é válida para este transformador.
		/// </summary>
		/// <param name="filePath">String representando um caminho para a entrada
		/// da qual se quer saber se é válida para este transformador.</param>
		/// <returns>true se a entrada for válida para este transformador. Do
		/// contrário, false.</returns>
		public override bool Analyze(string filePath)
		{
			// The "knows" extension is compared to the lowercased file extension, so the
			// configured value must be written in lowercase to match.
			if( "." + doc.DocumentElement.Attributes["knows"].Value != System.IO.Path.GetExtension( filePath.ToLower() ) )
				return false;
				
			Log.Instance.Push( this.TransCode + " - Begin Analyze" );
			Log.Instance.Push( "  File: " + filePath);
			foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
				if(node.NodeType==XmlNodeType.Element)
					if(node.Name=="validator")
						return _validate(node, filePath);
			}
			Log.Instance.Push("  Error: cannot find a validator");
			Log.Instance.Push(this.TransCode + " - End Analyze" );
			return false;
		}
		
		private bool _validate(XmlNode validatorNode, string filePath) {
			bool hasSchema = false;
			foreach (XmlNode node in validatorNode.ChildNodes) {
				if(node.NodeType==XmlNodeType.Element)
					if(node.Name=="schema") {
						hasSchema = true;
						string schemaTargetNS = node.Attributes["targetNS"].Value;
						string schemaPath = AppOptions.Instance.PathConfigXSD+Path.DirectorySeparatorChar+node.Attributes["path"].Value;
						XmlReaderSettings xmlSettings = new XmlReaderSettings();
						xmlSettings.Schemas.Add(schemaTargetNS, schemaPath);
						xmlSettings.ValidationType = ValidationType.Schema;
						xmlSettings.ValidationEventHandler += new ValidationEventHandler(xmlSettings_ValidationEventHandler);
						XmlReader reader = XmlReader.Create( filePath, xmlSettings );
						bool first=true;
						// Reset for each schema, because the field keeps its value from earlier
						// files and schemas.
						hasError=0;
						// The reader is closed also when reading throws on a malformed file.
						using (reader)
						while( reader.Read() ) {
							if (reader.NodeType==XmlNodeType.Element) {
								// Only the root element's xmlns is compared with the schema target
								// namespace, and a mismatch rejects the file before validation
								// goes further.
								if (first) {
									string docNS = reader.GetAttribute("xmlns");
									if (docNS!=schemaTargetNS) {
										reader.Close();
										Log.Instance.Push("  Error: target NS "+ schemaTargetNS+" is not "+docNS+"!");
										Log.Instance.Push(this.TransCode + " - End" );
										return false;
									}
									first=false;
								}
							}
							// The handler sets hasError during Read, so the file is rejected at
							// the first warning or error and no further messages are logged.
							if (hasError>0) {
								reader.Close();
								return false;
							}
						}
						reader.Close();
					}
			}
			if (!hasSchema) {
				Log.Instance.Push("  Error: No shema in validator!");
				Log.Instance.Push(this.TransCode + " - End" );
				return false;
			}
			Log.Instance.Push("  Success!");
			Log.Instance.Push(this.TransCode + " - End" );
			return true;
		}
		
		private void xmlSettings_ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs e) {
			if(e.Severity == XmlSeverityType.Warning)
			{
				Log.Instance.Push( "  Rejected: " + e.Message );
				// Warnings reject the file just like errors; the only difference is the stored
				// level.
				hasError=2;
			}
			else if(e.Severity == XmlSeverityType.Error)
			{
				Log.Instance.Push( "  Rejected: " + e.Message );
				hasError=3;
			}
		}

		/// <summary>
		/// Processa o arquivo dado como entrada e o transforma em arquivos
		/// SQL que contêm os dados que remetem ao arquivo de entrada.
		/// </summary>
		/// <param name="sourceFilePath">String representando o caminho para o arquivo
		/// de entrada.</param>
		/// <returns>Lista com os caminhos para os arquivos de saída.</returns>
		public override ArrayList Transform(string sourceFilePath, int randomId)
		{
			if(sourceFilePath==null)
				return null;
			foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
				if(node.NodeType==XmlNodeType.Element)
					if(node.Name=="import")
						return _import(node, sourceFilePath, randomId);
			}
			return null;
		}
		
		private ArrayList _import(XmlNode importNode, string sourcePath, int randomId) {
			// Writers are rebuilt on each import; two "file" entries with the same id throw on
			// Add.
			pWriters = new Hashtable();
			// Ordered, so the pieces are returned in the order the files are configured.
			System.Collections.Specialized.OrderedDictionary outFiles = new System.Collections.Specialized.OrderedDictionary();
			string rnd = randomId.ToString();
			// Captura os dados dos arquivos de saída
			foreach (XmlNode node in importNode.ChildNodes) {
				if(node.NodeType==XmlNodeType.Element)
					if(node.Name=="files") {
						foreach (XmlNode fileNode in node.ChildNodes) {
							if(fileNode.NodeType==XmlNodeType.Element)
								if(fileNode.Name=="file") {
									string id = fileNode.Attributes["id"].Value;
									string header = fileNode.Attributes["header"]!=null
										? fileNode.Attributes["header"].Value
										: "";
									string command = fileNode.Attributes["insert"].Value;
									// Each output gets its own temporary file, and the list of
									// these paths is what the caller receives.
									string tmpPath=System.IO.Path.GetTempFileName();
									StreamWriter finWriter = new StreamWriter(tmpPath);
									if (header.Length>0)
										finWriter.WriteLine(header.Replace("#rnd#",rnd)+";");
									XmlSqlFileWriter xmlWriter = new XmlSqlFileWriter(id,finWriter,command.Replace("#rnd#", rnd));
									pWriters.Add(id, xmlWriter);
									outFiles.Add(id,tmpPath);
								}
						}
					}
			}
			// Captura os nodos
			pNodePaths = new Hashtable();
			foreach (XmlNode node in importNode.ChildNodes) {
				if(node.NodeType==XmlNodeType.Element)
					if(node.Name=="nodes") {
						foreach (XmlNode nodeNode in node.ChildNodes) {
							if(nodeNode.NodeType==XmlNodeType.Element)
								if(nodeNode.Name=="node") {
									// Source paths must be unique; a duplicate "source" throws on
									// Add.
									pNodePaths.Add(nodeNode.Attributes["source"].Value, nodeNode);
								}
						}
					}
			}
			
			// Percorre o arquivo de entrada
			XmlReaderSettings xmlSettings = new XmlReaderSettings();
			xmlSettings.IgnoreWhitespace = true;
			using (Stream stream = File.OpenRead(sourcePath)) {
				using (XmlReader reader = XmlReader.Create(stream, xmlSettings)) {
					XmlNodeHelper
						prevNode=null,
						currentNode=null;
					while( reader.Read() ) {
						// A reader moving deeper than the last element means that element is the
						// new parent, so the helper chain tracks ancestors without keeping the
						// tree in memory.
						if (prevNode!=null && prevNode.Depth < reader.Depth)
							currentNode = prevNode;
						if (reader.NodeType==XmlNodeType.Element) {
							prevNode = XmlNodeHelper.FromReader(reader, currentNode);
							// Only elements whose full path matches a configured "source" are
							// written; all others just feed the ancestor chain for later "inherit"
							// lookups.
							if (pNodePaths.ContainsKey(prevNode.CompletePath)) {
								processNode(prevNode);
							}
						} else if (reader.NodeType==XmlNodeType.EndElement) {
							// On an end tag the closed element's parent becomes the reference;
							// comparing depth against it on the next read keeps siblings from
							// being nested under each other.
							prevNode = currentNode;
							if (currentNode!=null) currentNode = currentNode.Parent;
						}
					}
				}
			}
			// Writers are closed only after the whole input is read, so the temporary files are
			// complete only once this returns.
			this._closeAllFiles(pWriters);
			ArrayList res = new ArrayList();
			foreach (string writeInfoKey in outFiles.Keys) {
				res.Add(outFiles[writeInfoKey]);
			}
			return res;
		}
		
		private void _closeAllFiles(Hashtable files) {
			foreach (string fileKey in files.Keys)
				((XmlSqlFileWriter)files[fileKey]).CloseWriter();
		}
		
		private void processNode(XmlNodeHelper node) {
			// Recupera os atributos 
			string path = node.CompletePath;
			XmlNode nodeD = (XmlNode)pNodePaths[path];
			if (nodeD==null) return;
			XmlSqlFileWriter writer = (XmlSqlFileWriter)pWriters[nodeD.Attributes["fileId"].Value];
			if (writer==null) return;
			string line = "";
			foreach (XmlNode attrN in nodeD.ChildNodes) {
				// Comments and other non-element nodes hold no field.
				if (attrN.NodeType!=XmlNodeType.Element) continue;
				string val = "";
				if (attrN.Name=="attr") {
					val = node[attrN.Attributes["name"].Value];
				} else if (attrN.Name=="inherit") {
					XmlNodeHelper parentNode = node;
					int parentsBack = int.Parse(attrN.Attributes["parentParse"].Value);
					// Walks "parentParse" levels up from the current element, so 2 reads the
					// attribute from the grandparent.
					for (int i=0;i<parentsBack;i++)
						parentNode = parentNode.Parent;
					val = parentNode[attrN.Attributes["attrName"].Value];
				} else if (attrN.Name=="fixed") {
					val = attrN.Attributes["value"].Value;
				}
				// Any transform runs after the value is chosen, so it sees the attr, inherited or
				// fixed value, and its result is still quote-stripped.
				if (attrN.Attributes["transform"]!=null) {
					FieldTransformerCollection fieldsTrans = FieldTransformerCollection.Instance;
					string parameters = attrN.Attributes["parameters"]!=null? attrN.Attributes["parameters"].Value: "";
					val = fieldsTrans.Transform(attrN.Attributes["transform"].Value,val,parameters);
				}
				// Builds a value list such as ('a','b','c'): the first field opens with "('" and
				// each later one is joined by "','".
				line+= line.Length>0? "','": "('";
				// Backslashes and single quotes are removed, not escaped, so a value like O'Neil
				// is stored as ONeil.
				line+= val.Replace("\\","").Replace("'","");
			}
			line+="')";
			writer.Write(line);
		}
	}
}
