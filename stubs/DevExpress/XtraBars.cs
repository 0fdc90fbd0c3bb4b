// Stand-in for DevExpress (DevExpress.XtraBars): NOT the real library. A small replacement written on plain
// Windows Forms from what this project's code calls, because DevExpress cannot be had here.
// Bars become a MenuStrip, ToolStrip or StatusStrip in the BarDockControl of their side; each link of an item is
// a ToolStripItem that follows the item's Caption, Enabled and Checked.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
	public enum BarDockStyle
	{
		Top,
		Bottom
	}

	public enum BarCanDockStyle
	{
		Bottom
	}

	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class ItemClickEventArgs : EventArgs
	{
		public ItemClickEventArgs(BarItem item, BarItemLink link)
		{
			Item = item;
			Link = link;
		}

		public BarItem Item { get; private set; }

		/// <summary>The link the user clicked; null when the event comes from code.</summary>
		public BarItemLink Link { get; private set; }
	}

	/// <summary>One appearance of an item in a bar or menu.</summary>
	public class BarItemLink
	{
		internal BarItemLink(ToolStripItem entry)
		{
			Entry = entry;
		}

		internal ToolStripItem Entry { get; private set; }
	}

	public class StateAppearances
	{
		public StateAppearances()
		{
			Normal = new AppearanceObject();
		}

		public AppearanceObject Normal { get; private set; }
	}

	public class LinkPersistInfo
	{
		public LinkPersistInfo(BarItem item)
			: this(item, false)
		{
		}

		/// <summary>beginGroup puts a separator before the item.</summary>
		public LinkPersistInfo(BarItem item, bool beginGroup)
		{
			Item = item;
			BeginGroup = beginGroup;
		}

		public BarItem Item { get; private set; }

		public bool BeginGroup { get; private set; }
	}

	public class LinksInfo : Collection<LinkPersistInfo>
	{
		public void AddRange(LinkPersistInfo[] links)
		{
			foreach (LinkPersistInfo link in links)
				Add(link);
		}

		/// <summary>Puts one entry per link into the strip (a bar, a menu or a sub-menu).</summary>
		internal void AddTo(ToolStrip strip)
		{
			foreach (LinkPersistInfo link in this)
			{
				if (link.BeginGroup && strip.Items.Count > 0)
					strip.Items.Add(new ToolStripSeparator());
				strip.Items.Add(link.Item.CreateLink(strip));
			}
		}
	}

	public class Bars : Collection<Bar>
	{
		public void AddRange(Bar[] bars)
		{
			foreach (Bar bar in bars)
				Add(bar);
		}
	}

	public class BarItems : Collection<BarItem>
	{
		public void AddRange(BarItem[] items)
		{
			foreach (BarItem item in items)
				Add(item);
		}
	}

	public class BarDockControls : Collection<BarDockControl>
	{
	}

	public class BarOptions
	{
		public bool AllowQuickCustomization { get; set; }

		public bool DisableClose { get; set; }

		public bool DrawDragBorder { get; set; }

		public bool MultiLine { get; set; }

		public bool UseWholeRow { get; set; }
	}

	public class Bar
	{
		public Bar()
		{
			LinksPersistInfo = new LinksInfo();
			OptionsBar = new BarOptions();
		}

		public string BarName { get; set; }

		public string Text { get; set; }

		public int DockCol { get; set; }

		public int DockRow { get; set; }

		public BarDockStyle DockStyle { get; set; }

		public BarCanDockStyle CanDockStyle { get; set; }

		public LinksInfo LinksPersistInfo { get; private set; }

		public BarOptions OptionsBar { get; private set; }
	}

	/// <summary>Holds the bars and items of a form or user control and builds the bars at EndInit.</summary>
	public class BarManager : Component, ISupportInitialize
	{
		public BarManager(IContainer container)
		{
			Bars = new Bars();
			DockControls = new BarDockControls();
			Items = new BarItems();
			RepositoryItems = new RepositoryItemCollection();
			if (container != null)
				container.Add(this);
		}

		public Control Form { get; set; }

		public Bars Bars { get; private set; }

		public BarDockControls DockControls { get; private set; }

		public BarItems Items { get; private set; }

		public RepositoryItemCollection RepositoryItems { get; private set; }

		public Bar MainMenu { get; set; }

		public Bar StatusBar { get; set; }

		public object Images { get; set; }

		public DockManager DockManager { get; set; }

		public bool AllowShowToolbarsPopup { get; set; }

		public int MaxItemId { get; set; }

		/// <summary>A right click on the control shows the menu.</summary>
		public void SetPopupContextMenu(Control control, PopupMenu menu)
		{
			control.MouseUp += delegate(object sender, MouseEventArgs e)
			{
				if (e.Button == MouseButtons.Right)
					menu.ShowPopup(control.PointToScreen(e.Location));
			};
		}

		public void BeginInit()
		{
		}

		/// <summary>Main menu -> menu strip, status bar -> status strip, others -> tool strip; row 0 on top.</summary>
		public void EndInit()
		{
			foreach (Bar bar in Bars.OrderByDescending(bar => bar.DockRow).ThenByDescending(bar => bar.DockCol))
			{
				ToolStrip strip;
				if (bar == MainMenu)
					strip = new MenuStrip();
				else if (bar == StatusBar)
					strip = new StatusStrip { SizingGrip = false };
				else
					strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
				strip.Text = bar.Text;
				strip.Dock = System.Windows.Forms.DockStyle.Top;
				bar.LinksPersistInfo.AddTo(strip);
				BarDockControl side = DockControls.FirstOrDefault(control => control.Dock.ToString() == bar.DockStyle.ToString());
				if (side != null)
					side.Controls.Add(strip);
			}
			foreach (BarDockControl side in DockControls)
				side.FitToBars();
		}
	}

	/// <summary>The strip of one side of the form that holds the bars docked there.</summary>
	public class BarDockControl : Panel
	{
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			e.Control.SizeChanged += delegate { FitToBars(); };
		}

		internal void FitToBars()
		{
			bool vertical = Dock == DockStyle.Left || Dock == DockStyle.Right;
			int size = 0;
			foreach (Control bar in Controls)
				size += vertical ? bar.Width : bar.Height;
			if (vertical)
				Width = size;
			else
				Height = size;
		}
	}

	public class BarItem : Component
	{
		private string caption;
		private bool enabled = true;
		/// <summary>The menu and bar entries of this item.</summary>
		protected readonly List<ToolStripItem> entries = new List<ToolStripItem>();

		public BarItem()
		{
			ItemAppearance = new StateAppearances();
		}

		public event ItemClickEventHandler ItemClick;

		public string Caption
		{
			get { return caption; }
			set
			{
				caption = value;
				foreach (ToolStripItem entry in entries)
					entry.Text = value;
			}
		}

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				enabled = value;
				foreach (ToolStripItem entry in entries)
					entry.Enabled = value;
			}
		}

		public int Id { get; set; }

		public string Name { get; set; }

		public int ImageIndex { get; set; }

		public int ImageIndexDisabled { get; set; }

		public object Tag { get; set; }

		public StateAppearances ItemAppearance { get; private set; }

		/// <summary>True for a strip that lists items as menu entries (a menu bar or a drop-down menu).</summary>
		protected static bool IsMenu(ToolStrip strip)
		{
			return strip is ToolStripDropDown || strip is MenuStrip;
		}

		/// <summary>Makes a new entry of this item for the strip; a click on it is a user's click on the item.</summary>
		internal ToolStripItem CreateLink(ToolStrip strip)
		{
			ToolStripItem entry = CreateEntry(strip);
			BarItemLink link = new BarItemLink(entry);
			entry.Text = caption;
			entry.Enabled = enabled;
			if (ItemAppearance.Normal.UsedFont != null)
				entry.Font = ItemAppearance.Normal.UsedFont;
			if (!IsMenu(strip) && !(entry is ToolStripStatusLabel))
				entry.DisplayStyle = ToolStripItemDisplayStyle.Text;
			entry.Click += delegate { OnClick(link); };
			entries.Add(entry);
			return entry;
		}

		protected virtual ToolStripItem CreateEntry(ToolStrip strip)
		{
			if (IsMenu(strip))
				return new ToolStripMenuItem();
			return new ToolStripButton();
		}

		/// <summary>A click on an entry closes the menus it is in, then raises ItemClick.</summary>
		protected virtual void OnClick(BarItemLink link)
		{
			CloseMenus(link);
			RaiseItemClick(link);
		}

		/// <summary>Closes the drop-down menus (and tool bar overflow) holding the entry, so a dialog opened by a handler is not left under an open menu.</summary>
		protected static void CloseMenus(BarItemLink link)
		{
			ToolStripDropDown menu = link.Entry.GetCurrentParent() as ToolStripDropDown;
			while (menu != null)
			{
				menu.Close();
				menu = menu.OwnerItem == null ? null : menu.OwnerItem.GetCurrentParent() as ToolStripDropDown;
			}
		}

		protected void RaiseItemClick(BarItemLink link)
		{
			if (ItemClick != null)
				ItemClick(this, new ItemClickEventArgs(this, link));
		}
	}

	public class BarButtonItem : BarItem
	{
	}

	/// <summary>A sub-menu.</summary>
	public class BarSubItem : BarItem
	{
		public BarSubItem()
		{
			LinksPersistInfo = new LinksInfo();
		}

		public LinksInfo LinksPersistInfo { get; private set; }

		protected override ToolStripItem CreateEntry(ToolStrip strip)
		{
			ToolStripDropDownItem entry = IsMenu(strip) ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
			LinksPersistInfo.AddTo(entry.DropDown);
			return entry;
		}

		/// <summary>A click opens the sub-menu and leaves the menus open.</summary>
		protected override void OnClick(BarItemLink link)
		{
			RaiseItemClick(link);
		}
	}

	/// <summary>A text in a bar (the status bar).</summary>
	public class BarStaticItem : BarItem
	{
		public StringAlignment TextAlignment { get; set; }

		protected override ToolStripItem CreateEntry(ToolStrip strip)
		{
			ToolStripStatusLabel entry = new ToolStripStatusLabel();
			if (TextAlignment == StringAlignment.Near)
				entry.TextAlign = ContentAlignment.MiddleLeft;
			return entry;
		}
	}

	public class BarCheckItem : BarItem
	{
		private bool isChecked;

		/// <summary>Raised on every change of Checked; Link is null when Checked is set from code.</summary>
		public event ItemClickEventHandler CheckedChanged;

		public bool Checked
		{
			get { return isChecked; }
			set { SetChecked(value, null); }
		}

		protected override ToolStripItem CreateEntry(ToolStrip strip)
		{
			ToolStripItem entry = base.CreateEntry(strip);
			ShowChecked(entry);
			return entry;
		}

		/// <summary>A click toggles Checked, raises CheckedChanged, then ItemClick.</summary>
		protected override void OnClick(BarItemLink link)
		{
			CloseMenus(link);
			SetChecked(!isChecked, link);
			RaiseItemClick(link);
		}

		private void SetChecked(bool value, BarItemLink link)
		{
			if (isChecked == value)
				return;
			isChecked = value;
			foreach (ToolStripItem entry in entries)
				ShowChecked(entry);
			if (CheckedChanged != null)
				CheckedChanged(this, new ItemClickEventArgs(this, link));
		}

		private void ShowChecked(ToolStripItem entry)
		{
			if (entry is ToolStripMenuItem)
				((ToolStripMenuItem)entry).Checked = isChecked;
			else if (entry is ToolStripButton)
				((ToolStripButton)entry).Checked = isChecked;
		}
	}

	/// <summary>A caption with a text box in a menu; HiddenEditor is raised when the box is left.</summary>
	public class BarEditItem : BarItem
	{
		private object editValue;

		public RepositoryItem Edit { get; set; }

		/// <summary>Raised with sender = this item when the editor closes.</summary>
		public event ItemClickEventHandler HiddenEditor;

		public object EditValue
		{
			get { return editValue; }
			set
			{
				editValue = value;
				foreach (ToolStripItem entry in entries)
					((EditorPanel)((ToolStripControlHost)entry).Control).SetValue(value);
			}
		}

		protected override ToolStripItem CreateEntry(ToolStrip strip)
		{
			EditorPanel panel = new EditorPanel();
			ToolStripControlHost entry = new ToolStripControlHost(panel);
			panel.SetValue(editValue);
			panel.Box.KeyPress += delegate(object sender, KeyPressEventArgs e)
			{
				RepositoryItemTextEdit textEdit = Edit as RepositoryItemTextEdit;
				if (textEdit != null)
					textEdit.RaiseKeyPress(panel.Box, e);
			};
			panel.Box.KeyDown += delegate(object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Enter)
					CloseEditor(panel, entry);
			};
			panel.Box.Leave += delegate { CloseEditor(panel, entry); };
			ToolStripDropDown menu = strip as ToolStripDropDown;
			if (menu != null)
				menu.Closed += delegate { CloseEditor(panel, entry); };
			return entry;
		}

		/// <summary>A click in the entry goes to the text box and leaves the menus open.</summary>
		protected override void OnClick(BarItemLink link)
		{
			RaiseItemClick(link);
		}

		private void CloseEditor(EditorPanel panel, ToolStripItem entry)
		{
			if (!panel.Editing)
				return;
			panel.Editing = false;
			editValue = panel.Box.Text;
			if (HiddenEditor != null)
				HiddenEditor(this, new ItemClickEventArgs(this, new BarItemLink(entry)));
		}

		/// <summary>The caption (as the control's Text) and the text box of one menu entry.</summary>
		private sealed class EditorPanel : Panel
		{
			private readonly Label label = new Label();
			internal readonly TextBox Box = new TextBox();
			internal bool Editing;

			public EditorPanel()
			{
				label.AutoSize = true;
				Box.Width = 70;
				Controls.Add(label);
				Controls.Add(Box);
				Box.Enter += delegate { Editing = true; };
				Box.KeyPress += delegate(object sender, KeyPressEventArgs e) { Editing = e.KeyChar != (char)Keys.Return; };
			}

			public override string Text
			{
				get { return label.Text; }
				set
				{
					label.Text = value;
					FitToText();
				}
			}

			protected override void OnFontChanged(EventArgs e)
			{
				base.OnFontChanged(e);
				FitToText();
			}

			/// <summary>The caption on the left, the box after it, both centred in the height of the box.</summary>
			private void FitToText()
			{
				Box.Location = new Point(label.PreferredWidth + 12, 2);
				label.Location = new Point(4, 2 + (Box.Height - label.PreferredHeight) / 2);
				Size = new Size(Box.Right + 4, Box.Height + 4);
			}

			internal void SetValue(object value)
			{
				Box.Text = Convert.ToString(value);
			}
		}
	}

	/// <summary>A context menu of items, shown by BarManager.SetPopupContextMenu.</summary>
	public class PopupMenu : Component, ISupportInitialize
	{
		private ContextMenuStrip menu;

		public PopupMenu(IContainer container)
		{
			LinksPersistInfo = new LinksInfo();
			if (container != null)
				container.Add(this);
		}

		public LinksInfo LinksPersistInfo { get; private set; }

		public BarManager Manager { get; set; }

		public string Name { get; set; }

		/// <summary>Raised before the menu shows.</summary>
		public event EventHandler Popup;

		public void ShowPopup(Point screenPoint)
		{
			if (menu == null)
			{
				menu = new ContextMenuStrip();
				LinksPersistInfo.AddTo(menu);
			}
			if (Popup != null)
				Popup(this, EventArgs.Empty);
			menu.Show(screenPoint);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && menu != null)
				menu.Dispose();
			base.Dispose(disposing);
		}
	}
}
