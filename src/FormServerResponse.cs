/*
 * Lists a portal answer, one row per answer line, with file, code and message taken from its
 * pipe-separated fields.
 */
using System;
using System.Windows.Forms;

namespace Brarolio
{
	/// <summary>
	/// Raspunsul portalului pentru fiecare fisier trimis, cand portalul a refuzat vreunul.
	/// </summary>
	public class FormServerResponse : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listViewResponse;
		private System.Windows.Forms.ColumnHeader columnFile;
		private System.Windows.Forms.ColumnHeader columnCode;
		private System.Windows.Forms.ColumnHeader columnMessage;
		private System.Windows.Forms.Button buttonOK;

		/// <summary>
		/// Un rand pentru fiecare linie a raspunsului: fisierul (campul 6), codul (campul 5) si
		/// mesajul (campul 7). Liniile mai scurte de 4 caractere sunt sarite.
		/// </summary>
		public FormServerResponse(string[] lines)
		{
			InitializeComponent();
			foreach (string line in lines)
			{
				if (line.Length < 4)
					continue;
				// Fields are counted from 0, so a kept line needs at least eight fields or
				// indexing throws. For example, "R|c|v|t|fentry1|101|a.xml|Primit" gives the row
				// a.xml, 101, Primit.
				string[] fields = line.Split('|');
				ListViewItem item = this.listViewResponse.Items.Add(fields[6]);
				item.SubItems.Add(fields[5]);
				item.SubItems.Add(fields[7]);
			}
		}

		private void InitializeComponent()
		{
			this.listViewResponse = new System.Windows.Forms.ListView();
			this.columnFile = new System.Windows.Forms.ColumnHeader();
			this.columnCode = new System.Windows.Forms.ColumnHeader();
			this.columnMessage = new System.Windows.Forms.ColumnHeader();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listViewResponse
			// 
			this.listViewResponse.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnFile,
            this.columnCode,
            this.columnMessage});
			this.listViewResponse.FullRowSelect = true;
			this.listViewResponse.GridLines = true;
			this.listViewResponse.Location = new System.Drawing.Point(12, 12);
			this.listViewResponse.Name = "listViewResponse";
			this.listViewResponse.Size = new System.Drawing.Size(560, 220);
			this.listViewResponse.TabIndex = 0;
			this.listViewResponse.UseCompatibleStateImageBehavior = false;
			this.listViewResponse.View = System.Windows.Forms.View.Details;
			// 
			// columnFile
			// 
			this.columnFile.Text = "Fisier";
			this.columnFile.Width = 250;
			// 
			// columnCode
			// 
			this.columnCode.Text = "Cod";
			this.columnCode.Width = 50;
			// 
			// columnMessage
			// 
			this.columnMessage.Text = "Mesaj";
			this.columnMessage.Width = 250;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(497, 241);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// FormServerResponse
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(584, 276);
			this.Controls.Add(this.listViewResponse);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormServerResponse";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Raspuns server";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
