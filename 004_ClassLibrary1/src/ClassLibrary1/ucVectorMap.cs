/*
 * A WinForms user control that shows a vector map, renders it on a background thread into a
 * bitmap, and draws overlays on top: reference tracks, a computed route, checkpoint zones, route
 * end markers, a compass and caption text. Dragging, wheel zoom and resizing change only the
 * desired offset vanillDmx/vanillDmy; each paint clamps that into the real offset Dmx/Dmy through
 * ClampOffset and calls StartDrawing. StartDrawing either repaints the cached lastImage or starts
 * threadBody with a snapshot of the settings. Route search needs a routing graph built on another
 * thread by BeginRouteCalculation; the context menu then collects a start and an end point and
 * asks the map for a path, which is stored in routeTracks. View settings go to and from XML
 * through SerializeSettings and DeserializeSettings, which also resync the menu check items;
 * nearly every member returns early until LoadMap has set oMPMapInfo.
 */
namespace ClassLibrary1
{

  using System;
  using System.IO;
  using System.Xml.Serialization;
  using System.Threading;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Windows.Forms;
  using DevExpress.XtraEditors;
  using DevExpress.XtraEditors.Repository;
  using DevExpress.XtraBars;
  using DevExpress.Utils;
  using Shared;
  using Maler;
  using GeoClasses;
  using EmbeddedAssemblies;

  /// <summary>
  /// Векторная карта
  /// </summary>
  public class ucVectorMap : UserControl
  {
    #region WindowsDesigner
    private IContainer components;
    private BarManager barManager1;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private PopupMenu popupMenu1;
    private BarButtonItem barDelRoute;
    private BarButtonItem barGetThePaths;
    private BarSubItem barSubItem1;
    private BarCheckItem barItemYear1;
    private BarCheckItem barItemMonth1;
    private BarCheckItem barItemDay1;
    private BarCheckItem barItemHour1;
    private BarCheckItem barItemMin1;
    private BarCheckItem barItemSecond1;
    private BarCheckItem barItemMetre1;
    private BarCheckItem barItemSantimetr1;
    private BarCheckItem barItemLatitude;
    private BarCheckItem barItemLongitude;
    private BarSubItem barSubItem2;
    private BarCheckItem barItem2D;
    private BarCheckItem barItemHV3D;
    private BarCheckItem barItemVH3D;
    private BarSubItem barSubItemTimeMode;
    private BarCheckItem barItemTime;
    private BarCheckItem barItemNoTime;
    private BarSubItem barSubItem3;
    private BarCheckItem barItemMapMatching;
    private BarEditItem barEditItemDeviation;
    private BarEditItem barDeviationMapMaching;
    private RepositoryItemTextEdit repItemDevMapM;
    private RepositoryItemTextEdit repositoryItemTextEdit2;
    private BarCheckItem barItemDist;
    private BarSubItem barSubItem4;
    private BarCheckItem barItemAreasPath;
    private BarCheckItem barItemAreasPathMinus;
    private BarButtonItem barItemInfo;
    private BarButtonItem barButtonSaveMap;
    private SaveFileDialog saveFileDialog1;
    /// <summary>
    /// Single-shot timer: a double-click hint starts it, and its 3000 ms tick lets mouse movement
    /// erase the hint again; until then moving the mouse leaves the hint in place.
    /// </summary>
    private System.Windows.Forms.Timer timer1;
    /// <summary>
    /// Not created by InitializeComponent and not owned by components: it stays null until a
    /// double-click shows a hint, and CloseTooltip sets it back to null, so every use is guarded by
    /// a null check.
    /// </summary>
    private ToolTipController toolTipController1;
    #endregion WindowsDesigner

    #region LocalsVariables
    /// <summary>
    /// Изображение, на котором строится карта
    /// </summary>
    private Bitmap MyImage = new Bitmap(1, 1);

    /// <summary>
    /// Последнее выведенное изображение карты
    /// </summary>
    private Bitmap lastImage;

    /// <summary>
    /// Шаг изменения масштаба в процентах
    /// </summary>
    private double zoompercent = 10.0;

    /// <summary>
    /// Пустые параметры для скрытия подсказки
    /// </summary>
    private ToolTipControllerShowEventArgs emptyHintArgs = new ToolTipControllerShowEventArgs();

    /// <summary>
    /// Тултип показывается
    /// </summary>
    private bool showtooltip = true;

    /// <summary>
    /// Подавление тултипа
    /// </summary>
    private bool erasureTooltip = true;

    /// <summary>
    /// Время запуска последнего построения карты
    /// </summary>
    private System.DateTime lastDraw = System.DateTime.Now;

    /// <summary>
    /// Флаг завершения работы
    /// </summary>
    private bool exitapplication;

    /// <summary>
    /// Начальное положение
    /// </summary>
    private Point startpointmouse;

    /// <summary>
    /// Пункты меню уровней детализации
    /// </summary>
    private BarCheckItem[] arrDetail;

    /// <summary>
    /// Пункты меню режимов 3D
    /// </summary>
    private BarCheckItem[] arr3D;

    /// <summary>
    /// Ширина
    /// </summary>
    int nwidth = 0;

    /// <summary>
    /// Высота
    /// </summary>
    int nheight = 0;

    /// Начальная точка маршрута берётся по клику
    private bool startpoint = true;

    /// Привязка точек к дорогам
    private bool onoffmapmatching;

    /// Отклонение от пути - точки
    private PointDouble[] valPD = new PointDouble[2];

    /// Скорость точки
    private bool speedlengh = true;

    /// Расчет выбора погрешности
    /// в метрах на сантиментр
    private double calculatedinmetr = 0.026041666666666668;

    /// Отклонение от пути
    private double devmapm = 10.0;

    /// Группа чекпоинтов
    internal GroupCheckPoint[] checkPoints;

    /// Группа треков
    internal GroupTrackData[] referenceTracks;

    /// Треки для совмещения
    internal GroupTrackData[] routeTracks;

    /// Широта начальной точки маршрута
    private double gLatitude1 = 360.0;

    /// Долгота начальной точки маршрута
    private double gLongitude1 = 360.0;

    /// Дополнительное значение вида
    private double viewvalue;

    /// Угол поворота компаса
    private double centermapangle;

    /// запоминает угол поворота компаса
    private double oldcentermapangle;

    /// смещение по оси X
    private int Dmx;

    /// смещение по оси Y
    private int Dmy;

    /// желаемое смещение по оси X
    private int vanillDmx;

    /// желаемое смещение по оси Y
    private int vanillDmy;

    /// коэффициент пересчёта в метрах на сантиментр
    private double inmertrpersm = 1;

    /// Множитель приближения или отдаления карты
    private double meinzoom = 0.01;

    /// уровень детализации
    private int levelOfDetail;

    /// запоминает значение в условии, если отличается просчет
    private int levelOfDetailpz = -1;

    /// запоминает множитель приближения
    private double meinzoompm = 0.01;

    /// запоминает смещение
    private int oldDmy = -1;

    /// запоминает смещение
    private int oldDmx = -1;

    /// запоминает высоту
    private int woldheight = -1;

    /// запоминает ширину
    private int woldwidth = -1;

    /// Переключатель между 2d и 3d
    private TypeMode3D enabledisable3d;

    /// Запоминает положение для условия
    private TypeMode3D vanenabledisable3d;

    /// Основная карта и её объекты
    private VectorMap oMPMapInfo;

    /// Графическая реализация маршрута
    private Graph graf;

    /// <summary>
    /// флаг отмены построения карты
    /// </summary>
    private System.Threading.ManualResetEvent shutdownevent;

    /// флаг отмены построения графа маршрутов
    private System.Threading.ManualResetEvent generateeventnull;

    /// Построение карты
    private bool drawmap;

    /// Построение графа маршрутов
    private bool buildgraf;

    /// ширина при построении
    private int drawwidth;

    /// высота при построении
    private int drawheight;

    /// для перемещения мышкой на карте
    private int mousedownx = 0;

    /// для перемещения мышкой на карте
    private int mousedowny = 0;

    /// перемещение
    private bool mousein = false;

    /// последнее изображение можно использовать повторно
    private bool imagevalid;

    /// принудительная перерисовка
    private bool forceredraw;

    // Создает и хранит настройки
    private SettingsSelect settingsselect = new SettingsSelect();

    /// путь к файлу карты
    internal string mapFilePath = "";

    // ************** РОУТИНГ ***********//
    private List<PointDouble> GHPointsBeginEnd = new List<PointDouble>();

    /// цвет фона
    internal System.Drawing.Color backgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
    #endregion LocalsVariables

    #region Конструктор
    /// <summary>
    /// Векторная карта
    /// </summary>
    public ucVectorMap()
    {
      // When DesignMode reports true the constructor stops before InitializeComponent, so the bar
      // items, arrDetail, arr3D and the wheel handler are never set up in that case.
      if (this.DesignMode == true)
      {
        return;
      }
      InitializeComponent();

      // The array order matches the Tag bytes 0 to 9, so a fixed detail level is also its index
      // here; the automatic item (Tag -1) is last, and RepositoryDetailMenu checks the last
      // element when levelOfDetail is -1.
      arrDetail = new BarCheckItem[] { barItemYear1, barItemMonth1, barItemDay1, barItemHour1, barItemMin1, barItemSecond1,
                                       barItemMetre1, barItemSantimetr1, barItemLatitude, barItemLongitude, barItemDist };
      // Index order matches the Tag bytes 0, 1, 2 that barItem2D_ItemClick casts to TypeMode3D,
      // and RepositoryMap indexes this array with the current mode.
      arr3D = new BarCheckItem[] { barItem2D, barItemHV3D, barItemVH3D };
      // The size is recorded so that UCMap_Resize can shift the offset by half of each later size
      // change.
      nwidth = this.Width;
      nheight = this.Height;

      // The wheel event is wired here because the designer code does not subscribe to it.
      this.MouseWheel += new MouseEventHandler(UcVectorMap_MouseWheel);
      // These styles, together with the empty OnPaintBackground, let the control skip the
      // background erase and do all painting itself, so the map bitmap is drawn over the old
      // picture without a grey flash in between.
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.Opaque, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
    }
    #endregion Конструктор

