namespace ClassLibrary1
{

  using System.Drawing;
  using System.Drawing.Drawing2D;

  /// <summary>
  /// Значки начала и конца маршрута. Рисуются здесь: изображений в проекте нет.
  /// </summary>
  internal static class MarkerImages
  {
    /// начало маршрута: зелёный круг
    internal static readonly Bitmap point_start = DrawMarker(Color.Green, false);

    /// остановка маршрута: красный квадрат
    internal static readonly Bitmap point_stop = DrawMarker(Color.Red, true);

    private static Bitmap DrawMarker(Color color, bool square)
    {
      Bitmap bitmap = new Bitmap(14, 14);
      Graphics graph = Graphics.FromImage(bitmap);
      graph.SmoothingMode = SmoothingMode.AntiAlias;
      SolidBrush brush = new SolidBrush(color);
      Pen pen = new Pen(Color.Black, 1);
      if (square == true)
      {
        graph.FillRectangle(brush, 2, 2, 10, 10);
        graph.DrawRectangle(pen, 2, 2, 10, 10);
      }
      else
      {
        graph.FillEllipse(brush, 1, 1, 12, 12);
        graph.DrawEllipse(pen, 1, 1, 12, 12);
      }
      graph.Dispose();
      return bitmap;
    }
  }
}
