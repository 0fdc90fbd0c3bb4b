using System.Collections.Generic;
using System.Drawing;
using GeoClasses;

namespace Maler
{
    /// <summary>
    /// Класс для определения принадлежности части улицы, для определения угла пересечения улицы.
    /// </summary>
    class SectionAndCrossingTrack
    {
        /// <summary>
        /// Часть улицы, хранит индекс улицы.
        /// </summary>
        internal List<SectionStreetTrack> StatPoint;
        /// <summary>
        /// Кол-во пересечений.
        /// </summary>
        internal int MasterItems;
        /// <summary>
        /// указывает, попадали ли мы в ту улицу, или проскачили сквозь. 
        /// Если указано false - Попадали!
        /// </summary>
        internal bool Per;
        /// <summary>
        /// Индекс улицы, которую пересекли (для проверки индекса переулка).
        /// </summary>
        internal int I0;
        // Индекс Улицы, для ссылки на улицу в координатах.
        internal int StreetI;
        // Индекс переулка, предыдущего перекрестка проверки индекса переулка.
        internal int OldStreetI;
        // Координата акутального перекрестка, контроль двойного попадания по x.
        internal int Perx;
        // Координата акутального перекрестка, контроль двойного попадания по y.
        internal int Pery;
        /// <summary>
        /// Every index and coordinate field starts at -1, meaning not yet set. StatPoint starts as
        /// an empty list, never null.
        /// </summary>
        internal SectionAndCrossingTrack()
        {
            this.StatPoint = new List<SectionStreetTrack>();
            MasterItems = -1;
            Per = false;
            I0 = -1;
            StreetI = -1;
            OldStreetI = -1;
            Perx = -1;
            Pery = -1;
        }
        /// <summary>
        /// The StatPoint list is shared with sact, not copied, so sections added through either
        /// object appear in both. The value fields are copied independently.
        /// </summary>
        internal SectionAndCrossingTrack(SectionAndCrossingTrack sact)
        {
            this.StatPoint = sact.StatPoint;
            this.MasterItems = sact.MasterItems;
            this.Per = sact.Per;
            this.I0 = sact.I0;
            this.StreetI = sact.StreetI;
            this.OldStreetI = sact.OldStreetI;
            this.Perx = sact.Perx;
            this.Pery = sact.Pery;
        }
    }
    /// <summary>
    /// Класс для регистрации части улицы, для точки перехода (Для отрисовки маркера перехода).
    /// </summary>
    class SectionStreetTrack
    {
        // Предыдущие и следующие координаты точки, для расчета угла улицы.

        internal double x1;   // Предыдущая координата x.
        /// <summary>
        /// x1, y1 are the point before the crossing and x2, y2 the point after it. The street's
        /// angle at the crossing is taken from these two points.
        /// </summary>
        internal double x2;   // Следующая координата x.
        internal double y1;   // Предыдущая координата y.
        internal double y2;   // Следующая координата y.

