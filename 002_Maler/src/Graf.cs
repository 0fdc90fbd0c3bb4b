/*
 * Holds a road network graph: nodes with screen and geographic coordinates, and edges with length,
 * time, direction and shape points. Each node also keeps bans on passing through it from one
 * neighbour to another. FindOrAddNode and the AddEdge methods build the graph, and they keep in
 * each node a list of the indices of its edges. ComputeRoute uses those lists to label nodes with
 * distances from a target node and to rebuild a path into pathNodes and pathEdges. BuildPath,
 * GetRoutePoints, GetPathPoints and DrawPath read that stored path, so they only give results
 * after ComputeRoute has run. ResetVisited is needed between searches, because ComputeRoute only
 * ever lowers labels.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using App.Loader;

namespace Maler
{
    // Класс описывает граф дорожной сети с запретами переходов в вершинах.
    public class Graf
    {
        // Масштаб для хранения географических координат в целых числах.
        private const double CoordinateScale = 1e+07;

        // Радиус вершины в экранных координатах.
        private int tolerance;

        /// <summary>
        /// Set by both constructors and by FromIntArray, read through FlagTimePath, and stored in
        /// slot 5 of the ToIntArray header.
        /// </summary>
        internal bool TimePathEnabled;

        // Вершины графа.
        private List<Node> nodes = new List<Node>();

        // Маршруты графа.
        private List<Edge> edges = new List<Edge>();

        // Вершины найденного пути.
        private List<int> pathNodes = new List<int>();

        // Маршруты найденного пути.
        private List<int> pathEdges = new List<int>();

        /// <summary>
        /// Uses the default vertex radius of 2 screen units for hit testing and drawing.
        /// </summary>
        public Graf(bool ratelength)
        {
            tolerance = 2;
            TimePathEnabled = ratelength;
        }

        /// <summary>
        /// OtklIn becomes the vertex radius used by FindNodeAt, AddEdgeAtCoordinates and the
        /// drawing methods.
        /// </summary>
        public Graf(int OtklIn, bool ratelength)
        {
            tolerance = OtklIn;
            TimePathEnabled = ratelength;
        }

        public bool FlagTimePath
        {
            get
            {
                return TimePathEnabled;
            }
        }

        // Создает копию графа со снятыми метками вершин.
        public Graf CopyGraf()
        {
            // The copy is built with the one-argument constructor, so it gets the default radius
            // of 2. The found path (pathNodes, pathEdges) is not carried over. On any exception
            // the method returns null rather than a partly filled graph.
            Graf copy;
            try
            {
                copy = new Graf(TimePathEnabled);

                #region Копируем вершины
                for (int i = 0; i < nodes.Count; i++)
                {
                    Node source = nodes[i];
                    Node node = new Node();
                    node.Id = source.Id;
                    node.Latitude = source.Latitude;
                    node.Longitude = source.Longitude;
                    node.X = source.X;
                    node.Y = source.Y;
                    // Distance labels are reset to Int64.MaxValue and Visited is cleared, so the
                    // copy is ready for a fresh ComputeRoute run.
                    node.Distance = Int64.MaxValue;
                    node.Visited = false;
                    for (int j = 0; j < source.Edges.Count; j++)
                    {
                        // Edge indices are copied as plain numbers. They stay valid because the
                        // edges below are copied in the same order.
                        node.Edges.Add(source.Edges[j]);
                    }
                    for (int j = 0; j < source.Transitions.Count; j++)
                    {
                        // Transitions get new objects, so changing a ban in the copy leaves the
                        // source graph unchanged.
                        Transition transition = new Transition();
                        transition.ToId = source.Transitions[j].ToId;
                        transition.FromId = source.Transitions[j].FromId;
                        node.Transitions.Add(transition);
                    }
                    copy.nodes.Add(node);
                }
                #endregion

                #region Копируем маршруты
                for (int i = 0; i < edges.Count; i++)
                {
                    Edge source = edges[i];
                    Edge edge = new Edge();
                    edge.Length = source.Length;
                    edge.OneWay = source.OneWay;
                    edge.To = source.To;
                    edge.From = source.From;
                    edge.Time = source.Time;
                    for (int j = 0; j < source.Points.Count; j++)
                    {
                        // Shape points are rebuilt one by one, so the copy's point lists are
                        // separate from the source lists.
                        GeoPoint point = new GeoPoint();
                        point.Longitude = source.Points[j].Longitude;
                        point.Latitude = source.Points[j].Latitude;
                        edge.Points.Add(point);
                    }
                    copy.edges.Add(edge);
                }
                #endregion

                return copy;
            }
            catch
            {
                copy = null;
                return copy;
            }
        }

    #region Очень важные методы

        // Найти вершину с заданными экранными координатами или добавить новую.
        internal int FindOrAddNode(int beginnode, int endnode, double gx, double gy, int ins, out bool newmarshrut)
        {
            // The parameters beginnode and endnode are compared with the node's X and Y screen
            // coordinates, not used as node indices. A match needs exact equality, unlike the
            // tolerance box used by FindNodeAt.
            int result = -1;
            try
            {
                #region Проверяем, нет ли уже вершины с данными координатами.
                for (int i = 0; i < nodes.Count; i++)
                {
                    if ((nodes[i].X == beginnode) && (nodes[i].Y == endnode))
                    {
                        newmarshrut = false;
                        // An existing node at the same screen position is reused: its index is
                        // returned, newmarshrut is false, and the geographic coordinates and ins
                        // are ignored.
                        return i;
                    }
                }
                #endregion
                List<Node> P = nodes;
                Node item = new Node();
                item.X = beginnode;
                item.Y = endnode;
                item.Longitude = gx;
                item.Latitude = gy;
                item.Visited = false;
                // New nodes start unlabelled (Distance Int64.MaxValue), which ComputeRoute treats
                // as unreached.
                item.Distance = Int64.MaxValue;
                // Id is the value that ComputeRoute compares against Transition.FromId and ToId,
                // so ban matching depends on ins, not on the list position.
                item.Id = ins;
                P.Add(item);
                // A new node's index is always the last position, so node indices are stable only
                // while nothing is removed from nodes.
                result = nodes.Count - 1;
                newmarshrut = true;

            }
            catch
            {
                newmarshrut = false;
            }
            // Returns -1 only when an exception occurred while appending.
            return result;
        }

        // Найти вершину с заданными экранными координатами.
        internal int FindNodeAt(double gx, double gy)
        {
            int indexOfNode = -1;
            for (int i = 0; i < nodes.Count; i++)
            {
                // Hit test with an open square of half-width tolerance. For example, with
                // tolerance 2 and a node at (10,10), gx and gy must both lie strictly between 8
                // and 12. When several nodes overlap, the one with the lowest index wins.
                if ((nodes[i].X - tolerance < gx) && (gx < nodes[i].X + tolerance) && (nodes[i].Y - tolerance < gy) && (gy < nodes[i].Y + tolerance))
                {
                    indexOfNode = i;
                    break;
                }
            }
            return indexOfNode;
        }

        // Добавить в вершину запрет перехода.
        internal bool AddTransition(int inode, int ib, int ineed)
        {
            // inode is a position in nodes. ib and ineed are stored as FromId and ToId and are
            // matched in ComputeRoute against node Id values, not positions. Duplicate bans are
            // not filtered, and the method returns false only when an exception occurs.
            bool retflag = false;
            try
            {
                #region Создаем запрет перехода и записываем его в вершину с индексом inode
                List<Transition> O = nodes[inode].Transitions;
                Transition item = new Transition();
                item.FromId = ib;
                item.ToId = ineed;
                O.Add(item);
                #endregion
                retflag = true;
                return retflag;
            }
            catch
            {
                return retflag;
            }

        }

        // Добавляет маршрут между вершинами, найденными по экранным координатам его концов.
        internal int AddEdgeAtCoordinates(double bx, double by, double ex, double ey, int length, bool oneWay, int time, out bool newmarshrut)
        {
            // newmarshrut is always returned as false here. The result is the new edge's index, or
            // -1 when no edge was added.
            int result = -1;
            int beginnode = -1;
            int endnode = -1;
            newmarshrut = false;

            // A zero length is raised to 1. With zero, a wrong predecessor could satisfy the
            // exact-length match that path reconstruction relies on.
            if (length == 0)
            {
                length++;
            }

            // At least two nodes must exist, because the two ends of an edge must be different
            // nodes.
            if (nodes.Count <= 1)
            {
                return result;
            }

            #region Ищем вершину в начале маршрута
            for (int i = 0; i < nodes.Count; i++)
            {
                if ((nodes[i].X - tolerance < bx) && (bx < nodes[i].X + tolerance) && (nodes[i].Y - tolerance < by) && (by < nodes[i].Y + tolerance))
                {
                    beginnode = i;
                    break;
                }
            }
            #endregion

            #region Ищем вершину в конце маршрута
            for (int i = 0; i < nodes.Count; i++)
            {
                // The extra condition beginnode != i makes the end search skip the node already
                // chosen as the start. Two clicks inside the same vertex box therefore do not make
                // a loop edge, and a second nearby node can be picked instead.
                if ((nodes[i].X - tolerance < ex) && (ex < nodes[i].X + tolerance) && (nodes[i].Y - tolerance < ey) && (ey < nodes[i].Y + tolerance) && (beginnode != i))
                {
                    endnode = i;
                    break;
                }
            }
            #endregion

            // If either end point misses every vertex box, no edge is added.
            if ((beginnode <= -1) || (endnode <= -1))
            {
                return result;
            }

            try
            {
                List<Edge> T = edges;
                Edge item = new Edge();
                item.From = beginnode;
                item.To = endnode;
                item.Length = length;
                item.OneWay = oneWay;
                item.Time = time;
                T.Add(item);
                // The new edge's index is recorded in both end nodes, even for one-way edges.
                // ComputeRoute checks the direction itself when it walks these lists.
                nodes[beginnode].Edges.Add(edges.Count - 1);
                nodes[endnode].Edges.Add(edges.Count - 1);
                result = edges.Count - 1;
                return result;
            }
            catch
            {
                return result;
            }
        }

        // Добавляет маршрут между вершинами с заданными индексами.
        internal int AddEdge(int beginnode, int endnode, int length, bool oneWay, int time, out bool newmarshrut)
        {
            // Same as AddEdgeAtCoordinates, except the end nodes are given as indices. It is used
            // by LoadFromFile with indices read from a file.
            int result = -1;
            newmarshrut = false;

            if (length == 0)
            {
                length++;
            }

            // Only the upper bound of the indices is checked here. Any other failure is caught and
            // reported as -1.
            if ((beginnode >= nodes.Count) || (endnode >= nodes.Count))
            {
                return result;
            }

            try
            {
                List<Edge> T = edges;
                Edge item = new Edge();
                item.From = beginnode;
                item.To = endnode;
                item.Length = length;
                item.OneWay = oneWay;
                item.Time = time;
                T.Add(item);
                nodes[beginnode].Edges.Add(edges.Count - 1);
                nodes[endnode].Edges.Add(edges.Count - 1);
                result = edges.Count - 1;
                return result;
            }
            catch
            {
                return result;
            }
        }

        // Добавляет точку формы маршрута.
        internal bool AddShapePoint(int imarshrut, double lon, double lat)
        {
            bool retflag = false;
            // The test imarshrut > -1 lets a failed AddEdge result (-1) be passed straight in
            // without effect. Point order matters, because BuildPath emits the points in this
            // order or in reverse.
            if (imarshrut > -1)
            {
                List<GeoPoint> points = edges[imarshrut].Points;
                GeoPoint item = new GeoPoint();
                item.Latitude = lat;
                item.Longitude = lon;
                points.Add(item);
                retflag = true;
            }
            return retflag;
        }

        // Добавляет точку формы маршрута.
        internal bool AddShapePointItem(int imarshrut, GeoPoint alimit)
        {
            bool retflag = false;
            if (imarshrut > -1)
            {
                // Stores the given item as is, without building a new GeoPoint as AddShapePoint
                // does.
                edges[imarshrut].Points.Add(alimit);
                retflag = true;
            }
            return retflag;
        }

        // Добавляет список точек формы маршрута.
        internal bool AddShapePoints(int imarshrut, List<GeoPoint> lalimit)
        {
            bool retflag = false;
            if (imarshrut > -1)
            {
                // Appends the points after any already present, in the list's order.
                edges[imarshrut].Points.AddRange(lalimit);
                retflag = true;
            }
            return retflag;
        }

        // Удаляет все точки формы маршрута.
        internal bool ClearShapePoints(int imarshrut)
        {
            bool retflag = false;
            if (imarshrut > -1)
            {
                // Only the shape points are removed. The edge and its place in both nodes' edge
                // lists remain.
                edges[imarshrut].Points.Clear();
                retflag = true;
            }
            return retflag;
        }

        // Рисует окружность, изображающую вершину, и ее номер в виде строки.
        internal void DrawNodes(Graphics gr, Pen p, Font f, Brush b)
        {
            #region Рисуем вершину

            // для каждой вершины
            for (int i = 0; i < nodes.Count; i++)
            {
                // рисуем окружность, которая соответствует вершине
                gr.DrawEllipse(p, (float)nodes[i].X - (float)tolerance, (float)nodes[i].Y - (float)tolerance, (float)(tolerance * 2), (float)(tolerance * 2));

                #region Рисуем номер вершины, притом только если задан шрифт
                // The circle is drawn around the node's screen position with a diameter of twice
                // the tolerance, which matches the hit box used by FindNodeAt. The index label is
                // skipped when no font is given.
                if (f != null)
                {
                    gr.DrawString(String.Format(StringTable.Get(18149), i), f, b, (float)nodes[i].X, (float)nodes[i].Y);
                }
                #endregion
            }
            #endregion
        }

        // Рисует маршруты.
        internal void DrawEdges(Graphics gr, Pen p, Font f, Brush b)
        {
            #region Рисуем маршруты
            // Edges are drawn as straight lines between the end nodes' screen positions. Shape
            // points are not drawn here.
            for (int i = 0; i < edges.Count; i++)
            {
                gr.DrawLine(p, (float)nodes[edges[i].From].X, (float)nodes[edges[i].From].Y, (float)nodes[edges[i].To].X, (float)nodes[edges[i].To].Y);

                // подписи рисуем только если задан шрифт
                if (f == null)
                {
                    continue;
                }

                // One-way and two-way edges get different label formats. Both show length and time
                // at the midpoint of the line.
                if (edges[i].OneWay == true)
                {
                    gr.DrawString(String.Format(StringTable.Get(18160), edges[i].Length, edges[i].Time), f, b, (nodes[edges[i].From].X + nodes[edges[i].To].X) / 2f, (nodes[edges[i].From].Y + nodes[edges[i].To].Y) / 2f);
                }
                else
                {
                    gr.DrawString(String.Format(StringTable.Get(18187), edges[i].Length, edges[i].Time), f, b, (nodes[edges[i].From].X + nodes[edges[i].To].X) / 2f, (nodes[edges[i].From].Y + nodes[edges[i].To].Y) / 2f);
                }
            }
            #endregion
        }

        // Рисует найденный путь.
        internal void DrawPath(Graphics gr)
        {
            // The path is drawn with a fixed green pen, 2 units wide, over each edge index in
            // pathEdges, so nothing appears until ComputeRoute has filled that list.
            Pen p = new Pen(Color.Green, 2);

            #region Рисуем маршруты пути зеленым
            int j;
            for (int i = 0; i < pathEdges.Count; i++)
            {
                j = pathEdges[i];
                gr.DrawLine(p, (float)nodes[edges[j].From].X, (float)nodes[edges[j].From].Y, (float)nodes[edges[j].To].X, (float)nodes[edges[j].To].Y);
            }
            #endregion
        }

        // Снимает метки со всех вершин.
        internal void ResetVisited()
        {
            // Restores the unreached state that ComputeRoute needs. Without this step, labels left
            // from an earlier search, which ComputeRoute never raises, would corrupt a new search.
            for (int i = 0; i < nodes.Count; i++)
            {
                nodes[i].Visited = false;
                nodes[i].Distance = Int64.MaxValue;
            }
        }

        // Возвращает индекс вершины, которая расположена ближе всего к указанным координатам.
        internal int FindNearestNode(double lon, double lat)
        {
            // Returns -1 for an empty graph.
            int indexOfNode = -1;
            double len = Double.MaxValue;
            double curLen;
            for (int i = 0; i < nodes.Count; i++)
            {
                // Compares values returned by ComputeSphericalAngle for the query point and each
                // node's geographic coordinates. The strict < comparison keeps the lower index on
                // ties.
                curLen = PaletteInfoArray.ComputeSphericalAngle(lat, lon, nodes[i].Latitude, nodes[i].Longitude);

                if (curLen < len)
                {
                    len = curLen;
                    indexOfNode = i;
                }
            }
            return indexOfNode;
        }

        // Нанести метки вершин.
        internal void DrawNodeLabels(Graphics gr, Pen p, Font f, Brush b)
        {
            SizeF sz;
            string s;

            #region Рисуем вершину
            for (int i = 0; i < nodes.Count; i++)
            {
                // Above each node it draws the current distance label from the last ComputeRoute
                // run (Int64.MaxValue if unreached). Below the node it draws the node index in
                // black. Unlike DrawNodes, this method measures text with f, so it needs a font.
                s = String.Format(StringTable.Get(18149), nodes[i].Distance);
                sz = gr.MeasureString(s, f);
                gr.DrawString(s, f, b, (float)nodes[i].X, (float)nodes[i].Y - (float)tolerance - sz.Height);

                s = String.Format(StringTable.Get(18149), i);
                gr.DrawString(s, f, new SolidBrush(Color.Black), (float)nodes[i].X, (float)nodes[i].Y + (float)tolerance);
            }

            #endregion
        }

        // Сохранить построенный граф в текстовый файл.
        internal bool SaveToFile(double ratmet, int gx, int gy)
        {
            // Returns false if any exception occurs while creating or writing the file. In that
            // case the file may be left partly written.
            bool retflag = false;

            try
            {
                FileStream fsa = File.Create(StringTable.Get(18214));
                string s;
                byte[] b;

                #region Записываем данные о вершинах
                for (int i = 0; i < nodes.Count; i++)
                {
                    // Screen coordinates are converted back by dividing by ratmet and adding the
                    // offsets gx, gy. For example, X 250 with ratmet 0.5 and gx 100 gives 600.
                    s = string.Format(StringTable.Get(18259), nodes[i].X / ratmet + gx, nodes[i].Y / ratmet + gy);
                    // Each record is encoded in code page 1251, the same encoding LoadFromFile
                    // reads with.
                    b = Encoding.GetEncoding(1251).GetBytes(s);
                    fsa.Write(b, 0, b.Length);
                }
                #endregion

                #region Записываем данные о маршрутах
                // Edges are written after all nodes. On loading, the node lines then create the
                // indices that the edge lines refer to.
                for (int i = 0; i < edges.Count; i++)
                {
                    if (edges[i].OneWay == true)
                    {
                        s = string.Format(StringTable.Get(18290), edges[i].From, edges[i].To, edges[i].Length, edges[i].Time);
                    }
                    else
                    {
                        s = string.Format(StringTable.Get(18345), edges[i].From, edges[i].To, edges[i].Length, edges[i].Time);
                    }
                    b = Encoding.GetEncoding(1251).GetBytes(s);
                    fsa.Write(b, 0, b.Length);
                }
                #endregion

                #region Закрываем файл
                fsa.Close();
                #endregion
                retflag = true;
            }
            catch
            {
                retflag = false;
            }
            return retflag;
        }

    #endregion

    #region Важные методы

        // Загрузить данные о построенном графе из текстового файла.
        internal bool LoadFromFile()
        {
            // Loaded nodes and edges are appended to whatever the graph already holds, so edge
            // indices in the file line up only when the graph starts empty.
            bool retflag = false;

            try
            {
                #region Открываем файл
                Stream aas = File.Open(StringTable.Get(18214), FileMode.Open);

                StreamReader sr = new StreamReader(aas, Encoding.GetEncoding(1251));
                #endregion

                string s;
                char[] c = new char[1] { ';' };
                string[] ss;
                int aa;
                int ab;
                int ac;
                int ad;
                int ae;
                bool retflagaa;

                #region Загружаем данные
                while (true)
                {
                    s = sr.ReadLine();
                    if (s == null)
                    {
                        break;
                    }
                    ss = s.Split(c);
                    // The line type is chosen by its field count: 2 fields is a node, 5 fields is
                    // an edge. Lines with any other count are silently skipped.
                    switch (ss.Length)
                    {
                        #region Прочитана строка о вершине
                        case 2:
                            // The node fields are parsed as doubles and truncated to int screen
                            // positions. Geographic coordinates are left at 0 and Id at -1. A line
                            // repeating an earlier position reuses that node, so later nodes get
                            // lower indices than their line order.
                            FindOrAddNode((int)double.Parse(ss[0]), (int)double.Parse(ss[1]), 0d, 0d, -1, out retflagaa);
                            break;
                        #endregion

                        #region Прочитана строка о маршруте
                        case 5:
                            // Fields that fail to parse become 0 through TryParse, so a broken
                            // edge line can still add an edge between nodes 0 and 0 or with zero
                            // length. AddEdge then raises a zero length to 1.
                            int.TryParse(ss[0], out aa);
                            int.TryParse(ss[1], out ab);
                            int.TryParse(ss[2], out ac);
                            int.TryParse(ss[3], out ad);
                            int.TryParse(ss[4], out ae);
                            // Only the value 1 in the fourth field marks a one-way edge. Any other
                            // number, including a failed parse, gives a two-way edge. The fifth
                            // field is the time.
                            switch (ad)
                            {
                                #region Прочитана строка об одностороннем маршруте
                                case 1:
                                    AddEdge(aa, ab, ac, true, ae, out retflagaa);
                                    break;
                                #endregion

                                #region Прочитана строка о двустороннем маршруте
                                default:
                                    AddEdge(aa, ab, ac, false, ae, out retflagaa);
                                    break;
                                #endregion
                            }
                            break;
                        #endregion
                    }
                }
                #endregion

                #region Закрываем файл
                // The reader is closed before the underlying stream. Both closes are skipped if an
                // exception jumps to the catch block.
                sr.Close();
                aas.Close();
                #endregion
                retflag = true;
            }
            catch
            {
                retflag = false;
            }
            return retflag;
        }
    #endregion

    #region Редко используемые методы

        // Возвращает точки найденного пути, дополненные начальной и конечной точками
        // (если путь не найден -- возвращает null).
        internal PointDouble[] GetRoutePoints(double beginLon, double beginLat, double endLon, double endLat)
        {
            #region Переменные
            // Stays null when no path is stored or BuildPath finds the stored path inconsistent.
            PointDouble[] nodesPoly = null;
            PointDouble nd;
            #endregion

            #region Если путь есть, собираем его точки
            if ((pathEdges.Count > 0) && (pathNodes.Count > 0))
            {
                #region Переменные
                List<PointDouble> MarshrutPoly = new List<PointDouble>();
                #endregion

                #region Добавляем начальную точку в массив Poly
                // The caller's begin point is placed first, before the node and shape coordinates
                // from BuildPath. The end point is appended only when BuildPath succeeds.
                nd = new PointDouble();
                nd.Longitude = beginLon;
                nd.Latitude = beginLat;
                MarshrutPoly.Add(nd);

                // if собрались точки пути then
                if (BuildPath(MarshrutPoly))
                {
                    #region Добавляем конечную точку в массив Poly
                    nd = new PointDouble();
                    nd.Longitude = endLon;
                    nd.Latitude = endLat;
                    MarshrutPoly.Add(nd);
                    nodesPoly = MarshrutPoly.ToArray();
                    #endregion
                }
                #endregion
            }
            #endregion
            return nodesPoly;
        }

        // Возвращает точки найденного пути
        // (если путь не найден -- возвращает null).
        internal PointDouble[] GetPathPoints()
        {
            #region Переменные
            // Gives the same points as GetRoutePoints without the two extra end points.
            PointDouble[] nodesPoly = null;
            #endregion

            // if путь есть then
            if ((pathEdges.Count > 0) && (pathNodes.Count > 0))
            {
                #region Переменные
                List<PointDouble> MarshrutPoly = new List<PointDouble>();
                #endregion

                // if собрались точки пути then
                if (BuildPath(MarshrutPoly))
                {
                    nodesPoly = MarshrutPoly.ToArray();
                }
            }
            return nodesPoly;
        }

    #endregion
        // Добавляет в MarshrutPoly координаты вершин и точек формы маршрутов
        // найденного пути, начиная с его последней вершины.
        private bool BuildPath(List<PointDouble> MarshrutPoly)
        {
            #region Переменные
            // end walks pathNodes backwards, in step with the reverse loop over pathEdges.
            // pathNodes always holds one element more than pathEdges.
            int 
                end = pathNodes.Count - 1,
                indexOfPath;
            PointDouble nd;
            #endregion

            #region Обходим маршруты пути, начиная с последнего

            // The walk starts at the last node of the stored path, which ComputeRoute sets to its
            // endnode. The output therefore runs from that node back to pathNodes[0].
            indexOfPath = pathNodes[end];

            for (int i = pathEdges.Count - 1; i > -1; i--)
            {
                // Consistency check: the node reached by following edges must equal the recorded
                // node at the same step. If it does not, the stored lists disagree and no points
                // are returned, although earlier points stay in MarshrutPoly.
                if (indexOfPath != pathNodes[end])
                {
                    return false;
                }

                #region Записываем координаты вершины, в которой находится указатель обхода
                nd = new PointDouble();
                nd.Longitude = nodes[indexOfPath].Longitude;
                nd.Latitude = nodes[indexOfPath].Latitude;
                MarshrutPoly.Add(nd);
                #endregion

                // The edge is traversed in its stored direction when the current node is its From
                // end, so its shape points are emitted first to last. Otherwise they are emitted
                // last to first, so that the polyline runs continuously.
                if (indexOfPath == edges[pathEdges[i]].From)
                {
                    // добавление точек формы маршрута в прямом порядке
                    for (int j = 0; j < edges[pathEdges[i]].Points.Count; j++)
                    {
                        nd = new PointDouble();
                        nd.Longitude = edges[pathEdges[i]].Points[j].Longitude;
                        nd.Latitude = edges[pathEdges[i]].Points[j].Latitude;
                        MarshrutPoly.Add(nd);
                    }
                    indexOfPath = edges[pathEdges[i]].To;
                }
                else
                {
                    // добавление точек формы маршрута в обратном порядке
                    for (int j = edges[pathEdges[i]].Points.Count - 1; j > -1; j--)
                    {
                        nd = new PointDouble();
                        nd.Longitude = edges[pathEdges[i]].Points[j].Longitude;
                        nd.Latitude = edges[pathEdges[i]].Points[j].Latitude;
                        MarshrutPoly.Add(nd);
                    }

                    indexOfPath = edges[pathEdges[i]].From;
                }

                // Trace with pathNodes [5,3,7] and pathEdges [e1,e2]: add 7 and e2's points, move
                // to 3, end becomes 1. Then add 3 and e1's points, move to 5, end becomes 0.
                end--;
            }

            // получить координаты первой вершины пути
            indexOfPath = pathNodes[end];

            #region Добавляем точку в массив Poly
            // The loop adds each edge's starting node only, so the first node of the path,
            // pathNodes[0], is added here after the loop.
            nd = new PointDouble();
            nd.Longitude = nodes[indexOfPath].Longitude;
            nd.Latitude = nodes[indexOfPath].Latitude;
            MarshrutPoly.Add(nd);
            #endregion
            #endregion
            return true;
        }

    #region Поиск кратчайшего пути

        // Пускает волну из вершины endnode и восстанавливает кратчайший путь
        // от вершины begnode до endnode с учетом запретов переходов.
        // Возвращает длину пути или -1, если путь не найден.
        internal long ComputeRoute(int endnode, int begnode)
        {
            #region Переменные

            // текущая вершина
            int i = 0, 

                // вершина на другом конце текущего маршрута
                j = 0,

                // вершина, из которой волна пришла в текущую вершину
                k = 0;

            // флаг, обозначающий необходимость продолжения вычислений
            bool flag;

            // длина пути
            long result = -1;
            #endregion

            #region Проверяем входные данные
            // Rejects identical ends, an out-of-range begnode and a graph with no edges. The
            // stored path from a previous call is left untouched in these cases.
            if ((endnode == begnode) || (begnode >= nodes.Count) || (edges.Count <= 0))
            {
                return result;
            }
            #endregion

            #region Пускаем волну, помечая вершины длинами путей до endnode
            // Отметить endnode.
            nodes[endnode].Distance = 0;
            // Only endnode is labelled here. Other labels are trusted to be Int64.MaxValue from
            // ResetVisited, CopyGraf or node creation.
            nodes[endnode].Visited = true;

            flag = true;
            // Repeats full passes over all nodes and edges until a pass changes no label, in the
            // manner of Bellman-Ford relaxation. Labels are distances from endnode, moving along
            // each edge from its From end to its To end, or either way for two-way edges.
            while (flag == true)
            {
                flag = false;

                // для каждой вершины графа
                for (i = 0; i < nodes.Count; i++)
                {
                    Node node = nodes[i];

                    // для каждого маршрута, связанного с вершиной
                    for (int h = 0; h < node.Edges.Count; h++)
                    {
                        int edge = node.Edges[h];

                        #region Вычисляем вершину на другом конце маршрута
                        // From node i the wave moves to j along an edge's direction. A one-way
                        // edge that arrives at i is skipped, because it cannot be left against its
                        // direction.
                        if (i == edges[edge].From)
                        {
                            j = edges[edge].To;
                        }
                        else if (edges[edge].OneWay)
                        {
                            continue;
                        }
                        else
                        {
                            j = edges[edge].From;
                        }
                        #endregion

                        // For a node that is still unreached, Distance is Int64.MaxValue, so
                        // adding a positive length wraps the sum to a negative value. For example,
                        // MaxValue + 5 gives MinValue + 4. The newLen <= 0 test below drops such
                        // steps.
                        Node next = nodes[j];

                        // новое значение длины пути
                        long newLen = node.Distance + edges[edge].Length;

                        #region Проверяем запреты перехода в вершине i
                        // Bans are checked only at intermediate nodes, because the wave has no
                        // incoming neighbour at endnode.
                        if ((i != endnode) && (node.Transitions.Count > 0))
                        {
                            #region Ищем вершину, из которой волна пришла в вершину i
                            bool found = false;
                            for (int a = 0; a < node.Edges.Count; a++)
                            {
                                int back = node.Edges[a];
                                if (i == edges[back].To)
                                {
                                    k = edges[back].From;
                                }
                                else if (edges[back].OneWay)
                                {
                                    continue;
                                }
                                else
                                {
                                    k = edges[back].To;
                                }

                                // The predecessor k is guessed as the first neighbour, reached
                                // over an edge usable into i, whose label is exactly i's label
                                // minus the edge length. If several fit, the one in the lower
                                // edge-list position is used.
                                if (nodes[k].Distance == node.Distance - edges[back].Length)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            #endregion

                            #region Если есть запрет перехода из k через i в j
                            if (found)
                            {
                                Node previous = nodes[k];
                                for (int t = 0; t < node.Transitions.Count; t++)
                                {
                                    // A ban is matched by the node Id values of the predecessor
                                    // and of j. A match makes the step from i to j impossible in
                                    // this pass.
                                    if ((node.Transitions[t].FromId == previous.Id) && (node.Transitions[t].ToId == next.Id))
                                    {
                                        newLen = Int64.MaxValue;
                                        break;
                                    }
                                }
                            }
                            #endregion
                        }
                        #endregion

                        // если новая длина не лучше метки вершины j
                        if ((newLen <= 0) || (newLen >= next.Distance))
                        {
                            continue;
                        }

                        #region Проверяем, можно ли продолжить путь из вершины j
                        bool allowed = false;
                        // If j has bans, j is labelled only when at least one onward neighbour
                        // other than i can be reached without a ban on the pair (i's Id, that
                        // neighbour's Id). A j whose only neighbour is i therefore stays
                        // unlabelled.
                        if (next.Transitions.Count <= 0)
                        {
                            allowed = true;
                        }
                        else
                        {
                            for (int g = 0; (g < next.Edges.Count) && !allowed; g++)
                            {
                                int nextEdge = next.Edges[g];
                                int after;
                                if (j == edges[nextEdge].From)
                                {
                                    after = edges[nextEdge].To;
                                }
                                else if (edges[nextEdge].OneWay)
                                {
                                    continue;
                                }
                                else
                                {
                                    after = edges[nextEdge].From;
                                }

                                if (after == i)
                                {
                                    continue;
                                }

                                Node afterNode = nodes[after];
                                // Inside this loop, a matching ban sets allowed to false and
                                // stops. Otherwise allowed becomes true, so allowed ends true
                                // exactly when no ban on j covers this onward move.
                                for (int t = 0; t < next.Transitions.Count; t++)
                                {
                                    if ((next.Transitions[t].FromId == node.Id) && (next.Transitions[t].ToId == afterNode.Id))
                                    {
                                        allowed = false;
                                        break;
                                    }
                                    allowed = true;
                                }
                            }
                        }
                        #endregion

                        if (allowed)
                        {
                            // Any label change forces another full pass. The loop ends only when a
                            // pass finds no improvement.
                            flag = true;

                            // записать значение newLen в метку вершины j
                            next.Distance = newLen;
                        }
                    }
                }
            }
            #endregion

            #region Восстанавливаем путь от begnode до endnode
            // Reconstruction starts at begnode and repeatedly steps to a neighbour whose label is
            // exactly the current label minus the edge length, until endnode is reached.
            // previousNode blocks stepping straight back along the edge just used.
            int previousNode = i = begnode;

            pathNodes.Clear();
            pathEdges.Clear();

            pathNodes.Add(i);

            // флаг, означающий, что следующий маршрут не найден
            bool flag3 = false;

            // флаг, означающий, что путь восстановить не удалось
            bool routeFailed = false;

            while (true)
            {
                #region Ищем следующий маршрут
                for (int h = 0; h < nodes[i].Edges.Count; h++)
                {
                    int edge = nodes[i].Edges[h];

                    // Edges are followed against their direction, the reverse of the wave. The
                    // step is taken from an edge's To end to its From end, or in either direction
                    // on two-way edges. A one-way edge leaving i is skipped.
                    if (i == edges[edge].To)
                    {
                        j = edges[edge].From;
                    }
                    else if (!edges[edge].OneWay)
                    {
                        j = edges[edge].To;
                    }
                    else
                    {
                        flag3 = true;
                        continue;
                    }

                    // Example: i has label 12 and an edge of length 5 leads to a neighbour
                    // labelled 7. The match holds, so that edge is recorded and the neighbour
                    // becomes the current node.
                    if ((previousNode != j) && (nodes[j].Distance == nodes[i].Distance - edges[edge].Length))
                    {
                        #region Записываем маршрут
                        pathEdges.Add(edge);
                        previousNode = i;
                        i = j;
                        pathNodes.Add(i);
                        flag3 = false;
                        #endregion
                        break;
                    }

                    // flag3 ends true when this node's edge list held no matching edge. The first
                    // match resets it and stops the scan.
                    flag3 = true;
                }
                #endregion

                #region Выход из цикла
                if (i == endnode)
                {
                    break;
                }
                #endregion

                #region Если путь восстановить не получилось, аварийный выход
                // Stops with failure when the current node was never reached by the wave or no
                // next edge was found. pathNodes and pathEdges keep the partial path.
                if ((nodes[i].Distance == Int64.MaxValue) || flag3)
                {
                    routeFailed = true;
                    break;
                }
                #endregion
            }
            #endregion

            #region Получаем длину пути
            // The result is begnode's label, the path length measured from endnode. It is -1 when
            // reconstruction failed or begnode was never reached.
            if (!routeFailed && (nodes[begnode].Distance != Int64.MaxValue))
            {
                result = nodes[begnode].Distance;
            }
            #endregion
            return result;
        }
    #endregion

        // Сериализация в массив.
        internal int[] ToIntArray()
        {
            #region Вычисляем сколько памяти потребуется для сериализации
            // memory1 and memory2 count the ints needed for the node block and the edge block.
            // These counts are stored in the header so FromIntArray can check the array length.
            int memory1 = 0, memory2 = 0, fin2 = 0;
            for (int i = fin2; i < nodes.Count; i++)
            {
                // Данные о вершине:
                // - номер вершины;
                // - долгота;
                // - широта;
                // - количество запретов перехода;
                // - количество маршрутов;
                // - запреты перехода и индексы маршрутов.
                memory1 += 5 + nodes[i].Transitions.Count * 2 + nodes[i].Edges.Count;
            }
            for (int i = 0; i < edges.Count; i++)
            {
                // Данные о маршруте:
                // - первый конец маршрута;
                // - второй конец маршрута;
                // - длина маршрута;
                // - флаг однонаправленности маршрута;
                // - количество точек формы маршрута.
                memory2 += 5 + edges[i].Points.Count * 2;
            }
            // размер заголовка
            int memory_aditional = 10;
            #endregion

            #region Инициализируем data
            int[] data = new int[memory1 + memory2 + memory_aditional];
            // Slot 0 holds a fixed marker that FromIntArray requires. Slots 1 and 2 hold the block
            // sizes, slots 3 and 4 the node and edge counts, and slot 5 the flag.
            data[0] = 0xF5AD;
            data[1] = memory1;
            data[2] = memory2;
            data[3] = nodes.Count;
            data[4] = edges.Count;
            data[5] = Convert.ToInt32(TimePathEnabled);
            #endregion

            #region Сколько уже записано в data
            int index = memory_aditional;
            #endregion

            #region Сериализуем вершины графа
            for (int i = 0; i < nodes.Count; i++)
            {
                data[index] = nodes[i].Id; index++;
                // Coordinates are scaled by 1e7 and truncated toward zero. For example, 37.6175
                // becomes 376175000. Since int.MaxValue / 1e7 is about 214.7, any value in the
                // range ±180 fits.
                data[index] = (int)(nodes[i].Longitude * CoordinateScale); index++;
                data[index] = (int)(nodes[i].Latitude * CoordinateScale); index++;

                data[index] = nodes[i].Transitions.Count; index++;
                data[index] = nodes[i].Edges.Count; index++;
                for (int j = 0; j < nodes[i].Transitions.Count; j++)
                {
                    // Each ban is written as ToId first, then FromId, which is the order
                    // FromIntArray reads back.
                    data[index] = nodes[i].Transitions[j].ToId; index++;
                    data[index] = nodes[i].Transitions[j].FromId; index++;
                }
                for (int j = 0; j < nodes[i].Edges.Count; j++)
                {
                    // Edge indices are written as they are. They stay valid because edges are
                    // serialized in list order after all nodes.
                    data[index] = nodes[i].Edges[j]; index++;
                }
            }
            #endregion

            #region Сериализуем маршруты графа
            for (int i = 0; i < edges.Count; i++)
            {
                data[index] = edges[i].From; index++;
                data[index] = edges[i].To; index++;
                data[index] = edges[i].Length; index++;
                // OneWay is stored as 1 or 0, and FromIntArray reads its lowest bit.
                data[index] = Convert.ToInt32(edges[i].OneWay); index++;

                data[index] = edges[i].Points.Count; index++;
                for (int j = 0; j < edges[i].Points.Count; j++)
                {
                    data[index] = (int)(edges[i].Points[j].Longitude * CoordinateScale); index++;
                    data[index] = (int)(edges[i].Points[j].Latitude * CoordinateScale); index++;
                }
            }
            #endregion

            #region Возвращаем data
            return data;
            #endregion
        }

        // Десериализация данных в структуру.
        internal bool FromIntArray(int[] data)
        {
            #region Удостоверимся в правильности формирования data
            int memory_aditional = 10;
            // Reading slot 0 expects an array of at least one element. A wrong marker rejects the
            // data before any state changes.
            int header = data[0];
            if (header != 0xF5AD)
            {
                return false;
            }
            int memory1 = data[1];
            int memory2 = data[2];
            // The total length must match the header's block sizes plus 10. For example, block
            // sizes 9 and 11 need exactly 30 ints.
            if (data.Length != (memory1 + memory2 + memory_aditional))
            {
                return false;
            }
            #endregion

            #region Подготавливаемся к добавлению данных
            memory1 = data[3];
            memory2 = data[4];
            // From here on, the current nodes, edges and flag are replaced, even if the final
            // consistency check later returns false.
            this.TimePathEnabled = System.Convert.ToBoolean(data[5]);
            this.nodes = new List<Node>(memory1);
            this.edges = new List<Edge>(memory2);
            #endregion

            #region Сколько прочитали из data
            int index = memory_aditional;
            #endregion

            #region Десериализуем данные с графом из data 
            for (int i = 0; i < memory1; i++)
            {
                nodes.Add(new Node());

                nodes[i].Id = data[index]; index++;
                // Integer division by the scale gives back the coordinate up to the truncation
                // made when writing. For example, 376175000 becomes 37.6175. Screen X and Y,
                // Visited and Distance are not restored here.
                nodes[i].Longitude = (data[index] / CoordinateScale); index++;
                nodes[i].Latitude = (data[index] / CoordinateScale); index++;

                int icount = data[index];
                nodes[i].Transitions = new List<Transition>(icount);
                index++;

                int jcount = data[index];
                nodes[i].Edges = new List<int>(jcount);
                index++;

                for (int j = 0; j < icount; j++)
                {
                    nodes[i].Transitions.Add(new Transition());
                    nodes[i].Transitions[j].ToId = data[index]; index++;
                    nodes[i].Transitions[j].FromId = data[index]; index++;
                }

                for (int j = 0; j < jcount; j++)
                {
                    nodes[i].Edges.Add(data[index]); index++;
                }
            }

            for (int i = 0; i < memory2; i++)
            {
                edges.Add(new Edge());

                edges[i].From = data[index]; index++;
                edges[i].To = data[index]; index++;
                edges[i].Length = data[index]; index++;
                // Only the lowest bit decides OneWay, so 1 and 3 both give a one-way edge.
                edges[i].OneWay = ((data[index] & 1) == 1);
                index++;

                int icount = data[index];
                edges[i].Points = new List<GeoPoint>(icount);
                index++;

                for (int j = 0; j < icount; j++)
                {
                    edges[i].Points.Add(new GeoPoint());
                    edges[i].Points[j].Longitude = data[index] / CoordinateScale; index++;
                    edges[i].Points[j].Latitude = data[index] / CoordinateScale; index++;
                }
            }
            #endregion

            #region Проверяем контрольные значения
            // Succeeds only if parsing consumed exactly every int. This catches arrays whose
            // per-node or per-edge counts disagree with the header sizes.
            if (index == data.Length)
            {
                return true;
            }
            #endregion

            #region Если неверны
            return false;
            #endregion
        }
    }
}
