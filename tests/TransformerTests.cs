/*
 * Tests report recognition and conversion. FileTransformerCollection loads configs from the
 * options' xml folder, and Analyze returns the transformer that accepts a report, or an
 * UnknownFileTransformer when none does. A ListFileClass given that transformer writes SQL through
 * TransformAndConcat. Further tests call FormMain's private removeInvalidChars by reflection and
 * the date field transform.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Brarolio.lorrevex;
using Xunit;

namespace Brarolio.Tests
{
	public class TransformerTests
	{
		[Fact]
		public void RecognisesOnlyReportsThatConfigAndSchemaAccept()
		{
			AppOptions ao = TestData.OptionsWithConfigs();
			// A truncated config is written next to the valid one; Assert.Single shows it is
			// skipped instead of failing the load.
			File.WriteAllText(Path.Combine(ao.PathConfigXML, "stricat.xml"), "<transformer code=");
			FileTransformerCollection transformers = FileTransformerCollection.LoadFromFolder(ao.PathConfigXML);

			Assert.Single(transformers.Cast<FileTransformer>());
			Assert.Equal("Raport lunar SIUI", transformers.Analyze(TestData.Sample).TypeString);
			// Each variant breaks one thing: a missing cnp attribute, another namespace, a .txt
			// name with unchanged content, or a missing closing tag.
			Assert.IsType<UnknownFileTransformer>(transformers.Analyze(
				TestData.SampleVariant("fara-cnp.xml", " cnp=\"1800101123456\"", "")));
			Assert.IsType<UnknownFileTransformer>(transformers.Analyze(
				TestData.SampleVariant("alt-ns.xml", "urn:siui:raport-lunar:1.0", "urn:siui:raport-anual:1.0")));
			Assert.IsType<UnknownFileTransformer>(transformers.Analyze(
				TestData.SampleVariant("raport.txt", "<raport ", "<raport ")));
			Assert.IsType<UnknownFileTransformer>(transformers.Analyze(
				TestData.SampleVariant("trunchiat.xml", "</raport>", "")));
		}

		[Fact]
		public void TransformWritesHeadersAndOneInsertPerElement()
		{
			AppOptions ao = TestData.OptionsWithConfigs();
			string config = Path.Combine(ao.PathConfigXML, "siui-raport-lunar.xml");
			// An XML comment is added beside the cnp attribute in the config; the expected output
			// stays the same, so the comment adds no column.
			File.WriteAllText(config, File.ReadAllText(config).Replace("<attr name=\"cnp\"/>", "<attr name=\"cnp\"/><!-- CNP -->"));
			FileTransformer transformer = FileTransformerCollection.LoadFromFolder(ao.PathConfigXML).Analyze(TestData.Sample);
			ListFileClass lf = new ListFileClass(TestData.SampleVariant("raport.xml", "Popescu", "Pope's\\cu"));
			lf.Transformer = transformer;

			lf.TransformAndConcat();

			Assert.True(lf.IsTransformed);
			string[] lines = File.ReadAllLines(lf.DestinationFilePath);
			string pacienti = "pacienti_" + lf.TableCodeID, internari = "internari_" + lf.TableCodeID;
			string insertPacient = "INSERT INTO " + pacienti + " (spital, cnp, nume, prenume, data_raport) VALUES ";
			string insertInternare = "INSERT INTO " + internari + " (cnp, nr_foaie, data_internare, data_externare, diagnostic, sectie, tip_raport) VALUES ";
			Assert.Equal(new string[] {
				"CREATE TABLE " + pacienti + " (spital VARCHAR(20), cnp CHAR(13), nume VARCHAR(60), prenume VARCHAR(60), data_raport DATE);",
				insertPacient + "('SJU-CLUJ','1800101123456','Popescu','Ion','2026-11-30');",
				insertPacient + "('SJU-CLUJ','2850505123457','Ionescu','Maria','2026-11-30');",
			}, lines.Where(l => l.Contains(pacienti)));
			Assert.Equal(new string[] {
				"CREATE TABLE " + internari + " (cnp CHAR(13), nr_foaie VARCHAR(20), data_internare DATE, data_externare DATE, diagnostic VARCHAR(10), sectie VARCHAR(60), tip_raport VARCHAR(10));",
				insertInternare + "('1800101123456','10412','2026-11-03','2026-11-10','I21.0','Cardiologie','lunar');",
				insertInternare + "('2850505123457','10433','2026-11-05','2026-11-07','K35.8','Chirurgie generala','lunar');",
				insertInternare + "('2850505123457','10517','2026-11-21','2026-11-24','K80.2','Chirurgie generala','lunar');",
			}, lines.Where(l => l.Contains(internari)));
			// Seven lines are the two CREATE TABLE lines plus five inserts, so the file holds
			// nothing else.
			Assert.Equal(7, lines.Length);

			// With no Transformer set, TransformAndConcat leaves IsTransformed false.
			ListFileClass unknown = new ListFileClass(TestData.Sample);
			unknown.TransformAndConcat();
			Assert.False(unknown.IsTransformed);
		}

		[Fact]
		public void MalformedReportsWithOneNameGetACleanedCopyEach()
		{
			// Both reports share one Guid-based name but sit in separate folders, each with two
			// leading characters before the XML.
			string name = "raport-" + Guid.NewGuid().ToString("N") + ".xml";
			string report = File.ReadAllText(TestData.Sample).TrimEnd();
			string nested = "<?xml version=\"1.0\"?>\n<lista>\n<lista>a</lista>\n</lista>";
			string first = Path.Combine(TestData.NewFolder(), name), second = Path.Combine(TestData.NewFolder(), name);
			File.WriteAllText(first, "xx" + report + "\n");
			File.WriteAllText(second, "yy" + nested + "\n");
			MethodInfo removeInvalidChars = typeof(FormMain).GetMethod("removeInvalidChars", BindingFlags.NonPublic | BindingFlags.Instance);

			using (FormMain form = new FormMain())
			{
				removeInvalidChars.Invoke(form, new object[] { first });
				removeInvalidChars.Invoke(form, new object[] { second });
			}

			// GetFiles searches only the top of the temp folder, so the originals in their
			// subfolders don't match; each copy has lost its prefix and trailing newline, and
			// ordering by length puts the short nested list first.
			Assert.Equal(new string[] { nested, report },
				Directory.GetFiles(Path.GetTempPath(), "*" + name).Select(File.ReadAllText).OrderBy(t => t.Length));
		}

		[Fact]
		public void DateTransformAndUnknownTransformName()
		{
			FieldTransformerCollection fields = FieldTransformerCollection.Instance;

			// A day.month.year input with its format string comes back in year-month-day form; an
			// unknown transform name throws ArgumentException whose message names it.
			Assert.Equal("2026-11-30", fields.Transform("date", "30.11.2026", "dd.MM.yyyy"));
			ArgumentException ex = Assert.Throws<ArgumentException>(() => fields.Transform("majuscule", "Ion", ""));
			Assert.Contains("majuscule", ex.Message);
		}
	}
}
