/*
 * Builds a point-only vector map from GPX XML. Every wpt element whose first child is name and
 * third child is desc becomes one point object on level 0; these objects are collected into
 * per-level lists and then moved into the map's arrays. The map is returned only when at least one
 * point was created and InitMass and the integrity check pass; otherwise CreateMap returns null.
 */
namespace Maler
{
    using GeoClasses;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;




    public class GPXLoader : BaseLoader
    {
        /// <summary>
        /// The description text is wrapped as Mark=...[END] to form a point's info string.
        /// </summary>
        private const string MassCharMark = "Mark=";
        private const string MassCharEND = "[END]";
        /// <summary>
        /// Every point goes on this single level, which is also used as both the minimum and the
        /// maximum level.
        /// </summary>
        private const int MpLevel = 0;

        /// <summary>
        /// Runs the parse, then InitMass(false), then CheckingIntegrityFormat(true), then the zoom
        /// setup; any false stops the chain and returns false.
        /// </summary>
        private bool OpenGpxFile(Stream mem, VectorMapAbstract H)
        {
            if (ReadGpxFile(mem, H))
            {
                if (H.InitMass(false))
                {
                    if (H.CheckingIntegrityFormat(true))
                    {
                        H.InitZoomArray();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resets H's counts, reads all waypoints, and returns true only when level 0 ends with
        /// point coordinates. An XML error, or a wpt without lat or lon, throws and is turned into
        /// false by the catch.
        /// </summary>
        private bool ReadGpxFile(Stream stream, VectorMapAbstract H)
        {
            int index;
            int iMain;
            H.CountNameSity = 0;
            H.CountNameRegions = 0;
            H.CountNameCountry = 0;
            H.CountIntTraffPoints = 0;
            H.MaxNodeId = -1;

            H.MinMpLavel = H.MaxMpLavel = MpLevel;

            // geo is passed to every created object, and its extremes later become the map bounds.
            var geo = new FindGeoSizeMap();

            List<int>[] ListCoordPointers = new List<int>[10];
            List<string>[] ListStringPointers = new List<string>[10];
            List<string>[] ListAllInfPointers = new List<string>[10];


            for (index = 0; index < 10; index++)
            {
                H.CounterStringPolygone[index] = 0;
                H.CounterStringPolyline[index] = 0;
                H.CounterStringPointers[index] = 0;
                H.CounterIntMassPolygone[index] = 0;
                H.CounterIntMassPolyline[index] = 0;
                H.CounterIntMassPointers[index] = 0;
                H.CountBoundaryMaps[index] = 0;
                ListCoordPointers[index] = new List<int>();
                ListStringPointers[index] = new List<string>();
                ListAllInfPointers[index] = new List<string>();

            }

            try
            {
                var doc = new XmlDocument();
                // With no resolver set, loading does not fetch external DTDs or entities.
                doc.XmlResolver = null;
                doc.Load(stream);
                XmlNodeList _XmlItems = doc.GetElementsByTagName("wpt");
                if (_XmlItems.Count > 0)
                {
                    for (int indexPoints = 0; indexPoints < _XmlItems.Count; indexPoints++)
                    {
                        // The key is built from the raw attribute text, so lat 55.75 and lon 37.61
                        // give (55.75,37.61).
                        var strgetkey = string.Format("({0},{1})", _XmlItems[indexPoints].Attributes["lat"].Value, _XmlItems[indexPoints].Attributes["lon"].Value);
                        var dItem = _XmlItems[indexPoints].ChildNodes;
                        
                        // Children are matched by position, so a wpt whose first child is not
                        // name, or whose third child is not desc, is skipped. For example, desc
                        // Cafe yields the info string Mark=Cafe[END].
                        if(dItem.Count > 2 && dItem[0].Name=="name" && dItem[2].Name=="desc")
                        {
                              var strgetitems = MassCharMark +  dItem[2].InnerText + MassCharEND;
                              CreationSingleObject(H, strgetkey, TypeGeoObject.POINTERS,65534, dItem[0].InnerText, strgetitems, 0, 0, false, geo, MpLevel, 0, 0, null, ListStringPointers, ListAllInfPointers, ListCoordPointers);
                        }
                           
                    }

                    // Bounds and coefficients are set only when some point coordinates landed on
                    // level 0; otherwise the file is rejected.
                    if (H.CounterIntMassPointers[0] > 0)
                    {
                        H.SettingBoundariesMap(geo.Xmax, geo.Ymax, geo.Xmin, geo.Ymin);
                        H.GetMaxCoefficient();
                        H.InitializeCoefficientsArrays(2.0d);
                        // Polygon and polyline arrays are cleared on all ten levels, and point
                        // arrays are filled from the lists or set to null when a level is empty.
                        for (iMain = 0; iMain < 10; iMain++)
                        {
                            H.IntArrayPolygone[iMain] = null;
                            H.IntArrayPolyline[iMain] = null;
                            if (ListCoordPointers[iMain].Count>0)
                                H.IntArrayPointers[iMain] = ListCoordPointers[iMain].ToArray();
                            else
                                H.IntArrayPointers[iMain] = null;
                            H.StringArrayPolygone[iMain] = null;
                            H.AllInfArrayPolygone[iMain] = null;
                            H.StringArrayPolyline[iMain] = null;
                            H.AllInfArrayPolyline[iMain] = null;
                            if (ListStringPointers[iMain].Count > 0)
                            {
                                H.StringArrayPointers[iMain] = ListStringPointers[iMain].ToArray();
                                H.AllInfArrayPointers[iMain] = ListAllInfPointers[iMain].ToArray();
                            }
                            else
                            {
                                H.StringArrayPointers[iMain] = null;
                                H.AllInfArrayPointers[iMain] = null;
                            }

                        }
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Opens the file read-only with shared read, parses it and closes it; no atlas folder or
        /// database is attached.
        /// </summary>
        public override VectorMap CreateMap(string lpMapFileName, bool fPriorityMp)
        {
            try
            {
                Stream str = new FileStream(lpMapFileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                VectorMap VM = this.CreateMap(str, fPriorityMp);
                str.Close();
                return VM;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns null when the GPX yields no usable map.
        /// </summary>
        public override VectorMap CreateMap(System.IO.Stream str, bool fPriorityMp)
        {
            VectorMap H = new VectorMap();
            if (this.OpenGpxFile(str, H))
            {
                return H;
            }
            return null;
        }

        /// <summary>
        /// Saving is delegated to BaseLoader unchanged.
        /// </summary>
        public override bool SaveMap(VectorMap H, string lpMapFileName, Graph graph, string PutKeyBin, bool IsEncrypt)
        {
            return base.SaveMap(H, lpMapFileName, graph, PutKeyBin, IsEncrypt);
        }
    }
}
