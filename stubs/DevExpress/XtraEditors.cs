// Stand-in for DevExpress (DevExpress.XtraEditors, .Controls, .Repository): NOT the real library. A small
// replacement written on plain Windows Forms from what this project's code calls, because DevExpress cannot
// be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// This stub is an empty plain Form with no skin painting, unlike DevExpress XtraForm.
	/// </summary>
	public class XtraForm : Form
	{
	}

	public class SimpleButton : Button
	{
	}

	public class LabelControl : Label
	{
		public LabelControl()
		{
			AutoSize = true;
		}
	}

	public enum ImageLocation
	{
		MiddleCenter
	}

	public class CheckEdit : CheckBox
	{
		public CheckEdit()
		{
			Properties = new RepositoryItemCheckEdit();
			Properties.OwnerEdit = this;
		}

		public RepositoryItemCheckEdit Properties { get; private set; }
	}

	/// <summary>
	/// A drop-down list of the rows of Properties.DataSource, showing DisplayMember. EditValue holds the
	/// ValueMember of the chosen row, or any value set from code that matches no row.
	/// </summary>
	public class LookUpEdit : ComboBox
	{
		private readonly List<object> rows = new List<object>();
		private object editValue;
		private bool filling;

		public LookUpEdit()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			Properties = new RepositoryItemLookUpEdit();
			Properties.OwnerEdit = this;
		}

		public RepositoryItemLookUpEdit Properties { get; private set; }

		public event EventHandler EditValueChanged;

		public object EditValue
		{
			get { return editValue; }
			set
			{
				if (Equals(editValue, value))
					return;
				editValue = value;
				ShowEditValue();
				if (EditValueChanged != null)
					EditValueChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>The element of the DataSource whose ValueMember equals EditValue, or null.</summary>
		public object GetSelectedDataRow()
		{
			int index = FindRow(editValue);
			return index < 0 ? null : rows[index];
		}

		/// <summary>Lists the rows again after DataSource, DisplayMember or ValueMember changed.</summary>
		internal void FillRows()
		{
			filling = true;
			rows.Clear();
			Items.Clear();
			IList list = Properties.DataSource == null ? null : ListBindingHelper.GetList(Properties.DataSource) as IList;
			if (list != null)
			{
				foreach (object row in list)
				{
					rows.Add(row);
					object text = Field(row, Properties.DisplayMember);
					Items.Add(text == null ? "" : text.ToString());
				}
			}
			filling = false;
			ShowEditValue();
		}

		internal void ApplyAppearance()
		{
			if (Properties.Appearance.UsedFont != null)
				Font = Properties.Appearance.UsedFont;
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (!filling && SelectedIndex >= 0)
				EditValue = Field(rows[SelectedIndex], Properties.ValueMember);
		}

		private void ShowEditValue()
		{
			filling = true;
			SelectedIndex = FindRow(editValue);
			filling = false;
		}

		private int FindRow(object value)
		{
			for (int i = 0; i < rows.Count; i++)
			{
				if (Equals(Field(rows[i], Properties.ValueMember), value))
					return i;
			}
			return -1;
		}

		/// <summary>The member of a row named by a DisplayMember or ValueMember; the row itself for an empty name.</summary>
		private static object Field(object row, string member)
		{
			if (string.IsNullOrEmpty(member))
				return row;
			PropertyDescriptor property = TypeDescriptor.GetProperties(row).Find(member, false);
			return property == null ? null : property.GetValue(row);
		}
	}
}

namespace DevExpress.XtraEditors.Controls
{
	public enum ButtonPredefines
	{
		Combo,
		Glyph
	}

	public class EditorButton
	{
		public EditorButton(ButtonPredefines kind)
		{
		}

		/// <summary>
		/// This stub keeps only caption, enabled and visible. DevExpress also keeps kind, width,
		/// image, shortcut, tooltip and tag.
		/// </summary>
		public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
			ImageLocation imageLocation, Image image, KeyShortcut shortcut, AppearanceObject appearance, string toolTip,
			object tag, object superTip, bool enableImageTransparency)
		{
			Caption = caption;
			Enabled = enabled;
			Visible = visible;
		}

		public string Caption { get; set; }

		public bool Enabled { get; set; }

		public bool Visible { get; set; }

		/// <summary>The position of the button in its owner's Buttons.</summary>
		public int Index
		{
			get { return Collection == null ? -1 : Collection.IndexOf(this); }
		}

