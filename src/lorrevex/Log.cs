using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Brarolio.lorrevex
{
	/// <summary>
	/// Log-ul aplicatiei: pastreaza fiecare mesaj cu ora lui si il trimite barii de stare.
	/// </summary>
	public class Log
	{
		private static Log instance;
		private PushToLogDelegate pushDelegate;
		private ArrayList lines = new ArrayList();

		public static void Initialize(PushToLogDelegate pushDelegate)
		{
			instance = new Log();
			instance.pushDelegate = pushDelegate;
		}

		/// <summary>
		/// Inainte de Initialize, un log fara delegat: mesajele sunt doar pastrate.
		/// </summary>
		public static Log Instance
		{
			get
			{
				if (instance == null)
					instance = new Log();
				return instance;
			}
		}

		public void Push(string message)
		{
			lock (lines)
				lines.Add(DateTime.Now.ToString("HH:mm:ss") + " " + message);
			if (pushDelegate != null)
				pushDelegate(message, 0, 0);
		}

		/// <summary>
		/// Arata intr-o fereastra toate mesajele pastrate pana acum.
		/// </summary>
		public void FinishAndShowLog()
		{
			TextBox text = new TextBox();
			text.Multiline = true;
			text.ReadOnly = true;
			text.ScrollBars = ScrollBars.Both;
			text.Dock = DockStyle.Fill;
			lock (lines)
				text.Lines = (string[])lines.ToArray(typeof(string));

			Form form = new Form();
			form.Text = "Jurnal";
			form.ClientSize = new Size(600, 400);
			form.StartPosition = FormStartPosition.CenterScreen;
			form.Controls.Add(text);
			form.Show();
		}
	}
}
