/*
 * Dialog for editing a report's observer names, location, station ID and comments. The caller sets
 * the public fields before showing it, and the Shown handler copies them into the controls. SAVE
 * CHANGES writes the trimmed control values back into the same fields and sets DialogResult to OK.
 * Cancel leaves the fields as they were.
 */
using System;
using System.Windows.Forms;

namespace AstRepToXML
{
    public partial class dialogDetails : Form
    {
        public string Report_Names;
        public string Name1;
        public string Name2;
        public string NameExtra;
        public string Report_Location;
        public string ObsLocation;
        public string ObsRegion;
        public string StationID;
        public string Comments;

        public dialogDetails()
        {
            InitializeComponent();
        }

        private void dialogDetails_Shown(object sender, EventArgs e)
        {
            lbl_ReportNames.Text        = Report_Names;
            lbl_ReportLocation.Text     = Report_Location;
            tb_Name1.Text               = Name1;
            tb_Name2.Text               = Name2;

            // NameExtra must not be null here. Only "1" after trimming checks the box; any other
            // value clears it.
            if (NameExtra.Trim() == "1")
                cbx_Extra.Checked = true;
            else
                cbx_Extra.Checked = false;
       

            tb_Location.Text            = ObsLocation;
            tb_Region.Text              = ObsRegion;
            tb_StationID.Text           = StationID;
            tb_Comments.Text            = Comments;
     }



        private void CB_OK_Click(object sender, EventArgs e)
        {
            Name1 = tb_Name1.Text.Trim();
            Name2 = tb_Name2.Text.Trim();

            // The checkbox is stored back as "1" or "0", the same values the Shown handler reads.
            if (cbx_Extra.Checked)
                NameExtra = "1";
            else
                NameExtra = "0";

            ObsLocation = tb_Location.Text.Trim();
            ObsRegion = tb_Region.Text.Trim();
            StationID = tb_StationID.Text.Trim();
            Comments = tb_Comments.Text.Trim();

            this.DialogResult = DialogResult.OK;
            this.Hide();

       }

        private void CB_CANCEL_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Hide();
        }
    }
}