		internal EditorButtonCollection Collection { get; set; }
	}

	public class EditorButtonCollection : Collection<EditorButton>
	{
		public void AddRange(EditorButton[] buttons)
		{
			foreach (EditorButton button in buttons)
				Add(button);
		}

		protected override void InsertItem(int index, EditorButton item)
		{
			item.Collection = this;
			base.InsertItem(index, item);
		}
	}

	public class LookUpColumnInfo
	{
		/// <summary>
		/// This stub ignores the field name and caption, so the list shows DisplayMember only.
		/// DevExpress lists these columns in the drop-down.
		/// </summary>
		public LookUpColumnInfo(string fieldName, string caption)
		{
		}
	}

	public class LookUpColumnInfoCollection : Collection<LookUpColumnInfo>
	{
		public void AddRange(LookUpColumnInfo[] columns)
		{
			foreach (LookUpColumnInfo column in columns)
				Add(column);
		}
	}

	public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

	public class ChangingEventArgs : CancelEventArgs
	{
		/// <summary>
		/// This stub drops oldValue and has no OldValue property, unlike DevExpress, which keeps
		/// both values.
		/// </summary>
		public ChangingEventArgs(object oldValue, object newValue)
		{
			NewValue = newValue;
		}

		public object NewValue { get; set; }
	}

	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

	public class ButtonPressedEventArgs : EventArgs
	{
		public ButtonPressedEventArgs(EditorButton button)
		{
			Button = button;
		}

		public EditorButton Button { get; private set; }
	}
}

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>Settings and events of an editor, shared by the cells or menu items that use it.</summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		public bool AutoHeight { get; set; }

		public string Name { get; set; }

		/// <summary>The stand-alone editor these are the Properties of, if any.</summary>
		internal Control OwnerEdit { get; set; }

		public void BeginInit()
		{
		}

		public virtual void EndInit()
		{
		}
	}

	public class RepositoryItemCollection : Collection<RepositoryItem>
	{
		public void AddRange(RepositoryItem[] items)
		{
			foreach (RepositoryItem item in items)
				Add(item);
		}
	}

	public class RepositoryItemCheckEdit : RepositoryItem
	{
		private string caption;

		public event ChangingEventHandler EditValueChanging;

		public string Caption
		{
			get { return caption; }
			set
			{
				caption = value;
				if (OwnerEdit != null)
					OwnerEdit.Text = value;
			}
		}

		internal void RaiseEditValueChanging(object sender, ChangingEventArgs e)
		{
			if (EditValueChanging != null)
				EditValueChanging(sender, e);
		}
	}

	public class RepositoryItemTextEdit : RepositoryItem
	{
		public event KeyPressEventHandler KeyPress;

		internal void RaiseKeyPress(object sender, KeyPressEventArgs e)
		{
			if (KeyPress != null)
				KeyPress(sender, e);
		}
	}

	public class RepositoryItemButtonEdit : RepositoryItemTextEdit
	{
		public RepositoryItemButtonEdit()
		{
			Buttons = new EditorButtonCollection();
		}

		public EditorButtonCollection Buttons { get; private set; }

		public bool ReadOnly { get; set; }

		public event ButtonPressedEventHandler ButtonClick;

		internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e)
		{
			if (ButtonClick != null)
				ButtonClick(sender, e);
		}
	}

	public class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
	{
		private object dataSource;
		private string displayMember;
		private string valueMember;

		public RepositoryItemLookUpEdit()
		{
			Appearance = new AppearanceObject();
			Columns = new LookUpColumnInfoCollection();
		}

		public AppearanceObject Appearance { get; private set; }

		public LookUpColumnInfoCollection Columns { get; private set; }

		public string NullText { get; set; }

		public object DataSource
		{
			get { return dataSource; }
			set
			{
				dataSource = value;
				Refill();
			}
		}

		public string DisplayMember
		{
			get { return displayMember; }
			set
			{
				displayMember = value;
				Refill();
			}
		}

		public string ValueMember
		{
			get { return valueMember; }
			set
			{
				valueMember = value;
				Refill();
			}
		}

		public override void EndInit()
		{
			LookUpEdit edit = OwnerEdit as LookUpEdit;
			if (edit != null)
				edit.ApplyAppearance();
		}

		private void Refill()
		{
			LookUpEdit edit = OwnerEdit as LookUpEdit;
			if (edit != null)
				edit.FillRows();
		}
	}
}
