/*
 * Edits the portal address, e-mail and password held by the shared AppOptions instance. The
 * constructor reads AppOptions.Instance, so AppOptions.Initialize must have run first or the form
 * throws. OK copies the three boxes back and saves them to disk, while Cancel leaves the options
 * unchanged.
 */
using System;
using System.Windows.Forms;
using Brarolio.lorrevex;

namespace Brarolio
{
	/// <summary>
	/// Optiunile de acces la portal: adresa serverului, e-mailul si parola.
	/// </summary>
	public class FormOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelServer;
		private System.Windows.Forms.Label labelEmail;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.TextBox textBoxServer;
		private System.Windows.Forms.TextBox textBoxEmail;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public FormOptions()
		{
			InitializeComponent();
			AppOptions ao = AppOptions.Instance;
			this.textBoxServer.Text = ao.ServerUri;
			this.textBoxEmail.Text = ao.Email;
			this.textBoxPassword.Text = ao.Password;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			AppOptions ao = AppOptions.Instance;
			ao.ServerUri = this.textBoxServer.Text;
			ao.Email = this.textBoxEmail.Text;
			ao.Password = this.textBoxPassword.Text;
			ao.Save();
		}

		private void InitializeComponent()
		{
			this.labelServer = new System.Windows.Forms.Label();
			this.labelEmail = new System.Windows.Forms.Label();
			this.labelPassword = new System.Windows.Forms.Label();
			this.textBoxServer = new System.Windows.Forms.TextBox();
			this.textBoxEmail = new System.Windows.Forms.TextBox();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelServer
			// 
			this.labelServer.AutoSize = true;
			this.labelServer.Location = new System.Drawing.Point(12, 15);
			this.labelServer.Name = "labelServer";
			this.labelServer.Text = "Adresa server:";
			// 
			// labelEmail
			// 
			this.labelEmail.AutoSize = true;
			this.labelEmail.Location = new System.Drawing.Point(12, 41);
			this.labelEmail.Name = "labelEmail";
			this.labelEmail.Text = "E-mail:";
			// 
			// labelPassword
			// 
			this.labelPassword.AutoSize = true;
			this.labelPassword.Location = new System.Drawing.Point(12, 67);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Text = "Parola:";
			// 
			// textBoxServer
			// 
			this.textBoxServer.Location = new System.Drawing.Point(100, 12);
			this.textBoxServer.Name = "textBoxServer";
			this.textBoxServer.Size = new System.Drawing.Size(260, 20);
			this.textBoxServer.TabIndex = 0;
			// 
			// textBoxEmail
			// 
			this.textBoxEmail.Location = new System.Drawing.Point(100, 38);
			this.textBoxEmail.Name = "textBoxEmail";
			this.textBoxEmail.Size = new System.Drawing.Size(260, 20);
			this.textBoxEmail.TabIndex = 1;
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(100, 64);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(260, 20);
			this.textBoxPassword.TabIndex = 2;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(204, 98);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(285, 98);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Renunta";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// FormOptions
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(374, 133);
			this.Controls.Add(this.labelServer);
			this.Controls.Add(this.labelEmail);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.textBoxServer);
			this.Controls.Add(this.textBoxEmail);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormOptions";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Configurare acces";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
