/*
 * Keeps the star positions of one event and tracks whether any of them changed. A true flag is
 * passed up to the owning event, while clearing the flag also clears every position's own flag.
 * Add and RemoveAt both mark the list changed, and Add also points the position back at this list.
 */
using System.Collections.Generic;

namespace OccUtil
{
    public class StarPositionList
    {
        public OccEvent oEvent;
        public List<StarPosition> lstPositions;

        private bool _blnModified;
        public bool blnModified {
            get { return _blnModified; }
            set
            {
                // The early return means repeated sets neither walk the list again nor mark the
                // event again.
                if (_blnModified == value) return;
                _blnModified = value;
                if (value)
                {
                    if (oEvent != null) oEvent.blnModified = value;
                }
                else
                {
                    foreach (StarPosition oStarPos in lstPositions)
                    {
                        oStarPos.blnModified = false;
                    }
                }
            }
        }

        public StarPositionList()
        {
            _blnModified = false;
            oEvent = null;
            lstPositions = new List<StarPosition>();
        }

        public void Add(StarPosition oStar)
        {
            lstPositions.Add(oStar);
            oStar.PositionList = this;
            blnModified = true;
        }

        public void RemoveAt(int index)
        {
            lstPositions.RemoveAt(index);
            blnModified = true;
        }
    }
}
