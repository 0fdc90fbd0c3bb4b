namespace ClassLibrary1
{

  using System.Windows.Forms;
  using Shared;

  /// <summary>
  /// Модуль векторной карты для оболочки навигатора
  /// </summary>
  public class VectorMapMod : WindowMapMod
  {
    /// Окно карты, создаётся один раз
    private ucVectorMap vectorMap;

    /// <summary>
    /// The control is created on the first call only. Every other member dereferences vectorMap, so
    /// this must be called first.
    /// </summary>
    public override UserControl GetUserControl()
    {
      if (vectorMap == null)
      {
        vectorMap = new ucVectorMap();
      }
      return vectorMap;
    }

    public override bool LoadMap(string pathmap)
    {
      bool result = vectorMap.LoadMap(pathmap);
      vectorMap.CenterMap();
      return result;
    }

    public override void DrawMap()
    {
      vectorMap.ResetCache();
      vectorMap.Invalidate();
    }

    /// <summary>
    /// Текущая позиция: привязывается к дороге, ставится в центр и рисуется с компасом
    /// </summary>
    public override void DrawMap(TheTrackData pointpos)
    {
      double latitude = pointpos.Lat;
      double longitude = pointpos.Lng;
      // This snaps the coordinates in place. The view state and centring below use the snapped
      // values, not those of pointpos.
      vectorMap.TryMatchPosition(ref latitude, ref longitude);
      vectorMap.SetViewState(latitude, longitude, pointpos.Speed, pointpos.DirectionCourse);
      vectorMap.CenterOn(latitude, longitude);
      vectorMap.ForceRedraw();
      DrawMap();
    }

    public override void LoadChpArray(GroupCheckPoint[] arraycheckpoint)
    {
      // The caller's array is kept, not a copy, so later changes to its elements reach the map.
      vectorMap.checkPoints = arraycheckpoint;
    }

    public override void LoadTrackArray(GroupTrackData[] gruptrackdata)
    {
      // As with checkpoints, the array is held by reference.
      vectorMap.referenceTracks = gruptrackdata;
    }

    public override string GetFullMapPath()
    {
      return vectorMap.mapFilePath;
    }

    public override byte[] GetSettingsMap()
    {
      return vectorMap.SerializeSettings();
    }

    public override void SetSettingsMap(byte[] arraysettings)
    {
      vectorMap.DeserializeSettings(arraysettings);
    }

    public override LatLonDouble[] GetDrivingDirections(double Lat1, double Lon1, double Lat2, double Lon2)
    {
      return vectorMap.CalculateRoute(Lat1, Lon1, Lat2, Lon2);
    }

    public override LatLonDouble[] GetDrivingDirections()
    {
      return vectorMap.GetCurrentRoute();
    }

    public override LatLonDouble[] GetDrivingDirections(LatLonDouble[] arraylatlon)
    {
      return vectorMap.RouteThroughPoints(arraylatlon);
    }

    public override bool TestGraf()
    {
      return vectorMap.HasMapGraph();
    }

    public override void ChangeMapZoom(int argument)
    {
      vectorMap.ZoomBy(argument);
    }

    public override bool PositionPointIfNoScreen(double Lat, double Lng)
    {
      return vectorMap.EnsurePointVisible(Lat, Lng);
    }

    public override void ChangeStatusForm(FormWindowState formwindowsstate)
    {
      vectorMap.HideHintIfShown();
    }

    public override void ModClose()
    {
      vectorMap.CancelOperations();
    }
  }
}
