// Stand-in for DevExpress (DevExpress.XtraBars.Docking, .Docking2010): NOT the real library. A small replacement
// written on plain Windows Forms from what this project's code calls, because DevExpress cannot be had here.
// A dock panel draws its caption and close button itself, so Controls[0] stays the control put into it.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010.Views;

namespace DevExpress.XtraBars.Docking
{
	public enum DockingStyle
	{
		Left,
		Right,
		Fill
	}

	public delegate void DockPanelEventHandler(object sender, DockPanelEventArgs e);

	public class DockPanelEventArgs : EventArgs
	{
		public DockPanelEventArgs(DockPanel panel)
		{
			Panel = panel;
		}

		public DockPanel Panel { get; private set; }
	}

	public class DockPanelCollection : Collection<DockPanel>
	{
		public void AddRange(DockPanel[] panels)
		{
			foreach (DockPanel panel in panels)
				Add(panel);
		}
	}

	public class DockPanelOptions
	{
		private readonly DockPanel panel;
		private bool showCloseButton = true;

		internal DockPanelOptions(DockPanel panel)
		{
			this.panel = panel;
		}

		public bool ShowCloseButton
		{
			get { return showCloseButton; }
			set
			{
				showCloseButton = value;
				panel.Invalidate();
			}
		}
	}

	/// <summary>
	/// A panel docked to a side of the form, with a caption and a close button. Panels put into a panel
	/// (docked Fill) share its height one above the other, in proportion to their OriginalSize.
	/// </summary>
	public class DockPanel : Panel
	{
		private const int CaptionHeight = 20;
		private const int SizingEdge = 4;
		private DockingStyle dock;
		private Point dragStart;
		private Size dragSize = Size.Empty;

