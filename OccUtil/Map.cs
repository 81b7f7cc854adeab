// Map.cs

using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace OccUtil {
    // a path map information for an OccEvent, which can have multiple path maps
    public class PathMapInfo {

        /// <summary>
        /// Back reference to the owning list, set by PathMapList.Add; while it is null, edits mark
        /// only this map and go no further.
        /// </summary>
        public PathMapList MapList;  // ! dumb opp class reference back to parent

        private bool _blnModified;
        public bool blnModified { 
            get { return _blnModified; }
            set {
                // Returning early when nothing changes means an already-set flag does not notify
                // the list again.
                if (_blnModified.Equals(value)) return;
                _blnModified = value;
                // Only a change to true travels up to the list; a change to false leaves the list
                // and the event as they are.
                if (value) {
                   if( MapList != null ) {
                        MapList.blnModified= true;
                    }
                } 
            } 
        }
 
        private string _fpImage;
        public string fpImage {
            get { return _fpImage; }
            set {
                // The old value is compared first, so assigning the same text leaves the flag
                // alone.
                if (_fpImage != value) blnModified = true;
                _fpImage = value;
                }
            }

        private string _Tag;  // a descriptive label for the image or lat/long name of map
        public string Tag {
            get { return _Tag; }
            set {
                if (_Tag != value) blnModified = true;
                _Tag = value;
            }
        }

        private string _Label;  // the label shows near the map in the text flow
        public string Label { 
            get { return _Label; }
            set {
                if (_Label != value) blnModified = true;
                _Label = value;
            }
        }

        private double _Lat;   // the Lat/long of the Center of the map
        public double Lat {
            get { return _Lat; } 
            set { 
                // Because the compare uses !=, assigning NaN always marks the map modified, since
                // NaN never equals itself.
                if (_Lat != value) blnModified = true;
                _Lat = value; 
            }
        }

        private double _Long;  // the long part of the Latitude and longitude
        public double Long {
            get { return _Long; }
            set {
                if (_Long != value) blnModified = true;
                _Long = value;
            }
        }

        private double _Scale; // the scale of the picture in Scale units per page width (if 11 inches wide)
        public double Scale {
            get { return _Scale; }
            set {
                if (_Scale != value) blnModified = true;
                _Scale = value;
            }
        }

       
        public PathMapInfo( ) {
            fpImage = "";
            _blnModified= false;
            MapList = null;
         }
    } // PathMapInfo


    // a list of PathMapped for a specific OccEvent  ! dumb oop class reference back to parent
    public class PathMapList {
        public List<PathMapInfo> Maps;

        public OccEvent oEvent;

        private bool _blnModified; // when true need to resave, and OccEvent flag must be true
        public bool blnModified {
            get { return _blnModified; }
            set {
                // The same early return keeps a repeated true from touching the event again.
                if (_blnModified.Equals(value)) return;
                _blnModified = value;
                if (value) {
                    if (oEvent != null) {
                        oEvent.blnModified = true;
                    }
                } else {
                    // Clearing a map's flag never travels upward, so this loop cannot set the
                    // list's flag again.
                    foreach(PathMapInfo oMap in Maps) {
                        oMap.blnModified = false;
                    }
                }
            }
        }

        public PathMapList() {
            Maps = new List<PathMapInfo>();
            _blnModified = false;
            oEvent = null;
        }

        public void Add(PathMapInfo piMap) {
            Maps.Add(piMap);
            // The back reference is set before the flag, so later edits to this map also mark the
            // list.
            piMap.MapList= this;
            blnModified = true;
        }

        public void RemoveAt(int piIndex) {
            // A bad index throws here, so the flag stays as it was.
            Maps.RemoveAt(piIndex);
            blnModified = true;
        }
    } // PathMapList
} // namespace