    #region Dispose
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // components owns the bar manager, the popup menu and timer1, because each was created with
      // it as container; the hint controller is not among them.
      if( disposing == true && components != null) 
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }
    #endregion Dispose

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {   
      components = new System.ComponentModel.Container();
      repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
      barManager1 = new BarManager(components);
      barDockControlTop = new BarDockControl();
      barDockControlBottom = new BarDockControl();
      barDockControlLeft = new BarDockControl();
      barDockControlRight = new BarDockControl();
      barDelRoute = new BarButtonItem();
      barGetThePaths = new BarButtonItem();
      barSubItem1 = new BarSubItem();
      barItemYear1 = new BarCheckItem();
      barItemMonth1 = new BarCheckItem();
      barItemDay1 = new BarCheckItem();
      barItemHour1 = new BarCheckItem();
      barItemMin1 = new BarCheckItem();
      barItemSecond1 = new BarCheckItem();
      barItemMetre1 = new BarCheckItem();
      barItemSantimetr1 = new BarCheckItem();
      barItemLatitude = new BarCheckItem();
      barItemLongitude = new BarCheckItem();
      barItemDist = new BarCheckItem();
      barSubItem2 = new BarSubItem();
      barItem2D = new BarCheckItem();
      barItemHV3D = new BarCheckItem();
      barItemVH3D = new BarCheckItem();
      barSubItemTimeMode = new BarSubItem();
      barItemTime = new BarCheckItem();
      barItemNoTime = new BarCheckItem();
      barEditItemDeviation = new BarEditItem();
      barSubItem3 = new BarSubItem();
      barItemMapMatching = new BarCheckItem();
      barDeviationMapMaching = new BarEditItem();
      repItemDevMapM = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
      barSubItem4 = new BarSubItem();
      barItemAreasPath = new BarCheckItem();
      barItemAreasPathMinus = new BarCheckItem();
      barItemInfo = new BarButtonItem();
      barButtonSaveMap = new BarButtonItem();
      popupMenu1 = new PopupMenu(components);
      saveFileDialog1 = new SaveFileDialog();
      timer1 = new System.Windows.Forms.Timer(components);
      ((System.ComponentModel.ISupportInitialize)(repositoryItemTextEdit2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(barManager1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(repItemDevMapM)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(popupMenu1)).BeginInit();
      SuspendLayout();
      // 
      // repositoryItemTextEdit2
      // 
      ((DevExpress.XtraEditors.Repository.RepositoryItem)repositoryItemTextEdit2).AutoHeight = false;
      ((DevExpress.XtraEditors.Repository.RepositoryItem)repositoryItemTextEdit2).Name = "repositoryItemTextEdit2";
      // 
      // barManager1
      // 
      barManager1.DockControls.Add(barDockControlTop);
      barManager1.DockControls.Add(barDockControlBottom);
      barManager1.DockControls.Add(barDockControlLeft);
      barManager1.DockControls.Add(barDockControlRight);
      barManager1.Form = this;
      barManager1.Items.AddRange(new BarItem[] {
                                                barDelRoute,
                                                barGetThePaths,
                                                barSubItem1,
                                                barItemYear1,
                                                barItemMonth1,
                                                barItemDay1,
                                                barItemHour1,
                                                barItemMin1,
                                                barItemSecond1,
                                                barItemMetre1,
                                                barItemSantimetr1,
                                                barItemLatitude,
                                                barItemLongitude,
                                                barSubItem2,
                                                barItem2D,
                                                barItemHV3D,
                                                barItemVH3D,
                                                barSubItemTimeMode,
                                                barItemTime,
                                                barItemNoTime,
                                                barEditItemDeviation,
                                                barSubItem3,
                                                barItemMapMatching,
                                                barDeviationMapMaching,
                                                barItemDist,
                                                barSubItem4,
                                                barItemAreasPath,
                                                barItemAreasPathMinus,
                                                barItemInfo,
                                                barButtonSaveMap});
      barManager1.MaxItemId = 34;
      barManager1.RepositoryItems.AddRange(new RepositoryItem[] { repItemDevMapM });
      // 
      // barDockControlTop
      // 
      barDockControlTop.CausesValidation = false;
      barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
      barDockControlTop.Location = new System.Drawing.Point(0, 0);
      barDockControlTop.Size = new System.Drawing.Size(576, 0);
      // 
      // barDockControlBottom
      // 
      barDockControlBottom.CausesValidation = false;
      barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      barDockControlBottom.Location = new System.Drawing.Point(0, 435);
      barDockControlBottom.Size = new System.Drawing.Size(576, 0);
      // 
      // barDockControlLeft
      // 
      barDockControlLeft.CausesValidation = false;
      barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
      barDockControlLeft.Location = new System.Drawing.Point(0, 0);
      barDockControlLeft.Size = new System.Drawing.Size(0, 435);
      // 
      // barDockControlRight
      // 
      barDockControlRight.CausesValidation = false;
      barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
      barDockControlRight.Location = new System.Drawing.Point(576, 0);
      barDockControlRight.Size = new System.Drawing.Size(0, 435);
      // 
      // barDelRoute
      // 
      barDelRoute.Caption = "Удалить маршрут";
      barDelRoute.Id = 0;
      ((DevExpress.XtraBars.StateAppearances)barDelRoute.ItemAppearance).Normal.Font = new System.Drawing.Font("Tahoma", 10.25F, System.Drawing.FontStyle.Bold);
      ((DevExpress.XtraBars.StateAppearances)barDelRoute.ItemAppearance).Normal.Options.UseFont = true;
      barDelRoute.Name = "barDelRoute";
      barDelRoute.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(BarDelRoute_ItemClick);
      // 
      // barGetThePaths
      // 
      barGetThePaths.Caption = "Сброс поиска маршрута";
      barGetThePaths.Id = 2;
      barGetThePaths.Name = "barGetThePaths";
      barGetThePaths.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(BarGetThePaths_ItemClick);
      // 
      // barSubItem1
      // 
      barSubItem1.Caption = "Формат информации";
      barSubItem1.Id = 3;
      barSubItem1.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                                                                new LinkPersistInfo((BarItem)barItemYear1),
                                                                new LinkPersistInfo((BarItem)barItemMonth1),
                                                                new LinkPersistInfo((BarItem)barItemDay1),
                                                                new LinkPersistInfo((BarItem)barItemHour1),
                                                                new LinkPersistInfo((BarItem)barItemMin1),
                                                                new LinkPersistInfo((BarItem)barItemSecond1),
                                                                new LinkPersistInfo((BarItem)barItemMetre1),
                                                                new LinkPersistInfo((BarItem)barItemSantimetr1),
                                                                new LinkPersistInfo((BarItem)barItemLatitude),
                                                                new LinkPersistInfo((BarItem)barItemLongitude),
                                                                new LinkPersistInfo((BarItem)barItemDist, true)});
      barSubItem1.Name = "barSubItem1";
      // 
      // barItemYear1
      // 
      barItemYear1.Caption = "Год (2001)";
      barItemYear1.Enabled = false;
      barItemYear1.Id = 6;
      barItemYear1.Name = "barItemYear1";
      barItemYear1.Tag = ((byte)(0));
      barItemYear1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemYear_ItemClick);
      // 
      // barItemMonth1
      // 
      barItemMonth1.Caption = "Месяц (1-12)";
      barItemMonth1.Enabled = false;
      barItemMonth1.Id = 7;
      barItemMonth1.Name = "barItemMonth1";
      barItemMonth1.Tag = ((byte)(1));
      barItemMonth1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemYear_ItemClick);
      // 
      // barItemDay1
      // 
      barItemDay1.Caption = "День (1-31)";
      barItemDay1.Enabled = false;
      barItemDay1.Id = 8;
      barItemDay1.Name = "barItemDay1";
      barItemDay1.Tag = ((byte)(2));
      barItemDay1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemYear_ItemClick);
      // 
      // barItemHour1
      // 
      barItemHour1.Caption = "Часы (0-23)";
      barItemHour1.Enabled = false;
      barItemHour1.Id = 9;
      barItemHour1.Name = "barItemHour1";
      barItemHour1.Tag = ((byte)(3));
      barItemHour1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemYear_ItemClick);
      // 
      // barItemMin1
      // 
      barItemMin1.Caption = "Минуты (0-59)";
      barItemMin1.Enabled = false;
      barItemMin1.Id = 10;
      barItemMin1.Name = "barItemMin1";
      barItemMin1.Tag = ((byte)(4));
      barItemMin1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemYear_ItemClick);
      // 
      // barItemSecond1
      // 
      barItemSecond1.Caption = "Секунды (0-59)";
      barItemSecond1.Enabled = false;
      barItemSecond1.Id = 11;
      barItemSecond1.Name = "barItemSecond1";
      barItemSecond1.Tag = ((byte)(5));
      barItemSecond1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemYear_ItemClick);
      // 
      // barItemMetre1
      // 
      barItemMetre1.Caption = "Метры (100)";
      barItemMetre1.Enabled = false;
      barItemMetre1.Id = 12;
      barItemMetre1.Name = "barItemMetre1";
      barItemMetre1.Tag = ((byte)(6));
      barItemMetre1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemYear_ItemClick);
      // 
      // barItemSantimetr1
      // 
      barItemSantimetr1.Caption = "Сантиметры (99)";
      barItemSantimetr1.Enabled = false;
      barItemSantimetr1.Id = 13;
      barItemSantimetr1.Name = "barItemSantimetr1";
      barItemSantimetr1.Tag = ((byte)(7));
      barItemSantimetr1.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemYear_ItemClick);
      // 
      // barItemLatitude
      // 
      barItemLatitude.Caption = "Широта (56.8101792)";
      barItemLatitude.Enabled = false;
      barItemLatitude.Id = 14;
      barItemLatitude.Name = "barItemLatitude";
      barItemLatitude.Tag = ((byte)(8));
      barItemLatitude.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemYear_ItemClick);
      // 
      // barItemLongitude
      // 
      barItemLongitude.Caption = "Долгота (60.6117446)";
      barItemLongitude.Enabled = false;
      barItemLongitude.Id = 15;
      barItemLongitude.Name = "barItemLongitude";
      barItemLongitude.Tag = ((byte)(9));
      barItemLongitude.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemYear_ItemClick);
      // 
      // barItemDist
      // 
      barItemDist.Caption = "Расстояние (0, 123)";
      barItemDist.Id = 28;
      barItemDist.Name = "barItemDist";
      barItemDist.Tag = (-1);
      barItemDist.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemYear_ItemClick);
      // 
      // barSubItem2
      // 
      barSubItem2.Caption = "Режим 3D";
      barSubItem2.Id = 16;
      barSubItem2.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                                                                new LinkPersistInfo((BarItem)barItem2D),
                                                                new LinkPersistInfo((BarItem)barItemHV3D),
                                                                new LinkPersistInfo((BarItem)barItemVH3D)});
      barSubItem2.Name = "barSubItem2";
      // 
      // barItem2D
      // 
      barItem2D.Caption = "Частичный 3D (ГиВ)";
      barItem2D.Id = 17;
      barItem2D.Name = "barItem2D";
      barItem2D.Tag = ((byte)(0));
      barItem2D.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItem2D_ItemClick);
      // 
      // barItemHV3D
      // 
      barItemHV3D.Caption = "Полный 3D (ГВ)";
      barItemHV3D.Id = 18;
      barItemHV3D.Name = "barItemHV3D";
      barItemHV3D.Tag = ((byte)(1));
      barItemHV3D.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItem2D_ItemClick);
      // 
      // barItemVH3D
      // 
      barItemVH3D.Caption = "Обратный 3D (ВГ)";
      barItemVH3D.Id = 19;
      barItemVH3D.Name = "barItemVH3D";
      barItemVH3D.Tag = ((byte)(2));
      barItemVH3D.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItem2D_ItemClick);
      // 
      // barSubItemTimeMode
      // 
      barSubItemTimeMode.Caption = ResourceStrings.GetString(848);
      barSubItemTimeMode.Id = 20;
      barSubItemTimeMode.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                                                                new LinkPersistInfo((BarItem)barItemTime),
                                                                new LinkPersistInfo((BarItem)barItemNoTime)});
      barSubItemTimeMode.Name = ResourceStrings.GetString(867);
      // 
      // barItemTime
      // 
      barItemTime.Caption = "MapMatching по времени";
      barItemTime.Checked = true;
      barItemTime.Id = 21;
      barItemTime.Name = "barItemTime";
      barItemTime.Tag = true;
      barItemTime.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemTime_ItemClick);
      // 
      // barItemNoTime
      // 
      barItemNoTime.Caption = "MapMatching без времени";
      barItemNoTime.Id = 23;
      barItemNoTime.Name = "barItemNoTime";
      barItemNoTime.Tag = false;
      barItemNoTime.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barItemTime_ItemClick);
      // 
      // barEditItemDeviation
      // 
      barEditItemDeviation.Caption = ResourceStrings.GetString(1008);
      barEditItemDeviation.Edit = repositoryItemTextEdit2;
      barEditItemDeviation.Id = 24;
      barEditItemDeviation.Name = ResourceStrings.GetString(1008);
      // 
      // barSubItem3
      // 
      barSubItem3.Caption = "Настройка Map Matching";
      barSubItem3.Id = 25;
      barSubItem3.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                                                                new LinkPersistInfo((BarItem)barItemMapMatching),
                                                                new LinkPersistInfo((BarItem)barDeviationMapMaching)});
      barSubItem3.Name = "barSubItem3";
      // 
      // barItemMapMatching
      // 
      barItemMapMatching.Caption = ResourceStrings.GetString(1093);
      barItemMapMatching.Id = 26;
      barItemMapMatching.Name = ResourceStrings.GetString(1130);
      barItemMapMatching.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(BarItemMapMatching_CheckedChanged);
      // 
      // barDeviationMapMaching
      // 
      barDeviationMapMaching.Caption = "Погрешность в метрах (точность расчёта)";
      barDeviationMapMaching.Edit = repItemDevMapM;
      barDeviationMapMaching.EditValue = ResourceStrings.GetString(1202);
      barDeviationMapMaching.Id = 27;
      barDeviationMapMaching.Name = "barDeviationMapMaching";
      barDeviationMapMaching.HiddenEditor += new DevExpress.XtraBars.ItemClickEventHandler(RepositoryMapMatchingMenu);
      // 
      // repItemDevMapM
      // 
      repItemDevMapM.AutoHeight = false;
      repItemDevMapM.Name = "repItemDevMapM";
      repItemDevMapM.KeyPress += new KeyPressEventHandler(RepItemDevMapMKeyPress);
      // 
      // barSubItem4
      // 
      barSubItem4.Caption = "Расстояния по дорогам";
      barSubItem4.Id = 29;
      barSubItem4.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                                                                new LinkPersistInfo((BarItem)barItemAreasPath),
                                                                new LinkPersistInfo((BarItem)barItemAreasPathMinus)});
      barSubItem4.Name = "barSubItem4";
      // 
      // barItemAreasPath
      // 
      barItemAreasPath.Caption = "Расстояние по пути между треками";
      barItemAreasPath.Checked = true;
      barItemAreasPath.Id = 30;
      barItemAreasPath.Name = "barItemAreasPath";
      barItemAreasPath.Tag = true;
      barItemAreasPath.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(BarItemAreasPath_ItemClick);
      // 
      // barItemAreasPathMinus
      // 
      barItemAreasPathMinus.Caption = "Расстояние по пути";
      barItemAreasPathMinus.Id = 31;
      barItemAreasPathMinus.Name = "barItemAreasPathMinus";
      barItemAreasPathMinus.Tag = false;
      barItemAreasPathMinus.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(BarItemAreasPath_ItemClick);
      // 
      // barItemInfo
      // 
      barItemInfo.Caption = "Информация";
      barItemInfo.Id = 32;
      barItemInfo.Name = "barItemInfo";
      barItemInfo.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(InfoClick);
      // 
      // barButtonSaveMap
      // 
      barButtonSaveMap.Caption = "Сохранить карту";
      barButtonSaveMap.Id = 33;
      barButtonSaveMap.Name = "barButtonSaveMap";
      barButtonSaveMap.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(BarButtonSaveMap_ItemClick);
      // 
      // popupMenu1
      // 
      popupMenu1.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                                                                new LinkPersistInfo((BarItem)barDelRoute),
                                                                new LinkPersistInfo((BarItem)barGetThePaths, true),
                                                                new LinkPersistInfo((BarItem)barSubItem4),
                                                                new LinkPersistInfo((BarItem)barSubItemTimeMode),
                                                                new LinkPersistInfo((BarItem)barSubItem1, true),
                                                                new LinkPersistInfo((BarItem)barSubItem2),
                                                                new LinkPersistInfo((BarItem)barSubItem3, true),
                                                                new LinkPersistInfo((BarItem)barButtonSaveMap, true),
                                                                new LinkPersistInfo((BarItem)barItemInfo, true)});
      popupMenu1.Manager = barManager1;
      popupMenu1.Name = "popupMenu1";
      popupMenu1.Popup += new System.EventHandler(PopupMenu1_Popup);
      // 
      // saveFileDialog1
      // 
      saveFileDialog1.DefaultExt = "agv";
      saveFileDialog1.Filter = "MainMap files (*.agv)|*.agv|All files (*.*)|*.*";
      // 
      // timer1
      // 
      timer1.Interval = 3000;
      timer1.Tick += new System.EventHandler(timer1_Tick);
      // 
      // ucVectorMap
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      Controls.Add(barDockControlLeft);
      Controls.Add(barDockControlRight);
      Controls.Add(barDockControlBottom);
      Controls.Add(barDockControlTop);
      Name = "ucVectorMap";
      barManager1.SetPopupContextMenu(this, popupMenu1);
      Size = new System.Drawing.Size(576, 435);
      Paint += new System.Windows.Forms.PaintEventHandler(UCMap_Paint);
      MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(UCMap_MouseDoubleClick);
      MouseDown += new System.Windows.Forms.MouseEventHandler(UCMap_MouseDown);
      MouseMove += new System.Windows.Forms.MouseEventHandler(UCMap_MouseMove);
      MouseUp += new System.Windows.Forms.MouseEventHandler(UCMap_MouseUp);
      Resize += new System.EventHandler(UCMap_Resize);
      ((System.ComponentModel.ISupportInitialize)(repositoryItemTextEdit2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(barManager1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(repItemDevMapM)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(popupMenu1)).EndInit();
      ResumeLayout(false);

    }
    #endregion  Component Designer generated code

    /// <summary>
    /// Left empty on purpose: the map bitmap covers the whole client area, so erasing the
    /// background first would only cause flicker.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    #region СОБЫТИЯ
    /// <summary>
    /// Отрисовка карты
    /// </summary>
    private void UCMap_Paint(object sender, PaintEventArgs e)
    {
      // The hint survives exactly one paint after a double-click: the double-click sets
      // showtooltip to false and calls Invalidate, this paint only sets it back to true, and the
      // next paint closes the hint.
      if (toolTipController1 != null)
      {
        if (showtooltip == true)
        {
          CloseTooltip();
        }
        else
        {
          showtooltip = true;
        }
      }

      // Only the real offset is clamped; the desired offset stays as the user dragged it, and the
      // next left button press copies the clamped value back into it.
      ClampOffset(vanillDmx, vanillDmy, ref Dmx, ref Dmy);

      // StartDrawing returns as soon as a render has started or the cache has been drawn; the
      // worker thread puts the finished bitmap on screen itself.
      bool result = StartDrawing();
    }

    /// <summary>
    /// Начальное положение при перемещении карты
    /// </summary>
    private void UCMap_MouseDown( object sender, MouseEventArgs e )
    {
      // Mono sends the wheel to the focused control and gives no focus on a click.
      Focus();
      // A left press starts a drag. The desired offset is first reset to the clamped one on
      // screen, so a drag that earlier pushed past the map edge does not leave a dead zone.
      if (e.Button == System.Windows.Forms.MouseButtons.Left)
      {
        vanillDmx = Dmx;
        vanillDmy = Dmy;
        mousedownx = e.X;
        mousedowny = e.Y;
        mousein = true;
        return;
      }

      // The right-click position is kept because the route item of the context menu turns it into
      // geographic coordinates after the menu closes.
      if (e.Button == System.Windows.Forms.MouseButtons.Right)
      {
        startpointmouse = e.Location;
      }
    }

    /// <summary>
    /// Положение мыши сбросилось
    /// </summary>
    private void UCMap_MouseUp(object sender, MouseEventArgs e)
    {
      // Ends any drag; later mouse moves then only handle the hint.
      mousein = false;
    }

    /// <summary>
    /// Перемещение по карте
    /// </summary>
    private void UCMap_MouseMove(object sender, MouseEventArgs e)
    {
      // The hint is erased on movement only after erasureTooltip is true again, which happens on
      // the timer tick or in CloseTooltip.
      if( toolTipController1 != null )
      {
        if( erasureTooltip == true )
        {
          CloseTooltip();
        } 
      }
      if( mousein == true )
      {
        // The shift is incremental: with the press at (100,100) and a move to (110,95) the desired
        // offset changes by +10 and −5, and the stored position becomes (110,95), so the next move
        // adds only its own delta.
        vanillDmx += e.X - mousedownx;
        vanillDmy += e.Y - mousedowny;
        mousedownx = e.X;
        mousedowny = e.Y;
        this.Invalidate();
      }
    }

    /// <summary>
    /// Отслеживает изменение размеров
    /// </summary>
    private void UCMap_Resize(object sender, System.EventArgs e)
    {
      // A minimized control reports a zero size; skipping that case keeps nwidth and nheight from
      // dropping to zero and causing a large jump when the control is restored.
      if (this.Width == 0 || this.Height == 0)
      {
        return;
      }
      // Half of the size change is added so the map point at the centre stays at the centre, e.g.
      // a width change from 576 to 676 moves the offset by +50.
      vanillDmx += (this.Width - nwidth) / 2;
      vanillDmy += (this.Height - nheight) / 2;
      nwidth = this.Width;
      nheight = this.Height;
      this.Invalidate();
    }

    /// <summary>
    /// Работа колеса мыши
    /// </summary>
    private void UcVectorMap_MouseWheel(object sender, MouseEventArgs e)
    {
      // Wheel events with the cursor outside the client area, including on its edge pixels, are
      // ignored.
      if( e.X > 0 &&
          e.X < this.Width &&
          e.Y > 0 &&
          e.Y < this.Height )
      {
        // Only the sign of Delta is used, so each notch, whatever its size, changes the scale by
        // one zoompercent step.
        double zoom = 1;
        if( e.Delta > 0 )
        {
          zoom = 1;
        }
        else
        {
          zoom = -1;
        }

        // The cursor position is passed so that the map point under the cursor stays under it
        // after the zoom.
        ZoomBy(zoom, e.X, e.Y);
      }
    }

    /// <summary>
    /// Двойной клик по карте
    /// </summary>
    private void UCMap_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      // Selecting objects needs a loaded map; a double-click before LoadMap does nothing.
      if (oMPMapInfo == null)
      {
        return;
      }
      if (e.Button == System.Windows.Forms.MouseButtons.Left)
      {
        string str = null;

        // The settings copy the current clamped offset, scale and detail level so that the click
        // is matched against what is on screen; a null abort event means the selection cannot be
        // cancelled.
        SettingsVectorMaps ssettingsformaps = new SettingsVectorMaps();
        ssettingsformaps.DeltaMouseX = Dmx;
        ssettingsformaps.DeltaMouseY = Dmy;
        ssettingsformaps.MeterPerCentimeter = inmertrpersm;
        ssettingsformaps.Zoom = meinzoom;
        ssettingsformaps.levelOfDetail = levelOfDetail;
        ssettingsformaps.abortDrawEvent = null;

        // settingsselect goes into the map here and is read back after the call, so the selection
        // state carries over between clicks and into later renders.
        ssettingsformaps.SetSettingsSelect(settingsselect);
        oMPMapInfo.SetParameters(ssettingsformaps);

        // On success str holds the hint text for the selected objects, possibly empty.
        bool resultsel = oMPMapInfo.FunctionSelectingObjects(this.Width, this.Height, e.X, e.Y, out str, 
                                                             ssettingsformaps);
        if (resultsel == true)
        {
          // A new controller is created for every hint. AutoPopDelay −1, showtooltip false and
          // erasureTooltip false keep the hint against the next paint and against mouse moves, and
          // switching timer1 off and on restarts its full 3000 ms interval.
          if(str.Length != 0 )
          {
            toolTipController1 = new ToolTipController();
            toolTipController1.ShowHint(new ToolTipControllerShowEventArgs(this, sender, str, "Hints", ToolTipLocation.BottomRight,
                                                                            true, true, 7, ToolTipIconType.WindLogo,
                                                                            ToolTipIconSize.Small, null, -1, null, null));
            toolTipController1.AutoPopDelay = -1;
            showtooltip = false;
            erasureTooltip = false;
            timer1.Enabled = false;
            timer1.Enabled = true;
          }
          else
          {
            // With no text there is no hint to keep, so the next paint may close any older one.
            showtooltip = true;
          }
          settingsselect = ssettingsformaps.GetSettingsSelect();
          // The selection may change how objects are drawn, so the cached image is dropped before
          // the repaint.
          ResetCache();
          this.Invalidate();
        }
      }
    }

    /// <summary>
    /// Поиск маршрута
    /// </summary>
    private void BarDelRoute_ItemClick(object sender, ItemClickEventArgs e)
    {
      // Routing needs a loaded map; without one the click is ignored.
      if (oMPMapInfo == null)
      {
        return;
      }
      // The graph is rebuilt when it is missing or was built for the other time mode.
      // BeginRouteCalculation sets graf to null and builds on another thread, so this click
      // usually only starts the build and returns at the next check.
      if (graf == null || graf.FlagTimePath != speedlengh)
      {
        BeginRouteCalculation();
      }
      if (graf == null )
      {
        return;
      }

      SettingsVectorMaps ssettingsformaps = new SettingsVectorMaps();
      ssettingsformaps.DeltaMouseX = Dmx;
      ssettingsformaps.DeltaMouseY = Dmy;
      ssettingsformaps.Zoom = meinzoom;

      // The right-click pixel is packed into a PointDouble with Y as Latitude and X as Longitude,
      // the form ScreenToGeo takes; the geographic result is written into valueL.
      PointDouble valueP = new PointDouble();
      valueP.Latitude = startpointmouse.Y;
      valueP.Longitude = startpointmouse.X;

      PointDouble valueL = new PointDouble();

      oMPMapInfo.ScreenToGeo(valueL, valueP, ssettingsformaps);
      // The list holds at most a start and an end point; a click after a complete pair starts a
      // new pair.
      if (GHPointsBeginEnd.Count >= 2)
      {
        GHPointsBeginEnd.Clear();
      }
      // For the first point, startpoint true takes the clicked position; false takes the position
      // set by SetViewState, but only if it lies inside the map bounds. Its initial 360/360 is
      // outside any map, so until SetViewState is called the message box appears and the list
      // stays empty.
      if (GHPointsBeginEnd.Count == 0)
      {
        if (startpoint == true)
        {
          GHPointsBeginEnd.Add(valueL);
        }
        else
        {
          if (IsInsideMapBounds(gLatitude1, gLongitude1))
          {
            PointDouble valueL2latlon1 = new PointDouble();
            valueL2latlon1.Latitude = gLatitude1;
            valueL2latlon1.Longitude = gLongitude1;
            GHPointsBeginEnd.Add(valueL2latlon1);
          }
          else
          {
            System.Windows.Forms.MessageBox.Show(this, "Начальная точка мимо карты.", "Сообщение",
                                                 System.Windows.Forms.MessageBoxButtons.OK,
                                                System.Windows.Forms.MessageBoxIcon.Error);
          }
        }
      }
      else
      {
        // With one point already stored, the clicked position becomes the end point.
        GHPointsBeginEnd.Add(valueL);
      }
      // Once both points exist, the path is requested; this call takes longitude before latitude
      // for each point.
      if (GHPointsBeginEnd.Count == 2)
      {
        PointDouble[] arrayPD = oMPMapInfo.RoutingOnTheMapDrawPath(graf, GHPointsBeginEnd[0].Longitude, 
                                                                   GHPointsBeginEnd[0].Latitude, 
                                                                   GHPointsBeginEnd[1].Longitude, 
                                                                   GHPointsBeginEnd[1].Latitude);
        // A non-empty path becomes a single checked track group, which threadBody draws in green
        // with a 6 px pen; a null or empty result removes the route shown before.
        if (arrayPD != null && arrayPD.Length > 0)
        {
          GroupTrackData[] arrGTD = new GroupTrackData[1];
          arrGTD[0] = new GroupTrackData();
          arrGTD[0].Checked = true;
          arrGTD[0].ArrayTrack = new TheTrackData[arrayPD.Length];
          int n_cnt;
          for (n_cnt = 0; n_cnt < arrayPD.Length; n_cnt++)
          {
            arrGTD[0].ArrayTrack[n_cnt] =
              new TheTrackData(arrayPD[n_cnt].Latitude, arrayPD[n_cnt].Longitude);
          }
          routeTracks = arrGTD;
        }
        else
        {
          routeTracks = null;
        }
      }
      // The cache is reset even after only the first point, so the start marker drawn by
      // DrawingPoint appears at once.
      ResetCache();
      this.Invalidate();
    }

    /// <summary>
    /// Сбрасывает маршрут
    /// и все точки
    /// </summary>
    private void BarGetThePaths_ItemClick(object sender, ItemClickEventArgs e)
    {
      // Removes the route and its points but keeps the routing graph, so the next route needs no
      // rebuild.
      routeTracks = null;
      GHPointsBeginEnd.Clear();
      ResetCache();
      this.Invalidate();
    }

    /// <summary>
    /// Выбор уровня детализации
    /// </summary>
    private void barItemYear_ItemClick(object sender, ItemClickEventArgs e)
    {
      // Clicks that arrive without a link are ignored.
      if (e.Link == null)
      {
        return ;
      }
      // For the fixed levels the Tag byte is the detail level and also the item's index in
      // arrDetail; the automatic item's Tag is -1.
      int value = System.Convert.ToInt32( (e.Item as BarCheckItem).Tag );
      ( e.Item as BarCheckItem ).Checked = true;
      // The check items behave like radio buttons: the clicked one is checked and all others are
      // cleared.
      int N_cnt;
      for( N_cnt = 0; N_cnt < arrDetail.Length; N_cnt++ )
      {
        if( arrDetail[N_cnt] != e.Item )
        {
          arrDetail[N_cnt].Checked = false;
        }
      }
      // A redraw happens only when the level actually changes; switching to automatic (−1) first
      // recomputes inmertrpersm for the current zoom through ReversKoefficients.
      if( value != levelOfDetail )
      {
        levelOfDetail = value;
        if( levelOfDetail < 0 )
        {
          ReversKoefficients();
        }
        this.Invalidate();
      }
    }

    /// <summary>
    /// Включение / выключение режима 3D
    /// </summary>
    private void barItem2D_ItemClick(object sender, ItemClickEventArgs e)
    {
      // Same early exit as the detail menu: a click with no link changes nothing.
      if (e.Link == null)
      {
        return ;
      }
      // The Tag byte is cast straight to TypeMode3D, so Tags 0, 1 and 2 must stay in line with the
      // enum and with arr3D.
      byte value = System.Convert.ToByte( (e.Item as BarCheckItem).Tag );
      ( e.Item as BarCheckItem ).Checked = true;
      int N_cnt;
      for( N_cnt = 0; N_cnt < arr3D.Length; N_cnt++ )
      {
        if( arr3D[N_cnt] != e.Item )
        {
          arr3D[N_cnt].Checked = false;
        }
      }
      // The mode enters the cache key in StartDrawing, so changing it forces a fresh render.
      if( (TypeMode3D)value != enabledisable3d )
      {
        enabledisable3d = (TypeMode3D)value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// Выбор построения маршрутов
    /// с учётом времени или без
    /// </summary>
    private void barItemTime_ItemClick(object sender, ItemClickEventArgs e)
    {
      if (e.Link == null)
      {
        return ;
      }
      // The Tag holds true for the time-based item and false for the other. Only the flag changes
      // here; the graph is rebuilt on the next route click, when its FlagTimePath no longer
      // matches.
      bool value1 = System.Convert.ToBoolean( (e.Item as BarCheckItem).Tag );
      speedlengh = value1;

      RepositorySpeedlengh();
    }

    /// <summary>
    /// Включение привязки точек к дорогам
    /// </summary>
    private void BarItemMapMatching_CheckedChanged(object sender, ItemClickEventArgs e)
    {
      if (e.Link == null)
      {
        return ;
      }
      // TryMatchPosition reads this flag; map matching does nothing while it is false.
      onoffmapmatching = (e.Item as BarCheckItem).Checked;
    }

    private void RepItemDevMapMKeyPress(object sender, KeyPressEventArgs e)
    {
      // Only digits and backspace (0x8) get through, so no sign, decimal separator or space can be
      // typed; other keys are swallowed by clearing the character.
      if (!(e.KeyChar >= '0' && e.KeyChar <= '9') && e.KeyChar != 0x8)
      {
        e.Handled = true;
        e.KeyChar = '\0';
      }
    }

    /// <summary>
    /// Проверка введённой погрешности
    /// </summary>
    private void RepositoryMapMatchingMenu(object sender, ItemClickEventArgs e)
    {
      try
      {
        // Runs when the editor closes. Text that does not parse becomes 10, and the value is
        // clamped to 1..1000 with the editor updated: "0" becomes 1 and "5000" becomes 1000.
        devmapm = double.Parse((sender as BarEditItem).EditValue.ToString());
      }
      catch
      {
        devmapm = 10;
        (sender as BarEditItem).EditValue = devmapm;
      }
      if (devmapm < 1)
      {
        devmapm = 1;
        (sender as BarEditItem).EditValue = devmapm;
        return;
      }
      if (devmapm > 1000)
      {
        devmapm = 1000;
        (sender as BarEditItem).EditValue = devmapm;
        return;
      }
    }

    /// <summary>
    /// Выбор начальной точки маршрута
    /// </summary>
    private void BarItemAreasPath_ItemClick(object sender, ItemClickEventArgs e)
    {
      if (e.Link == null)
      {
        return ;
      }
      // The Tag holds true for the item that takes the start point from the click and false for
      // the one that takes it from SetViewState; the menu is then resynced.
      startpoint = (bool)(e.Item as BarCheckItem).Tag;
      RepositoryStartPoint();
    }

    /// <summary>
    /// Вызывает информацию
    /// о модуле
    /// </summary>
    private void InfoClick(object sender, ItemClickEventArgs e)
    {
      // Shows the modal information dialog; its result is not used.
      XtraInfoModulForm infomodulform = new XtraInfoModulForm();
      DialogResult hostForDialog = infomodulform.ShowDialog(this);
    }

    private void BarButtonSaveMap_ItemClick(object sender, ItemClickEventArgs e)
    {
      // Saving needs a loaded map; otherwise nothing happens.
      if (oMPMapInfo == null)
      {
        return;
      }
      // The dialog suggests the current map name with the extension changed to .agv, in the same
      // folder.
      saveFileDialog1.FileName = System.IO.Path.GetFileName(System.IO.Path.ChangeExtension(mapFilePath, ".agv"));
      // The dialog opens in the folder of the loaded map file.
      saveFileDialog1.InitialDirectory = System.IO.Path.GetDirectoryName(mapFilePath);

      // Nothing is written unless the user confirms the dialog.
      DialogResult result = saveFileDialog1.ShowDialog(this);
      if (result == DialogResult.OK)
      {
        // The loader is picked from the extension of the loaded map, not of the target file; it
        // writes the map together with the current routing graph.
        BaseLoader.LoaderByFileName(mapFilePath).SaveMap(oMPMapInfo, saveFileDialog1.FileName, graf, "", false);
      }
    }

    /// <summary>
    /// Разрешает скрытие подсказки
    /// </summary>
    private void timer1_Tick(object sender, System.EventArgs e)
    {
      // After the 3000 ms window a mouse move may erase the hint; disabling the timer makes it
      // fire only once per hint.
      erasureTooltip = true;
      timer1.Enabled = false;
    }

    /// <summary>
    /// Отображение контекстного меню.
    /// </summary>
    private void PopupMenu1_Popup(object sender, System.EventArgs e)
    {
      // Before the menu opens, the route item caption is refreshed for the current graph and point
      // state.
      UpdateRouteCaption(sender, e);
    }

    #endregion //СОБЫТИЯ

    #region МЕТОДЫ

    /// <summary>
    /// Сохраняет настройки карты
    /// </summary>
    internal byte[] SerializeSettings()
    {
      // The clamped offset is saved, not the desired one; routes, tracks and checkpoints are not
      // part of the settings.
      InitSettingsForMaps initsettingsformaps = new InitSettingsForMaps();
      initsettingsformaps.DeltaMouseX = Dmx;
      initsettingsformaps.DeltaMouseY = Dmy;
      initsettingsformaps.EnableDisable3D = enabledisable3d;
      initsettingsformaps.InMertrNaSm = inmertrpersm;
      initsettingsformaps.MeinZoom = meinzoom;
      initsettingsformaps.UrovenDetail = levelOfDetail;
      initsettingsformaps.speedlengh = speedlengh;
      initsettingsformaps.onoffmapmatching = onoffmapmatching;
      initsettingsformaps.devmapm = devmapm;
      initsettingsformaps.startpoint = startpoint;

      XmlSerializer initSettingsForMapsSerializer = new XmlSerializer(typeof(InitSettingsForMaps));
      MemoryStream strm = new MemoryStream();
      initSettingsForMapsSerializer.Serialize(strm, initsettingsformaps);

      // ToArray returns the whole XML regardless of the stream position after writing.
      return strm.ToArray();
    }

    /// <summary>
    /// Восстанавливает настройки карты
    /// </summary>
    internal void DeserializeSettings(byte[] state)
    {
      XmlSerializer initSettingsForMapsSerializer = new XmlSerializer(typeof(InitSettingsForMaps));

      MemoryStream stream = new MemoryStream(state);
      InitSettingsForMaps	initsettingsformaps;
      initsettingsformaps = (InitSettingsForMaps)initSettingsForMapsSerializer.Deserialize(stream);

      // Both the real and the desired offsets are restored, so the first paint starts from the
      // saved view, subject to ClampOffset.
      vanillDmx = Dmx = initsettingsformaps.DeltaMouseX;
      vanillDmy = Dmy = initsettingsformaps.DeltaMouseY;
      enabledisable3d = initsettingsformaps.EnableDisable3D;
      inmertrpersm = initsettingsformaps.InMertrNaSm;
      meinzoom = initsettingsformaps.MeinZoom;
      levelOfDetail = initsettingsformaps.UrovenDetail;
      speedlengh = initsettingsformaps.speedlengh;
      devmapm = initsettingsformaps.devmapm;
      startpoint = initsettingsformaps.startpoint;

      // такого быть не должно
      if ((levelOfDetail < 0 || levelOfDetail > 9) && levelOfDetail != -1)
      {
        // Valid levels are 0..9, matching the indexes of the fixed detail items, or −1 for
        // automatic; any other value falls back to 0.
        levelOfDetail = 0;
      }

      // настройки 3х мерного отображения
      if (enabledisable3d < TypeMode3D.Disable3D || enabledisable3d > TypeMode3D.ModePerspective)
      {
        // An out-of-range mode would index outside arr3D in RepositoryMap, so it falls back to
        // Disable3D.
        enabledisable3d = TypeMode3D.Disable3D;
      }

      // Here 0..1000 is accepted, one below the menu handler's minimum of 1; anything else becomes
      // 10.
      if (devmapm < 0 || devmapm > 1000)
      {
        devmapm = 10;
      }
      // Resyncs every menu group with the restored values before the map-matching item is set.
      RepositoryStartPoint();
      RepositoryDetailMenu();
      RepositoryMap();
      RepositorySpeedlengh();

      // The field and the check item receive the same stored value in one statement.
      onoffmapmatching = barItemMapMatching.Checked = initsettingsformaps.onoffmapmatching;

      // The deviation editor shows the restored value.
      barDeviationMapMaching.EditValue = devmapm;
    }

    /// <summary>
    /// Привязывает точку к дорогам карты
    /// </summary>
    /// <returns></returns>
    internal bool TryMatchPosition(ref double latitude, ref double longitude)
    {
      // Only with map matching on and a map loaded; otherwise the coordinates are left as they
      // were and false is returned.
      if (onoffmapmatching == true &&
          oMPMapInfo != null)
      {
        SettingsVectorMaps settingsformaps = new SettingsVectorMaps();
        // Matching is done at the map's MinMpZoom level and cannot be cancelled.
        settingsformaps.levelOfDetail = oMPMapInfo.MinMpZoom;
        settingsformaps.abortDrawEvent = null;

        // запоминает
        if (valPD[0] == null)
        {
          valPD[0] = new PointDouble();
          valPD[0].Latitude = latitude;
          valPD[0].Longitude = longitude;
        }
        else
        {
          valPD[0] = valPD[1];
        }
        valPD[1] = new PointDouble();
        valPD[1].Latitude = latitude;
        valPD[1].Longitude = longitude;
        // The algorithm updates the window in place; the adjusted valPD[1] is handed back to the
        // caller and becomes valPD[0] on the next call.
        oMPMapInfo.MapMatchingAlgorithmNoFilterCrossing(valPD, devmapm, false, settingsformaps);
        latitude = valPD[1].Latitude;
        longitude = valPD[1].Longitude;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Задаёт начальную точку маршрута и угол компаса
    /// </summary>
    internal void SetViewState(double latitude, double longitude, double value, double angle)
    {
      // Sets the fallback route start used when startpoint is false, and the compass angle. There
      // is no Invalidate here, so the change shows on the next paint; the new angle then misses
      // the cache.
      gLatitude1 = latitude;
      gLongitude1 = longitude;
      viewvalue = value;
      centermapangle = angle;
    }

    /// <summary>
    /// Изменяет масштаб относительно центра
    /// </summary>
    internal void ZoomBy(double zoom)
    {
      // Zooms about the client centre, using integer halves of the size.
      ZoomBy(zoom, this.Width / 2, this.Height / 2);
    }

    /// <summary>
    /// Загружает карту
    /// </summary>
    internal bool LoadMap(string url)
    {
      bool value = false;
      try
      {
        // Any exception from the loader leaves no map and makes LoadMap return false.
        this.oMPMapInfo = BaseLoader.LoaderByFileName(url).CreateMap(url, false);
      }
      catch
      {
        this.oMPMapInfo = null;
      }
      if (oMPMapInfo != null)
      {
        // A graph stored with the map is used at once; the time mode is taken from it so that
        // route clicks do not trigger a rebuild.
        graf = oMPMapInfo.InsideMapGraph;
        if (graf != null)
        {
          speedlengh = graf.FlagTimePath;
          RepositorySpeedlengh();
        }
        // Detail starts at the map's MinMpZoom.
        this.levelOfDetail = oMPMapInfo.MinMpZoom;
        // Priorities are adjusted only for maps loaded from .agv files.
        if (System.IO.Path.GetExtension(url) == ".agv")
        {
          // The comparison is case-sensitive, so ".AGV" does not match.
          oMPMapInfo.ChangePriority();
        }
        // The path is kept for the save dialog and for picking the loader when saving.
        this.mapFilePath = url;
        // LoadMap refreshes the menus but neither centres nor invalidates; the caller decides when
        // to repaint.
        RepositoryDetailMenu();
        RepositoryMap();
        value = true;
      }
      return value;
    }

    /// <summary>
    /// Останавливает построение карты и графа
    /// </summary>
    internal void CancelOperations()
    {
      // exitapplication is set first so the graph worker skips its calls back to the UI thread.
      // The loops then spin until each worker clears its busy flag after seeing its cancel event.
      exitapplication = true;
      if (drawmap == true)
      {
        shutdownevent.Set();
        while (drawmap == true)
        {
          Thread.Sleep(1);
        }
      }
      // buildgraf is cleared before the worker's Invoke call, so this wait on the UI thread cannot
      // block on that call.
      if (buildgraf == true)
      {
        generateeventnull.Set();
        while (buildgraf == true)
        {
          Thread.Sleep(1);
        }
      }
    }

    /// <summary>
    /// Принудительная перерисовка
    /// </summary>
    internal void ForceRedraw()
    {
      // The flag is used by the next StartDrawing that really renders (a cache hit leaves it
      // cleared but unused) and only controls whether the compass is drawn; it neither resets the
      // cache nor repaints.
      forceredraw = true;
    }

    /// <summary>
    /// Устаналивает карту по центру
    /// </summary>
    internal void CenterMap()
    {
      if (oMPMapInfo != null)
      {
        // The centre of the bounds is projected with a zero offset, which gives its pixel position
        // relative to the map origin; the offset that moves it to mid-screen is half the client
        // size minus that position. With a width of 576 and a projected x of 1000, vanillDmx = 288
        // − 1000 = −712.
        double valueMMT = (oMPMapInfo.MaxLng + oMPMapInfo.MinLng) / 2.0;
        double valueMMQ = (oMPMapInfo.MaxLat + oMPMapInfo.MinLat) / 2.0;
        PointDouble	valuePointDouble = new PointDouble();

        SettingsVectorMaps ssettingsformaps = new SettingsVectorMaps();
        ssettingsformaps.DeltaMouseX = 0;
        ssettingsformaps.DeltaMouseY = 0;
        ssettingsformaps.Zoom = meinzoom;

        bool rev = oMPMapInfo.GeoToScreen(valueMMQ, valueMMT, valuePointDouble, ssettingsformaps);
        vanillDmx = this.Width / 2 - (int)valuePointDouble.Longitude;
        vanillDmy = this.Height / 2 - (int)valuePointDouble.Latitude;
      }
    }

    /// <summary>
    /// Сдвигает карту, если точка вне экрана
    /// true - карта сдвинута
    /// false - точка на экране
    /// </summary>
    internal bool EnsurePointVisible(double latitude, double longitude)
    {
      // Returns true only when the view was moved; without a map nothing changes and the result is
      // false.
      bool ExistenceMapPoint = false;
      if (oMPMapInfo == null)
      {
        return ExistenceMapPoint;
      }
      PointDouble	valuePD = new PointDouble();

      SettingsVectorMaps ssettingsformaps = new SettingsVectorMaps();
      ssettingsformaps.DeltaMouseX = Dmx;
      ssettingsformaps.DeltaMouseY = Dmy;
      ssettingsformaps.Zoom = meinzoom;

      // Projected with the current clamped offset, so the test matches what is on screen.
      oMPMapInfo.GeoToScreen(latitude, longitude, valuePD, ssettingsformaps);
      if (valuePD.Longitude < 0 ||
          valuePD.Latitude < 0 ||
          valuePD.Longitude > this.Width ||
          valuePD.Latitude > this.Height)
      {
        // The point is centred by shifting the current offset by its distance from mid-screen:
        // with Dmx −100 and the point at x 700 on a 576-wide control, vanillDmx = −100 + 288 − 700
        // = −512.
        vanillDmx = Dmx + this.Width / 2 - (int)valuePD.Longitude;
        vanillDmy = Dmy + this.Height / 2 - (int)valuePD.Latitude;
        ExistenceMapPoint = true;
      }
      return ExistenceMapPoint;
    }

    /// <summary>
    /// Ставит точку в центр экрана
    /// </summary>
    internal void CenterOn(double latitude, double longitude)
    {
      if (oMPMapInfo == null)
      {
        return;
      }

      // Like CenterMap, but for a given point; it sets only the desired offset and does not
      // repaint.
      PointDouble	settle = new PointDouble();

      SettingsVectorMaps ssettingsformaps = new SettingsVectorMaps();
      ssettingsformaps.DeltaMouseX = 0;
      ssettingsformaps.DeltaMouseY = 0;
      ssettingsformaps.Zoom = meinzoom;

      bool rev = oMPMapInfo.GeoToScreen(latitude, longitude, settle, ssettingsformaps);
      vanillDmx = this.Width / 2 - (int)settle.Longitude;
      vanillDmy = this.Height / 2 - (int)settle.Latitude;
    }

    /// <summary>
    /// Есть ли точка на карте
    /// </summary>
    internal bool IsInsideMapBounds(double latitude, double longitude)
    {
      // Without a map no point is inside; the bounds test is strict, so points exactly on the edge
      // count as outside.
      if (oMPMapInfo == null)
      {
        return false;
      }
      if(oMPMapInfo.MinLng < longitude    &&
         longitude < oMPMapInfo.MaxLng    &&
         oMPMapInfo.MinLat < latitude     &&
         oMPMapInfo.MaxLat > latitude )
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Текущий способ проекции
    /// </summary>
    internal MapProjection GetProjection()
    {
      // The same static call reads and writes; false here asks for the current projection through
      // the ref argument, and SphericalProjection is only the value passed in.
      MapProjection method1 = MapProjection.SphericalProjection;
      bool method = BaseLoader.SetGetTypeProjections(ref method1, false);
      return method1;
    }

    /// <summary>
    /// Смена проекции
    /// </summary>
    internal bool SetProjection(MapProjection method)
    {
      // Passes true to set the projection; it neither redraws nor clears the cache.
      return BaseLoader.SetGetTypeProjections(ref method, true);
    }

    /// <summary>
    /// Прокладывает маршрут, возвращает 
    /// структуру для приложения
    /// </summary>
    internal LatLonDouble[] CalculateRoute(double latitude1, double longitude1, double latitude2, double longitude2)
    {
      LatLonDouble[] value1 = null;
      // Needs both a map and a finished graph; otherwise null is returned and the current route is
      // left unchanged.
      if (oMPMapInfo == null || graf == null)
      {
        return value1;
      }
      // The routing call takes longitude before latitude.
      PointDouble[] valuePD = oMPMapInfo.RoutingOnTheMapDrawPath(graf, longitude1, latitude1, longitude2, latitude2);
      // Any non-null path, even an empty one, replaces the end points and the route and repaints;
      // a null path only removes the route, and the old end points and the screen stay until the
      // next render.
      if (valuePD != null)
      {
        GHPointsBeginEnd.Clear();
        PointDouble point1 = new PointDouble();
        point1.Latitude = latitude1;
        point1.Longitude = longitude1;
        GHPointsBeginEnd.Add(point1);
        PointDouble point2 = new PointDouble();
        point2.Latitude = latitude2;
        point2.Longitude = longitude2;
        GHPointsBeginEnd.Add(point2);
        GroupTrackData[] arrGTD = new GroupTrackData[1];
        arrGTD[0] = new GroupTrackData();
        arrGTD[0].Checked = true;
        arrGTD[0].ArrayTrack = new TheTrackData[valuePD.Length];
        value1 = new LatLonDouble[valuePD.Length];
        int N_cnt;
        for (N_cnt = 0; N_cnt < valuePD.Length; N_cnt++)
        {
          value1[N_cnt] = new LatLonDouble();
          value1[N_cnt].Latitude = valuePD[N_cnt].Latitude;
          value1[N_cnt].Longitude = valuePD[N_cnt].Longitude;
          arrGTD[0].ArrayTrack[N_cnt] = new TheTrackData(valuePD[N_cnt].Latitude, valuePD[N_cnt].Longitude);
        }
        routeTracks = arrGTD;
        ResetCache();
        this.Invalidate();
      }
      else
      {
        routeTracks = null;
      }
      return value1;
    }

    /// <summary>
    /// Текущий маршрут
    /// </summary>
    internal LatLonDouble[] GetCurrentRoute()
    {
      LatLonDouble[] value1 = null;
      if (routeTracks != null)
      {
        // Only the first group is read; every assignment of routeTracks in this class stores a
        // one-element array or null.
        TheTrackData[] valuettd = routeTracks[0].ArrayTrack;
        value1 = new LatLonDouble[valuettd.Length];
        int N_cnt;
        for (N_cnt = 0; N_cnt < valuettd.Length; N_cnt++)
        {
          value1[N_cnt] = new LatLonDouble();
          value1[N_cnt].Latitude = valuettd[N_cnt].Lat;
          value1[N_cnt].Longitude = valuettd[N_cnt].Lng;
        }
      }
      return value1;
    }

    /// <summary>
    /// Прокладывает маршрут, возвращает 
    /// структуру для приложения, создаёт маршрут
    /// из сущностей
    /// </summary>
    internal LatLonDouble[] RouteThroughPoints(LatLonDouble[] curpoints)
    {
      LatLonDouble[] value1 = null;
      // A null point list, or a missing map or graph, returns null without touching the current
      // route.
      if (oMPMapInfo == null || curpoints == null || graf == null)
      {
        return value1;
      }
      List<PointDouble> listPD1 = new List<PointDouble>();
      int N_cnt2 = 1;
      int N_cnt1;
      // Legs run over consecutive pairs (0,1), (1,2) and so on. The loop stops at the first leg
      // with an end outside the map or with no path, and the legs found up to then are joined in
      // order. With three points and a failing second leg, only the first leg is kept.
      for (N_cnt1 = 0; N_cnt2 < curpoints.Length; N_cnt1++, N_cnt2++)
      {
        double latitude1 = curpoints[N_cnt1].Latitude;
        double longitude1 = curpoints[N_cnt1].Longitude;
        double latitude2 = curpoints[N_cnt2].Latitude;
        double longitude2 = curpoints[N_cnt2].Longitude;
        if( IsInsideMapBounds( latitude1 , longitude1 ) == false ||
            IsInsideMapBounds( latitude2 , longitude2 ) == false )
        {
          break;
        }
        PointDouble[] arrayPD = oMPMapInfo.RoutingOnTheMapDrawPath(graf, longitude1, latitude1, longitude2, latitude2);
        if (arrayPD == null)
        {
          break;
        }
        listPD1.AddRange(arrayPD);
      }
      // All input points become markers, even those past a failed leg; the first gets the start
      // image and the rest the stop image. Fewer than two points means no legs, so the result is
      // null and the route is cleared.
      if (listPD1.Count > 0)
      {
        GHPointsBeginEnd.Clear();
        int N_cnt;
        for (N_cnt = 0; N_cnt < curpoints.Length; N_cnt++)
        {
          PointDouble pointPD = new PointDouble();
          pointPD.Latitude = curpoints[N_cnt].Latitude;
          pointPD.Longitude = curpoints[N_cnt].Longitude;
          GHPointsBeginEnd.Add(pointPD);
        }
        GroupTrackData[] arrGTD = new GroupTrackData[1];
        arrGTD[0] = new GroupTrackData();
        arrGTD[0].Checked = true;
        arrGTD[0].ArrayTrack = new TheTrackData[listPD1.Count];
        value1 = new LatLonDouble[listPD1.Count];
        for (N_cnt = 0; N_cnt < listPD1.Count; N_cnt++)
        {
          value1[N_cnt] = new LatLonDouble();
          value1[N_cnt].Latitude = listPD1[N_cnt].Latitude;
          value1[N_cnt].Longitude = listPD1[N_cnt].Longitude;
          arrGTD[0].ArrayTrack[N_cnt] = new TheTrackData(listPD1[N_cnt].Latitude, listPD1[N_cnt].Longitude);
        }
        routeTracks = arrGTD;
        ResetCache();
        this.Invalidate();
      }
      else
      {
        routeTracks = null;
      }
      return value1;
    }

    /// <summary>
    /// Убирает информацию с экрана
    /// </summary>
    internal void HideHintIfShown()
    {
      // Closes the hint only when one exists.
      if (toolTipController1 != null)
      {
        CloseTooltip();
      }
    }

    /// <summary>
    /// Запускает построение графа маршрутов
    /// </summary>
    internal void BeginRouteCalculation()
    {
      if (oMPMapInfo == null)
      {
        return;
      }
      // The button stays disabled until the worker ends and EnableRouteButton runs on the UI
      // thread; any route and end points are dropped because they belong to the old graph.
      barDelRoute.Enabled = false;
      routeTracks = null;
      GHPointsBeginEnd.Clear();
      graf = null;

      // A build still running is cancelled, and the UI thread waits for it so that two workers
      // never write graf at once.
      if (buildgraf == true)
      {
        generateeventnull.Set();
        while (buildgraf == true)
        {
          Thread.Sleep(1);
        }
      }
      // The flag is set before the thread starts, so UpdateRouteCaption already sees a build in
      // progress; a fresh event keeps the earlier cancel from stopping the new build.
      buildgraf = true;
      generateeventnull = new System.Threading.ManualResetEvent(false);
      System.Threading.Thread thrd = new System.Threading.Thread(new System.Threading.ThreadStart(thread_routingonthemapgetgraf));
      thrd.Start();
    }

    /// <summary>
    /// Сбрасывает сохранённое изображение
    /// </summary>
    internal void ResetCache()
    {
      // The next StartDrawing renders again even if the view has not changed.
      imagevalid = false;
    }

    /// <summary>
    /// Построен ли граф маршрутов
    /// </summary>
    internal bool HasMapGraph()
    {
      // True once a stored graph was loaded or the worker finished a build; false while a build is
      // running.
      return graf != null;
    }
    #endregion //МЕТОДЫ

    #region ЛОКАЛЬНЫЕ МЕТОДЫ

    /// <summary>
    /// Запускает построение карты в отдельном потоке
    /// или выводит сохранённое изображение
    /// </summary>
    private bool StartDrawing()
    {
      bool result = false;
      // Without a map the client area is just filled with the background colour.
      if (oMPMapInfo == null)
      {
        this.CreateGraphics().Clear(backgroundColor);
        return result;
      }
      bool forced = false;
      // A forced redraw is used once; the flag is cleared whether or not this call renders.
      if (forceredraw == true)
      {
        forced = true;
        forceredraw = false;
      }
      // The UI thread waits for any running render. If that render started more than 100 ms ago it
      // is cancelled through its event, so a new view does not wait for an outdated one to finish.
      while (drawmap == true)
      {
        if (shutdownevent != null && shutdownevent.WaitOne(0) == false)
        {
          TimeSpan span = System.DateTime.Now.Subtract(lastDraw);
          if (span.TotalMilliseconds > 100)
          {
            shutdownevent.Set();
          }
        }
        Thread.Sleep(1);
      }
      drawwidth = this.Width;
      drawheight = this.Height;
      // The cached image is reused when the offsets, zoom, detail level, compass angle and 3D mode
      // are unchanged and the control has not grown; after shrinking, the larger bitmap is drawn
      // at (0,0) and clipped.
      if (imagevalid == true &&
          lastImage != null &&
          Dmx == oldDmx &&
          Dmy == oldDmy &&
          woldwidth >= drawwidth &&
          woldheight >= drawheight &&
          meinzoompm == meinzoom &&
          levelOfDetailpz == levelOfDetail &&
          oldcentermapangle == centermapangle &&
          vanenabledisable3d == enabledisable3d)
      {
        this.CreateGraphics().DrawImage(lastImage, 0, 0);
        return result;
      }
      // The image is marked valid up front; if the render is cancelled, threadBody sets lastImage
      // to null, which forces a render next time.
      imagevalid = true;
      // Each render gets a fresh event, so cancelling an old render cannot cancel the next one.
      shutdownevent = new System.Threading.ManualResetEvent(false);
      drawmap = true;

      SettingsVectorMaps ssettingsformaps = new SettingsVectorMaps();
      ssettingsformaps.DeltaMouseX = Dmx;
      ssettingsformaps.DeltaMouseY = Dmy;
      ssettingsformaps.typeMode3D = enabledisable3d;
      ssettingsformaps.MeterPerCentimeter = inmertrpersm;
      ssettingsformaps.Zoom = meinzoom;
      ssettingsformaps.levelOfDetail = levelOfDetail;
      ssettingsformaps.abortDrawEvent = shutdownevent;
      ssettingsformaps.SetSettingsSelect(settingsselect);

      System.Threading.Thread thrd = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(threadBody));
      // The worker gets a snapshot of the settings and the size; the fields below record the same
      // values as the cache key for the render just started.
      thrd.Start(new RenderRequest(ssettingsformaps, forced, drawwidth, drawheight));
      lastDraw = System.DateTime.Now;
      oldDmx = Dmx;
      oldDmy = Dmy;
      meinzoompm = meinzoom;
      woldwidth = drawwidth;
      woldheight = drawheight;
      levelOfDetailpz = levelOfDetail;
      oldcentermapangle = centermapangle;
      vanenabledisable3d = enabledisable3d;
      return result;
    }

    /// <summary>
    /// Изменяет масштаб относительно точки экрана
    /// </summary>
    private void ZoomBy(double zoom, double x, double y)
    {
      if (oMPMapInfo == null)
      {
        return;
      }
      double oldzoom = meinzoom;
      // Each step multiplies the scale by 1.1 to the power of zoom: +1 gives ×1.1, −1 gives ÷1.1.
      // The lower limit 5e-05 stops zooming out; there is no upper limit.
      meinzoom *= Math.Pow(1.0 + zoompercent / 100.0, zoom);
      if (meinzoom < 5e-05)
      {
        meinzoom = 5e-05;
      }
      double newzoom = meinzoom;
      double newx = vanillDmx;
      double newy = vanillDmy;
      // The offset is scaled about the anchor so that the map point at (x,y) stays put: with x
      // 300, old offset 100 and a zoom ratio of 1.1, new = 300 − 1.1 × 200 = 80.
      newx = x - newzoom / oldzoom * (x - newx);
      newy = y - newzoom / oldzoom * (y - newy);
      // Rounds half away from zero, so −80.5 becomes −81 and 80.5 becomes 81.
      vanillDmx = (int)(newx > 0 ? newx + 0.5 : newx - 0.5);
      vanillDmy = (int)(newy > 0 ? newy + 0.5 : newy - 0.5);
      // The clamped offset is updated at once; in automatic detail mode the metres-per-unit factor
      // follows the new zoom.
      ClampOffset(vanillDmx, vanillDmy, ref Dmx, ref Dmy);
      if (levelOfDetail < 0)
      {
        ReversKoefficients();
      }
      this.Invalidate();
    }

    private void CloseTooltip()
    {
      // Showing empty hint arguments hides the current hint. The controller is then dropped, and
      // the flags and timer reset, so the paint and mouse handlers skip hint handling until the
      // next double-click.
      toolTipController1.ShowHint(emptyHintArgs);
      toolTipController1 = null;
      erasureTooltip = true;
      showtooltip = true;
      timer1.Enabled = false;
    }

    /// <summary>
    /// Обновляет коэффициенты
    /// пересчета расстояния
    /// в метрах на сантиметр карты
    /// </summary>
    private void ReversKoefficients()
    {
      SettingsVectorMaps ssettingsformaps = new SettingsVectorMaps();
      ssettingsformaps.DeltaMouseX = 0;
      ssettingsformaps.DeltaMouseY = 0;
      ssettingsformaps.Zoom = meinzoom;
      ssettingsformaps.abortDrawEvent = null;

      // Expects a loaded map. At the middle latitude, the east edge projected with a zero offset
      // gives the map's pixel width in astartp.Longitude.
      double akt_latitude = (oMPMapInfo.MaxLat + oMPMapInfo.MinLat) / 2.0;

      PointDouble astartp = new PointDouble();

      oMPMapInfo.GeoToScreen(akt_latitude, oMPMapInfo.MaxLng, astartp, ssettingsformaps);

      // разница между концом и началом карты
      double temp_rationarc = CalculateDistance(akt_latitude, oMPMapInfo.MinLng,
                                                akt_latitude, oMPMapInfo.MaxLng);

      // The great-circle distance across the map is divided by the pixel width scaled by
      // calculatedinmetr: 20000 m across 768 px gives 768 × 0.0260417 ≈ 20, so inmertrpersm ≈
      // 1000.
      inmertrpersm = temp_rationarc / (calculatedinmetr * astartp.Longitude);
    }

    /// <summary>
    /// Построение карты в отдельном потоке
    /// </summary>
    private void threadBody(object obj)
    {
      RenderRequest param = obj as RenderRequest;
      PointDouble[] points = null;
      // The end points are copied once at the start, so route clicks during the render do not
      // change what this render draws.
      if (GHPointsBeginEnd.Count > 0)
      {
        points = GHPointsBeginEnd.ToArray();
      }
      // The bitmap is reused while the size is unchanged, so lastImage and MyImage may be the same
      // object.
      if (MyImage.Width != param.width_graph || MyImage.Height != param.height_graph)
      {
        MyImage = new System.Drawing.Bitmap(param.width_graph, param.height_graph);
      }
      Graphics graph = Graphics.FromImage(MyImage);
      graph.Clear(backgroundColor);
      SettingsVectorMaps ssettingsmap = param.ssettingsformaps;
      // The map is drawn first and the overlays on top of it in order: red reference tracks (4
      // px), green route (6 px), checkpoint zones, route markers, compass and captions.
      oMPMapInfo.SetParameters(ssettingsmap);
      oMPMapInfo.DrawMap(MyImage, 0, 0, ssettingsmap);

      graph.SmoothingMode = SmoothingMode.AntiAlias;
      graph.PixelOffsetMode = PixelOffsetMode.HighQuality;
      DrawingSenesAllCheckpoints(graph, ssettingsmap, referenceTracks, Color.Red, 4, param.width_graph, param.height_graph);
      DrawingSenesAllCheckpoints(graph, ssettingsmap, routeTracks, Color.LawnGreen, 6, param.width_graph, param.height_graph);
      DrawingCheckpoints(graph, ssettingsmap, param.width_graph, param.height_graph);
      DrawingPoint(graph, ssettingsmap, points);
      // The compass appears only on renders started after ForceRedraw, and is skipped once the
      // render has been cancelled.
      if (param.flagTraffic == true)
      {
        if (this.shutdownevent == null || this.shutdownevent.WaitOne(0) == false)
        {
          DarryngCompass(graph, centermapangle, param.width_graph / 2.0, param.height_graph / 2.0, 1);
        }
      }
      DarryngScale(graph, ssettingsmap, levelOfDetail, param.width_graph, param.height_graph);
      try
      {
        // The bitmap is drawn on screen directly from the worker through CreateGraphics. A
        // cancelled render, or one whose drawing threw (for instance after the control's handle
        // was destroyed), is not cached.
        this.CreateGraphics().DrawImage(MyImage, 0, 0);
        if (this.shutdownevent != null && this.shutdownevent.WaitOne(0))
        {
          lastImage = null;
        }
        else
        {
          lastImage = MyImage;
        }

      }
      catch
      {
        lastImage = null;
      }

      // Clearing the busy flag has to come last: StartDrawing and CancelOperations spin on it, and
      // MyImage must no longer be in use when the next render starts.
      drawmap = false;
    }

    private void DarryngScale(Graphics grapMap, SettingsVectorMaps settingsmap, int glosstdetail, int width_graph, int height_graph)
    {
      // уровень детализации
      string resultsdl = string.Format("Детализация {0}-й уровень", settingsmap.levelOfDetail);
      // The level shown comes from the settings of this render; " (авто)" is added when the
      // control itself is in automatic mode (−1).
      if (glosstdetail < 0)
      {
        resultsdl = resultsdl + " (авто)";
      }
      Font font = new System.Drawing.Font("Tahoma", 8.0f, System.Drawing.FontStyle.Bold);
      grapMap.DrawString(resultsdl, font, Brushes.Black, 5, 5);
      resultsdl = string.Format("© -ЗАО «OBVOFEN»- Моя Первая Карта © Для актуальной информации обратитесь");
      // The lower caption is measured so its bottom-right corner sits 5 px from the bitmap corner.
      SizeF size2 = grapMap.MeasureString(resultsdl, font);
      grapMap.DrawString(resultsdl, font, Brushes.Black, width_graph - 5 - size2.Width, height_graph - 5 - size2.Height);
    }

    private void DrawingCheckpoints(Graphics grapMap, SettingsVectorMaps settingsmap, int width_graph, int height_graph)
    {
      // For each checked group, all outer shapes go into one path and one region, inner shapes are
      // cut out as holes, the region gets a diagonal hatch in the group colour, and the group name
      // is printed at the centre of each outer shape that was drawn.
      if (checkPoints != null && checkPoints.Length > 0)
      {
        Font font = new Font("Tahoma", 10.0f, System.Drawing.FontStyle.Regular);
        System.Drawing.Brush brush1 = System.Drawing.Brushes.Black;
        System.Drawing.Brush brush2 = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(207, 253, 240, 191));
        for (int n_cnt = 0; n_cnt < checkPoints.Length; n_cnt++)
        {
          // Cancellation is checked every 10 groups, and every 10 shapes in each loop below, so an
          // abandoned render stops quickly.
          if (n_cnt % 10 == 0)
          {
            if (this.shutdownevent != null && this.shutdownevent.WaitOne(0))
            {
              return;
            }
          }
          if (checkPoints[n_cnt].Checked == true)
          {
            GroupCheckPoint gettergcp = checkPoints[n_cnt];
            string nameres = gettergcp.NameCheckPoint;
            GraphicsPath graphicsphzone = new GraphicsPath();
            // The label size is measured once per group and passed down so MapLatLngPointDouble
            // can return a centred label position.
            SizeF stringsizeres = grapMap.MeasureString(nameres, font);
            PointF[] ptf = new PointF[gettergcp.ExternalPoint.Length];
            for (int N_cnt = 0; N_cnt < gettergcp.ExternalPoint.Length; N_cnt++)
            {
              if (N_cnt % 10 == 0)
              {
                if (this.shutdownevent != null && this.shutdownevent.WaitOne(0))
                {
                  return;
                }
              }
              ptf[N_cnt] = MapLatLngPointDouble( gettergcp.ExternalPoint[N_cnt], 
                                                 graphicsphzone, 
                                                 grapMap,
                                                 settingsmap, 
                                                 stringsizeres,
                                                 width_graph,
                                                 height_graph);
            }
            // The region is built from every visible outer shape of the group.
            Region useregion = new Region(graphicsphzone);
            if (gettergcp.InternalPoint != null)
            {
              GraphicsPath graphicsphzonepm = new GraphicsPath();
              for (int N_cnt = 0; N_cnt < gettergcp.InternalPoint.Length; N_cnt++)
              {
                if (N_cnt % 10 == 0)
                {
                  if (this.shutdownevent != null && this.shutdownevent.WaitOne(0))
                  {
                    return;
                  }
                }
                // Inner shapes get an empty size, so no label position is computed for them; they
                // only add outlines and the hole path.
                PointF tp = MapLatLngPointDouble(gettergcp.InternalPoint[N_cnt], 
                                                 graphicsphzonepm, 
                                                 grapMap,
                                                 settingsmap, 
                                                 new System.Drawing.SizeF(), 
                                                 width_graph, 
                                                 height_graph);
              }
              Region useregionpm = new Region(graphicsphzonepm);
              // Excluding the inner region leaves the holes unhatched.
              useregion.Exclude(useregionpm);
            }
            // определим стиль заполнения
            // кисть

            System.Drawing.Brush brush3 = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.DiagonalCross,
                                                                                  gettergcp.color,
                                                                                  System.Drawing.Color.Transparent);
            // The hatch's background colour is transparent, so the map shows through between the
            // hatch lines.
            grapMap.FillRegion(brush3, useregion);

            for (int N_cnt = 0; N_cnt < ptf.Length; N_cnt++)
            {
              if (N_cnt % 10 == 0)
              {
                if (this.shutdownevent != null && this.shutdownevent.WaitOne(0))
                {
                  return;
                }
              }
              // An empty point means the shape was off-screen or too small, so no label is placed
              // for it.
              if (ptf[N_cnt] != System.Drawing.PointF.Empty)
              {
                // A light translucent box behind the text keeps the name readable over the hatch.
                grapMap.FillRectangle(brush2, ptf[N_cnt].X, ptf[N_cnt].Y, stringsizeres.Width, stringsizeres.Height);
                grapMap.DrawString(nameres, font, brush1, ptf[N_cnt]);
              }

            }
          }
        }
      }
    }

    private void DrawingSenesAllCheckpoints(Graphics grapMap, SettingsVectorMaps settingsmap, GroupTrackData[] trackdate, Color colorpenmy, int widthpen, int width_graph, int height_graph)
    {
      if (trackdate != null && trackdate.Length > 0)
      {
        // Each checked group is projected to integer screen points, reusing one PointDouble. If
        // cancellation breaks the loop, the drawing step sees the same set event at its first
        // point and draws nothing.
        for (int n_cnt = 0; n_cnt < trackdate.Length; n_cnt++)
        {
          if (trackdate[n_cnt].Checked == true)
          {
            TheTrackData[] arrTTD = trackdate[n_cnt].ArrayTrack;
            if (arrTTD != null)
            {
              Point[] points = new Point[arrTTD.Length];
              PointDouble valuePD = new PointDouble();
              for (int N_cnt = 0; N_cnt < arrTTD.Length; N_cnt++)
              {
                if (N_cnt % 50 == 0)
                {
                  if (this.shutdownevent != null && this.shutdownevent.WaitOne(0))
                  {
                    break;
                  }
                }
                bool rem = oMPMapInfo.GeoToScreen(arrTTD[N_cnt].Lat, arrTTD[N_cnt].Lng, valuePD, settingsmap);
                points[N_cnt] = new System.Drawing.Point((int)valuePD.Longitude, (int)valuePD.Latitude);
              }
              PredigrendForOneCheckpoint(grapMap, points, colorpenmy, widthpen, width_graph, height_graph);
            }
          }
        }
      }
    }

    /// <summary>
    /// Each polyline is drawn twice: first a black pen of the full width, then the group colour 2
    /// px narrower on top, which leaves a 1 px dark border. Segments with both ends beyond the same
    /// screen edge are skipped, and everything else is left for GDI+ to clip.
    /// </summary>
    private bool PredigrendForOneCheckpoint(Graphics grapMap, Point[] inPoints, Color colorpen, int widthpen, int width_graph, int height_graph)
    {
      byte outcode0 = 0;
      byte outcode1 = 0;
      int toXF = 0;
      int toYF = 0;

      System.Drawing.Pen penmy = new Pen(System.Drawing.Color.Black, widthpen);
      penmy.EndCap = System.Drawing.Drawing2D.LineCap.Round;
      penmy.StartCap = System.Drawing.Drawing2D.LineCap.Round;

      // Outline pass; cancellation is checked every 100 points and returns false.
      for (int n_cnt = 0; n_cnt < inPoints.Length; n_cnt++)
      {
        if (n_cnt % 100 == 0)
        {
          if (this.shutdownevent != null && this.shutdownevent.WaitOne(0))
          {
            return false;
          }
        }
        if (n_cnt > 0)
        {
          // Outcode bits: 1 left, 2 top, 4 right, 8 bottom. A common bit with the previous point
          // means the whole segment lies outside one edge, e.g. x −50 then x −10 both have bit 1
          // and are skipped, while x −50 then x 100 is drawn.
          outcode0 = 0;
          if (inPoints[n_cnt].X < 0)
          {
            outcode0 |= (1);
          }
          else if (((int)inPoints[n_cnt].X) >= width_graph)
          {
            outcode0 |= (4);
          }
          if (inPoints[n_cnt].Y < 0)
          {
            outcode0 |= (2);
          }
          else if (((int)inPoints[n_cnt].Y) >= height_graph)
          {
            outcode0 |= (8);
          }

          // A skipped segment still moves the pen position, so the next segment starts from the
          // right point.
          if ((outcode1 & outcode0) != 0)
          {
            toXF = inPoints[n_cnt].X;
            toYF = inPoints[n_cnt].Y;
          }
          else
          {
            grapMap.DrawLine(penmy, toXF, toYF, inPoints[n_cnt].X, inPoints[n_cnt].Y);
            toXF = inPoints[n_cnt].X;
            toYF = inPoints[n_cnt].Y;
          }
          outcode1 = outcode0;
        }
        else
        {
          // The first point only sets the start position and its outcode; nothing is drawn for it.
          outcode1 = 0;
          if (inPoints[n_cnt].X < 0)
          {
            outcode1 |= (1);
          }
          else if (((int)inPoints[n_cnt].X) >= width_graph)
          {
            outcode1 |= (4);
          }
          if (inPoints[n_cnt].Y < 0)
          {
            outcode1 |= (2);
          }
          else if (((int)inPoints[n_cnt].Y) >= height_graph)
          {
            outcode1 |= (8);
          }
          toXF = inPoints[n_cnt].X;
          toYF = inPoints[n_cnt].Y;
        }
      }

      // With the route's 6 px, the coloured pass is 4 px wide over the 6 px black one.
      penmy.Width = penmy.Width - 2.0f;
      penmy.Color = colorpen;

      // Colour pass, with the same skip logic as the outline pass.
      for (int n_cnt = 0; n_cnt < inPoints.Length; n_cnt++)
      {
        if (n_cnt % 100 == 0)
        {
          if (this.shutdownevent != null && this.shutdownevent.WaitOne(0))
          {
            return false;
          }
        }
        if (n_cnt > 0)
        {
          outcode0 = 0;
          if (inPoints[n_cnt].X < 0)
          {
            outcode0 |= (1);
          }
          else if (((int)inPoints[n_cnt].X) >= width_graph)
          {
            outcode0 |= (4);
          }
          if (inPoints[n_cnt].Y < 0)
          {
            outcode0 |= (2);
          }
          else if (((int)inPoints[n_cnt].Y) >= height_graph)
          {
            outcode0 |= (8);
          }

          if ((outcode1 & outcode0) != 0)
          {
            toXF = inPoints[n_cnt].X;
            toYF = inPoints[n_cnt].Y;
          }
          else
          {
            grapMap.DrawLine(penmy, toXF, toYF, inPoints[n_cnt].X, inPoints[n_cnt].Y);
            toXF = inPoints[n_cnt].X;
            toYF = inPoints[n_cnt].Y;
          }
          outcode1 = outcode0;
        }
        else
        {
          outcode1 = 0;
          if (inPoints[n_cnt].X < 0)
          {
            outcode1 |= (1);
          }
          else if (((int)inPoints[n_cnt].X) >= width_graph)
          {
            outcode1 |= (4);
          }
          if (inPoints[n_cnt].Y < 0)
          {
            outcode1 |= (2);
          }
          else if (((int)inPoints[n_cnt].Y) >= height_graph)
          {
            outcode1 |= (8);
          }
          toXF = inPoints[n_cnt].X;
          toYF = inPoints[n_cnt].Y;
        }
      }
      return true;
    }

    private void DarryngCompass(Graphics grapMap, double angle_degrees, double wkoord, double hkoord, float KoefficientSkale)
    {
      PointF[] pf = new PointF[4];
      // The factor is 1.0 at angle 0 or 360 and 0.5 at 180; it sets how red the two halves of the
      // arrow are.
      double scoile = Math.Abs((angle_degrees - 180.0) / 360.0) + 0.5; // Поправка
      // перевод в радианы
      angle_degrees = angle_degrees * (Math.PI / 180.0);
      // The names are swapped: Cos_angle holds the sine and Sin_angle the cosine. With these,
      // GenerateNPoint points the tip straight up at angle 0: (X0 + 15 × 0, Y0 − 15 × 1) = (X0, Y0
      // − 15).
      float Cos_angle = (float)Math.Sin(angle_degrees);
      float Sin_angle = (float)Math.Cos(angle_degrees);

      float X0 = (float)wkoord;
      float Y0 = (float)hkoord;
      // Base arrow: 15 px from the centre to the tip, tail corners 14 px to each side, notch 6 px
      // short of the tail line, all scaled by the factor.
      float CapLength = 15 * KoefficientSkale;
      float TailLength = 14 * KoefficientSkale;
      float Width = 6 * KoefficientSkale;
      // A black arrow, then a white one shrunk by 1.2, then an inner one shrunk again, give two
      // visible outlines around the coloured core.
      GenerateNPoint(pf, X0, Y0, CapLength, TailLength, Width, Cos_angle, Sin_angle);
      System.Drawing.SolidBrush solidbrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
      grapMap.FillPolygon(solidbrush, pf);

      CapLength = CapLength / 1.2f;
      TailLength = TailLength / 1.2f;
      Width = Width / 1.2f;
      GenerateNPoint(pf, X0, Y0, CapLength, TailLength, Width, Cos_angle, Sin_angle);
      solidbrush.Color = System.Drawing.Color.White;
      grapMap.FillPolygon(solidbrush, pf);

      CapLength = CapLength / 1.2f;
      TailLength = TailLength / 1.2f;
      Width = Width / 1.2f;
      GenerateNPoint(pf, X0, Y0, CapLength, TailLength, Width, Cos_angle, Sin_angle);
      System.Drawing.PointF[] pft = new PointF[3];
      // Rotation 2 takes points 2, 3 and 0, the half on one side of the tip-to-notch axis; its red
      // level is factor × 255, capped at 255.
      GenerateCapedN(pf, 2, pft);
      int vals = (int)(scoile * 255);
      solidbrush.Color = System.Drawing.Color.FromArgb(vals > 255 ? 255 : vals, 0, 0);
      grapMap.FillPolygon(solidbrush, pft);

      // Rotation 0 takes points 0, 1 and 2, the other half, with red 255 × (1.5 − factor); at
      // angle 0 the halves are 255 and 127, and at 180 they are 127 and 255.
      GenerateCapedN(pf, 0, pft);
      vals = (int)(255.0 * (1.5 - scoile));
      solidbrush.Color = System.Drawing.Color.FromArgb(vals > 255 ? 255 : vals, 0, 0);
      grapMap.FillPolygon(solidbrush, pft);
    }
    // задает многоугольник
    private void GenerateCapedN(System.Drawing.PointF[] inMasPointF, int rot, System.Drawing.PointF[] outMasPointF)
    {
      // Copies three consecutive corners from the four-point arrow, starting at rot and wrapping
      // modulo 4, so rot 2 gives corners 2, 3 and 0.
      int N_cnt = 0;
      for (int N_cnt1 = rot; N_cnt < outMasPointF.Length; N_cnt++, N_cnt1++)
      {
        outMasPointF[N_cnt].X = inMasPointF[N_cnt1 % 4].X;
        outMasPointF[N_cnt].Y = inMasPointF[N_cnt1 % 4].Y;
      }
    }

    private void GenerateNPoint(System.Drawing.PointF[] outMasPointF, float X0, float Y0, float CapLength, float TailLength, float Width, float Cos_angle, float Sin_angle)
    {
      // Corner 0 is the tip, corners 1 and 3 are the tail corners, and corner 2 is the notch
      // between them; at angle 0 with the base sizes: tip (X0, Y0−15), tails (X0±14, Y0+15), notch
      // (X0, Y0+9).
      outMasPointF[0].X = (X0 + CapLength * Cos_angle);
      outMasPointF[0].Y = (Y0 - CapLength * Sin_angle);

      outMasPointF[1].X = (X0 + TailLength * Sin_angle - CapLength * Cos_angle);
      outMasPointF[1].Y = (Y0 + TailLength * Cos_angle + CapLength * Sin_angle);

      outMasPointF[2].X = (X0 - (CapLength - Width) * Cos_angle);
      outMasPointF[2].Y = (Y0 + (CapLength - Width) * Sin_angle);

      outMasPointF[3].X = (X0 - TailLength * Sin_angle - CapLength * Cos_angle);
      outMasPointF[3].Y = (Y0 - TailLength * Cos_angle + CapLength * Sin_angle);

    }

    private void DrawingPoint(Graphics grapMap, SettingsVectorMaps settingsmap, PointDouble[] mrpnts)
    {
      // Draws nothing after cancellation; otherwise each point gets an 18 px white disc centred on
      // it.
      if (mrpnts != null)
      {
        if (shutdownevent != null)
        {
          if (shutdownevent.WaitOne(0) == true)
          {
            return;
          }
        }
        System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
        PointDouble valuePD = new PointDouble();
        System.Drawing.Bitmap resx = null, resy = null;
        for (int N_cnt = 0; N_cnt < mrpnts.Length; N_cnt++)
        {
          // The first point gets the start image and every later point the stop image, each
          // centred on its disc.
          bool rem = oMPMapInfo.GeoToScreen(mrpnts[N_cnt], valuePD, settingsmap);
          grapMap.FillEllipse(brush, (int)(valuePD.Longitude - 9), (int)(valuePD.Latitude - 9), 18, 18);

          if (N_cnt == 0)
          {
            // Locking on the shared marker bitmap serialises its use across render threads.
            lock (resx = MarkerImages.point_start)
            {
              grapMap.DrawImage(MarkerImages.point_start,
                                (int)(valuePD.Longitude - MarkerImages.point_start.Width / 2),
                                (int)(valuePD.Latitude - MarkerImages.point_start.Height / 2));
            }
          }
          else
          {
            lock (resy = MarkerImages.point_stop)
            {
              grapMap.DrawImage(MarkerImages.point_stop,
                                (int)(valuePD.Longitude - MarkerImages.point_stop.Width / 2),
                                (int)(valuePD.Latitude - MarkerImages.point_stop.Height / 2));
            }
          }
        }
      }
    }

    /// <summary>
    /// Эта функция преобразует широте и долготу
    /// в расположение экрана и высчитывает экран
    /// для последующей закраски
    /// </summary>
    /// <param name="grapMap">Графика для показания на экран</param>
    /// <param name="settingsmap">Настройки преобразований координат</param>
    /// <param name="latlondouble">Точка заселения</param>
    /// <param name="stringsizeres">Размер строки для печати</param>
    /// <returns>Выбирает место для вывода данных на экран</returns>
    private PointF MapLatLngPointDouble(Shared.CheckPoint latlondouble, System.Drawing.Drawing2D.GraphicsPath graf, 
                                        System.Drawing.Graphics grapMap, SettingsVectorMaps settingsmap, System.Drawing.SizeF stringsizeres,
                                        int width_graph, int height_graph)
    {
      System.Drawing.Pen penmy = new Pen(System.Drawing.Color.Black, 1);
      int minxres = 0, minyres = 0, maxxres = 0, maxyres = 0;
      System.Drawing.PointF strsize = PointF.Empty;
      // A positive radius means a circle around the first point; otherwise the points form a
      // polygon. Either shape is added to the given path and outlined, and the return value is the
      // label position, or PointF.Empty when no label applies.
      if (latlondouble.RadiusMtr > 0.0)
      {
        // проекции на экран
        PointDouble valuePD1 = new PointDouble();
        PointDouble valuePD0 = new PointDouble();
        // A second point RadiusMtr away from the centre is projected; the vertical pixel distance
        // between the two projections is used as the screen radius.
        PointDouble valuePD2 = GreatCircle.PointAtDistance(latlondouble.MassLatLon[0], latlondouble.RadiusMtr, 0);
        oMPMapInfo.GeoToScreen(latlondouble.MassLatLon[0].Latitude, latlondouble.MassLatLon[0].Longitude, valuePD1, settingsmap);
        oMPMapInfo.GeoToScreen(valuePD2, valuePD0, settingsmap);
        // окружность, то имеет одну точку
        float csizeres = (float)Math.Abs(valuePD0.Latitude - valuePD1.Latitude);
        float leftxres = (float)valuePD1.Longitude - csizeres;
        float topyres = (float)valuePD1.Latitude - csizeres;
        minxres = (int)leftxres;
        minyres = (int)topyres;
        maxxres = (int)((float)valuePD1.Longitude + csizeres);
        maxyres = (int)((float)valuePD1.Latitude + csizeres);
        // происходит вывод на экран
        if (maxyres > 0 &&            // верх экрана
            maxxres > 0 &&            // левая часть экрана
            minxres < width_graph &&  // правая часть экрана
            minyres < height_graph && // нижняя часть экрана
            (maxxres - minxres > 10 ||  // слишком мелко не рисуем
             maxyres - minyres > 10))
        {
          // The radius becomes the diameter for the bounding box of the ellipse.
          csizeres = csizeres * 2.0f;
          graf.AddEllipse(leftxres, topyres, csizeres, csizeres);
          // отображаем кружочек
          grapMap.DrawEllipse(penmy, leftxres, topyres, csizeres, csizeres);
          // расчет размера надписи, для вывода
          if (stringsizeres != System.Drawing.SizeF.Empty)
          {
            // центр окружности
            strsize = new System.Drawing.PointF((float)valuePD1.Longitude - stringsizeres.Width / 2,
                                                (float)valuePD1.Latitude - stringsizeres.Height / 2);
          }
        }
      }
      else
      {
        PointDouble valuePD = new PointDouble();
        Point[] Points = new Point[latlondouble.MassLatLon.Length];
        // Every vertex is projected and the bounding box grows as it goes; a cancellation check
        // every 10 vertices returns an empty point.
        for( int n_cnt = 0; n_cnt<latlondouble.MassLatLon.Length; n_cnt++ )
        {
          if( n_cnt % 10 == 0 )
          {
            if (this.shutdownevent != null && this.shutdownevent.WaitOne(0))
            {
              return strsize;
            }
          }
          oMPMapInfo.GeoToScreen(latlondouble.MassLatLon[n_cnt].Latitude, latlondouble.MassLatLon[n_cnt].Longitude, valuePD, settingsmap);
          int xres = (int)valuePD.Longitude;
          int yres = (int)valuePD.Latitude;
          if (n_cnt == 0)
          {
            minxres = maxxres = xres;
            minyres = maxyres = yres;
          }
          else
          {
            if (xres < minxres)
            {
              minxres = xres;
            }
            if (xres > maxxres)
            {
              maxxres = xres;
            }
            if (yres < minyres)
            {
              minyres = yres;
            }
            if (yres > maxyres)
            {
              maxyres = yres;
            }
          }
          Points[n_cnt] = new System.Drawing.Point() { X = xres, Y = yres };
        }
        // происходит вывод на экран
        if (maxyres > 0 &&            // верх экрана
            maxxres > 0 &&            // левая часть экрана
            minxres < width_graph &&  // правая часть экрана
            minyres < height_graph && // нижняя часть экрана
            (maxxres - minxres > 10 ||  // слишком мелко не рисуем
             maxyres - minyres > 10))
        {
          // опять же происходит закраска 
          // провыйгравшей области график и карта
          graf.AddPolygon(Points);
          // отображаем многоугольник
          grapMap.DrawPolygon(penmy, Points);

          // Вычислим координаты центра полигона
          if (stringsizeres != System.Drawing.SizeF.Empty)
          {
            // центральная точка
            strsize = new System.Drawing.PointF((maxxres + minxres) / 2 - stringsizeres.Width / 2, 
                                                (maxyres + minyres) / 2 - stringsizeres.Height / 2);
          }
        }
      }
      return strsize;
    }

    /// <summary>
    /// Обновляет меню уровней детализации
    /// </summary>
    private void RepositoryDetailMenu()
    {
      if (oMPMapInfo == null)
      {
        return;
      }
      int N_cnt;
      // Only the map's own zoom range is enabled, and each level is used as an index into
      // arrDetail, so the range has to lie within 0..9. The automatic item was never disabled, so
      // it stays available.
      for (N_cnt = oMPMapInfo.MinMpZoom; N_cnt <= oMPMapInfo.MaxMpZoom; N_cnt++)
      {
        arrDetail[N_cnt].Enabled = true;
        arrDetail[N_cnt].Checked = false;
      }
      // A fixed level checks its own item; −1 checks the automatic item, which is the last one.
      if (levelOfDetail > -1)
      {
        arrDetail[levelOfDetail].Checked = true;
      }
      else
      {
        arrDetail[arrDetail.Length - 1].Checked = true;
      }
    }

    /// <summary>
    /// Обновляет меню режимов 3D
    /// </summary>
    private void RepositoryMap()
    {
      int N_cnt;
      for (N_cnt = 0; N_cnt < arr3D.Length; N_cnt++)
      {
        arr3D[N_cnt].Checked = false;
      }
      // The mode value is the index into arr3D, which is why DeserializeSettings checks the range
      // first.
      arr3D[(int)enabledisable3d].Checked = true;
    }

    /// <summary>
    /// Обновляет меню построения
    /// маршрутов по времени
    /// </summary>
    private void RepositorySpeedlengh()
    {
      barItemTime.Checked = speedlengh;
      barItemNoTime.Checked = !speedlengh;
    }

    /// <summary>
    /// Обновляет меню выбора
    /// начальной точки маршрута
    /// </summary>
    private void RepositoryStartPoint()
    {
      barItemAreasPath.Checked = startpoint;
      barItemAreasPathMinus.Checked = !startpoint;
    }

    /// <summary>
    /// Расстояние между двумя точками в метрах
    /// </summary>
    private double CalculateDistance(double latitude1, double longitude1, double latitude2, double longitude2)
    {
      double result = 0.0;
      // Identical points return 0 without any trigonometry.
      if (latitude1 == latitude2 && longitude1 == longitude2)
      {
        return result;
      }
      longitude1 *= Math.PI / 180.0;
      latitude1 *= Math.PI / 180.0;
      longitude2 *= Math.PI / 180.0;
      latitude2 *= Math.PI / 180.0;
      double cosLat1 = Math.Cos(latitude1);
      double cosLat2 = Math.Cos(latitude2);
      double sinLat1 = Math.Sin(latitude1);
      double sinLat2 = Math.Sin(latitude2);
      double delta = longitude2 - longitude1;
      double cosDelta = Math.Cos(delta);
      double sinDelta = Math.Sin(delta);
      // Central angle between the points: the square root of (cosφ2·sinΔλ)² + (cosφ1·sinφ2 −
      // sinφ1·cosφ2·cosΔλ)², divided by sinφ1·sinφ2 + cosφ1·cosφ2·cosΔλ.
      double part1 = cosLat2 * sinDelta * (cosLat2 * sinDelta);
      double part2 = (cosLat1 * sinLat2 - sinLat1 * cosLat2 * cosDelta) * (cosLat1 * sinLat2 - sinLat1 * cosLat2 * cosDelta);
      double numerator = Math.Sqrt(part1 + part2);
      double denominator = sinLat1 * sinLat2 + cosLat1 * cosLat2 * cosDelta;
      // The angle is scaled by the WGS 84 equatorial radius; two equator points 1° apart give
      // atan(0.017452 / 0.999848) ≈ 0.0174533 rad, about 111319 m.
      result = Math.Atan(numerator / denominator) * 6378137.0;
      return result;
    }

    /// <summary>
    /// Построение графа маршрутов в отдельном потоке
    /// </summary>
    private void thread_routingonthemapgetgraf()
    {
      SettingsVectorMaps ssettingsformaps = new SettingsVectorMaps();
      // The graph is built at the map's MinMpZoom for the time mode of the moment;
      // generateeventnull allows the build to be cancelled.
      ssettingsformaps.levelOfDetail = oMPMapInfo.MinMpZoom;
      ssettingsformaps.abortDrawEvent = generateeventnull;
      graf = oMPMapInfo.RoutingOnTheMapGetGraf(ssettingsformaps, speedlengh);
      try
      {
        // The route button is enabled again when a graph was built or the build was cancelled.
        // BeginInvoke does not wait, and exceptions, for instance when the handle is gone, are
        // swallowed.
        if (exitapplication == false && (graf != null || generateeventnull.WaitOne(0)))
        {
          this.BeginInvoke(new System.EventHandler(EnableRouteButton));
        }
      }
      catch
      {
      }
      // The busy flag is cleared before the blocking Invoke, so a UI thread spinning on it can
      // finish.
      buildgraf = false;
      try
      {
        if (exitapplication == false)
        {
          // The caption is refreshed synchronously so it reflects the finished build.
          this.Invoke(new System.EventHandler(UpdateRouteCaption));
        }
      }
      catch
      {
      }
    }

    private void EnableRouteButton(object sender, System.EventArgs e)
    {
      // Runs on the UI thread through BeginInvoke from the graph worker.
      barDelRoute.Enabled = true;
    }

    /// <summary>
    /// Обновляет надпись пункта поиска маршрута
    /// </summary>
    private void UpdateRouteCaption(object sender, System.EventArgs e)
    {
      // One of five captions is chosen: building; graph missing or built for the other time mode;
      // ready with 0 or 2 points, so a new route starts; ready with 1 point, waiting for the end;
      // or button disabled.
      if (buildgraf == true)
      {
        barDelRoute.Caption = ResourceStrings.GetString(1903);
        return;
      }
      if (barDelRoute.Enabled == true)
      {
        if (graf == null || graf.FlagTimePath != speedlengh)
        {
          barDelRoute.Caption = ResourceStrings.GetString(1936);
          return;
        }
        if (GHPointsBeginEnd.Count == 2 || GHPointsBeginEnd.Count == 0)
        {
          barDelRoute.Caption = ResourceStrings.GetString(1965);
          return;
        }
        barDelRoute.Caption = ResourceStrings.GetString(2016);
        return;
      }
      barDelRoute.Caption = ResourceStrings.GetString(2071);
    }

    /// <summary>
    /// Ограничивает смещение карты размерами экрана
    /// </summary>
    private void ClampOffset(int x, int y, ref int outx, ref int outy)
    {
      if (oMPMapInfo == null)
      {
        return;
      }
      // Without a map the out values are left as they were. On each axis a map smaller than the
      // control is centred, e.g. (576 − 400) >> 1 = 88; otherwise its near edge may not pass 0 and
      // its far edge may not come inside the control.
      System.Drawing.Size size = GetMapSize();
      if (size.Width < this.Width)
      {
        outx = (this.Width - size.Width) >> 1;
      }
      else if (x > 0)
      {
        outx = 0;
      }
      else if (x + size.Width < this.Width)
      {
        // Example: width 576, map 1000 px and x −500 put the right edge at 500 < 576, so the
        // offset is pinned to −424.
        outx = this.Width - size.Width;
      }
      else
      {
        outx = x;
      }

      if (size.Height < this.Height)
      {
        outy = (this.Height - size.Height) >> 1;
        return;
      }
      if (y > 0)
      {
        outy = 0;
        return;
      }
      if (y + size.Height < this.Height)
      {
        outy = this.Height - size.Height;
        return;
      }
      outy = y;
    }

    /// <summary>
    /// Размер карты на экране
    /// </summary>
    private System.Drawing.Size GetMapSize()
    {
      // Projects the (MinLat, MaxLng) corner with a zero offset at the current zoom, and takes its
      // pixel position as the map's width and height on screen.
      SettingsVectorMaps ssettingsformaps = new SettingsVectorMaps();
      ssettingsformaps.DeltaMouseX = 0;
      ssettingsformaps.DeltaMouseY = 0;
      ssettingsformaps.Zoom = meinzoom;
      PointDouble valuePD = new PointDouble();
      bool rev = oMPMapInfo.GeoToScreen(oMPMapInfo.MinLat, oMPMapInfo.MaxLng, valuePD, ssettingsformaps);
      return new System.Drawing.Size((int)valuePD.Longitude, (int)valuePD.Latitude);
    }

    #endregion //ЛОКАЛЬНЫЕ МЕТОДЫ
  }
}
