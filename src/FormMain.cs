/*
 * Builds a list of files chosen by the user and has a transformer collection, loaded from a
 * configuration folder, analyze each one. Sending transforms each listed file, packs the
 * transformed outputs into a zip in the temp folder and passes it, with one descriptor line per
 * output, to a server dialog. Afterwards the outputs are either saved to a chosen folder or
 * deleted. XML files that fail to parse are listed as a cleaned copy in the temp folder, and such
 * temp copies are deleted on removal, exit and after sending. Each list item carries its
 * ListFileClass in Tag, and the isProcessing and isSending flags drive which controls updateForm
 * enables. FormMain_Load must run before any handler, because it sets up the log, the options and
 * the transformers they use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace Brarolio
{
    public class FormMain : Form
    {
        /// <summary>
        /// Filled in FormMain_Load from the XML configuration folder; its Analyze call picks the
        /// transformer recorded for each added file, and it is also handed to FormInfo.
        /// </summary>
        public Brarolio.lorrevex.FileTransformerCollection transformers;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton buttonAdd;
        private System.Windows.Forms.ToolStripButton buttonRemove;
        private System.Windows.Forms.ToolStripButton buttonConfigure;
        private System.Windows.Forms.ToolStripButton buttonSend;
		private System.Windows.Forms.ToolStripButton buttonExit;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelVersion;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelOperation;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.ToolStripProgressBar statusProgress;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem menuFile;
        private System.Windows.Forms.ToolStripMenuItem menuAdd;
		private System.Windows.Forms.ToolStripMenuItem menuDel;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem menuSave;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem menuSend;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem menuExit;
        private System.Windows.Forms.ToolStripMenuItem menuOptions;
        private System.Windows.Forms.ToolStripMenuItem menuConfigure;
        private System.Windows.Forms.ListView lv;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripButton buttonInfo;
        private ToolStripStatusLabel userNameLabel;
		
		/// <summary>
		/// Kept in a field so showProgress can re-invoke itself through the same delegate when
		/// called from another thread.
		/// </summary>
		private PushToLogDelegate progressDelegate; 
		/// <summary>
		/// Busy flags read by updateForm: while either isProcessing or isSending is set, the
		/// toolbar and menu actions are disabled.
		/// </summary>
		private bool isProcessing;
		private bool isSending;
		/// <summary>
		/// Read only by statusLabel_Click, where it blocks showing the log.
		/// </summary>
		private bool isReceiving;
		/// <summary>
		/// Per-user application data folder plus "BraroLio", set in FormMain_Load and passed to
		/// AppOptions.Initialize and FormInfo.
		/// </summary>
		private string appData;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
		#region Windows Forms Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.statusProgress = new System.Windows.Forms.ToolStripProgressBar();
			this.statusLabelOperation = new System.Windows.Forms.ToolStripStatusLabel();
			this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.statusLabelVersion = new System.Windows.Forms.ToolStripStatusLabel();
			this.userNameLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.buttonAdd = new System.Windows.Forms.ToolStripButton();
			this.buttonRemove = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.buttonSend = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.buttonConfigure = new System.Windows.Forms.ToolStripButton();
			this.buttonExit = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.buttonInfo = new System.Windows.Forms.ToolStripButton();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.menuFile = new System.Windows.Forms.ToolStripMenuItem();
			this.menuAdd = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDel = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuSave = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.menuSend = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.menuExit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuOptions = new System.Windows.Forms.ToolStripMenuItem();
			this.menuConfigure = new System.Windows.Forms.ToolStripMenuItem();
			this.lv = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.statusStrip1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusProgress,
            this.statusLabelOperation,
            this.statusLabel,
            this.statusLabelVersion,
            this.userNameLabel});
			this.statusStrip1.Location = new System.Drawing.Point(0, 546);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(875, 22);
			this.statusStrip1.TabIndex = 0;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// statusProgress
			// 
			this.statusProgress.Name = "statusProgress";
			this.statusProgress.Size = new System.Drawing.Size(100, 16);
			// 
			// statusLabelOperation
			// 
			this.statusLabelOperation.Name = "statusLabelOperation";
			this.statusLabelOperation.Size = new System.Drawing.Size(69, 17);
			this.statusLabelOperation.Text = "Operatiune:";
			// 
			// statusLabel
			// 
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(479, 17);
			this.statusLabel.Spring = true;
			this.statusLabel.Text = "...";
			this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.statusLabel.Click += new System.EventHandler(this.statusLabel_Click);
			// 
			// statusLabelVersion
			// 
			this.statusLabelVersion.Name = "statusLabelVersion";
			this.statusLabelVersion.Size = new System.Drawing.Size(61, 17);
			this.statusLabelVersion.Text = "Versiunea:";
			this.statusLabelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// userNameLabel
			// 
			this.userNameLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
			this.userNameLabel.Name = "userNameLabel";
			this.userNameLabel.Size = new System.Drawing.Size(127, 17);
			this.userNameLabel.Text = "toolStripStatusLabel1";
			this.userNameLabel.Click += new System.EventHandler(this.userNameLabel_Click);
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonAdd,
            this.buttonRemove,
            this.toolStripSeparator1,
            this.buttonSend,
            this.toolStripSeparator2,
            this.buttonConfigure,
            this.buttonExit,
            this.toolStripSeparator3,
            this.buttonInfo});
			this.toolStrip1.Location = new System.Drawing.Point(0, 24);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.toolStrip1.Size = new System.Drawing.Size(875, 39);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// buttonAdd
			// 
			this.buttonAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buttonAdd.Image = ((System.Drawing.Image)(resources.GetObject("buttonAdd.Image")));
			this.buttonAdd.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.buttonAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(36, 36);
			this.buttonAdd.Text = "Adauga fisier...";
			this.buttonAdd.Click += new System.EventHandler(this.onAddFile);
			// 
			// buttonRemove
			// 
			this.buttonRemove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buttonRemove.Image = ((System.Drawing.Image)(resources.GetObject("buttonRemove.Image")));
			this.buttonRemove.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.buttonRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Size = new System.Drawing.Size(36, 36);
			this.buttonRemove.Text = "Elimina fisiere selectate din lista";
			this.buttonRemove.Click += new System.EventHandler(this.onRemoveFile);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 39);
			// 
			// buttonSend
			// 
			this.buttonSend.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buttonSend.Image = ((System.Drawing.Image)(resources.GetObject("buttonSend.Image")));
			this.buttonSend.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.buttonSend.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.Size = new System.Drawing.Size(36, 36);
			this.buttonSend.Text = "Trimite fisiere la server";
			this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 39);
			// 
			// buttonConfigure
			// 
			this.buttonConfigure.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buttonConfigure.Image = ((System.Drawing.Image)(resources.GetObject("buttonConfigure.Image")));
			this.buttonConfigure.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.buttonConfigure.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonConfigure.Name = "buttonConfigure";
			this.buttonConfigure.Size = new System.Drawing.Size(36, 36);
			this.buttonConfigure.Text = "Optiuni";
			this.buttonConfigure.Click += new System.EventHandler(this.buttonConfigure_Click);
			// 
			// buttonExit
			// 
			this.buttonExit.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.buttonExit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buttonExit.Image = ((System.Drawing.Image)(resources.GetObject("buttonExit.Image")));
			this.buttonExit.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.buttonExit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonExit.Name = "buttonExit";
			this.buttonExit.Size = new System.Drawing.Size(36, 36);
			this.buttonExit.Text = "Iesire";
			this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 39);
			// 
			// buttonInfo
			// 
			this.buttonInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buttonInfo.Image = ((System.Drawing.Image)(resources.GetObject("buttonInfo.Image")));
			this.buttonInfo.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.buttonInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonInfo.Name = "buttonInfo";
			this.buttonInfo.Size = new System.Drawing.Size(36, 36);
			this.buttonInfo.Text = "toolStripButton1";
			this.buttonInfo.Click += new System.EventHandler(this.buttonInfo_Click);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFile,
            this.menuOptions});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(875, 24);
			this.menuStrip1.TabIndex = 2;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// menuFile
			// 
			this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAdd,
            this.menuDel,
            this.toolStripMenuItem1,
            this.menuSave,
            this.toolStripMenuItem2,
            this.menuSend,
            this.toolStripMenuItem3,
            this.menuExit});
			this.menuFile.Name = "menuFile";
			this.menuFile.Size = new System.Drawing.Size(46, 20);
			this.menuFile.Text = "&Fisier";
			// 
			// menuAdd
			// 
			this.menuAdd.Name = "menuAdd";
			this.menuAdd.Size = new System.Drawing.Size(206, 22);
			this.menuAdd.Text = "Adauga...";
			this.menuAdd.Click += new System.EventHandler(this.onAddFile);
			// 
			// menuDel
			// 
			this.menuDel.Name = "menuDel";
			this.menuDel.Size = new System.Drawing.Size(206, 22);
			this.menuDel.Text = "Elimina...";
			this.menuDel.Click += new System.EventHandler(this.onRemoveFile);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(203, 6);
			// 
			// menuSave
			// 
			this.menuSave.Enabled = false;
			this.menuSave.Name = "menuSave";
			this.menuSave.Size = new System.Drawing.Size(206, 22);
			this.menuSave.Text = "Salveaza fisiere procesate";
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(203, 6);
			// 
			// menuSend
			// 
			this.menuSend.Name = "menuSend";
			this.menuSend.Size = new System.Drawing.Size(206, 22);
			this.menuSend.Text = "Trimite...";
			this.menuSend.Click += new System.EventHandler(this.buttonSend_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(203, 6);
			// 
			// menuExit
			// 
			this.menuExit.Name = "menuExit";
			this.menuExit.Size = new System.Drawing.Size(206, 22);
			this.menuExit.Text = "Iesire";
			this.menuExit.Click += new System.EventHandler(this.buttonExit_Click);
			// 
			// menuOptions
			// 
			this.menuOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuConfigure});
			this.menuOptions.Name = "menuOptions";
			this.menuOptions.Size = new System.Drawing.Size(59, 20);
			this.menuOptions.Text = "Optiuni";
			// 
			// menuConfigure
			// 
			this.menuConfigure.Name = "menuConfigure";
			this.menuConfigure.Size = new System.Drawing.Size(169, 22);
			this.menuConfigure.Text = "Configurare acces";
			this.menuConfigure.Click += new System.EventHandler(this.menuConfigure_Click);
			// 
			// lv
			// 
			this.lv.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
			this.lv.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lv.FullRowSelect = true;
			this.lv.GridLines = true;
			this.lv.Location = new System.Drawing.Point(0, 63);
			this.lv.Name = "lv";
			this.lv.Size = new System.Drawing.Size(875, 483);
			this.lv.TabIndex = 3;
			this.lv.UseCompatibleStateImageBehavior = false;
			this.lv.View = System.Windows.Forms.View.Details;
			this.lv.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lv_MouseDoubleClick);
			this.lv.SelectedIndexChanged += new System.EventHandler(this.lv_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Fisier";
			this.columnHeader1.Width = 456;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Marime";
			this.columnHeader2.Width = 85;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Tip detectat";
			this.columnHeader3.Width = 251;
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(875, 568);
			this.Controls.Add(this.lv);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "FormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Hospital NET";
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		
		/// <summary>
		/// Only builds the controls; logging, options and transformers are set up later, in
		/// FormMain_Load.
		/// </summary>
		public FormMain()
		{			
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			this.InitializeComponent();
		}
		void FormMain_Load(object sender, System.EventArgs e)
		{
			// The log is given the progress delegate, so messages pushed to Log.Instance show up
			// in the status strip.
			this.progressDelegate = new PushToLogDelegate(this.showProgress);
			Brarolio.lorrevex.Log.Initialize(this.progressDelegate);
			
            this.statusLabelVersion.Text = "Versiune: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			// Creeaza in application data topul
			this.appData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) +
				System.IO.Path.DirectorySeparatorChar + "BraroLio";
			Brarolio.lorrevex.AppOptions appOpts = Brarolio.lorrevex.AppOptions.Initialize(this.appData);
			// Directory.CreateDirectory also creates missing parent folders, so each check only
			// makes sure its folder exists before the transformers are loaded from it.
			if (!System.IO.Directory.Exists(this.appData))
				System.IO.Directory.CreateDirectory(this.appData);
			if (!System.IO.Directory.Exists(appOpts.PathConfig))
				System.IO.Directory.CreateDirectory(appOpts.PathConfig);
			if (!System.IO.Directory.Exists(appOpts.PathConfigXML))
				System.IO.Directory.CreateDirectory(appOpts.PathConfigXML);
			if (!System.IO.Directory.Exists(appOpts.PathConfigXSD))
				System.IO.Directory.CreateDirectory(appOpts.PathConfigXSD);
								
			// Loaded after the folders exist, so on a first run the XML folder is present even if
			// it is empty.
			this.transformers = Brarolio.lorrevex.FileTransformerCollection.LoadFromFolder(appOpts.PathConfigXML);
			
			FormServerProcess fsp = new FormServerProcess();
			
			// The startup FormServerProcess dialog must return OK; any other result closes the
			// main form before updateForm runs.
			if (fsp.ShowDialog() != DialogResult.OK)
			{
				this.Close();
				return;
			}
			
            this.updateForm();
		}	
		/// <summary>
		/// Updates the status strip, where an empty or null message, a zero maximum or a zero
		/// percent each leave that part unchanged. For example, ("Sending", 0, 10) sets the text
		/// and a maximum of 10 but keeps the bar's value. Because percent 0 is ignored, the bar
		/// cannot be reset to zero through this method, and a nonzero percent must lie between the
		/// bar's Minimum and Maximum, which ProgressBar enforces.
		/// </summary>
		void showProgress(string message, int percent, int maximum)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(this.progressDelegate, new object[] {message, percent, maximum});
				return;
			}
			
			if (message != null && message.Length > 0)
				statusLabel.Text = message;
			if (maximum != 0)
				statusProgress.Maximum = maximum;

			if (percent != 0)
			{
				statusProgress.Value = percent;
			}
			
			// Lets the form repaint the new status while the UI thread stays busy in a long loop.
			Application.DoEvents();
		}
		
		/// <summary>
		/// Recomputes every control's enabled state from the list contents, the selection and the
		/// busy flags. It also refreshes the user label from AppOptions.Instance.Email, so callers
		/// run it again after the options may have changed.
		/// </summary>
		void updateForm()
		{	
            this.userNameLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.userNameLabel.Text = Brarolio.lorrevex.AppOptions.Instance.Email;

			bool hasItems = (this.lv.Items.Count > 0);
			bool canProcessFiles = false;
			if (hasItems) 
			{
                // Sending is possible once any item's transformer has a non-null
                // CanProcessExtension. This loop expects every item's Tag to be a ListFileClass
                // with a Transformer set.
                foreach (System.Windows.Forms.ListViewItem item in this.lv.Items)
                {
                    ListFileClass lf = (ListFileClass)item.Tag;
                    Brarolio.lorrevex.FileTransformer ft = lf.Transformer;
                    if (ft.CanProcessExtension != null)
                    {
                        canProcessFiles = true;
                        break;
                    }
                }
			}
			
			bool hasSelectedItems = (this.lv.SelectedItems.Count > 0);
			
			// Example: with no busy flag, no selection and one processable file, Add, Send,
			// Configure and Exit are enabled and Remove is disabled; with isSending set, all five
			// are disabled.
			this.buttonAdd.Enabled = !this.isSending && !this.isProcessing;
			this.buttonRemove.Enabled = this.isSending || this.isProcessing ? false : hasSelectedItems;
			this.buttonSend.Enabled = this.isSending || this.isProcessing ? false : canProcessFiles;
			this.buttonConfigure.Enabled = !this.isSending && !this.isProcessing;
			this.buttonExit.Enabled = !this.isSending && !this.isProcessing;
			
			this.buttonRemove.Enabled = this.buttonRemove.Enabled && hasSelectedItems;
			this.buttonSend.Enabled = this.buttonSend.Enabled && canProcessFiles;
			this.buttonConfigure.Enabled = !this.isSending && !this.isProcessing;
			
			// The menu items copy the toolbar states. menuSave is not touched here, so it keeps
			// the disabled state set in the designer.
			this.menuAdd.Enabled = this.buttonAdd.Enabled;
			this.menuDel.Enabled = this.buttonRemove.Enabled;
			this.menuSend.Enabled = this.buttonSend.Enabled;
			this.menuConfigure.Enabled = this.buttonConfigure.Enabled;
			this.menuExit.Enabled = !this.isSending && !this.isProcessing;
		}
		/// <summary>
		/// Adds each chosen file unless it is already listed. XML files that fail to parse are
		/// listed as a cleaned temp copy instead of the original. Each added item gets the file
		/// size and detected type as subitems and a ListFileClass in Tag, with the transformer
		/// chosen by Analyze.
		/// </summary>
		void onAddFile(object sender, System.EventArgs e)
		{						
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Multiselect = true;
			ofd.Title = "Adauga fisiere...";
			ofd.Filter = "Toate fisierele (*.*)|*.*";
                        
			if (ofd.ShowDialog() == DialogResult.OK)
			{	
				foreach (string fileName in ofd.FileNames)
				{
					// Matches the chosen path against each listed item's Source, or against its
					// text when it has no Tag.
					if (alreadyHasFile(fileName))
					{
						MessageBox.Show("Fisierul " + fileName + " exista deja in lista!", "Eroare adaugare", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						continue;
					}
                    // verificare xml valid
                    if (Path.GetExtension(fileName.ToLower()).Equals(".xml"))
                    {
                        // Only XML that fails to parse goes through cleaning; XML that parses is
                        // listed as it is.
                        if (!isValidXML(fileName))
                        {
                            // The list shows and analyzes the cleaned copy, so the same file
                            // chosen again is found in the list by its copy.
                            string tempFileName = cleanedCopyPath(fileName);

                            // Checked again under the copy's path, because an earlier pick of the
                            // same invalid file is listed under its cleaned copy.
                            if (alreadyHasFile(tempFileName))
                            {
                                MessageBox.Show("Fisierul " + fileName + " exista deja in lista!", "Eroare adaugare", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                continue;
                            }

                            // Writes the cleaned copy to tempFileName; this has to happen before
                            // Analyze reads that path below.
                            removeInvalidChars(fileName);

                            this.statusLabel.Text = "Procesare fisier...";
                            // The item text is the temp path, which the cleanup code later
                            // compares with the temp folder to decide what to delete.
                            ListViewItem item1 = this.lv.Items.Add(tempFileName);

                            ListFileClass lf1 = new ListFileClass(tempFileName);
                            lf1.Transformer = this.transformers.Analyze(tempFileName);
                            item1.SubItems.Add(lf1.SourceFileSize);
                            item1.SubItems.Add(lf1.Transformer.TypeString);
                            item1.Tag = lf1;
                            this.statusLabel.Text = "...";
                            continue;
                        }
                        else
                        {
                            this.statusLabel.Text = "Procesare fisier...";
                            ListViewItem item1 = this.lv.Items.Add(fileName);

                            ListFileClass lf1 = new ListFileClass(fileName);
                            lf1.Transformer = this.transformers.Analyze(fileName);
                            item1.SubItems.Add(lf1.SourceFileSize);
                            item1.SubItems.Add(lf1.Transformer.TypeString);
                            item1.Tag = lf1;
                            this.statusLabel.Text = "...";
                        }

						continue;
                    }

					// Files without an .xml extension are listed as they are.
					this.statusLabel.Text = "Procesare fisier...";
                    ListViewItem item = this.lv.Items.Add(fileName);
                    
                    ListFileClass lf = new ListFileClass(fileName);
                    lf.Transformer = this.transformers.Analyze(fileName);
                    item.SubItems.Add(lf.SourceFileSize);
                    item.SubItems.Add(lf.Transformer.TypeString);
                    item.Tag = lf;
					this.statusLabel.Text = "...";
				}
				
                // Columns are resized once, after the whole batch has been added.
                foreach (ColumnHeader ch in this.lv.Columns)
                {
                    ch.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                }
                this.updateForm();
			}
		}
		
		void lv_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.updateForm();
		}
        /// <summary>
        /// After a Yes confirmation, removes the selected items. A file is also deleted only when
        /// its folder plus a backslash equals Path.GetTempPath() exactly, which is the case for the
        /// cleaned copies; originals elsewhere are left alone.
        /// </summary>
        void onRemoveFile(object sender, System.EventArgs e)
        {
            if (this.lv.SelectedItems.Count > 0 &&
                MessageBox.Show("Fisierele selectate vor fi eliminate din lista. " +
                    "Sunteti sigur ca doriti eliminarea fisierelor selectate din lista?", "Eliminare fisiere",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                this.lv.BeginUpdate();

                foreach (ListViewItem item in this.lv.SelectedItems)
                {
                    // The backslash is appended because GetTempPath returns a path ending in a
                    // separator, while GetDirectoryName does not.
                    string tempPath = System.IO.Path.GetDirectoryName(item.Text) + "\\";
                    string filePath = item.Text;

                    this.lv.Items.Remove(item);

                    if (System.IO.Path.GetTempPath().Equals(tempPath) && System.IO.File.Exists(filePath))
                    {
                        System.IO.File.Delete(filePath);
                    }
                }

                foreach (ColumnHeader ch in this.lv.Columns)
                {
                    ch.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                }

                this.lv.EndUpdate();
            }
        }
		
		/// <summary>
		/// A double-click with a selection removes the selected files; without a selection it opens
		/// the add dialog.
		/// </summary>
		void lv_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (this.lv.SelectedItems.Count > 0)
			{
				this.onRemoveFile(sender, e);
				return;
			}

			this.onAddFile(sender, e);
		}
		
		void onPrepareAndSend(object sender, System.EventArgs e)
		{
			this.isProcessing = true;
			this.updateForm();
		}
		
		void buttonConfigure_Click(object sender, System.EventArgs e)
		{
			FormOptions fo = new FormOptions();
			fo.ShowDialog();
		}
		/// <summary>
		/// Shows information built from the loaded transformers and the application data folder.
		/// </summary>
		void buttonInfo_Click(object sender, System.EventArgs e)
		{
			FormInfo fileInfoForm = new FormInfo(this.transformers, this.appData);
			fileInfoForm.ShowDialog();
		}

        #region butonul trimite
        //buton trimite fisierele la server
        void buttonSend_Click(object sender, System.EventArgs e)
        {       
            System.Collections.ArrayList alLogs = new System.Collections.ArrayList();

            this.isProcessing = true;
            this.updateForm();

            // Procesare fisiere
            foreach (System.Windows.Forms.ListViewItem item in this.lv.Items)
            {
                ListFileClass lf = (ListFileClass)item.Tag;

                if (lf != null)
                {
                    try
                    {
                        // A failure is logged and the loop goes on to the next item.
                        lf.TransformAndConcat();
                    }
                    catch (System.Exception ex)
                    {
                        Brarolio.lorrevex.Log.Instance.Push("Eroare la transformare: " + ex.Message);

                        this.isProcessing = false;
                        this.updateForm();
                    }
                }
            }

            // Trimitere de fisiere la server
            //fisierele trimise
            System.Collections.Hashtable htFilesToServer = new System.Collections.Hashtable();
            System.Collections.Specialized.NameValueCollection fileNames = new System.Collections.Specialized.NameValueCollection();
            // Starts at 1, so the descriptor keys read "fentry1", "fentry2" and so on in list
            // order.
            int fileIndex = 1;
            // One 16 KB buffer is reused to copy every output file into the zip.
            byte[] bBuffer = new byte[16384];
            // A new GUID name keeps each send's zip from colliding with an earlier one in the temp
            // folder.
            string destFile = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + ".zip";
            ZipOutputStream zos = new ZipOutputStream(File.Create(destFile));
            try
            {
                // Compression level on SharpZipLib's 0 to 9 scale.
                zos.SetLevel(4);
                foreach (ListViewItem item in this.lv.Items)
                {
                    //luam fisierul de pe curent
                    ListFileClass lf = (ListFileClass)item.Tag;
                    // Only transformed items get a descriptor, a zip entry and a place in
                    // htFilesToServer.
                    if (lf.IsTransformed) //daca a fost transformat
                    {
                        //adaugam in fileNames, imprejurarea in care s-a transformat fisierul, si trimitem toti parametrii pt serv
                        string str = "I|" + lf.Transformer.CodeString + "|" + lf.Transformer.VersionString + "|" + lf.TableCodeID + "|" + Path.GetFileName(lf.DestinationFilePath);
                        //adaugam in fileNames
                        fileNames.Add("fentry" + fileIndex, str);

                        //adaugam la fisierul zip
                        FileStream fis = System.IO.File.OpenRead(lf.DestinationFilePath);
                        try
                        {
                            ZipEntry entry = new ZipEntry(Path.GetFileName(lf.DestinationFilePath));
                            entry.DateTime = DateTime.Now;
                            // The entry size is set from the file length before PutNextEntry
                            // writes the entry header.
                            entry.Size = fis.Length;
                            zos.PutNextEntry(entry);
                            int count = 0;
                            while ((count = fis.Read(bBuffer, 0, bBuffer.Length)) > 0)
                            {
                                zos.Write(bBuffer, 0, count);
                            }
                        }
                        finally
                        {
                            if (fis != null)
                                fis.Dispose();
                        }

                        // Maps each output path to its TypeString, which later names the saved
                        // file. Hashtable.Add throws on a duplicate key.
                        htFilesToServer.Add(lf.DestinationFilePath, lf.Transformer.TypeString);
                        fileIndex++;
                    }
                }

                this.isProcessing = false;
                this.updateForm();
            }
            finally
            {
                // Disposing the zip stream finishes the archive and closes the underlying file
                // before the dialog gets its path.
                if (zos != null)
                    zos.Dispose();
            }

            this.isSending = true;
            this.updateForm();

            // The dialog gets the zip path and the descriptor list built above.
            FormServerProcess dlg = new FormServerProcess(destFile, fileNames);
            dlg.ShowDialog();

            //afisam dialogul care intreaba de salvat/inchis

            DialogResult answer = MessageBox.Show("Doriti sa salvati fisierele create?", "Info",
                                            MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Information);
            //save
            if (answer == DialogResult.Yes)
            {
                //dialog folder
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                folderBrowserDialog.ShowNewFolderButton = true;

                //daca se alege un folder
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    // Each output is saved as its TypeString plus ".sql". When that name is taken,
                    // a counter is added: if "X.sql" and "X_1.sql" exist, the loop settles on
                    // "X_2.sql".
                    string newPath = folderBrowserDialog.SelectedPath;

                    bool saveFailed = false;

                    if (htFilesToServer != null && htFilesToServer.Count >= 0)
                    {
                        foreach (System.Collections.DictionaryEntry entry in htFilesToServer)
                        {
                            try
                            {
                                string sourcePath = (string)entry.Key;
                                string destinationFile = Path.Combine(newPath, (string)entry.Value + ".sql");

                                int newName = 1;

                                while (System.IO.File.Exists(destinationFile))
                                {
                                    destinationFile = Path.Combine(newPath, (string)entry.Value + "_" + newName + ".sql");
                                    newName++;
                                }

                                // The file is copied and then deleted. A failure is shown per file,
                                // so one file cannot stop the others from being saved.
                                System.IO.File.Copy(sourcePath, destinationFile);
                                // Copy then delete moves the output, and File.Copy without
                                // overwrite relies on the free name found above.
                                System.IO.File.Delete(sourcePath);
                            }
                            catch (Exception ex)
                            {
                                saveFailed = true;
                                MessageBox.Show("Eroare la salvarea fisierului " + (string)entry.Value + ": " + ex.Message, "Eroare salvare", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            } 
                        }

                        //mesaj de salvare in folder selectat
                        if (!saveFailed)
                            MessageBox.Show("Fisierele au fost salvate in " + newPath + "!", "Fisiere salvate",
                                 MessageBoxButtons.OK,
                                 MessageBoxIcon.Information);
                       
                        // The flag is cleared before cleanup, so the controls come back even if a
                        // delete below fails.
                        this.isSending = false;
                        this.updateForm();
                        
                        //stergem items din listview , sterg si transformatele din temp


                        foreach (System.Windows.Forms.ListViewItem item in this.lv.Items)
                        {
                            string tempPath = System.IO.Path.GetDirectoryName(item.Text) + "\\";
                            string filePath = item.Text;

                            if (System.IO.Path.GetTempPath().Equals(tempPath) && System.IO.File.Exists(filePath))
                            {
                                System.IO.File.Delete(filePath);
                            }
                        }

                        this.lv.Items.Clear();
                    }
                }
                else
                {
                    // The folder dialog was cancelled: the list and the output files stay as they
                    // are and only the busy flag is cleared.
                    this.isSending = false;
                    this.updateForm();
                }
                htFilesToServer = null;
                return;
            }
            else if (answer == DialogResult.No)
            {
                if (htFilesToServer != null || htFilesToServer.Count != 0)
                {
                    // cicleaza fisierele
                    foreach (System.Collections.DictionaryEntry entry in htFilesToServer)
                    {
                        string sourcePath = (string)entry.Key;

                        try
                        {
                            //stergem fisierele cu extensia .sql create anterior
                            System.IO.File.Delete(sourcePath);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                this.isSending = false;

                //stergem fisierele transformate de pe hdd
                foreach (System.Windows.Forms.ListViewItem item in this.lv.Items)
                {
                    string tempPath = System.IO.Path.GetDirectoryName(item.Text) + "\\";
                    string filePath = item.Text;

                    if (System.IO.Path.GetTempPath().Equals(tempPath) && System.IO.File.Exists(filePath))
                    {
                        System.IO.File.Delete(filePath);
                    }
                }

                this.lv.Items.Clear();
                this.updateForm();
            }
        }
        #endregion

        /// <summary>
        /// A click on the status text shows the collected log, but not while isProcessing or
        /// isReceiving is set.
        /// </summary>
        void statusLabel_Click(object sender, System.EventArgs e)
		{
			if (!this.isProcessing && !this.isReceiving)
				Brarolio.lorrevex.Log.Instance.FinishAndShowLog();
		}

        //verifica daca fisierul exista deja in lista
		bool alreadyHasFile(string file)
		{
			foreach (ListViewItem item in this.lv.Items)
            {
                ListFileClass lf = (ListFileClass)item.Tag;
                if (lf == null && item.Text == file)
                    return true;
                if (lf != null && lf.Source == file)
                    return true;
            }
			
			return false;
		}
		
		void menuConfigure_Click(object sender, System.EventArgs e)
		{
			FormOptions fo = new FormOptions();
			fo.ShowDialog();
		}
        //close
        void buttonExit_Click(object sender, EventArgs e)
        {
            //stergem fisierul temporar
            foreach (System.Windows.Forms.ListViewItem item in this.lv.Items)
            {
                string tempPath = System.IO.Path.GetDirectoryName(item.Text) + "\\";
                string filePath = item.Text;

                if (System.IO.Path.GetTempPath().Equals(tempPath) && System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
            }

            this.Close();
        }

        //buton user name
        void userNameLabel_Click(object sender, EventArgs e)
        {
            FormOptions fo = new FormOptions();
            fo.ShowDialog();
            this.updateForm();
        }

        // The cleaned copy goes to the temp folder under the original file name, prefixed with
        // the hash of the chosen file's full path, so two chosen files with the same name get
        // their own copies.
        private string cleanedCopyPath(string file)
        {
            return System.IO.Path.GetTempPath() + System.IO.Path.GetFullPath(file).GetHashCode().ToString("x8") + "_" + System.IO.Path.GetFileName(file);
        }

        //elimina caracterele interzise
        private void removeInvalidChars(string file)
        {
            string fileCorrectSintax = cleanedCopyPath(file);

            //creeaza fisierul
            System.IO.FileStream fileRemoveInvalidChars = System.IO.File.Create(fileCorrectSintax);
            // Creating and closing the file first leaves it empty, so the append below writes onto
            // an empty file even when an earlier copy existed.
            fileRemoveInvalidChars.Close();

            if (System.IO.File.Exists(fileCorrectSintax) == true)
            {

                // citim tot fisierul intr-un string
                string fullNoXml = System.IO.File.ReadAllText(file);
                // Text is removed only for a positive index; at 0 there is nothing before the
                // declaration, and at -1 (no declaration) the whole text is kept.
                int index = fullNoXml.IndexOf("<?xml");
                string allWithoutInvalidChars = fullNoXml;

                //eliminam tot inainte de <?xml
                if (index > 0)
                    allWithoutInvalidChars = fullNoXml.Remove(0, index);

                //pattern regex general pt tag cu text
                string pattern = "\\<\\/\\w.*\\>\\W";

                //compilam pattern ul si ii aplicam proprietatile cerute
                System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace);

                // The pattern matches "</", a word character, anything up to a ">" on the same
                // line, then one non-word character. A closing tag at the very end of the text has
                // no character after it, so it is not matched.
                System.Text.RegularExpressions.MatchCollection matches = rg.Matches(allWithoutInvalidChars);
                int count = matches.Count;

                //daca are matches
                if (count > 0)
                {
                    //luam ultimul match
                    System.Text.RegularExpressions.Match m = matches[count - 1];

                    //indexul tagului root
                    int indexTagRootEnd = m.Index + m.Length - 1;

                    //tot ce e dupa acest tag e invalid
                    using (System.IO.StreamWriter sw = new StreamWriter(fileCorrectSintax, true)) //'true' sa seteze pe bagat mode
                    {
                        // Example: for "...</root>\r\nnoise" the last match is "</root>\r", and
                        // the index points at that "\r", so the copy keeps the text through
                        // "</root>" and drops the line break and everything after it.
                        sw.Write(allWithoutInvalidChars.Remove(indexTagRootEnd, allWithoutInvalidChars.Length - indexTagRootEnd));
                        sw.Close(); //Closing the file
                    }
                }
                // Without a closing tag to cut at, the copy gets the whole text.
                else
                    System.IO.File.WriteAllText(fileCorrectSintax, allWithoutInvalidChars);
            }
        }

        //verifica daca e xml valid
        private bool isValidXML(string filePath)
        {
            XmlReader reader = XmlReader.Create(filePath);

            try
            {
                while (reader.Read())
                {
                }
                reader.Close();
                return true;
            }
            catch (XmlException)
            {
                reader.Close();
                return false;
            }
        }
	}
}
