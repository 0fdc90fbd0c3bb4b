/*
 * Collects road-graph nodes and links into growable lists, then copies them into arrays handed to
 * a new Graph. Nodes are keyed by their pixel position. Links join two nodes either by index or by
 * finding the nodes that lie within Otkl pixels of the given endpoints, and each new link's index
 * is recorded on both end nodes. Source/receiver id pairs for nodes and coordinate polylines for
 * links can be attached later by index. Nodes must exist before the links that refer to them, and
 * ReturnGraph is called once building is finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Maler
{
    class GraphLoader
    {
        /// <summary>
        /// Build-time node that keeps its link indexes and id pairs in lists; GetGraphNode copies
        /// its fields into a plain GraphNode with arrays in place of the lists.
        /// </summary>
        class GraphNodeList : GraphNode
        {
            internal List<int> listNumberLine = new List<int>();
            internal List<GraphNodeId> listgrafnodeid = new List<GraphNodeId>();
            internal GraphNode GetGraphNode()
            {   
                GraphNode graph=new GraphNode();
                graph.NodeId = this.NodeId;
                graph.Lng=this.Lng;
                graph.Lat=this.Lat;
                // Empty lists become zero-length arrays, so NumberLine and grafnodeid on the
                // returned node are never null here.
                if (listNumberLine.Count > 0)
                {
                    graph.NumberLine = listNumberLine.ToArray();
                }
                else
                {
                    graph.NumberLine = new int[0];
                }                
                if (listgrafnodeid.Count>0)
                {
                    graph.grafnodeid = listgrafnodeid.ToArray();
                }    
                else
                {
                    graph.grafnodeid =new GraphNodeId[0];   
                }
                graph.x=this.x;
                graph.y=this.y;
                graph.notVisited = this.notVisited;
                graph.VesNode = this.VesNode;
                return graph;
            }
        }

        /// <summary>
        /// Build-time link whose listPointDouble collects the link's coordinate points;
        /// GetGraphLink turns them into the grafsvjazlnglat array, which is zero-length when no
        /// points were added.
        /// </summary>
        class GraphLinkList:GraphLink
        {
            internal List<GeoClasses.PointDouble> listPointDouble = new List<GeoClasses.PointDouble>();
            internal GraphLink GetGraphLink()
            {
                GraphLink graphLink=new GraphLink();
                graphLink.Node1 = this.Node1;
                graphLink.Node2 = this.Node2;
                graphLink.Ves = this.Ves;
                if (listPointDouble.Count>0)
                {
                    graphLink.grafsvjazlnglat = listPointDouble.ToArray();
                }
                else
                {
                    graphLink.grafsvjazlnglat = new GeoClasses.PointDouble[0];
                }
                graphLink.OneWayTraffic = this.OneWayTraffic;
                graphLink.ClassOfRoad = this.ClassOfRoad;
                return graphLink;
            }
        }
        

        List<GraphNodeList> listNode = new List<GraphNodeList>();
        List<GraphLinkList> listLine = new List<GraphLinkList>();

        /// <summary>
        /// Otkl is the pixel tolerance used by the coordinate-based AddLine, and the one-argument
        /// constructor fixes it at 2; RateLength is only passed on to the Graph in ReturnGraph.
        /// </summary>
        int Otkl = 2;
        bool RateLength = false;

        internal GraphLoader(bool RateLength)
        {
            Otkl = 2;
            this.RateLength = RateLength;
        }

        internal GraphLoader(int Otkl, bool RateLength)
        {
            this.Otkl = Otkl;
            this.RateLength = RateLength;
        }

        /// <summary>
        /// Searches the list linearly for a node at exactly the same pixel, so adding n nodes costs
        /// O(n²). On a match it returns that node's index with res false and adds nothing. On an
        /// exception it returns -1 with res false.
        /// </summary>
        internal int AddNode(int PixLng, int PixLat, double MapLng, double MapLat, int NodeIdIn, out bool res)
        {
            int itog = -1;                                          
            try
            {
                for (int i = 0; i < listNode.Count; i++)
                {
                    if (listNode[i].x == PixLng && listNode[i].y == PixLat)
                    {
                        res = false;
                        return i;
                    }
                }
                // A new node starts with notVisited true, VesNode at long.MaxValue and no links.
                listNode.Add(new GraphNodeList() { x = PixLng, y = PixLat, Lng = MapLng, Lat = MapLat, notVisited = true, VesNode = long.MaxValue, NodeId = NodeIdIn });
                itog = listNode.Count - 1;
                res = true;
                return itog;
            }
            catch
            {
                res = false;
                return itog;
            }
        }


        /// <summary>
        /// Matches each endpoint to the first node whose x and y both lie strictly within Otkl of
        /// it. For example, with Otkl 2 a node at (100,50) matches Lng1 101.9 but not 102. Returns
        /// the new link index, or -1 if it fails; res is never set true in this overload.
        /// </summary>
        internal int AddLine(double Lng1, double Lat1, double Lng2, double Lat2, int VesIn, bool OneWay, int classofroad, out bool res)
        {
            int itog = -1;
            int NN1 = -1, NN2 = -1;
            res = false;
            // A weight of 0 is stored as 1.
            if (VesIn == 0)
            {
                VesIn++;
            }
            // At least two nodes are needed. The second search skips NN1, so a link never joins a
            // node to itself, and if both endpoints fall only near the same node, no link is made.
            if (listNode.Count > 1)
            {
                for (int i = 0; i < listNode.Count; i++)
                {
                    if ((listNode[i].x - Otkl) < Lng1 && Lng1 < (listNode[i].x + Otkl) && (listNode[i].y - Otkl) < Lat1 && Lat1 < (listNode[i].y + Otkl))
                    {
                        NN1 = i;
                        break;
                    }
                }
                for (int i = 0; i < listNode.Count; i++)
                {
                    if ((listNode[i].x - Otkl) < Lng2 && Lng2 < (listNode[i].x + Otkl) && (listNode[i].y - Otkl) < Lat2 && Lat2 < (listNode[i].y + Otkl) && NN1 != i)
                    {
                        NN2 = i;
                        break;
                    }
                }
                if (NN1 > -1 && NN2 > -1)
                {
                    try
                    {
                        listLine.Add(new GraphLinkList() { Node1 = NN1, Node2 = NN2, Ves = VesIn, OneWayTraffic = OneWay, ClassOfRoad = classofroad });
                        // Both end nodes record the link index, whether or not the link is
                        // one-way.
                        listNode[NN1].listNumberLine.Add(listLine.Count - 1);
                        listNode[NN2].listNumberLine.Add(listLine.Count - 1);
                        itog = listLine.Count - 1;
                        return itog;
                    }
                    catch
                    {
                        return itog;
                    }
                    
                }
            }
            return itog;         
        }
        

        /// <summary>
        /// Index-based overload. Indexes are only compared with the current node count, and Nodik1
        /// equal to Nodik2 is accepted. res stays false, and the return value is the new link index
        /// or -1.
        /// </summary>
        internal int AddLine(int Nodik1, int Nodik2, int VesIn, bool OneWay, int classofroad, out bool res)
        {
            int itog = -1;
            res = false;
            if (VesIn == 0)
            {
                VesIn++;
            }
            if (Nodik1 < listNode.Count && Nodik2 < listNode.Count)
            {
                try
                {
                    listLine.Add(new GraphLinkList() { Node1 = Nodik1, Node2 = Nodik2, Ves = VesIn, OneWayTraffic = OneWay, ClassOfRoad = classofroad });
                    listNode[Nodik1].listNumberLine.Add(listLine.Count - 1);
                    listNode[Nodik2].listNumberLine.Add(listLine.Count - 1);                    
                    itog = listLine.Count - 1;
                    return itog;
                }
                catch
                {
                    return itog;
                }

            }
            return itog;
        }


        /// <summary>
        /// Reads a fixed file as Windows-1251, one record per line, split on ';'. Two fields make a
        /// node: pixel x and y are parsed as doubles and truncated, map coordinates are 0 and the
        /// id is -1. Five fields make a link: node1, node2, weight, a one-way flag where 1 means
        /// one-way, and road class. Lines with any other field count are ignored.
        /// </summary>
        internal bool LoadNodeAndLine()
        {
            bool itog = false;
            try
            {
                string s = null;
                string[] mas;
                bool res;
                Stream fs = File.Open(@"D:\CSharp\NodeFile.txt", FileMode.Open);
                StreamReader reader = new StreamReader(fs, Encoding.GetEncoding(1251));
                while ((s = reader.ReadLine()) != null)
                {
                    mas = s.Split(';');
                    if (mas.Length == 2)
                    {
                        AddNode((int)double.Parse(mas[0]), (int)double.Parse(mas[1]), 0, 0, -1, out res);
                    }
                    else if (mas.Length == 5)
                    {
                        // A field that fails TryParse becomes 0, so a bad weight ends up as 1 and
                        // a bad node number refers to node 0.
                        int x1, y1, z1, t1, w1;
                        int.TryParse(mas[0], out x1);
                        int.TryParse(mas[1], out y1);
                        int.TryParse(mas[2], out z1);
                        int.TryParse(mas[3], out t1);
                        int.TryParse(mas[4], out w1);
                        // Because links are checked against the node count at the moment they are
                        // read, node lines must come before the link lines that use them.
                        if (t1 == 1)
                        {
                            AddLine(x1, y1, z1, true, w1, out res);
                        }
                        else
                        {
                            AddLine(x1, y1, z1, false, w1, out res);
                        }
                    }
                }
                reader.Close();
                fs.Close();
                itog = true;
            }
            catch
            {
                itog = false;
            }
            return itog;
        }

        
        /// <summary>
        /// Appends a source/receiver id pair to a node. An invalid node index is caught and gives
        /// false.
        /// </summary>
        internal bool AddNodeIdInf(int Node1, int SourceIdIn, int ReceiverIdIn)
        {
            bool itog = false;
            try
            {
                listNode[Node1].listgrafnodeid.Add(new GraphNodeId() { SourceId = SourceIdIn, ReceiverId = ReceiverIdIn });
                itog = true;
                return itog;
            }
            catch
            {
                return itog;
            }
        }


        /// <summary>
        /// A numline of -1, which is the failure result of AddLine, is ignored and returns false,
        /// so an AddLine result can be passed straight in.
        /// </summary>
        internal bool AddLineInf(int numline, double LngIn, double LatIn)
        {
            bool itog = false;
            if (numline > -1)
            {
                // Lng is stored as Longitude and Lat as Latitude.
                listLine[numline].listPointDouble.Add(new GeoClasses.PointDouble() { Latitude = LatIn, Longitude = LngIn }); itog = true;
            }
            return itog;
        }


        internal bool AddLineInf(int numline, GeoClasses.PointDouble gslonlat)
        {
            bool itog = false;
            if (numline > -1)
            {
                listLine[numline].listPointDouble.Add(gslonlat); 
                itog = true;
            }
            return itog;
        }


        /// <summary>
        /// Appends all points of the given list in order.
        /// </summary>
        internal bool AddLineInf(int numline, List<GeoClasses.PointDouble> gslonlat)
        {
            bool itog = false;
            if (numline > -1)
            {
                listLine[numline].listPointDouble.AddRange(gslonlat);
                itog = true;
            }
            return itog;
        }


        /// <summary>
        /// Removes all points from the link so it can be filled again.
        /// </summary>
        internal bool ClearLineInf(int numline)
        {
            bool itog = false;
            if (numline > -1)
            {
                listLine[numline].listPointDouble.Clear(); 
                itog = true;
            }
            return itog;
        }


        /// <summary>
        /// Returns null unless there is at least one node and one link. Array positions match list
        /// indexes, so Node1, Node2 and NumberLine still point to the right entries. The arrays are
        /// new, so later changes to the loader's lists do not alter them.
        /// </summary>
        internal Graph ReturnGraph()
        {
            if (listNode.Count > 0 && listLine.Count > 0)
            {
                Graph graph = new Graph(Otkl, RateLength);
                
                GraphNode[] NodeArray = new GraphNode[listNode.Count];
                for (int i = 0; i < NodeArray.Length; i++)
                {
                    NodeArray[i] = listNode[i].GetGraphNode();
                }
                
                GraphLink[] GraphLinkArray = new GraphLink[listLine.Count];
                for (int i = 0; i < GraphLinkArray.Length; i++)
                {
                    GraphLinkArray[i] = listLine[i].GetGraphLink();
                }
                graph.AddDataArray(NodeArray, GraphLinkArray);                
                return graph;
            }
            return null;
        }
    }
}