		public DockPanel()
		{
			ID = Guid.NewGuid();
			Options = new DockPanelOptions(this);
			OriginalSize = new Size(200, 200);
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		/// <summary>Raised when the close button hid the panel.</summary>
		public event DockPanelEventHandler ClosedPanel;

		public Guid ID { get; set; }

		public DockPanelOptions Options { get; private set; }

		public Size OriginalSize { get; set; }

		public new DockingStyle Dock
		{
			get { return dock; }
			set
			{
				dock = value;
				ApplyDock();
			}
		}

		/// <summary>The area under the caption; a panel that holds panels has no caption of its own.</summary>
		public override Rectangle DisplayRectangle
		{
			get
			{
				Rectangle area = ContentBounds;
				if (HasPanels)
					return area;
				return new Rectangle(area.X, area.Y + CaptionHeight, area.Width, Math.Max(0, area.Height - CaptionHeight));
			}
		}

		private bool HasPanels
		{
			get { return Controls.OfType<DockPanel>().Any(); }
		}

		/// <summary>The client area less the edge that sizes a panel docked to the form.</summary>
		private Rectangle ContentBounds
		{
			get
			{
				Rectangle area = ClientRectangle;
				if (base.Dock == DockStyle.Left || base.Dock == DockStyle.Right)
					area.Width = Math.Max(0, area.Width - SizingEdge);
				if (base.Dock == DockStyle.Right)
					area.X += SizingEdge;
				return area;
			}
		}

		private Rectangle CaptionBounds
		{
			get { return new Rectangle(ContentBounds.X, ContentBounds.Y, ContentBounds.Width, CaptionHeight); }
		}

		private Rectangle CloseButtonBounds
		{
			get { return new Rectangle(CaptionBounds.Right - CaptionHeight + 2, CaptionBounds.Y + 2, CaptionHeight - 4, CaptionHeight - 4); }
		}

		private bool OnSizingEdge(Point point)
		{
			return (base.Dock != DockStyle.None && base.Dock != DockStyle.Fill) && !ContentBounds.Contains(point) && ClientRectangle.Contains(point);
		}

		/// <summary>Inside another panel the place is set by that panel; elsewhere by the form's docking.</summary>
		private void ApplyDock()
		{
			if (Parent is DockPanel)
			{
				base.Dock = DockStyle.None;
				return;
			}
			switch (dock)
			{
				case DockingStyle.Left:
					base.Dock = DockStyle.Left;
					break;
				case DockingStyle.Right:
					base.Dock = DockStyle.Right;
					break;
				case DockingStyle.Fill:
					base.Dock = DockStyle.Fill;
					break;
			}
		}

		protected override void OnParentChanged(EventArgs e)
		{
			ApplyDock();
			base.OnParentChanged(e);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			DockPanel[] panels = Controls.OfType<DockPanel>().Where(panel => panel.Visible).ToArray();
			Rectangle area = ContentBounds;
			int total = panels.Sum(panel => Math.Max(1, panel.OriginalSize.Height));
			int top = 0;
			for (int i = 0; i < panels.Length; i++)
			{
				int height = i == panels.Length - 1 ? area.Height - top : area.Height * Math.Max(1, panels[i].OriginalSize.Height) / total;
				panels[i].SetBounds(area.X, area.Y + top, area.Width, height);
				top += height;
			}
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			e.Control.VisibleChanged += delegate { PerformLayout(); };
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (HasPanels)
				return;
			Rectangle caption = CaptionBounds;
			e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, caption);
			caption.Inflate(-4, 0);
			if (Options.ShowCloseButton)
				caption.Width -= CaptionHeight;
			TextRenderer.DrawText(e.Graphics, Text, Font, caption, SystemColors.ActiveCaptionText,
				TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
			if (Options.ShowCloseButton)
				ControlPaint.DrawCaptionButton(e.Graphics, CloseButtonBounds, CaptionButton.Close, ButtonState.Normal);
		}

		/// <summary>Dragging the inner edge of a panel docked to the form changes its width.</summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left || !OnSizingEdge(e.Location))
				return;
			dragStart = MousePosition;
			dragSize = Size;
			Capture = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (dragSize.IsEmpty)
			{
				Cursor = OnSizingEdge(e.Location) ? Cursors.VSplit : Cursors.Default;
				return;
			}
			int dx = MousePosition.X - dragStart.X;
			if (base.Dock == DockStyle.Left)
				Width = Math.Max(SizingEdge + 20, dragSize.Width + dx);
			else if (base.Dock == DockStyle.Right)
				Width = Math.Max(SizingEdge + 20, dragSize.Width - dx);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			dragSize = Size.Empty;
			Capture = false;
		}

