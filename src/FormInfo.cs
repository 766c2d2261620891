/*
 * Shows a fixed-size dialog with the data folder and one row for each transformer in the given
 * collection. The constructor must call InitializeComponent first, because that creates the label
 * and the list view it then fills. The OK button closes the dialog through its DialogResult.
 */
using System;
using System.Windows.Forms;
using Brarolio.lorrevex;

namespace Brarolio
{
	/// <summary>
	/// Folderul de date si transformatoarele incarcate, cate unul pe rand.
	/// </summary>
	public class FormInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelAppData;
		private System.Windows.Forms.ListView listViewTransformers;
		private System.Windows.Forms.ColumnHeader columnType;
		private System.Windows.Forms.ColumnHeader columnCode;
		private System.Windows.Forms.ColumnHeader columnVersion;
		private System.Windows.Forms.ColumnHeader columnExtension;
		private System.Windows.Forms.ColumnHeader columnDescription;
		private System.Windows.Forms.Button buttonOK;

		public FormInfo(FileTransformerCollection transformers, string appData)
		{
			InitializeComponent();
			this.labelAppData.Text = "Folder date: " + appData;
			foreach (FileTransformer ft in transformers)
			{
				// The item text fills the first column (type), and each SubItems.Add fills the
				// next column in header order, so reordering these lines or the columns puts
				// values under the wrong titles.
				ListViewItem item = this.listViewTransformers.Items.Add(ft.TypeString);
				item.SubItems.Add(ft.CodeString);
				item.SubItems.Add(ft.VersionString);
				item.SubItems.Add(ft.CanProcessExtension);
				item.SubItems.Add(ft.ExtensionDescription);
			}
		}

		private void InitializeComponent()
		{
			this.labelAppData = new System.Windows.Forms.Label();
			this.listViewTransformers = new System.Windows.Forms.ListView();
			this.columnType = new System.Windows.Forms.ColumnHeader();
			this.columnCode = new System.Windows.Forms.ColumnHeader();
			this.columnVersion = new System.Windows.Forms.ColumnHeader();
			this.columnExtension = new System.Windows.Forms.ColumnHeader();
			this.columnDescription = new System.Windows.Forms.ColumnHeader();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelAppData
			// 
			this.labelAppData.AutoSize = true;
			this.labelAppData.Location = new System.Drawing.Point(12, 12);
			this.labelAppData.Name = "labelAppData";
			this.labelAppData.Text = "Folder date:";
			// 
			// listViewTransformers
			// 
			this.listViewTransformers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnType,
            this.columnCode,
            this.columnVersion,
            this.columnExtension,
            this.columnDescription});
			this.listViewTransformers.FullRowSelect = true;
			this.listViewTransformers.GridLines = true;
			this.listViewTransformers.Location = new System.Drawing.Point(12, 36);
			this.listViewTransformers.Name = "listViewTransformers";
			this.listViewTransformers.Size = new System.Drawing.Size(560, 200);
			this.listViewTransformers.TabIndex = 0;
			this.listViewTransformers.UseCompatibleStateImageBehavior = false;
			this.listViewTransformers.View = System.Windows.Forms.View.Details;
			// 
			// columnType
			// 
			this.columnType.Text = "Tip";
			this.columnType.Width = 170;
			// 
			// columnCode
			// 
			this.columnCode.Text = "Cod";
			this.columnCode.Width = 80;
			// 
			// columnVersion
			// 
			this.columnVersion.Text = "Versiune";
			this.columnVersion.Width = 60;
			// 
			// columnExtension
			// 
			this.columnExtension.Text = "Extensie";
			this.columnExtension.Width = 60;
			// 
			// columnDescription
			// 
			this.columnDescription.Text = "Descriere";
			this.columnDescription.Width = 170;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(497, 245);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// FormInfo
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(584, 280);
			this.Controls.Add(this.labelAppData);
			this.Controls.Add(this.listViewTransformers);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormInfo";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Informatii";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
