using System.Windows.Forms;

namespace Shared
{
  /// <summary>
  /// Base class for a plug-in message window; every member is a no-op so a plug-in overrides only
  /// what it needs.
  /// </summary>
  public class WindowMessageMod
  {
    /// <summary>
    /// A null result means the plug-in supplies no window, so the host must check for it.
    /// </summary>
    public virtual UserControl GetUserControl(NaviApplicationBase applicationClass)
    {
      // результат для проверки на null
      return null;
    }

    public virtual void EventsChangedSensors(AGStateRecordChanged e)
    {

    }

    /// <summary>
    /// Null means there are no saved settings; the same bytes are later handed back to
    /// SetSettingsMod.
    /// </summary>
    public virtual byte[] GetSettingsMod()
    {
      // результат для проверки на null
      return null;
    }
    
    public virtual void SetSettingsMod(byte[] arraysettings)
    {

    }

    public virtual void ChangeStatusForm(FormWindowState formwindowsstate)
    {

    }

    public virtual void ModClose()
    {
      
    }

    /// <summary>
    /// Метод возникает, когда поступает новое сообщение с борта
    /// </summary>
    public virtual void eventNewMessage()
    {
    }
  }

  /// <summary>
  /// Base class for a plug-in map window; unoverridden members report failure with false, "" or
  /// null.
  /// </summary>
  public class WindowMapMod
  {    

    public virtual UserControl GetUserControl()
    {
      // результат для проверки на null
      return null;
    }
    /// <summary>
    /// False means the map was not loaded, which is what the base class always reports.
    /// </summary>
    public virtual bool LoadMap(string pathmap)
    {
      return false;
    }
    public virtual void DrawMap()
    {

    }
    public virtual void DrawMap(TheTrackData pointpos)
    {

    }
    public virtual void LoadChpArray(GroupCheckPoint[] arraycheckpoint)
    {

    }

    public virtual void LoadTrackArray(GroupTrackData[] gruptrackdata)
    {

    }
    public virtual string GetFullMapPath()
    {
      return "";
    }
    public virtual byte[] GetSettingsMap()
    {
      // результат для проверки на null
      return null;
    }
    public virtual void SetSettingsMap(byte[] arraysettings)
    {

    }
    /// <summary>
    /// Each overload returns null when no route is available, and callers must test for it.
    /// </summary>
    public virtual LatLonDouble[] GetDrivingDirections(double Lat1, double Lon1, double Lat2, double Lon2)
    {
      // результат для проверки на null
      return null;
    }

    public virtual LatLonDouble[] GetDrivingDirections()
    {
      // результат для проверки на null
      return null;
    }

    public virtual LatLonDouble[] GetDrivingDirections(LatLonDouble[] arraylatlon)
    {
      // результат для проверки на null
      return null;
    }

    public virtual bool TestGraf()
    {
      return false;
    }

    public virtual void ChangeMapZoom(int argument)
    {
    }

    /// <summary>
    /// Выбирает позицию на карте. TRUE - позиция есть на карте, FALSE - позиции нет.
    /// </summary>
    public virtual bool PositionPointIfNoScreen(double Lat, double Lng)
    {
      return false;
    }

    public virtual void ChangeStatusForm(FormWindowState formwindowsstate)
    {
    }

    public virtual void ModClose()
    {

    }


  }
}