		/// <summary>The close button hides the panel and raises ClosedPanel.</summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (e.Button != MouseButtons.Left || HasPanels || !Options.ShowCloseButton || !CloseButtonBounds.Contains(e.Location))
				return;
			Visible = false;
			if (ClosedPanel != null)
				ClosedPanel(this, new DockPanelEventArgs(this));
		}
	}

	/// <summary>The client area of a dock panel.</summary>
	public class ControlContainer : Panel
	{
		public ControlContainer()
		{
			Dock = DockStyle.Fill;
		}
	}

	/// <summary>Docks panels to the form, adds and removes them, and saves and restores their layout.</summary>
	public class DockManager : Component, ISupportInitialize
	{
		public DockManager(IContainer container)
		{
			RootPanels = new DockPanelCollection();
			Panels = new DockPanelCollection();
			TopZIndexControls = new StringCollection();
			if (container != null)
				container.Add(this);
		}

		public Control Form { get; set; }

		public BarManager MenuManager { get; set; }

		public DockPanelCollection RootPanels { get; private set; }

		/// <summary>Every panel: the root panels, the panels inside them and the added ones.</summary>
		public DockPanelCollection Panels { get; private set; }

		/// <summary>Type names of the form's controls that stay outside the dock panels (the bars).</summary>
		public StringCollection TopZIndexControls { get; private set; }

		public DockPanel AddPanel(DockingStyle dock)
		{
			DockPanel panel = new DockPanel();
			panel.Dock = dock;
			panel.Text = "Panel" + (Panels.Count + 1);
			Panels.Add(panel);
			RootPanels.Add(panel);
			Form.Controls.Add(panel);
			ArrangeForm();
			return panel;
		}

		public void RemovePanel(DockPanel panel)
		{
			Panels.Remove(panel);
			RootPanels.Remove(panel);
			if (panel.Parent != null)
				panel.Parent.Controls.Remove(panel);
			panel.Dispose();
		}

		/// <summary>Writes each panel's ID, place, size, caption and the ID of the panel holding it.</summary>
		public void SaveLayoutToStream(Stream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(Panels.Count);
			foreach (DockPanel panel in Panels)
			{
				writer.Write(panel.ID.ToByteArray());
				writer.Write((int)panel.Dock);
				writer.Write(panel.Width);
				writer.Write(panel.Height);
				writer.Write(panel.Text ?? "");
				DockPanel holder = panel.Parent as DockPanel;
				writer.Write((holder == null ? Guid.Empty : holder.ID).ToByteArray());
			}
			writer.Flush();
		}

		/// <summary>Gives saved panels their place and size again; a saved panel that is missing is added.</summary>
		public void RestoreLayoutFromStream(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				Guid id = new Guid(reader.ReadBytes(16));
				DockingStyle dock = (DockingStyle)reader.ReadInt32();
				Size size = new Size(reader.ReadInt32(), reader.ReadInt32());
				string text = reader.ReadString();
				Guid holderId = new Guid(reader.ReadBytes(16));
				DockPanel panel = Panels.FirstOrDefault(p => p.ID == id);
				if (panel == null)
				{
					panel = AddPanel(dock);
					panel.ID = id;
					panel.Text = text;
					DockPanel holder = Panels.FirstOrDefault(p => p.ID == holderId);
					if (holder != null)
					{
						RootPanels.Remove(panel);
						holder.Controls.Add(panel);
					}
				}
				panel.Dock = dock;
				panel.Size = size;
			}
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			foreach (DockPanel panel in RootPanels)
				AddWithInnerPanels(panel);
			if (Form != null)
				ArrangeForm();
		}

		private void AddWithInnerPanels(DockPanel panel)
		{
			if (!Panels.Contains(panel))
				Panels.Add(panel);
			foreach (DockPanel inner in panel.Controls.OfType<DockPanel>())
				AddWithInnerPanels(inner);
		}

		/// <summary>
		/// Orders the form's controls for docking: the bars outermost, then the dock panels, and a Fill
		/// control (the MDI client) last, in the space left.
		/// </summary>
		private void ArrangeForm()
		{
			// Walking from the back keeps the order of the moved controls among themselves.
			Control[] controls = Form.Controls.Cast<Control>().Reverse().ToArray();
			foreach (Control control in controls.Where(control => control is DockPanel))
				control.BringToFront();
			foreach (Control control in controls.Where(control => control.Dock == DockStyle.Fill))
				control.BringToFront();
			controls = Form.Controls.Cast<Control>().ToArray();
			foreach (Control control in controls.Where(control => TopZIndexControls.Contains(control.GetType().FullName)))
				control.SendToBack();
		}
	}
}

namespace DevExpress.XtraBars.Docking2010
{
	/// <summary>Holds the document views of an MDI form; no document is ever added in this program.</summary>
	public class DocumentManager : Component, ISupportInitialize
	{
		public DocumentManager(IContainer container)
		{
			ViewCollection = new ViewCollection();
			if (container != null)
				container.Add(this);
		}

		public Form MdiParent { get; set; }

		public BaseView View { get; set; }

		public ViewCollection ViewCollection { get; private set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	public class ViewCollection : Collection<BaseView>
	{
		public void AddRange(BaseView[] views)
		{
			foreach (BaseView view in views)
				Add(view);
		}
	}
}

namespace DevExpress.XtraBars.Docking2010.Views
{
	public class BaseView : Component, ISupportInitialize
	{
		public BaseView(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
	public class TabbedView : BaseView
	{
		public TabbedView(IContainer container)
			: base(container)
		{
		}
	}
}
