using System;

namespace NavigatorShell {
    public partial class NavigatorForm : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components;

        private DevExpress.XtraBars.Docking.DockManager dockManager;

        private DevExpress.XtraBars.Docking.ControlContainer documentContainer;

        private DevExpress.XtraBars.BarDockControl barDockControlLeft;

        private DevExpress.XtraBars.BarDockControl barDockControlRight;

        private DevExpress.XtraBars.BarDockControl barDockControlBottom;

        private DevExpress.XtraBars.BarDockControl barDockControlTop;

        private DevExpress.XtraBars.Docking2010.DocumentManager documentManager;

        private DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tabbedView;

        private DevExpress.XtraBars.BarManager barManager;

        private DevExpress.XtraBars.Bar toolBar;

        private DevExpress.XtraBars.Bar mainMenuBar;

        private DevExpress.XtraBars.Bar statusBar;

        private DevExpress.XtraBars.BarSubItem fileMenu;

        private DevExpress.XtraBars.BarButtonItem openMapItem;

        private System.Windows.Forms.OpenFileDialog openMapDialog;

        private DevExpress.XtraBars.BarButtonItem openChpItem;

        private System.Windows.Forms.OpenFileDialog openChpDialog;

        private DevExpress.XtraBars.Docking.DockPanel checkPointsPanel;

        private DevExpress.XtraBars.Docking.ControlContainer checkPointsContainer;

        private DevExpress.XtraTreeList.TreeList checkPointsTree;

        private DevExpress.XtraTreeList.Columns.TreeListColumn checkPointVisibleColumn;

        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit checkPointCheckEdit;

        private DevExpress.XtraTreeList.Columns.TreeListColumn checkPointNameColumn;

        private DevExpress.XtraBars.Docking.DockPanel tracksPanel;

        private DevExpress.XtraBars.Docking.ControlContainer tracksContainer;

        private DevExpress.Utils.ImageCollection buttonImages;

        private DevExpress.XtraBars.BarCheckItem connectItem;

        private DevExpress.XtraBars.BarSubItem serviceMenu;

        private DevExpress.XtraBars.BarCheckItem recordTrackItem;

        private DevExpress.XtraBars.BarButtonItem openTrackItem;

        private System.Windows.Forms.OpenFileDialog openTrackDialog;

        private DevExpress.XtraBars.Docking.DockPanel sidePanel;

        private DevExpress.XtraTreeList.TreeList tracksTree;

        private DevExpress.XtraTreeList.Columns.TreeListColumn trackVisibleColumn;

        private DevExpress.XtraTreeList.Columns.TreeListColumn trackNameColumn;

        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit trackCheckEdit;

        private DevExpress.XtraBars.BarButtonItem saveTrackItem;

        private DevExpress.XtraBars.BarButtonItem clearTrackItem;

        private System.Windows.Forms.SaveFileDialog saveTrackDialog;

        private DevExpress.XtraBars.BarCheckItem showTrackItem;

        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit trackButtonEdit;

        private DevExpress.XtraBars.BarButtonItem helpItem;

        private DevExpress.XtraBars.BarButtonItem zeroItem;

        private System.Windows.Forms.Timer stateTimer;

        private DevExpress.XtraBars.BarSubItem portMenu;

        private DevExpress.XtraBars.BarButtonItem portItem;

        private DevExpress.XtraBars.BarStaticItem stateLabel;

        private DevExpress.XtraBars.BarStaticItem portLabel;

        private DevExpress.XtraBars.BarButtonItem exitItem;

        private DevExpress.XtraBars.BarButtonItem createChpItem;

        private DevExpress.XtraBars.BarButtonItem zoomOutItem;

