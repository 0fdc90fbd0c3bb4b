/*
 * Holds a road-style graph of nodes and links in parallel arrays and runs a shortest-path search
 * over it. Links run both ways unless marked one-way, and per-node pairs of node ids can block a
 * move through a node. AlgoritmDeikstri needs the node weights reset first, by
 * FindAllNodeAndResetGraph or ResetNode. It leaves the found path in two shared lists, which the
 * drawing and point-extraction methods then read. The graph can be deep-cloned, drawn onto a
 * Graphics surface, dumped as text, and saved to or loaded from a flat int array.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.IO;
using PointDouble = GeoClasses.PointDouble;

namespace Maler
{
    /// <summary>
    /// Every method reads the same arrayNode and arrayLine arrays. Each link stores two indices
    /// into arrayNode, and each node stores indices into arrayLine, so both arrays must stay
    /// consistent with each other.
    /// </summary>
    public class Graph : ICloneable
    {
        /// <summary>
        /// Scale factor for storing coordinates as ints. Longitude 37.6173 is saved as 376173000,
        /// and the fraction beyond seven decimals is truncated. A magnitude up to about 214.7 fits
        /// in an int, which covers longitudes of ±180.
        /// </summary>
        private const double DefineDelGraph = 10000000.0d;
        /// <summary>
        /// Count of fixed ints written per node record by SaveGraphToInt: NodeId, Lng, Lat and the
        /// two array lengths.
        /// </summary>
        private const int DefineNode = 5;
        /// <summary>
        /// Count of fixed ints written per link record: Node1, Node2, Ves, the one-way flag and the
        /// point count.
        /// </summary>
        private const int DefineLine = 5;

        /// <summary>
        /// Half-size in pixels of a node marker. It sets the drawn circle radius, the label offsets
        /// and the hit box in FindNodeOld.
        /// </summary>
        int Otkl;

        /// <summary>
        /// Within this class this flag is only stored, cloned, saved at index 5 of the int array
        /// and loaded back. It does not change the search.
        /// </summary>
        internal bool RateLength;

        public bool FlagTimePath
        {
            get { return RateLength; }
        }

        #region Конструктор

        GraphNode[] arrayNode = new GraphNode[0];      //массив узлов графа
        GraphLink[] arrayLine = new GraphLink[0];    //массив связей графа

        private List<int> NumbreNodePath = new List<int>();        //список номеров узлов графа, образующих путь текущего графа
        private List<int> NumbreLinePath = new List<int>();        //список номеров связей графа, образующих путь текущего графа

        /// <summary>
        /// Uses the default marker half-size of 2 pixels. The node and link arrays start empty
        /// until AddDataArray or LoadIntToGraph fills them.
        /// </summary>
        internal Graph(bool ratelength)
        {
            Otkl = 2;

            RateLength = ratelength;
        }
        /// <summary>
        /// Same as the other constructor, but with a caller-chosen marker half-size.
        /// </summary>
        internal Graph(int OtklIn, bool ratelength)
        {
            Otkl = OtklIn;

            RateLength = ratelength;
        }

        #endregion Конструктор

        /// <summary>
        /// Deep-copies the node and link arrays into a new graph, so changing the clone's nodes or
        /// links leaves this one untouched. The path lists are not copied, so the clone starts with
        /// no path.
        /// </summary>
        public object Clone()
        {
            try
            {
                // Built through the one-argument constructor, so the clone's Otkl is always 2
                // whatever this graph uses.
                Graph graph = new Graph(this.RateLength);

                #region массив узлов
                //выделяем память под массив узлов
                graph.arrayNode = new GraphNode[this.arrayNode.Length];
                //запускаем процесс
                for (int i = 0; i < this.arrayNode.Length; i++)
                {
                    //получаем копируемый узел
                    GraphNode gn_old = this.arrayNode[i];
                    //выделяем память под новый узел
                    GraphNode gn_new = new GraphNode()
                    {
                        //заполняем все поля
                        NodeId = gn_old.NodeId,
                        Lat = gn_old.Lat,
                        Lng = gn_old.Lng,
                        x = gn_old.x,
                        y = gn_old.y,
                        VesNode = long.MaxValue,
                        notVisited = true,
                        //выделяем память под массив номеров связей, принадлежащих узлу
                        NumberLine = new int[gn_old.NumberLine.Length],
                        //выделяем память под массив связанностей узлов
                        grafnodeid = new GraphNodeId[gn_old.grafnodeid.Length]
                    };
                    //заполняем массив номеров связей, принадлежащих узлу
                    for (int j = 0; j < gn_old.NumberLine.Length; j++)
                    {
                        // Link indices are plain ints, so copying the values gives the new node
                        // its own array.
                        gn_new.NumberLine[j] = gn_old.NumberLine[j];
                    }
                    //заполняем массив связанностей узлов
                    for (int j = 0; j < gn_old.grafnodeid.Length; j++)
                    {
                        // Each blocked-move pair gets a new GraphNodeId object, so the two graphs
                        // share no pair objects.
                        gn_new.grafnodeid[j] = new GraphNodeId()
                        {
                            ReceiverId = gn_old.grafnodeid[j].ReceiverId,
                            SourceId = gn_old.grafnodeid[j].SourceId
                        };
                    }
                    //поместаем новый узел в массив
                    graph.arrayNode[i] = gn_new;
                }
                #endregion массив узлов

                #region массив связей
                //выделяем память под массив связей
                graph.arrayLine = new GraphLink[this.arrayLine.Length];

                //запускаем процесс
                for (int i = 0; i < this.arrayLine.Length; i++)
                {
                    //получаем копируемую связь узлов
                    GraphLink gl_old = this.arrayLine[i];
                    //выделяем память под новую связь

                    GraphLink gl_new = new GraphLink()
                    {

                        //заполняем все поля
                        Ves = gl_old.Ves,
                        OneWayTraffic = gl_old.OneWayTraffic,
                        Node2 = gl_old.Node2,
                        Node1 = gl_old.Node1,
                        grafsvjazlnglat = new PointDouble[gl_old.grafsvjazlnglat.Length]
                    };
                    // Intermediate points are rebuilt one by one, so the clone's link geometry is
                    // independent of this graph.
                    for (int j = 0; j < gl_old.grafsvjazlnglat.Length; j++)
                    {
                        gl_new.grafsvjazlnglat[j] = new PointDouble();
                        gl_new.grafsvjazlnglat[j].Longitude = gl_old.grafsvjazlnglat[j].Longitude;
                        gl_new.grafsvjazlnglat[j].Latitude = gl_old.grafsvjazlnglat[j].Latitude;
                    }
                    //помещаем новую связь в массив
                    graph.arrayLine[i] = gl_new;
                }
                #endregion массив связей

                return graph;
            }
            catch
            {
                // Any exception during copying, for example a node whose NumberLine is null, makes
                // Clone return null instead of a partial graph.
                return null;
            }
        }

        #region Алгоритм Дейкстры: FindAllNodeAndResetGraph, AlgoritmDeikstri
        /// <summary>
        /// Поиск ближайших узлов к двум точкам, а также перевод свойства notVisited всех вершин в положение true,
        /// а VesNode в long.MaxValue
        /// </summary>
        /// <param name="Lng1"></param>
        /// <param name="Lat1"></param>
        /// <param name="startIndex"></param>
        /// <param name="Lng2"></param>
        /// <param name="Lat2"></param>
        /// <param name="finishIndex"></param>
        internal void FindAllNodeAndResetGraph(double Lng1, double Lat1, out int startIndex, double Lng2, double Lat2, out int finishIndex)
        {
            // Both indices stay -1 when arrayNode is empty. Strict comparisons keep the first node
            // found on equal distances.
            startIndex = finishIndex = -1;
            double minStartdistance = double.MaxValue;
            double minFinishdistance = double.MaxValue;


            // One pass does two jobs: it resets every node's search state for AlgoritmDeikstri and
            // it finds the nodes nearest to the two input points.
            for (int i = 0; i < arrayNode.Length; i++)
            {
                arrayNode[i].notVisited = true;
                arrayNode[i].VesNode = long.MaxValue;

                // The arguments go to PaletteInfoArray.Vincenty in latitude, longitude order,
                // while this method takes longitude first.
                double start = PaletteInfoArray.Vincenty(Lat1, Lng1, arrayNode[i].Lat, arrayNode[i].Lng);
                if (start < minStartdistance)
                {
                    minStartdistance = start;
                    startIndex = i;
                }

                double finish = PaletteInfoArray.Vincenty(Lat2, Lng2, arrayNode[i].Lat, arrayNode[i].Lng);
                if (finish < minFinishdistance)
                {
                    minFinishdistance = finish;
                    finishIndex = i;
                }
            }
        }

        /// <summary>
        /// Returns the index of the node nearest to the point by PaletteInfoArray.Vincenty, or -1
        /// for an empty graph. Unlike FindAllNodeAndResetGraph, it leaves node weights untouched.
        /// </summary>
        internal int FindNode(double Lng, double Lat)
        {

            int resultIndex = -1;
            double mindistance = double.MaxValue;

            for (int i = 0; i < arrayNode.Length; i++)
            {

                // The strict "less than" test keeps the earliest node when two are equally
                // distant.
                double start = PaletteInfoArray.Vincenty(Lat, Lng, arrayNode[i].Lat, arrayNode[i].Lng);
                if (start < mindistance)
                {
                    mindistance = start;
                    resultIndex = i;
                }

            }

            return resultIndex;
        }

        /// <summary>
        /// алгоритм поиска кратчайшего пути!!!
        /// </summary>
        /// <returns></returns>
        internal long AlgoritmDeikstri(int StartNode, int FinishNode)
        {
            // Index of the node that the current link leads to. It is reused by the relaxation
            // loop and then by the backtrack.
            int newNode = 0;

            // Shared scratch variable for a neighbouring node index, used by both blocked-move
            // checks.
            int noOdeRes = 0;

            // Stays -1 when an early guard fails: start equals finish, the finish index is out of
            // range, or there are no links.
            long ResultWay = -1;

            // Precondition: every node must already have VesNode = long.MaxValue and notVisited =
            // true. Only the start node's weight is set here.
            if (StartNode != FinishNode)
            {
                // Only FinishNode is range-checked. StartNode is used as an index without a check.
                if (FinishNode < arrayNode.Length)
                {
                    if (arrayLine.Length > 0)
                    {
                        // Weight 0 at the start seeds the relaxation. Every other weight comes
                        // from adding link weights to it.
                        arrayNode[StartNode].VesNode = 0;

                        bool IsXod = true;
                        // Repeats full passes over all nodes until a pass changes no weight,
                        // similar to Bellman-Ford relaxation rather than a priority-queue
                        // Dijkstra.
                        while (IsXod)
                        {
                            // Any accepted weight update sets this back to true, which forces
                            // another full pass.
                            IsXod = false;
                            //проходимся по всем узлам, для которых алгоритм не обеспечил результат
                            //т.е. скорость все еще неопределена (проще говоря не ришала)
                            for (int i = 0; i < arrayNode.Length; i++)
                            {
                                //при условии, если на узле алгоритм, так же еще не решал, ежели не так, то далее этот узел не проверяем
                                if (arrayNode[i].notVisited)
                                {
                                    //проверяем в алгоритме узлы, имеющие в своем списке связей более одной связи
                                    //если с данным узлом имеется соединительная связь, тогда нам нет разницы сколько связей с ним имеет именно датный узел
                                    if( i != StartNode )
                                    {
                                        // A non-start node with fewer than two links is marked
                                        // done and never expanded, although it can still receive a
                                        // weight. Nodes with two or more links keep notVisited
                                        // true and are re-expanded on every pass.
                                        if (arrayNode[i].NumberLine.Length < 2)
                                        {
                                            arrayNode[i].notVisited = false;
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // The start node is expanded only on the first pass,
                                        // because it is marked done here and later passes skip it.
                                        arrayNode[i].notVisited = false;
                                    }

                                    //проверяем к какому узлу ты имеешь первый доступ
                                    for (int j = 0; j < arrayNode[i].NumberLine.Length; j++)
                                    {
                                        // Links are directed Node1 to Node2. From Node1 a link can
                                        // always be followed, while from Node2 it can be followed
                                        // back only when OneWayTraffic is false.
                                        int NumberCurLine = arrayNode[i].NumberLine[j];

                                        //по этой строчке мы понимаем, с какой точки связи, считаем узел, где мы стоим данное время первым
                                        //если попытаться поменять узлы местами, как майнстрим - алгоритм дейстра на виквикепии
                                        //то можно запросто отправить взад в сторону исходного графа, что нам и надо :(, так как граф не двунаправленный
                                        if (i == arrayLine[NumberCurLine].Node1)
                                        {
                                            //мы стоим на 1 точке, поэтому алгоритм с 1 точки связи, переходит к 2
                                            newNode = arrayLine[NumberCurLine].Node2;
                                        }
                                        else
                                        {
                                            //мы стоим на 2 точке, поэтому алгоритм с 2 точки связи, переходит к 1
                                            //но!, только в том случае, если связь не односторонняя

                                            if (arrayLine[NumberCurLine].OneWayTraffic)
                                                continue;

                                            // A node with VesNode still at long.MaxValue is
                                            // expanded too. Adding a positive Ves then wraps
                                            // negative in an unchecked context, for example
                                            // long.MaxValue + 5 becomes long.MinValue + 4, and the
                                            // vesNew > 0 test below rejects it.
                                            newNode = arrayLine[NumberCurLine].Node1;
                                        }

                                        //вычисляем, "очевидный" вес узла, куда должен дойти алгоритм по текущей соединительной связи
                                        long vesNew = arrayNode[i].VesNode + arrayLine[NumberCurLine].Ves;

                                        //далее, мы проверяем, а не проложен ли тут путь:O??!
                                        //ну, то есть, мы пытаемся реализовывать алгоритм только мы стоим на такой вершине которую считаем исходной
                                        //и в которой мы имеем более 1 связей (з-чем нам дольше тормозить)
                                        if ( i != StartNode && arrayNode[i].grafnodeid.Length > 0)
                                        {
                                            // Looks for the node that i was reached from. This is
                                            // the first neighbour whose weight plus the connecting
                                            // link's weight equals i's weight. It lists neighbours
                                            // that can enter i, and skips one-way links where i is
                                            // Node1.
                                            for (int k = 0; k < arrayNode[i].NumberLine.Length; k++)
                                            {
                                                int NumberCurLine1 = arrayNode[i].NumberLine[k];

                                                // When i is Node2, Node1 can always enter i. When i
                                                // is Node1, Node2 can enter only on a two-way link.
                                                if (i == arrayLine[NumberCurLine1].Node2)
                                                {
                                                    noOdeRes = arrayLine[NumberCurLine1].Node1;
                                                }
                                                else
                                                {
                                                    if (arrayLine[NumberCurLine1].OneWayTraffic)
                                                        continue;

                                                    noOdeRes = arrayLine[NumberCurLine1].Node2;
                                                }

                                                //проверем вес из узла из которого мы только что пришли
                                                if (arrayNode[noOdeRes].VesNode ==
                                                    arrayNode[i].VesNode - arrayLine[NumberCurLine1].Ves)
                                                {
                                                    // A pair with SourceId equal to the predecessor's
                                                    // NodeId and ReceiverId equal to the next node's
                                                    // NodeId blocks the move predecessor → i → newNode.
                                                    // The move is blocked by setting vesNew to
                                                    // long.MaxValue, which can never beat an existing
                                                    // weight.
                                                    for (int g = 0; g < arrayNode[i].grafnodeid.Length; g++)
                                                    {
                                                        if (arrayNode[i].grafnodeid[g].SourceId == arrayNode[noOdeRes].NodeId &&
                                                            arrayNode[i].grafnodeid[g].ReceiverId == arrayNode[newNode].NodeId)
                                                        {
                                                            //ОУУУУ!!! какой умный)))
                                                            vesNew = long.MaxValue;

                                                            // Only the first pair that matches is needed, since
                                                            // one match already blocks the move.
                                                            break;
                                                        }
                                                    }
                                                    //если couбlюдается условие, что вес из "якобы" первого узла к нашему графу в 1 и более раз больше по
                                                    //весу равен предполагаемому, тогда мы приходим к выводу, что данный граф уже обработан на пройденность
                                                    break;
                                                }
                                            }
                                        }

                                        //данная проверка позволяет отбросить недопустимый Вес, в котором нулевая скорость или в случае вылета за границу графа устанавливается максимальное значение
                                        if ( vesNew > 0 && vesNew < arrayNode[newNode].VesNode)
                                        {
                                            // A second check at the target node. The new weight is
                                            // accepted only if at least one move onward from
                                            // newNode, to a neighbour other than i, is not blocked
                                            // by newNode's pairs for entry from i.
                                            bool newCheck = false;
                                            //роверяем на цикличность:
                                            //если мы стоим на данном узле более чем по одной связи
                                            if (arrayNode[newNode].grafnodeid.Length > 0)
                                            {
                                                //проверяем все имеющиеся там узлы
                                                for (int k = 0; k < arrayNode[newNode].NumberLine.Length; k++)
                                                {
                                                    //если обнаружено совпадение с одним из графов, по которому имеется соединение
                                                    //то теперь мы проверяем, а не дошли ли мы с одного на другой по соединительной связи, не связанной заведомой цикличностью
                                                    if (newCheck) break;

                                                    // Onward neighbours are taken in the outgoing
                                                    // direction: Node2 when newNode is Node1, or Node1
                                                    // on a two-way link.
                                                    int NumberCurLine1 = arrayNode[newNode].NumberLine[k];

                                                    if (newNode == arrayLine[NumberCurLine1].Node1)
                                                    {
                                                        noOdeRes = arrayLine[NumberCurLine1].Node2;
                                                    }
                                                    else
                                                    {
                                                        if (arrayLine[NumberCurLine1].OneWayTraffic)
                                                            continue;

                                                        noOdeRes = arrayLine[NumberCurLine1].Node1;
                                                    }
                                                    //если мы дошли со звеном обратно в исходную точку, тогда не бегаем кругаля через наш мегапупалух
                                                    if (noOdeRes != i)
                                                    {
                                                        // If every onward neighbour is blocked, or none can
                                                        // be examined, newCheck stays false and the weight
                                                        // is not updated.
                                                        GraphNode gn = arrayNode[noOdeRes];

                                                        // After this loop, newCheck is false only if a pair
                                                        // matched. The outer loop then tries the next onward
                                                        // neighbour, and stops at the first one that is not
                                                        // blocked.
                                                        for (int g = 0; g < arrayNode[newNode].grafnodeid.Length; g++)
                                                        {
                                                            //если не возможно проложить путь в следующий узел, по причине того, 
                                                            //что мы дошли до данного узла из этого узла, тогда мы далее тупиково обнуляемся

                                                            if (arrayNode[newNode].grafnodeid[g].SourceId == arrayNode[i].NodeId &&
                                                                arrayNode[newNode].grafnodeid[g].ReceiverId == gn.NodeId)
                                                            {
                                                                // This onward move is blocked. Clearing the flag
                                                                // lets the outer loop try the next neighbour.
                                                                newCheck = false;
                                                                break;
                                                            }
                                                            else newCheck = true;
                                                        }
                                                    }
                                                }
                                            }
                                            else newCheck = true;

                                            // Nodes with no blocking pairs skip the onward check
                                            // and accept any lower weight.
                                            if (newCheck)
                                            {
                                                IsXod = true;
                                                arrayNode[newNode].VesNode = vesNew;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Walks back from FinishNode to StartNode over links whose weight exactly
                        // explains the difference in node weights. i1 is the current node and j1
                        // the previous one, so the walk does not step straight back.
                        int j1, i1;
                        //сравнение шагов
                        //узел, где стоим
                        j1 = i1 = FinishNode;

                        // The lists are cleared only once the guards above pass, so an early -1
                        // return leaves the lists from the previous run. They are filled from
                        // finish to start.
                        NumbreNodePath.Clear();
                        NumbreLinePath.Clear();

                        // NumbreNodePath always ends up with one more entry than NumbreLinePath.
                        // ExtractMassPointPath depends on this.
                        NumbreNodePath.Add(i1);
                      

                        // Set when the last link tried at i1 did not lead back along the path. The
                        // check after the loop reads it.
                        bool Etop = false;

                        //пока ишем первый узел
                        while (true)
                        {
                            // Example: if the finish has weight 12 and a neighbour has weight 7
                            // across a link of weight 5, then 12 - 5 = 7 matches and that link is
                            // taken as the previous step.
                            for (int j = 0; j < arrayNode[i1].NumberLine.Length; j++)
                            {
                                int Zveno = arrayNode[i1].NumberLine[j];

                                // In reverse, the node before i1 is Node1 when i1 is Node2. When
                                // i1 is Node1, the link can be walked backwards only if it is
                                // two-way.
                                if (i1 == arrayLine[Zveno].Node2)
                                {
                                    newNode = arrayLine[Zveno].Node1;
                                }
                                else
                                {
                                    // i1 is Node1 of a one-way link, so that link cannot have led
                                    // into i1.
                                    if (arrayLine[Zveno].OneWayTraffic)
                                    {
                                        Etop = true;
                                        continue;
                                    }
                                    
                                    newNode = arrayLine[Zveno].Node2;
                                }

                                // The first matching link is taken. With several equally short
                                // predecessors, link order decides which one is traced.
                                if (j1 != newNode && arrayNode[newNode].VesNode == arrayNode[i1].VesNode - arrayLine[Zveno].Ves)
                                {
                                    //проход по более дешовому пути
                                    //на пути добавляется связь с малаом весом
                                    NumbreLinePath.Add(Zveno);
                                    //переключенеи на предыдущие связи
                                    j1 = i1;

                                    // Move one step back toward the start.
                                    i1 = newNode;

                                    //для определения точек создаем путь
                                    NumbreNodePath.Add(i1);
                                    // A successful step clears the failure flag before the start
                                    // check.
                                    Etop = false;
                                    break;
                                }
                                else
                                {
                                    // The flag stays set if this is the last link tried and none
                                    // matched.
                                    Etop = true;
                                }
                            }

                            //вроде как возможна ситуация ошибочного алгоритма
                            if (i1 != StartNode)
                            {
                                // The walk fails when no predecessor was found at a non-start
                                // node, or when it reached a node that never got a weight. The
                                // walk ends on failure, and the lists keep whatever was traced so
                                // far.
                                if (Etop || arrayNode[i1].VesNode == long.MaxValue)
                                {
                                    //это ошибка
                                    ResultWay = -2;
                                    break;
                                }
                            }
                            else
                            {
                                // Reaching StartNode ends a successful backtrack.
                                break;
                            }
                        }


                        // On success the result is the finish node's weight, the sum of Ves along
                        // the traced links.
                        if (ResultWay != -2)
                        {
                            // If FinishNode was never reached, ResultWay stays -1.
                            if (arrayNode[FinishNode].VesNode != long.MaxValue)
                            {
                                ResultWay = arrayNode[FinishNode].VesNode;
                            }
                        }
                        else
                        {
                            // Backtrack failures are reported to callers as -1, the same value as
                            // "no path".
                            ResultWay = -1;
                        }
                    }
                }
            }
            // Returns -1 or a non-negative total weight. Any other value never reaches the caller.
            return ResultWay;
        }
        #endregion Алгоритм Дейкстры: FindAllNodeAndResetGraph, AlgoritmDeikstri

        #region Рисовалки: MalerNode, MaleLine
        /// <summary>
        /// Draws each node as a circle centred on its screen x, y, with diameter 2 × Otkl. When a
        /// font is given, it also writes the node's array index.
        /// </summary>
        internal void MalerNode(Graphics bmp, Pen pen, Font font, Brush brush)
        {
            for (int i = 0; i < arrayNode.Length; i++)
            {
                // DrawEllipse takes a bounding box, so the top-left corner is offset by Otkl from
                // the centre.
                bmp.DrawEllipse(pen, arrayNode[i].x - Otkl, arrayNode[i].y - Otkl, 2 * Otkl, 2 * Otkl);
                if (font != null)
                    bmp.DrawString(String.Format("{0:d}", i), font, brush, arrayNode[i].x, arrayNode[i].y);
            }
        }

        /// <summary>
        /// Draws every link as a straight segment between its nodes' screen points. Intermediate
        /// points are not used here.
        /// </summary>
        internal void MaleLine(Graphics bmp, Pen pen, Font font, Brush brush)
        {
            for (int i = 0; i < arrayLine.Length; i++)
            {
                // Node1 and Node2 are used directly as indices into arrayNode.
                bmp.DrawLine(pen, arrayNode[arrayLine[i].Node1].x, arrayNode[arrayLine[i].Node1].y, arrayNode[arrayLine[i].Node2].x, arrayNode[arrayLine[i].Node2].y);
                if (font != null)
                {
                    // The label reads weight;flag;ClassOfRoad, with flag 1 for one-way, and sits
                    // at the midpoint of the segment.
                    if (arrayLine[i].OneWayTraffic)
                        bmp.DrawString(String.Format("{0:d};1;{1:d}", arrayLine[i].Ves, arrayLine[i].ClassOfRoad), font, brush, (arrayNode[arrayLine[i].Node1].x + arrayNode[arrayLine[i].Node2].x) / 2, (arrayNode[arrayLine[i].Node1].y + arrayNode[arrayLine[i].Node2].y) / 2);
                    else
                        bmp.DrawString(String.Format("{0:d};0;{1:d}", arrayLine[i].Ves, arrayLine[i].ClassOfRoad), font, brush, (arrayNode[arrayLine[i].Node1].x + arrayNode[arrayLine[i].Node2].x) / 2, (arrayNode[arrayLine[i].Node1].y + arrayNode[arrayLine[i].Node2].y) / 2);
                }
            }
        }

        /// <summary>
        /// Draws the links of the last path found by AlgoritmDeikstri in green at width 2. If no
        /// search has run, nothing is drawn.
        /// </summary>
        internal void MalerPath(Graphics bmp)
        {
            // Each call creates a new Pen, so the path colour and width are fixed here.
            Pen pen = new Pen(Color.Green, 2);

            for (int i = 0; i < NumbreLinePath.Count; i++)
            {
                int NumberOfLine = NumbreLinePath[i];

                bmp.DrawLine(pen, arrayNode[arrayLine[NumberOfLine].Node1].x,
                    arrayNode[arrayLine[NumberOfLine].Node1].y,
                    arrayNode[arrayLine[NumberOfLine].Node2].x,
                    arrayNode[arrayLine[NumberOfLine].Node2].y);

            }
        }

        /// <summary>
        /// font must not be null here, because MeasureString is called on it. This differs from
        /// MalerNode and MaleLine.
        /// </summary>
        internal void MalerVesNode(Graphics bmp, Pen pen, Font font, Brush brush)
        {
            for (int i = 0; i < arrayNode.Length; i++)
            {
                //вес узла выводим над узлом
                string text = String.Format("{0:d}", arrayNode[i].VesNode);
                // The measured height lifts the weight text so its bottom edge sits at the top of
                // the node circle.
                SizeF size = bmp.MeasureString(text, font);
                bmp.DrawString(text, font, brush, arrayNode[i].x, arrayNode[i].y - Otkl - size.Height);
                //номер узла выводим под узлом
                text = String.Format("{0:d}", i);
                // A node that was never reached shows long.MaxValue, 9223372036854775807, above
                // it.
                bmp.DrawString(text, font, new SolidBrush(Color.Black), arrayNode[i].x, arrayNode[i].y + Otkl);
            }
        }

        #region Функции узла, принадлежность к вершинам
        /// <summary>
        /// Сброс свойств узлов
        /// </summary>
        internal void ResetNode()
        {
            // Sets the same start state as FindAllNodeAndResetGraph without searching for nodes.
            // It is needed before each AlgoritmDeikstri call.
            for (int i = 0; i < arrayNode.Length; i++)
            {
                arrayNode[i].notVisited = true;
                arrayNode[i].VesNode = long.MaxValue;
            }
        }

        /// <summary>
        /// Поиск узла, в окрестность которого попадает точка
        /// </summary>
        /// <param name="Lng1"></param>
        /// <param name="Lat1"></param>
        internal int FindNodeOld(double Lng1, double Lat1)
        {
            // Hit-tests a point against each node's screen x, y, not its latitude and longitude,
            // using a square of half-size Otkl. With Otkl 2 and a node at (100, 50), point (101.5,
            // 49) hits, while (102, 50) misses because the bounds are strict. The first node hit
            // wins, and -1 means no hit.
            int startIndex = -1;
            for (int i = 0; i < arrayNode.Length; i++)
            {
                //проверяем вершины графа т.
                if (arrayNode[i].x - Otkl < Lng1 && Lng1 < arrayNode[i].x + Otkl &&
                    arrayNode[i].y - Otkl < Lat1 && Lat1 < arrayNode[i].y + Otkl)
                {
                    //Если попали t в вершину графа
                    startIndex = i;
                    break;
                }
            }
            return startIndex;
        }
        #endregion Функции узла, принадлежность к вершинам

        #endregion Рисовалки: MalerNode, MaleLine

        /// <summary>
        /// перенос данных для отображения в граф
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <param name="arrayLine"></param>
        internal void AddDataArray(GraphNode[] arrayNode, GraphLink[] arrayLine)
        {
            // The caller's arrays are stored by reference, not copied, so later changes the caller
            // makes to them affect this graph.
            this.arrayNode = arrayNode;
            this.arrayLine = arrayLine;
        }

        #region Сохранение файла в ASCII формате узлов и связей (для отладки)
        /// <summary>
        /// Writes a text dump to a fixed file path, which File.Create overwrites. Any exception
        /// returns false.
        /// </summary>
        internal bool SaveNodeAndLine(double zoom, int Dx, int Dy)
        {
            bool SaveOK = false;
            try
            {
                //создает и открывает поток в указанный файл. Если файл отсутствует, то он будет создан
                FileStream aFile = File.Create("D:\\CSharp\\NodeFile.txt");
                string NodeXY;
                byte[] СharArray;

                for (int i = 0; i < arrayNode.Length; i++)
                {
                    // Node screen coordinates are scaled back by zoom and shifted by Dx, Dy, then
                    // written with six decimals.
                    NodeXY = String.Format("{0:f6};{1:f6}\r\n", arrayNode[i].x / zoom + Dx, arrayNode[i].y / zoom + Dy);
                    // Each line is encoded with code page 1251 before it is written to the stream.
                    СharArray = System.Text.Encoding.GetEncoding(1251).GetBytes(NodeXY);

                    aFile.Write(СharArray, 0, СharArray.Length);
                }
                for (int i = 0; i < arrayLine.Length; i++)
                {

                    // Link lines use the same weight;flag;ClassOfRoad pattern as the MaleLine
                    // labels, preceded by the two node indices.
                    if (arrayLine[i].OneWayTraffic)
                        NodeXY = String.Format("{0:d};{1:d};{2:d};1;{3:d}\r\n", arrayLine[i].Node1, arrayLine[i].Node2, arrayLine[i].Ves,arrayLine[i].ClassOfRoad);
                    else
                        NodeXY = String.Format("{0:d};{1:d};{2:d};0;{3:d}\r\n", arrayLine[i].Node1, arrayLine[i].Node2, arrayLine[i].Ves,arrayLine[i].ClassOfRoad);

                    СharArray = System.Text.Encoding.GetEncoding(1251).GetBytes(NodeXY);

                    aFile.Write(СharArray, 0, СharArray.Length);
                }
                //закрывает поток и освобождает все его ресурсы (память)
                aFile.Close();
                // Reported as success only after every line was written and the stream was closed.
                SaveOK = true;
            }
            catch
            {
                SaveOK = false;
            }
            return SaveOK;
        }
        #endregion Сохранение файла в ASCII формате узлов и связей (для отладки)

        #region Получение массива точек, составляющих путь между входными точками
        /// <summary>
        /// Builds a polyline from the first given point through the path's nodes and link points to
        /// the second given point. It returns null when no path is stored or when the stored lists
        /// fail the consistency check.
        /// </summary>
        internal PointDouble[] GetMassPointPath(double Lng1, double Lat1, double Lng2, double Lat2)
        {
            PointDouble[] pointdouble = null;

            // Both lists are filled only by AlgoritmDeikstri's backtrack, so a search must have
            // run first.
            if (NumbreLinePath.Count > 0 && NumbreNodePath.Count > 0)
            {
                List<PointDouble> ListPoint = new List<PointDouble>();
                
                //добавляем начало пути
                ListPoint.Add(new PointDouble() { Longitude = Lng1, Latitude = Lat1 });

                // The path points are added between the two endpoint entries, which keeps the
                // order start, path, finish.
                if (!ExtractMassPointPath(ListPoint))
                    return pointdouble;

                //добавляем конец пути
                ListPoint.Add(new PointDouble() { Longitude = Lng2, Latitude = Lat2 });
                pointdouble = ListPoint.ToArray();
            }
            return pointdouble;
        }

        /// <summary>
        /// Same as the four-argument overload, without adding the caller's endpoints.
        /// </summary>
        internal PointDouble[] GetMassPointPath()
        {
            PointDouble[] pointdouble = null;

            if (NumbreLinePath.Count > 0 && NumbreNodePath.Count > 0)
            {
                List<PointDouble> ListPoint = new List<PointDouble>();

                if (!ExtractMassPointPath(ListPoint))
                    return pointdouble;

                pointdouble = ListPoint.ToArray();
            }
            return pointdouble;
        }

        //извлечение кривой для отдельного пути
        private bool ExtractMassPointPath(List<PointDouble> pointdouble)
        {
            // The lists run from finish to start, so reading them from the end gives points in
            // start-to-finish order.
            int numberindex = NumbreNodePath.Count - 1;
            int index = NumbreNodePath[numberindex];
            // Example: nodes [F, M, S] and links [L0 (F–M), L1 (M–S)]. This yields S, the points
            // of L1, M, the points of L0, and finally F.
            for (int i = NumbreLinePath.Count - 1; i > -1; i--)
            {
                // Checks that the node reached by following the links matches the stored node
                // list. A mismatch returns false, leaving the points added so far in the caller's
                // list.
                if (index != NumbreNodePath[numberindex])
                {
                    return false;
                }
                pointdouble.Add(new PointDouble() { Longitude = arrayNode[index].Lng, Latitude = arrayNode[index].Lat });
                // Link points are stored in Node1-to-Node2 order, so they are reversed when the
                // path enters a link at Node2.
                if (index == arrayLine[NumbreLinePath[i]].Node1)
                {
                    for (int j = 0; j < arrayLine[NumbreLinePath[i]].grafsvjazlnglat.Length; j++)
                    {
                        pointdouble.Add(new PointDouble() { Longitude = arrayLine[NumbreLinePath[i]].grafsvjazlnglat[j].Longitude, Latitude = arrayLine[NumbreLinePath[i]].grafsvjazlnglat[j].Latitude });
                    }
                    index = arrayLine[NumbreLinePath[i]].Node2;
                }
                else
                {
                    for (int j = arrayLine[NumbreLinePath[i]].grafsvjazlnglat.Length - 1; j > -1; j--)
                    {
                        pointdouble.Add(new PointDouble() { Longitude = arrayLine[NumbreLinePath[i]].grafsvjazlnglat[j].Longitude, Latitude = arrayLine[NumbreLinePath[i]].grafsvjazlnglat[j].Latitude });
                    }
                    index = arrayLine[NumbreLinePath[i]].Node1;
                }
                numberindex--;
            }
            // After all links, numberindex has dropped to 0, which is the finish node.
            index = NumbreNodePath[numberindex];
                    
            pointdouble.Add(new PointDouble() { Longitude = arrayNode[index].Lng, Latitude = arrayNode[index].Lat });
            return true;
        }
        #endregion Получение массива точек, составляющих путь между входными точками

        #region Сохранение графа и загрузка графа
        /// <summary>
        /// Flattens the graph into ints: a 10-int header, then node records, then link records.
        /// LoadIntToGraph reads this layout back.
        /// </summary>
        internal int[] SaveGraphToInt()
        {
            int Length_1 = 0;
            int Length_2 = 0;


            for (int i = 0; i < arrayNode.Length; i++ )
            {
                // Node record size: 5 fixed ints, 2 per blocked-move pair, 1 per link index. A
                // node with 2 pairs and 3 links takes 5 + 4 + 3 = 12 ints.
                Length_1 += DefineNode + arrayNode[i].grafnodeid.Length * 2 + arrayNode[i].NumberLine.Length;
            }

            for (int i = 0; i < arrayLine.Length; i++)
            {
                // Link record size: 5 fixed ints plus 2 per intermediate point.
                Length_2 += DefineLine + arrayLine[i].grafsvjazlnglat.Length * 2;
            }

            // The first 10 ints are the header. Indices 6 to 9 are left at zero.
            int z = 10;
            int[] ResultArray = new int[Length_1 + Length_2 + z];
            // Marker value that LoadIntToGraph checks before reading anything else. Indices 1 and
            // 2 hold the section sizes, and 3 and 4 the record counts.
            ResultArray[0] = 0xF5F5;
            ResultArray[1] = Length_1;
            ResultArray[2] = Length_2;

            ResultArray[3] = arrayNode.Length;
            ResultArray[4] = arrayLine.Length;
            ResultArray[5] = Convert.ToInt32(this.RateLength);

            for (int i = 0; i < arrayNode.Length; i++)
            {
                ResultArray[z] = arrayNode[i].NodeId;
                z++;
                // The cast truncates toward zero after scaling by DefineDelGraph, so precision
                // beyond seven decimals is lost when saved. Screen x, y are not saved.
                ResultArray[z] = (int)(arrayNode[i].Lng * DefineDelGraph);
                z++;
                ResultArray[z] = (int)(arrayNode[i].Lat * DefineDelGraph);
                z++;
                ResultArray[z] = arrayNode[i].grafnodeid.Length;
                z++;
                ResultArray[z] = arrayNode[i].NumberLine.Length;
                z++;
                for (int j = 0; j < arrayNode[i].grafnodeid.Length; j++)
                {
                    ResultArray[z] = arrayNode[i].grafnodeid[j].ReceiverId;
                    z++;
                    ResultArray[z] = arrayNode[i].grafnodeid[j].SourceId;
                    z++;
                }
                for (int j = 0; j < arrayNode[i].NumberLine.Length; j++)
                {
                    ResultArray[z] = arrayNode[i].NumberLine[j];
                    z++;
                }
            }

            for (int i = 0; i < arrayLine.Length; i++)
            {
                ResultArray[z] = arrayLine[i].Node1;
                z++;
                ResultArray[z] = arrayLine[i].Node2;
                z++;
                // Ves is assigned without a cast, so its type fits in an int slot.
                ResultArray[z] = arrayLine[i].Ves;
                z++;
                // Written as 1 or 0. Loading reads only the lowest bit.
                ResultArray[z] = Convert.ToInt32(arrayLine[i].OneWayTraffic);
                z++;
                ResultArray[z] = arrayLine[i].grafsvjazlnglat.Length;
                z++;
                for (int j = 0; j < arrayLine[i].grafsvjazlnglat.Length; j++)
                {
                    // Intermediate points use the same scaled int form as node coordinates.
                    ResultArray[z] = (int)(arrayLine[i].grafsvjazlnglat[j].Longitude * DefineDelGraph);
                    z++;
                    ResultArray[z] = (int)(arrayLine[i].grafsvjazlnglat[j].Latitude * DefineDelGraph);
                    z++;
                }
            }

            return ResultArray;
        }

        /// <summary>
        /// Replaces this graph's contents from an array written by SaveGraphToInt. It returns true
        /// only if the marker, the declared size and the final read position all match.
        /// </summary>
        internal bool LoadIntToGraph(int[] TotalArray)
        {
            int FirstIndex = 10;

            // Index 0 is read before any length check, so an empty array throws here.
            if (TotalArray[0] == 0xF5F5)
            {
                int Length_1 = TotalArray[1];
                int Length_2 = TotalArray[2];

                int LengthTotalArray = TotalArray.Length;

                // The total length must equal the two declared section sizes plus the 10-int
                // header.
                if (LengthTotalArray == (Length_2 + Length_1 + FirstIndex))
                {
                    // The same variables are reused: they now hold record counts, not section
                    // sizes.
                    Length_1 = TotalArray[3];
                    Length_2 = TotalArray[4];

                    // Any non-zero value loads as true.
                    this.RateLength = Convert.ToBoolean(TotalArray[5]);

                    // The old arrays are replaced before any record is read. A false return or an
                    // exception mid-read leaves the graph holding the partly filled arrays.
                    this.arrayNode = new GraphNode[Length_1];
                    this.arrayLine = new GraphLink[Length_2];

                    for (int i = 0; i < Length_1; i++)
                    {
                        GraphNode graphnode = new GraphNode();
                        graphnode.NodeId = TotalArray[FirstIndex++];
                        graphnode.Lng = TotalArray[FirstIndex++] / DefineDelGraph;
                        graphnode.Lat = TotalArray[FirstIndex++] / DefineDelGraph;

                        int length_1 = TotalArray[FirstIndex++];
                        int length_2 = TotalArray[FirstIndex++];

                        graphnode.grafnodeid = new GraphNodeId[length_1];

                        for (int j = 0; j < length_1; j++)
                        {
                            GraphNodeId graphnodeid = new GraphNodeId();
                            graphnodeid.ReceiverId = TotalArray[FirstIndex++];
                            graphnodeid.SourceId = TotalArray[FirstIndex++];
                            graphnode.grafnodeid[j] = graphnodeid;
                        }

                        graphnode.NumberLine = new int[length_2];

                        for (int j = 0; j < length_2; j++)
                        {
                            graphnode.NumberLine[j] = TotalArray[FirstIndex++];
                        }
                        this.arrayNode[i] = graphnode;
                    }

                    for (int i = 0; i < Length_2; i++)
                    {
                        GraphLink graphlink = new GraphLink();

                        graphlink.Node1 = TotalArray[FirstIndex++];
                        graphlink.Node2 = TotalArray[FirstIndex++];
                        graphlink.Ves = TotalArray[FirstIndex++];
                        // Only the lowest bit decides the one-way flag, so 1 and 3 both load as
                        // one-way.
                        graphlink.OneWayTraffic = ((TotalArray[FirstIndex++] & 0x0001) == 0x0001) ? true : false;
                        int length = TotalArray[FirstIndex++];
                        graphlink.grafsvjazlnglat = new PointDouble[length];

                        for (int j = 0; j < length; j++)
                        {
                            PointDouble pointdouble = new PointDouble();

                            pointdouble.Longitude = TotalArray[FirstIndex++] / DefineDelGraph;
                            pointdouble.Latitude = TotalArray[FirstIndex++] / DefineDelGraph;

                            graphlink.grafsvjazlnglat[j] = pointdouble;
                        }
                        this.arrayLine[i] = graphlink;
                    }

                    // The records must use up exactly the declared length. Loaded nodes get no
                    // VesNode or notVisited values, so ResetNode or FindAllNodeAndResetGraph must
                    // run before a search.
                    if (FirstIndex == TotalArray.Length)
                        return true;
                }
            }
            // Also reached when the marker or the length does not match, in which case the arrays
            // are left unchanged.
            return false;
        }
        #endregion Сохранение графа и загрузка графа
    }
}
