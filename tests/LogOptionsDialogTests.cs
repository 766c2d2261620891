/*
 * Checks that saved options come back when the same data folder is initialized again, that a Log
 * push reaches the delegate and shows in the log window with a time stamp, and that the server
 * response form makes one row per answer line.
 */
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Brarolio.lorrevex;
using Xunit;

namespace Brarolio.Tests
{
	public class LogOptionsDialogTests
	{
		[Fact]
		public void OptionsSavedAreReadBackByTheNextRun()
		{
			string appData = TestData.NewFolder();
			AppOptions ao = AppOptions.Initialize(appData);
			ao.ServerUri = "http://localhost:8085/";
			ao.Email = TestData.Email;
			ao.Password = TestData.Password;
			ao.Save();

			AppOptions next = AppOptions.Initialize(appData);

			Assert.Equal("http://localhost:8085/", next.ServerUri);
			Assert.Equal(TestData.Email, next.Email);
			Assert.Equal(TestData.Password, next.Password);
		}

		[Fact]
		public void PushReachesTheDelegateAndIsKeptForTheLogWindow()
		{
			ArrayList pushed = new ArrayList();
			// A plain Push passes percent 0 and maximum 0 to the delegate, so the expected entry
			// ends in |0|0.
			Log.Initialize(delegate(string message, int percent, int maximum) { pushed.Add(message + "|" + percent + "|" + maximum); });

			Log.Instance.Push("Conectare la server");
			Log.Instance.FinishAndShowLog();

			Assert.Equal(new object[] { "Conectare la server|0|0" }, pushed.ToArray());
			// The log window is taken as the newest open form and is closed before the asserts, so
			// a failing assert leaves no window open.
			Form window = Application.OpenForms[Application.OpenForms.Count - 1];
			string[] lines = window.Controls.OfType<TextBox>().Single().Lines;
			window.Close();
			Assert.Single(lines);
			Assert.Matches("^\\d\\d:\\d\\d:\\d\\d Conectare la server$", lines[0]);
		}

		[Fact]
		public void ServerResponseHasOneRowPerAnswerLine()
		{
			FormServerResponse form = new FormServerResponse(new string[] {
				"R|SIUI-RL|1.0|4711|fentry1|101|a.sql|Primit",
				"R|SIUI-RL|1.0|4711|fentry2|102|b.sql|Fisierul lipseste din arhiva",
				"" });

			ListView list = form.Controls.OfType<ListView>().Single();

			// Rows keep the order of the answer lines, with file name, code and status taken from
			// fields 6, 5 and 7; the empty third line adds no row.
			Assert.Equal(new string[] { "a.sql", "101", "Primit", "b.sql", "102", "Fisierul lipseste din arhiva" },
				list.Items.Cast<ListViewItem>().SelectMany(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>()).Select(s => s.Text));
		}
	}
}