        private DevExpress.XtraBars.BarButtonItem zoomInItem;

        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit checkPointButtonEdit;

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigatorForm));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            this.dockManager = new DevExpress.XtraBars.Docking.DockManager(this.components);
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.toolBar = new DevExpress.XtraBars.Bar();
            this.clearTrackItem = new DevExpress.XtraBars.BarButtonItem();
            this.connectItem = new DevExpress.XtraBars.BarCheckItem();
            this.recordTrackItem = new DevExpress.XtraBars.BarCheckItem();
            this.saveTrackItem = new DevExpress.XtraBars.BarButtonItem();
            this.showTrackItem = new DevExpress.XtraBars.BarCheckItem();
            this.createChpItem = new DevExpress.XtraBars.BarButtonItem();
            this.zoomOutItem = new DevExpress.XtraBars.BarButtonItem();
            this.zoomInItem = new DevExpress.XtraBars.BarButtonItem();
            this.mainMenuBar = new DevExpress.XtraBars.Bar();
            this.fileMenu = new DevExpress.XtraBars.BarSubItem();
            this.openMapItem = new DevExpress.XtraBars.BarButtonItem();
            this.openChpItem = new DevExpress.XtraBars.BarButtonItem();
            this.openTrackItem = new DevExpress.XtraBars.BarButtonItem();
            this.exitItem = new DevExpress.XtraBars.BarButtonItem();
            this.serviceMenu = new DevExpress.XtraBars.BarSubItem();
            this.portMenu = new DevExpress.XtraBars.BarSubItem();
            this.portItem = new DevExpress.XtraBars.BarButtonItem();
            this.helpItem = new DevExpress.XtraBars.BarButtonItem();
            this.statusBar = new DevExpress.XtraBars.Bar();
            this.portLabel = new DevExpress.XtraBars.BarStaticItem();
            this.stateLabel = new DevExpress.XtraBars.BarStaticItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonImages = new DevExpress.Utils.ImageCollection(this.components);
            this.zeroItem = new DevExpress.XtraBars.BarButtonItem();
            this.sidePanel = new DevExpress.XtraBars.Docking.DockPanel();
            this.checkPointsPanel = new DevExpress.XtraBars.Docking.DockPanel();
            this.checkPointsContainer = new DevExpress.XtraBars.Docking.ControlContainer();
            this.checkPointsTree = new DevExpress.XtraTreeList.TreeList();
            this.checkPointVisibleColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.checkPointCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.checkPointNameColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.checkPointButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.tracksPanel = new DevExpress.XtraBars.Docking.DockPanel();
            this.tracksContainer = new DevExpress.XtraBars.Docking.ControlContainer();
            this.tracksTree = new DevExpress.XtraTreeList.TreeList();
            this.trackVisibleColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.trackCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.trackNameColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.trackButtonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.documentContainer = new DevExpress.XtraBars.Docking.ControlContainer();
            this.documentManager = new DevExpress.XtraBars.Docking2010.DocumentManager(this.components);
            this.tabbedView = new DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView(this.components);
            this.openMapDialog = new System.Windows.Forms.OpenFileDialog();
            this.openChpDialog = new System.Windows.Forms.OpenFileDialog();
            this.openTrackDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveTrackDialog = new System.Windows.Forms.SaveFileDialog();
            this.stateTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonImages)).BeginInit();
            this.sidePanel.SuspendLayout();
            this.checkPointsPanel.SuspendLayout();
            this.checkPointsContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkPointsTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkPointCheckEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkPointButtonEdit)).BeginInit();
            this.tracksPanel.SuspendLayout();
            this.tracksContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tracksTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackCheckEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackButtonEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedView)).BeginInit();
            this.SuspendLayout();
            // 
            // dockManager
            // 
            this.dockManager.Form = this;
            this.dockManager.MenuManager = this.barManager;
            this.dockManager.RootPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
            this.sidePanel});
            this.dockManager.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.StandaloneBarDockControl",
            "System.Windows.Forms.StatusBar",
            "System.Windows.Forms.MenuStrip",
            "System.Windows.Forms.StatusStrip"});
            // 
            // barManager
            // 
            this.barManager.AllowShowToolbarsPopup = false;
            this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.toolBar,
            this.mainMenuBar,
            this.statusBar});
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.DockManager = this.dockManager;
            this.barManager.Form = this;
            this.barManager.Images = this.buttonImages;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.fileMenu,
            this.openMapItem,
            this.openChpItem,
            this.connectItem,
            this.serviceMenu,
            this.recordTrackItem,
            this.openTrackItem,
            this.saveTrackItem,
            this.clearTrackItem,
            this.showTrackItem,
            this.helpItem,
            this.zeroItem,
            this.portMenu,
            this.portItem,
            this.stateLabel,
            this.portLabel,
            this.exitItem,
            this.createChpItem,
            this.zoomInItem,
            this.zoomOutItem});
            this.barManager.MainMenu = this.mainMenuBar;
            this.barManager.MaxItemId = 34;
            this.barManager.StatusBar = this.statusBar;
            // 
            // toolBar
            // 
            this.toolBar.BarName = "Custom 4";
            this.toolBar.DockCol = 0;
            this.toolBar.DockRow = 1;
            this.toolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.clearTrackItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.connectItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.recordTrackItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.saveTrackItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.showTrackItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.createChpItem, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.zoomOutItem, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.zoomInItem)});
            this.toolBar.OptionsBar.AllowQuickCustomization = false;
            this.toolBar.OptionsBar.DisableClose = true;
            this.toolBar.Text = "Custom 4";
            // 
            // clearTrackItem
            // 
            this.clearTrackItem.Caption = "Очистить память трека";
            this.clearTrackItem.Id = 12;
            this.clearTrackItem.ImageIndex = 4;
            this.clearTrackItem.ImageIndexDisabled = 4;
            this.clearTrackItem.Name = "TSTrack";
            this.clearTrackItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ClearTrackItemClick);
            // 
            // connectItem
            // 
            this.connectItem.Caption = "Соединение с МО";
            this.connectItem.Id = 5;
            this.connectItem.ImageIndex = 12;
            this.connectItem.ImageIndexDisabled = 12;
            this.connectItem.Name = "TStripButton12";
            // 
            // recordTrackItem
            // 
            this.recordTrackItem.Caption = "Запомнить трек";
            this.recordTrackItem.Id = 9;
            this.recordTrackItem.ImageIndex = 13;
            this.recordTrackItem.ImageIndexDisabled = 13;
            this.recordTrackItem.Name = "TStripButton4";
            // 
            // saveTrackItem
            // 
            this.saveTrackItem.Caption = "Принять файл с трека";
            this.saveTrackItem.Id = 11;
            this.saveTrackItem.ImageIndex = 8;
            this.saveTrackItem.ImageIndexDisabled = 8;
            this.saveTrackItem.Name = "toolStripButton3";
            this.saveTrackItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SaveTrackItemClick);
            // 
            // showTrackItem
            // 
            this.showTrackItem.Caption = "Показать трек";
            this.showTrackItem.Id = 14;
            this.showTrackItem.ImageIndex = 12;
            this.showTrackItem.ImageIndexDisabled = 12;
            this.showTrackItem.Name = "TStripButton5";
            this.showTrackItem.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.ShowTrackItemCheckedChanged);
            // 
            // createChpItem
            // 
            this.createChpItem.Caption = "Создать навигационный CHP";
            this.createChpItem.Id = 24;
            this.createChpItem.ImageIndex = 17;
            this.createChpItem.ImageIndexDisabled = 17;
            this.createChpItem.Name = "TSButton1";
            this.createChpItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CreateChpItemClick);
            // 
            // zoomOutItem
            // 
            this.zoomOutItem.Caption = "Zoom -";
            this.zoomOutItem.Id = 33;
            this.zoomOutItem.ImageIndex = 3;
            this.zoomOutItem.ImageIndexDisabled = 3;
            this.zoomOutItem.Name = "toolStripButton11";
            this.zoomOutItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ZoomOutItemClick);
            // 
            // zoomInItem
            // 
            this.zoomInItem.Caption = "Zoom +";
            this.zoomInItem.Id = 32;
            this.zoomInItem.ImageIndex = 6;
            this.zoomInItem.ImageIndexDisabled = 6;
            this.zoomInItem.Name = "toolStripButton10";
            this.zoomInItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ZoomInItemClick);
            // 
            // mainMenuBar
            // 
            this.mainMenuBar.BarName = "Main menu";
            this.mainMenuBar.DockCol = 0;
            this.mainMenuBar.DockRow = 0;
            this.mainMenuBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.mainMenuBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.fileMenu),
            new DevExpress.XtraBars.LinkPersistInfo(this.serviceMenu),
            new DevExpress.XtraBars.LinkPersistInfo(this.helpItem)});
            this.mainMenuBar.OptionsBar.AllowQuickCustomization = false;
            this.mainMenuBar.OptionsBar.DrawDragBorder = false;
            this.mainMenuBar.OptionsBar.MultiLine = true;
            this.mainMenuBar.OptionsBar.UseWholeRow = true;
            this.mainMenuBar.Text = "Main menu";
            // 
            // fileMenu
            // 
            this.fileMenu.Caption = "Файл";
            this.fileMenu.Id = 1;
            this.fileMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.openMapItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.openChpItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.openTrackItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.exitItem, true)});
            this.fileMenu.Name = "ToolMap";
            // 
            // openMapItem
            // 
            this.openMapItem.Caption = "Открыть карту (*.txt)";
            this.openMapItem.Id = 2;
            this.openMapItem.ImageIndex = 2;
            this.openMapItem.ImageIndexDisabled = 2;
            this.openMapItem.Name = "TSOpenMap";
            this.openMapItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenMapItemClick);
            // 
            // openChpItem
            // 
            this.openChpItem.Caption = "Открыть только точки навигации (*.chp)";
            this.openChpItem.Id = 3;
            this.openChpItem.ImageIndex = 5;
            this.openChpItem.ImageIndexDisabled = 5;
            this.openChpItem.Name = "TSOpenMarker";
            this.openChpItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenChpItemClick);
            // 
            // openTrackItem
            // 
            this.openTrackItem.Caption = "Открыть трек (*.ttn,*.ttm - на любую дату)";
            this.openTrackItem.Id = 10;
            this.openTrackItem.ImageIndex = 11;
            this.openTrackItem.ImageIndexDisabled = 11;
            this.openTrackItem.Name = "TSOpenTTI";
            this.openTrackItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenTrackItemClick);
            // 
            // exitItem
            // 
            this.exitItem.Caption = "Выход";
            this.exitItem.Id = 23;
            this.exitItem.ImageIndex = 16;
            this.exitItem.ImageIndexDisabled = 16;
            this.exitItem.Name = "TSMenuFile7";
            this.exitItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExitItemClick);
            // 
            // serviceMenu
            // 
            this.serviceMenu.Caption = "Сервис";
            this.serviceMenu.Id = 6;
            this.serviceMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.portMenu)});
            this.serviceMenu.Name = "TMenuServ";
            // 
            // portMenu
            // 
            this.portMenu.Caption = "Порт";
            this.portMenu.Id = 18;
            this.portMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.portItem)});
            this.portMenu.Name = "TMenuUstPort";
            // 
            // portItem
            // 
            this.portItem.Caption = "Открыть (закрыть) порт";
            this.portItem.Id = 19;
            this.portItem.Name = "toolStripMenuItem3";
            this.portItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PortItemClick);
            // 
            // helpItem
            // 
            this.helpItem.Caption = "Помощь";
            this.helpItem.Id = 15;
            this.helpItem.Name = "dd4";
            this.helpItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.HelpItemClick);
            // 
            // statusBar
            // 
            this.statusBar.BarName = "Status bar";
            this.statusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.statusBar.DockCol = 0;
            this.statusBar.DockRow = 0;
            this.statusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.statusBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.portLabel),
            new DevExpress.XtraBars.LinkPersistInfo(this.stateLabel)});
            this.statusBar.OptionsBar.AllowQuickCustomization = false;
            this.statusBar.OptionsBar.DrawDragBorder = false;
            this.statusBar.OptionsBar.UseWholeRow = true;
            this.statusBar.Text = "Status bar";
            // 
            // portLabel
            // 
            this.portLabel.Caption = "TSLCOMPort";
            this.portLabel.Id = 22;
            this.portLabel.Name = "toolStripStatusLabel1";
            this.portLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // stateLabel
            // 
            this.stateLabel.Caption = "TSLState";
            this.stateLabel.Id = 21;
            this.stateLabel.Name = "TSLState";
            this.stateLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(875, 61);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 510);
            this.barDockControlBottom.Size = new System.Drawing.Size(875, 23);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 61);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 449);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(875, 61);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 449);
            // 
            // buttonImages
            // 
            this.buttonImages.ImageSize = new System.Drawing.Size(24, 24);
            this.buttonImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("dm.ImageStream")));
            this.buttonImages.Images.SetKeyName(0, "PathPromptDocument.png");
            this.buttonImages.Images.SetKeyName(1, "magnifier_zoom_in.png");
            this.buttonImages.Images.SetKeyName(2, "0503090913.png");
            this.buttonImages.Images.SetKeyName(3, "magnifier_zoom_out.png");
            this.buttonImages.Images.SetKeyName(4, "delete.png");
            this.buttonImages.Images.SetKeyName(5, "0503090916.png");
            this.buttonImages.Images.SetKeyName(6, "button_right.png");
            this.buttonImages.Images.SetKeyName(7, "copy2.png");
            this.buttonImages.Images.SetKeyName(8, "download_save.png");
            this.buttonImages.Images.SetKeyName(9, "blue.png");
            this.buttonImages.Images.SetKeyName(10, "red.png");
            this.buttonImages.Images.SetKeyName(11, "0503090915.png");
            this.buttonImages.Images.SetKeyName(12, "bullet_strikethrough.png");
            this.buttonImages.Images.SetKeyName(13, "image_add.png");
            this.buttonImages.Images.SetKeyName(14, "navigation_stop.png");
            this.buttonImages.Images.SetKeyName(15, "menu_synchronized.png");
            this.buttonImages.Images.SetKeyName(16, "navigation_close_mini.png");
            this.buttonImages.Images.SetKeyName(17, "navigation_flag_mini.png");
            // 
            // zeroItem
            // 
            this.zeroItem.Caption = "0";
            this.zeroItem.Id = 16;
            this.zeroItem.Name = "MNpovZero";
            // 
            // sidePanel
            // 
            this.sidePanel.Controls.Add(this.checkPointsPanel);
            this.sidePanel.Controls.Add(this.tracksPanel);
            this.sidePanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
            this.sidePanel.ID = new System.Guid("e278f283-108e-4188-a084-a8703314e9cf");
            this.sidePanel.Location = new System.Drawing.Point(0, 61);
            this.sidePanel.Name = "dockPanelMessage";
            this.sidePanel.OriginalSize = new System.Drawing.Size(178, 200);
            this.sidePanel.Size = new System.Drawing.Size(178, 449);
            this.sidePanel.Text = "dockPanelMessage";
            // 
            // checkPointsPanel
            // 
            this.checkPointsPanel.Controls.Add(this.checkPointsContainer);
            this.checkPointsPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
            this.checkPointsPanel.ID = new System.Guid("25fc164e-f607-44c3-9147-6acd8ffd5c4c");
            this.checkPointsPanel.Location = new System.Drawing.Point(0, 0);
            this.checkPointsPanel.Name = "dockPanel1";
            this.checkPointsPanel.Options.ShowCloseButton = false;
            this.checkPointsPanel.OriginalSize = new System.Drawing.Size(178, 274);
            this.checkPointsPanel.Size = new System.Drawing.Size(178, 261);
            this.checkPointsPanel.Text = "Контрольные точки";
            // 
            // checkPointsContainer
            // 
            this.checkPointsContainer.Controls.Add(this.checkPointsTree);
            this.checkPointsContainer.Location = new System.Drawing.Point(4, 23);
            this.checkPointsContainer.Name = "controlContainer1";
            this.checkPointsContainer.Size = new System.Drawing.Size(170, 234);
            this.checkPointsContainer.TabIndex = 0;
            // 
            // checkPointsTree
            // 
            this.checkPointsTree.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.checkPointVisibleColumn,
            this.checkPointNameColumn});
            this.checkPointsTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkPointsTree.Location = new System.Drawing.Point(0, 0);
            this.checkPointsTree.Name = "TrListChp";
            this.checkPointsTree.OptionsView.ShowHorzLines = false;
            this.checkPointsTree.OptionsView.ShowIndicator = false;
            this.checkPointsTree.OptionsView.ShowRoot = false;
            this.checkPointsTree.OptionsView.ShowVertLines = false;
            this.checkPointsTree.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.checkPointCheckEdit,
            this.checkPointButtonEdit});
            this.checkPointsTree.ShowButtonMode = DevExpress.XtraTreeList.ShowButtonModeEnum.ShowForFocusedRow;
            this.checkPointsTree.Size = new System.Drawing.Size(170, 234);
            this.checkPointsTree.TabIndex = 0;
            // 
            // checkPointVisibleColumn
            // 
            this.checkPointVisibleColumn.Caption = "Пок";
            this.checkPointVisibleColumn.ColumnEdit = this.checkPointCheckEdit;
            this.checkPointVisibleColumn.FieldName = "Checked";
            this.checkPointVisibleColumn.Name = "dchp1";
            this.checkPointVisibleColumn.OptionsColumn.AllowMove = false;
            this.checkPointVisibleColumn.OptionsColumn.AllowSize = false;
            this.checkPointVisibleColumn.OptionsColumn.AllowSort = false;
            this.checkPointVisibleColumn.OptionsColumn.FixedWidth = true;
            this.checkPointVisibleColumn.Visible = true;
            this.checkPointVisibleColumn.VisibleIndex = 0;
            this.checkPointVisibleColumn.Width = 40;
            // 
            // checkPointCheckEdit
            // 
            this.checkPointCheckEdit.AutoHeight = false;
            this.checkPointCheckEdit.Name = "repositoryItemCheckEdit";
            this.checkPointCheckEdit.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.CheckPointCheckChanging);
            // 
            // checkPointNameColumn
            // 
            this.checkPointNameColumn.Caption = "Название";
            this.checkPointNameColumn.ColumnEdit = this.checkPointButtonEdit;
            this.checkPointNameColumn.FieldName = "NameCheckPoint";
            this.checkPointNameColumn.Name = "NavLoca";
            this.checkPointNameColumn.OptionsColumn.AllowMove = false;
            this.checkPointNameColumn.OptionsColumn.ReadOnly = true;
            this.checkPointNameColumn.Visible = true;
            this.checkPointNameColumn.VisibleIndex = 1;
            // 
            // checkPointButtonEdit
            // 
            this.checkPointButtonEdit.AutoHeight = false;
            this.checkPointButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("repositoryItemButtonEdit1.Buttons.Image"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("repositoryItemButtonEdit1.Buttons.Image1"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("repositoryItemButtonEdit1.Buttons.Image2"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject3, "", null, null, true)});
            this.checkPointButtonEdit.Name = "repositoryItemButtonEdit1";
            this.checkPointButtonEdit.ReadOnly = true;
            this.checkPointButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.CheckPointButtonClick);
            // 
            // tracksPanel
            // 
            this.tracksPanel.Controls.Add(this.tracksContainer);
            this.tracksPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
            this.tracksPanel.ID = new System.Guid("cd2d5eae-f24c-435e-a77c-a21b633e054a");
            this.tracksPanel.Location = new System.Drawing.Point(0, 261);
            this.tracksPanel.Name = "dockPanelChpTrack";
            this.tracksPanel.Options.ShowCloseButton = false;
            this.tracksPanel.OriginalSize = new System.Drawing.Size(178, 196);
            this.tracksPanel.Size = new System.Drawing.Size(178, 188);
            this.tracksPanel.Text = "Треки";
            // 
            // tracksContainer
            // 
            this.tracksContainer.Controls.Add(this.tracksTree);
            this.tracksContainer.Location = new System.Drawing.Point(4, 23);
            this.tracksContainer.Name = "controlContainer2";
            this.tracksContainer.Size = new System.Drawing.Size(170, 161);
            this.tracksContainer.TabIndex = 0;
            // 
            // tracksTree
            // 
            this.tracksTree.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.trackVisibleColumn,
            this.trackNameColumn});
            this.tracksTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tracksTree.Location = new System.Drawing.Point(0, 0);
            this.tracksTree.Name = "TrListTrack";
            this.tracksTree.OptionsSelection.InvertSelection = true;
            this.tracksTree.OptionsView.ShowHorzLines = false;
            this.tracksTree.OptionsView.ShowIndicator = false;
            this.tracksTree.OptionsView.ShowRoot = false;
            this.tracksTree.OptionsView.ShowVertLines = false;
            this.tracksTree.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.trackCheckEdit,
            this.trackButtonEdit});
            this.tracksTree.ShowButtonMode = DevExpress.XtraTreeList.ShowButtonModeEnum.ShowForFocusedRow;
            this.tracksTree.Size = new System.Drawing.Size(170, 161);
            this.tracksTree.TabIndex = 0;
            // 
            // trackVisibleColumn
            // 
            this.trackVisibleColumn.Caption = "Пок";
            this.trackVisibleColumn.ColumnEdit = this.trackCheckEdit;
            this.trackVisibleColumn.FieldName = "Checked";
            this.trackVisibleColumn.Name = "dgtr1";
            this.trackVisibleColumn.OptionsColumn.AllowMove = false;
            this.trackVisibleColumn.OptionsColumn.AllowSize = false;
            this.trackVisibleColumn.OptionsColumn.AllowSort = false;
            this.trackVisibleColumn.OptionsColumn.FixedWidth = true;
            this.trackVisibleColumn.Visible = true;
            this.trackVisibleColumn.VisibleIndex = 0;
            this.trackVisibleColumn.Width = 40;
            // 
            // trackCheckEdit
            // 
            this.trackCheckEdit.AutoHeight = false;
            this.trackCheckEdit.Name = "repositoryItemCheckEdit1";
            this.trackCheckEdit.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.TrackCheckChanging);
            // 
            // trackNameColumn
            // 
            this.trackNameColumn.Caption = "Имя";
            this.trackNameColumn.ColumnEdit = this.trackButtonEdit;
            this.trackNameColumn.FieldName = "NameFile";
            this.trackNameColumn.Name = "TNameTrack";
            this.trackNameColumn.OptionsColumn.AllowMove = false;
            this.trackNameColumn.OptionsColumn.ReadOnly = true;
            this.trackNameColumn.Visible = true;
            this.trackNameColumn.VisibleIndex = 1;
            // 
            // trackButtonEdit
            // 
            this.trackButtonEdit.AutoHeight = false;
            this.trackButtonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("repositoryItemButtonEdit2.Buttons.Image"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject4, "", null, null, true)});
            this.trackButtonEdit.Name = "repositoryItemButtonEdit2";
            this.trackButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.TrackButtonClick);
            // 
            // documentContainer
            // 
            this.documentContainer.Location = new System.Drawing.Point(4, 23);
            this.documentContainer.Name = "documentTabbedView1";
            this.documentContainer.Size = new System.Drawing.Size(160, 453);
            this.documentContainer.TabIndex = 0;
            // 
            // documentManager
            // 
            this.documentManager.MdiParent = this;
            this.documentManager.View = this.tabbedView;
            this.documentManager.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            this.tabbedView});
            // 
            // openMapDialog
            // 
            this.openMapDialog.FileName = "*.txt";
            this.openMapDialog.Filter = "Карта (*.txt)|*.txt|Карта в wmf (*.wmf)|*.wmf|Любой|*.*";
            this.openMapDialog.FilterIndex = 3;
            // 
            // openChpDialog
            // 
            this.openChpDialog.FileName = "*.chp";
            this.openChpDialog.Filter = "CHP Файлы (*.chp)|*.chp|Все файлы (*.*)|*.*";
            // 
            // openTrackDialog
            // 
            this.openTrackDialog.FileName = "*.ttn";
            this.openTrackDialog.Filter = "TT Файлы (*.ttn,*.ttm)|*.ttn;*.ttm|Все файлы (*.*)|*.*";
            this.openTrackDialog.Multiselect = true;
            // 
            // saveTrackDialog
            // 
            this.saveTrackDialog.FileName = "*.ttn";
            this.saveTrackDialog.Filter = "TT Файлы (*.ttn,*.ttm)|*.ttn;*.ttm|Все файлы (*.*)|*.*";
            // 
            // stateTimer
            // 
            this.stateTimer.Interval = 3000;
            this.stateTimer.Tick += new System.EventHandler(this.StateTimerTick);
            // 
            // NavigatorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(875, 533);
            this.Controls.Add(this.sidePanel);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Name = "NaviFor";
            this.Text = "Навигатор";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NavigatorFormClosing);
            this.Shown += new System.EventHandler(this.NavigatorFormShown);
            this.Resize += new System.EventHandler(this.NavigatorFormResize);
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonImages)).EndInit();
            this.sidePanel.ResumeLayout(false);
            this.checkPointsPanel.ResumeLayout(false);
            this.checkPointsContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkPointsTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkPointCheckEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkPointButtonEdit)).EndInit();
            this.tracksPanel.ResumeLayout(false);
            this.tracksContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tracksTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackCheckEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackButtonEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedView)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
