/*
 * Splits the sphere into a grid of zones LatSize degrees tall and LongSize degrees wide. Each zone
 * is linked to the corner nodes around it, and each node to the zones that meet at it. Node 0 is
 * the north pole and the last node is the south pole; the others sit on interior grid crossings,
 * numbered ring by ring from north to south, starting at longitude 0. Zones are numbered band by
 * band from the north, eastward from longitude 0. Polar zones have three nodes and the rest four,
 * and longitude wraps, so the last zone in a band shares nodes with the first.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#endregion

namespace OccUtil
{
    /// <summary>
    /// Divides the sky into groupings of LatSize by LongSize zones
    /// </summary>
    public class ZoneSet
    {
        public const int cMinSize = 1;
        public const int cMaxSize = 90;

        public int Height;
        public int Width;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="LatSize">Latitude divisions</param>
        /// <param name="LongSize">Longitude divisions</param>
        public ZoneSet(int LatSize, int LongSize)
        {
            int i1, i2;
            int i3;
            int intLat, intLong, LongStart;
            int LatCnt, LongCnt;

            // Both sizes must divide 90 so the bands and columns tile the sphere exactly; for
            // example, 30 is accepted and 40 throws.
            if ((LatSize < cMinSize) || (LatSize > cMaxSize) || 
                (LongSize < cMinSize) || (LongSize > cMaxSize) ||
                (cMaxSize % LatSize != 0) || (cMaxSize % LongSize != 0)
                )
            {
                ArgumentOutOfRangeException ae = new
                    ArgumentOutOfRangeException("Zone size must be between 1 deg and 90 deg and divisor of 90.");
                throw ae;
            }

            // Covers 180 degrees of latitude and 360 of longitude: sizes 30 and 45 give 6 bands of
            // 8 zones, 48 in all.
            LatCnt = (2 * cMaxSize) / LatSize;
            LongCnt = (4 * cMaxSize) / LongSize;
            
            ZoneCount = LatCnt * LongCnt;
            Zones = new Zone[ZoneCount];
            for (i1 = 0; i1 < ZoneCount; i1++)
                Zones[i1] = new Zone();

            i2 = LongCnt;
            // One node per interior grid crossing, plus the two poles: sizes of 90 and 90 give 8
            // zones and 1 × 4 + 2 = 6 nodes.
            NodeCount = (LatCnt - 1) * i2 + 2;
            Nodes = new Node[NodeCount];
            for (i1 = 0; i1 < NodeCount; i1++)
                Nodes[i1] = new Node();

            intLat = cMaxSize;
            intLong = 0;
           
            for (i1 = 0; i1 < LongCnt; i1++, intLong += LongSize)
            {
                Zones[i1].Index = i1;
                Zones[i1].LatBegin = intLat - LatSize;
                Zones[i1].LatEnd = intLat;
                Zones[i1].LongBegin = intLong;
                Zones[i1].LongEnd = intLong + LongSize;

                // In the northern band each zone takes the north pole and the two ring-1 nodes at
                // its own and the next longitude. The modulo wraps the last zone back to node 1,
                // so with 4 columns zone 3 gets nodes 0, 4 and 1.
                Zones[i1].Nodes.Add(Nodes[0]);

                i3 = i1 + 1;
                Zones[i1].Nodes.Add(Nodes[i3]);

                i3 = ((i1 + 1) % i2) + 1;
                Zones[i1].Nodes.Add(Nodes[i3]);
            }

            for (LongStart = 1; LongStart < LatCnt - 1; LongStart++)
            {
                // intLat is the band's upper edge.
                intLat = cMaxSize - LongStart * LatSize;
                i1 = LongStart * i2;
                intLong = 0;

                for (; i1 < (LongStart + 1) * i2; i1++, intLong += LongSize)
                {
                    Zones[i1].Index = i1;
                    Zones[i1].LatBegin = intLat - LatSize;
                    Zones[i1].LatEnd = intLat;
                    Zones[i1].LongBegin = intLong;
                    Zones[i1].LongEnd = intLong + LongSize;

                    // Corners are added as upper-left, upper-right, lower-left, lower-right. Ring
                    // r holds nodes (r-1)·LongCnt+1 to r·LongCnt, and a right-hand index past its
                    // ring's end is pulled back by LongCnt.
                    i3 = i1 - i2 + 1;
                    Zones[i1].Nodes.Add(Nodes[i3]);

                    i3++;
                    if (i3 > LongStart * i2) i3 -= i2;
                    Zones[i1].Nodes.Add(Nodes[i3]);

                    i3 = i1 + 1;
                    Zones[i1].Nodes.Add(Nodes[i3]);

                    i3++;
                    if (i3 > (LongStart + 1) * i2) i3 -= i2;
                    Zones[i1].Nodes.Add(Nodes[i3]);
                }
            }

            // Upper edge of the southern band, LatSize above -90.
            intLat = -(cMaxSize - LatSize);
            LongStart = LatCnt - 1;
            intLong = 0;

            for (i1 = ZoneCount - i2; i1 < ZoneCount; i1++, intLong += LongSize)
            {
                Zones[i1].Index = i1;
                Zones[i1].LatBegin = -90;
                Zones[i1].LatEnd = intLat;
                Zones[i1].LongBegin = intLong;
                Zones[i1].LongEnd = intLong + LongSize;

                i3 = i1 - i2 + 1;
                Zones[i1].Nodes.Add(Nodes[i3]);

                i3++;
                if (i3 > LongStart * i2) i3 -= i2;
                Zones[i1].Nodes.Add(Nodes[i3]);
                // Every southern zone shares the south pole as its third node.
                Zones[i1].Nodes.Add(Nodes[NodeCount - 1]);
            }

            i1 = 0;

            Nodes[i1].Index = i1;
            Nodes[i1].Lat = cMaxSize;
            Nodes[i1].Long = 0;           

            // The north pole touches every zone in the first band.
            for (i2 = 0; i2 < LongCnt; i2++)
            {
                Nodes[i1].Zones.Add(Zones[i2]);
            }

            for (LongStart = 1; LongStart < LatCnt; LongStart++)
            {
                intLat = cMaxSize - LongStart * LatSize;

                // Ring LongStart runs eastward from node (LongStart - 1)·LongCnt + 1, at longitude
                // 0.
                i1 = (LongStart - 1) * LongCnt + 1;
                intLong = 0;

                for (; i1 < LongStart * LongCnt + 1; i1++, intLong += LongSize)
                {
                    Nodes[i1].Index = i1;
                    Nodes[i1].Lat = intLat;
                    Nodes[i1].Long = intLong;

                    // Adds the two zones above the node, west then east, then the two below.
                    // Indices past the band's end wrap back, so with 4 columns node 1 at longitude
                    // 0 gets zones 3 and 0 above and 7 and 4 below.
                    i2 = i1 + LongCnt - 2;
                    if (i2 >= LongStart * LongCnt) i2 -= LongCnt;
                    Nodes[i1].Zones.Add(Zones[i2]);

                    i2++;
                    if (i2 >= LongStart * LongCnt) i2 -= LongCnt;
                    Nodes[i1].Zones.Add(Zones[i2]);

                    i2 = i1 + 2 * LongCnt - 2;
                    if (i2 >= (LongStart + 1) * LongCnt) i2 -= LongCnt;
                    Nodes[i1].Zones.Add(Zones[i2]);

                    i2++;
                    if (i2 >= (LongStart + 1) * LongCnt) i2 -= LongCnt;
                    Nodes[i1].Zones.Add(Zones[i2]);
                }
            }

            i1 = NodeCount - 1;

            Nodes[i1].Index = i1;
            Nodes[i1].Lat = -90;
            Nodes[i1].Long = 0; 

            // The south pole touches every zone in the last band.
            for (i2 = ZoneCount - LongCnt; i2 < ZoneCount; i2++)
            {
                Nodes[i1].Zones.Add(Zones[i2]);
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Show zones
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Lists each zone's bounds and node indices, then each node's position and zone
            // indices.
            StringBuilder sOut = new StringBuilder("");
            int i;

            for (i = 0; i < ZoneCount; i++)
            {
                sOut.AppendLine("Zone [" + Zones[i].Index.ToString() + "] ");
                sOut.AppendLine("  LatBegin : " + Zones[i].LatBegin.ToString());
                sOut.AppendLine("  LatEnd   : " + Zones[i].LatEnd.ToString());
                sOut.AppendLine("  LongBegin: " + Zones[i].LongBegin.ToString());
                sOut.AppendLine("  LongEnd  : " + Zones[i].LongEnd.ToString());

                sOut.Append("  Nodes: ");
                foreach (Node n in Zones[i].Nodes)
                {
                    sOut.Append(n.Index.ToString() + " ");
                }
                sOut.AppendLine(" ");
            }

            sOut.AppendLine(" ");
            for (i = 0; i < NodeCount; i++)
            {
                sOut.AppendLine("Node[" + Nodes[i].Index.ToString() + "] ");
                sOut.AppendLine("  Lat : " + Nodes[i].Lat.ToString());
                sOut.AppendLine("  Long: " + Nodes[i].Long.ToString());

                foreach (Zone z in Nodes[i].Zones)
                {
                    sOut.Append(z.Index.ToString() + " ");
                }
                sOut.AppendLine(" ");
            }

            return sOut.ToString();
        }
        #endregion

        /// <summary>
        /// Filled by the constructor; ZoneCount and NodeCount hold the two array lengths.
        /// </summary>
        private Zone[] Zones;
        public int ZoneCount;

        private Node[] Nodes;
        public int NodeCount;

        public class Zone
        {
            public int Index;
            public bool blnShadow = false;
            public double MinDistance;
            public double MinPA;
            public double MinTime;

            /// <summary>
            /// Shared references to entries of the ZoneSet's node array, so a node appears in every
            /// zone it bounds.
            /// </summary>
            public List<Node> Nodes = new List<Node>();

            public int LatBegin;
            public int LatEnd;
            public int LongBegin;
            public int LongEnd;
        }

        public class Node
        {
            public int Index;
            public bool blnShadow = false;
            public double MinDistance;
            public double MinPA;
            public double MinTime;

            /// <summary>
            /// Shared references to entries of the ZoneSet's zone array.
            /// </summary>
            public List<Zone> Zones = new List<Zone>();

            public int Lat;
            public int Long;
        }
    }
}
