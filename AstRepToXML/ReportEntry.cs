/*
 * Bundles an event, one of its reports and the file name they came from, so callers can pass the
 * three around as one object.
 */
using System.Windows.Forms;

namespace AstRepToXML
{
    // ==================================================================================
    // ----------------------------------------------------------------------------------

    public class ReportEntry
    {
        public OccObsEvent oEvent;
        public OccObsReport oReport;
        public string FileName;
    }
}
