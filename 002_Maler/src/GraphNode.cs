/*
 * Plain data holder for a node: id, longitude and latitude, integer coordinates, link arrays and a
 * visited flag.
 */
using System;

namespace Maler
{
    internal class GraphNode
    {
        internal int NodeId;
        internal double Lng;
        internal double Lat;
        internal int[] NumberLine;
        internal GraphNodeId[] grafnodeid;
        internal int x;
        internal int y;
        internal bool notVisited;
        /// <summary>
        /// Starts at Int64.MaxValue rather than zero for every new node.
        /// </summary>
        internal long VesNode = Int64.MaxValue;

        public GraphNode()
        {
        }
    }
}