        /// <summary>
        /// I0, StreetI and OldStreetI carry the same meaning as the fields of the same name in
        /// SectionAndCrossingTrack.
        /// </summary>
        internal int I0;         // Индекс улицы, которую пересекли (для проверки индекса переулка).
        // Индекс Улицы, для ссылки на улицу в координатах.
        internal int StreetI;
        internal int OldStreetI; // Индекс переулка, предыдущий перекресток проверки индекса переулка.
    }
    /// <summary>
    /// Информация о приоритетной отрисовке.
    /// Хранится два списка текущей Позиции в списке и Количество венщей в текущем Layere.
    /// </summary>
    class InfoPriority
    {
        /// <summary>
        /// No constructor, so all five fields stay 0 until the caller sets them.
        /// </summary>
        public int LayerPriority;
        public int SizeLayer;
        public int SizeString;
        public int StartOffSet;
        public int StartStringOffSet;
    }
    /// <summary>
    /// Информация о слоее, для сохранения позиции.
    /// </summary>
    class InfoObject
    {
        /// <summary>
        /// IndexObject-Индекс объекта в объектов в слоее, LayerNumber-Индекс слоя.
        /// </summary>
        internal int IndexObject;
        /// <summary>
        /// Номер слоя, для задания Индекса слоя, для параметра текстовой информации.
        /// </summary>
        internal int LayerNumber;
        /// <summary>
        /// Для отметки poligon-a, это внутри poligon или снаружи poligon-a.
        /// </summary>
        internal bool innerPolygon;
        /// <summary>
        /// Индекс позиции, для выравнивая текста по Poligon-у.
        /// </summary>
        internal int indexTextBox;
    }
    /// <summary>
    /// Класс для описания текстового объекта.
    /// Задаются Условия. CountStringObj-Количество строк,CountIOnbj-Количество смещений,IndexObject-Индекс для доступа к объекту.
    /// </summary>
    class DinamicTextObj
    {
        /// <summary>
        /// Индекс позиции, для выравнивая текста по Poligon-у.
        /// </summary>
        internal int indexTextBox;
        // Количество Смещений (Строки или по символьно).
        internal int CountStringObj;
        internal int CountIOnbj;
        // Переключатель работы объекта. Если код обьекта не указал, то Выключен.
        internal bool ObjectTooEnable;
        // Переключатели работы объекта. Работает ли 3D (Если да то Вид Сверху выключен) Control House 3D Mode.
        internal bool EnableHouse3D;
        // Информация о объекте.
        // СounterPointText-Счетчик Представительских Текстов.
        //  PointerTextInfo-Информация о объекте.
        internal int CounterPointText; // Счетчик Представительских Текстов.
        internal int IndexObject; // Индекс объекта.
        /// <summary>
        /// Holds one InfoText per text position. InfoText is a struct, so each array element is an
        /// independent copy.
        /// </summary>
        internal InfoText[] PointerTextInfo;
        // Шрифт позиции (Настройки).
        internal Font font;
        // Размер строки в позиции.
        internal SizeF Sz;
        // Строка позиции.
        internal string printString;
        // Конструктор для текстового объекта.
        internal DinamicTextObj(int CountIOnbj, int CountStringObj, int IndexObject)
        {
            // Only the two counts and the index are set here. PointerTextInfo, font and
            // printString stay null, CounterPointText stays 0 and both flags stay false until the
            // caller fills them.
            this.CountIOnbj = CountIOnbj;
            this.CountStringObj = CountStringObj;
            this.IndexObject = IndexObject;
        }
    }
    /// <summary>
    /// Класс для сбора информации о точке.
    /// x0-Центр точки по оси X, y0- Центр точки по оси Y,angleTheText-Угол к горизонтали 
    /// (по Умолчанию горизонталь или 0градусов или 0 радиан), DlinaText-Длина строки в точке по Х.
    /// </summary>
    struct InfoText
    {
        /// <summary>
        /// x0-Центр точки по оси X, y0- Центр точки по оси Y
        /// </summary>
        internal int x0, y0;
        /// <summary>
        /// угол к горизонтали (по Умолчанию горизонталь или 0 градусов или 0 радиан).
        /// </summary>
        internal float angleTheText;
        /// <summary>
        /// Длина строки в точке по Х.
        /// </summary>
        internal int DlinaText;
    }
    /// <summary>
    /// Класс Информация о масштабе карты для отрисовки определенного типа. Для отрисовки определенного типа в зависимости от масштаба карты.
    /// </summary>
    public class MalerZoomType
    {
        /// <summary>
        /// Класс Информация о масштабе карты для отрисовки определенного типа. Для отрисовки определенного типа в зависимости от масштаба карты.
        /// </summary>
        /// <param name="zoom"></param>
        /// <param name="name"></param>
        internal MalerZoomType(int zoom, string name)
        {
            // Callers outside the assembly can only read zoom and name. Code inside the assembly
            // can still change _zoom and _name directly.
            _zoom = zoom;
            _name = name;
        }
        internal int _zoom;
        internal string _name;
        /// <summary>
        /// Масштаб карты.
        /// </summary>
        public int zoom { get { return _zoom; } }
        /// <summary>
        /// Имя типа. Например: Город.
        /// </summary>
        public string name { get { return _name; } }
    }
}
