namespace AstRepToXML
{
    partial class AstRepToXML
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importReportsFromExcelFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.saveReportsToXMLFormatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addReportsToExistingXMLFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSelectedRecordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteSelectedRecordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeALLReportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.setSelectedRecordAsPRIMARYToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setToPrimaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lbl_TotalReports = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.lvReports = new System.Windows.Forms.ListView();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(972, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importReportsFromExcelFileToolStripMenuItem,
            this.toolStripSeparator1,
            this.saveReportsToXMLFormatToolStripMenuItem,
            this.addReportsToExistingXMLFileToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // importReportsFromExcelFileToolStripMenuItem
            // 
            this.importReportsFromExcelFileToolStripMenuItem.Name = "importReportsFromExcelFileToolStripMenuItem";
            this.importReportsFromExcelFileToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.importReportsFromExcelFileToolStripMenuItem.Text = "Import reports from Excel or JSON files...";
            this.importReportsFromExcelFileToolStripMenuItem.Click += new System.EventHandler(this.importReportsFromExcelFileToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(260, 6);
            // 
            // saveReportsToXMLFormatToolStripMenuItem
            // 
            this.saveReportsToXMLFormatToolStripMenuItem.Name = "saveReportsToXMLFormatToolStripMenuItem";
            this.saveReportsToXMLFormatToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.saveReportsToXMLFormatToolStripMenuItem.Text = "Save all reports to new XML file...";
            this.saveReportsToXMLFormatToolStripMenuItem.Click += new System.EventHandler(this.saveReportsToXMLFormatToolStripMenuItem_Click);
            // 
            // addReportsToExistingXMLFileToolStripMenuItem
            // 
            this.addReportsToExistingXMLFileToolStripMenuItem.Name = "addReportsToExistingXMLFileToolStripMenuItem";
            this.addReportsToExistingXMLFileToolStripMenuItem.Size = new System.Drawing.Size(263, 22);
            this.addReportsToExistingXMLFileToolStripMenuItem.Text = "Add all reports to existing XML file...";
            this.addReportsToExistingXMLFileToolStripMenuItem.Click += new System.EventHandler(this.addReportsToExistingXMLFileToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editSelectedRecordToolStripMenuItem,
            this.deleteSelectedRecordToolStripMenuItem,
            this.removeALLReportsToolStripMenuItem,
            this.toolStripSeparator2,
            this.setSelectedRecordAsPRIMARYToolStripMenuItem,
            this.setToPrimaryToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "Edit";
            // 
            // editSelectedRecordToolStripMenuItem
            // 
            this.editSelectedRecordToolStripMenuItem.Name = "editSelectedRecordToolStripMenuItem";
            this.editSelectedRecordToolStripMenuItem.Size = new System.Drawing.Size(357, 22);
            this.editSelectedRecordToolStripMenuItem.Text = "Edit Selected Report";
            this.editSelectedRecordToolStripMenuItem.Click += new System.EventHandler(this.editSelectedRecordToolStripMenuItem_Click);
            // 
            // deleteSelectedRecordToolStripMenuItem
            // 
            this.deleteSelectedRecordToolStripMenuItem.Name = "deleteSelectedRecordToolStripMenuItem";
            this.deleteSelectedRecordToolStripMenuItem.Size = new System.Drawing.Size(357, 22);
            this.deleteSelectedRecordToolStripMenuItem.Text = "Remove Selected Reports";
            this.deleteSelectedRecordToolStripMenuItem.Click += new System.EventHandler(this.deleteSelectedRecordToolStripMenuItem_Click);
            // 
            // removeALLReportsToolStripMenuItem
            // 
            this.removeALLReportsToolStripMenuItem.Name = "removeALLReportsToolStripMenuItem";
            this.removeALLReportsToolStripMenuItem.Size = new System.Drawing.Size(357, 22);
            this.removeALLReportsToolStripMenuItem.Text = "Remove ALL Reports";
            this.removeALLReportsToolStripMenuItem.Click += new System.EventHandler(this.removeALLReportsToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(354, 6);
            // 
            // setSelectedRecordAsPRIMARYToolStripMenuItem
            // 
            this.setSelectedRecordAsPRIMARYToolStripMenuItem.Name = "setSelectedRecordAsPRIMARYToolStripMenuItem";
            this.setSelectedRecordAsPRIMARYToolStripMenuItem.Size = new System.Drawing.Size(357, 22);
            this.setSelectedRecordAsPRIMARYToolStripMenuItem.Text = "Set Selected Report as PRIMARY";
            this.setSelectedRecordAsPRIMARYToolStripMenuItem.Click += new System.EventHandler(this.setSelectedRecordAsPRIMARYToolStripMenuItem_Click);
            // 
            // setToPrimaryToolStripMenuItem
            // 
            this.setToPrimaryToolStripMenuItem.Name = "setToPrimaryToolStripMenuItem";
            this.setToPrimaryToolStripMenuItem.Size = new System.Drawing.Size(357, 22);
            this.setToPrimaryToolStripMenuItem.Text = "Set ALL reports to use Star, Asteroid of Primary Report";
            this.setToPrimaryToolStripMenuItem.Click += new System.EventHandler(this.setToPrimaryToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 428);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(972, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 17);
            this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
            // 
            // lbl_TotalReports
            // 
            this.lbl_TotalReports.AutoSize = true;
            this.lbl_TotalReports.Location = new System.Drawing.Point(12, 375);
            this.lbl_TotalReports.Name = "lbl_TotalReports";
            this.lbl_TotalReports.Size = new System.Drawing.Size(71, 13);
            this.lbl_TotalReports.TabIndex = 3;
            this.lbl_TotalReports.Text = "Total Reports";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // lvReports
            // 
            this.lvReports.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvReports.FullRowSelect = true;
            this.lvReports.HideSelection = false;
            this.lvReports.Location = new System.Drawing.Point(12, 28);
            this.lvReports.Name = "lvReports";
            this.lvReports.Size = new System.Drawing.Size(948, 336);
            this.lvReports.TabIndex = 4;
            this.lvReports.UseCompatibleStateImageBehavior = false;
            this.lvReports.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvReports_ColumnClick);
            // 
            // AstRepToXML
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(972, 450);
            this.Controls.Add(this.lvReports);
            this.Controls.Add(this.lbl_TotalReports);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "AstRepToXML";
            this.Text = "AstRepToXML v26.10.25";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AstRepToXML_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importReportsFromExcelFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem saveReportsToXMLFormatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editSelectedRecordToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteSelectedRecordToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.Label lbl_TotalReports;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ListView lvReports;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ToolStripMenuItem setSelectedRecordAsPRIMARYToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem setToPrimaryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addReportsToExistingXMLFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeALLReportsToolStripMenuItem;
    }
}
