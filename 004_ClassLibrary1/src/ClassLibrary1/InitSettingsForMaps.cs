namespace ClassLibrary1
{

  using Maler;

  /// <summary>
  /// Сохраняемые настройки окна карты (XML)
  /// </summary>
  public class InitSettingsForMaps
  {
    /// смещение по оси X
    public int DeltaMouseX;

    /// смещение по оси Y
    public int DeltaMouseY;

    /// режим 2D / 3D
    public TypeMode3D EnableDisable3D;

    /// коэффициент пересчёта в метрах на сантиметр
    public double InMertrNaSm = 1;

    /// множитель приближения карты
    public double MeinZoom = 0.01;

    /// уровень детализации
    public int UrovenDetail;

    /// маршруты с учётом времени
    public bool speedlengh = true;

    /// привязка точек к дорогам
    public bool onoffmapmatching;

    /// начальная точка маршрута берётся по клику
    public bool startpoint = true;

    /// отклонение от пути
    public double devmapm = 10.0;
  }

  /// <summary>
  /// Задание потоку построения карты
  /// </summary>
  internal class RenderRequest
  {
    /// настройки построения
    internal SettingsVectorMaps ssettingsformaps;

    /// принудительная перерисовка (с компасом)
    internal bool flagTraffic;

    /// ширина изображения
    internal int width_graph;

    /// высота изображения
    internal int height_graph;

    internal RenderRequest(SettingsVectorMaps settings, bool forced, int width, int height)
    {
      ssettingsformaps = settings;
      flagTraffic = forced;
      width_graph = width;
      height_graph = height;
    }
  }
}
