namespace AstRepToXML
{
    partial class dialogDetails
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tb_Name2 = new System.Windows.Forms.TextBox();
            this.tb_Name1 = new System.Windows.Forms.TextBox();
            this.cbx_Extra = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lbl_ReportNames = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tb_StationID = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tb_Region = new System.Windows.Forms.TextBox();
            this.tb_Location = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lbl_ReportLocation = new System.Windows.Forms.Label();
            this.CB_OK = new System.Windows.Forms.Button();
            this.CB_CANCEL = new System.Windows.Forms.Button();
            this.tb_Comments = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tb_Name2);
            this.groupBox1.Controls.Add(this.tb_Name1);
            this.groupBox1.Controls.Add(this.cbx_Extra);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.lbl_ReportNames);
            this.groupBox1.Location = new System.Drawing.Point(13, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(394, 144);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Observer Names";
            // 
            // tb_Name2
            // 
            this.tb_Name2.Location = new System.Drawing.Point(97, 84);
            this.tb_Name2.Name = "tb_Name2";
            this.tb_Name2.Size = new System.Drawing.Size(208, 20);
            this.tb_Name2.TabIndex = 6;
            // 
            // tb_Name1
            // 
            this.tb_Name1.Location = new System.Drawing.Point(97, 58);
            this.tb_Name1.Name = "tb_Name1";
            this.tb_Name1.Size = new System.Drawing.Size(208, 20);
            this.tb_Name1.TabIndex = 5;
            // 
            // cbx_Extra
            // 
            this.cbx_Extra.AutoSize = true;
            this.cbx_Extra.Location = new System.Drawing.Point(97, 110);
            this.cbx_Extra.Name = "cbx_Extra";
            this.cbx_Extra.Size = new System.Drawing.Size(123, 17);
            this.cbx_Extra.TabIndex = 4;
            this.cbx_Extra.Text = "More Than 2 Names";
            this.cbx_Extra.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 84);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(85, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Name 2 (F Last):";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 61);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Name 1 (F Last):";
            // 
            // lbl_ReportNames
            // 
            this.lbl_ReportNames.AutoSize = true;
            this.lbl_ReportNames.Location = new System.Drawing.Point(6, 25);
            this.lbl_ReportNames.Name = "lbl_ReportNames";
            this.lbl_ReportNames.Size = new System.Drawing.Size(86, 13);
            this.lbl_ReportNames.TabIndex = 1;
            this.lbl_ReportNames.Text = "Observer Names";
            // 
            // groupBox2
            // 
            this.groupBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.groupBox2.Controls.Add(this.tb_StationID);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.tb_Region);
            this.groupBox2.Controls.Add(this.tb_Location);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.lbl_ReportLocation);
            this.groupBox2.Location = new System.Drawing.Point(13, 184);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(394, 177);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Location";
            // 
            // tb_StationID
            // 
            this.tb_StationID.Location = new System.Drawing.Point(128, 122);
            this.tb_StationID.Name = "tb_StationID";
            this.tb_StationID.Size = new System.Drawing.Size(80, 20);
            this.tb_StationID.TabIndex = 12;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(65, 125);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(57, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Station ID:";
            // 
            // tb_Region
            // 
            this.tb_Region.Location = new System.Drawing.Point(128, 80);
            this.tb_Region.Name = "tb_Region";
            this.tb_Region.Size = new System.Drawing.Size(80, 20);
            this.tb_Region.TabIndex = 10;
            // 
            // tb_Location
            // 
            this.tb_Location.Location = new System.Drawing.Point(128, 57);
            this.tb_Location.Name = "tb_Location";
            this.tb_Location.Size = new System.Drawing.Size(208, 20);
            this.tb_Location.TabIndex = 9;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 83);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(116, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Region (state/country):";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(57, 60);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "City / Town:";
            // 
            // lbl_ReportLocation
            // 
            this.lbl_ReportLocation.AutoSize = true;
            this.lbl_ReportLocation.Location = new System.Drawing.Point(6, 27);
            this.lbl_ReportLocation.Name = "lbl_ReportLocation";
            this.lbl_ReportLocation.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lbl_ReportLocation.Size = new System.Drawing.Size(48, 13);
            this.lbl_ReportLocation.TabIndex = 2;
            this.lbl_ReportLocation.Text = "Location";
            // 
            // CB_OK
            // 
            this.CB_OK.Location = new System.Drawing.Point(13, 420);
            this.CB_OK.Name = "CB_OK";
            this.CB_OK.Size = new System.Drawing.Size(105, 23);
            this.CB_OK.TabIndex = 2;
            this.CB_OK.Text = "SAVE CHANGES";
            this.CB_OK.UseVisualStyleBackColor = true;
            this.CB_OK.Click += new System.EventHandler(this.CB_OK_Click);
            // 
            // CB_CANCEL
            // 
            this.CB_CANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CB_CANCEL.Location = new System.Drawing.Point(307, 420);
            this.CB_CANCEL.Name = "CB_CANCEL";
            this.CB_CANCEL.Size = new System.Drawing.Size(100, 23);
            this.CB_CANCEL.TabIndex = 3;
            this.CB_CANCEL.Text = "CANCEL";
            this.CB_CANCEL.UseVisualStyleBackColor = true;
            this.CB_CANCEL.Click += new System.EventHandler(this.CB_CANCEL_Click);
            // 
            // tb_Comments
            // 
            this.tb_Comments.Location = new System.Drawing.Point(543, 43);
            this.tb_Comments.Multiline = true;
            this.tb_Comments.Name = "tb_Comments";
            this.tb_Comments.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tb_Comments.Size = new System.Drawing.Size(312, 114);
            this.tb_Comments.TabIndex = 11;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(540, 27);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(59, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Comments:";
            // 
            // dialogDetails
            // 
            this.AcceptButton = this.CB_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CB_CANCEL;
            this.ClientSize = new System.Drawing.Size(931, 481);
            this.Controls.Add(this.tb_Comments);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.CB_CANCEL);
            this.Controls.Add(this.CB_OK);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "dialogDetails";
            this.Text = "Edit Report Names/Location";
            this.Shown += new System.EventHandler(this.dialogDetails_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox tb_Name2;
        private System.Windows.Forms.TextBox tb_Name1;
        private System.Windows.Forms.CheckBox cbx_Extra;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbl_ReportNames;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox tb_Region;
        private System.Windows.Forms.TextBox tb_Location;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lbl_ReportLocation;
        private System.Windows.Forms.Button CB_OK;
        private System.Windows.Forms.Button CB_CANCEL;
        private System.Windows.Forms.TextBox tb_StationID;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tb_Comments;
        private System.Windows.Forms.Label label6;
    }
}
