/*
 * Holds observed events in one list and tracks unsaved changes. Add links each event back to the
 * list and marks the list changed, while clearing the flag also clears every event's own flag.
 */
using System.Collections.Generic;

namespace OccUtil
{
    public class OccEventList
    {
        public List<OccEvent> oEvents;

        bool _blnModified;
        public bool blnModified
        {
            get { return _blnModified; }
            set
            {
                if (_blnModified == value) return;
                _blnModified = value;
                if (!value)
                {
                    foreach (OccEvent oEvent in oEvents) oEvent.blnModified = false;
                }
            }
        }

        public OccEventList()
        {
            this._blnModified = false;
            this.oEvents = new List<OccEvent>();
        }

        public void Add(OccEvent oEvent)
        {
            this.oEvents.Add(oEvent);
            oEvent.EventList = this;
            // Sets the field directly, so no event flags change here.
            this._blnModified = true;
        }
    }


}
