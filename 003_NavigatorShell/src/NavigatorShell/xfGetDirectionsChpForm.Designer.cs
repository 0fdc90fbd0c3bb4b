using System.ComponentModel;
using System.Resources;
using DevExpress.XtraEditors;
using System.Windows.Forms;
namespace NavigatorShell
{
  public partial class xfGetDirectionsChpForm
  {
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.cmbFrom = new DevExpress.XtraEditors.LookUpEdit();
      this.cmbTo = new DevExpress.XtraEditors.LookUpEdit();
      this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
      this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
      this.getDirectionBtn = new DevExpress.XtraEditors.SimpleButton();
      this.cancelBtn = new DevExpress.XtraEditors.SimpleButton();
      this.allBtn = new DevExpress.XtraEditors.SimpleButton();
      this.checkCurrent = new DevExpress.XtraEditors.CheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.cmbFrom.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cmbTo.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkCurrent.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // cmbFrom
      // 
      this.cmbFrom.Location = new System.Drawing.Point(108, 12);
      this.cmbFrom.Name = "cmbFrom";
      this.cmbFrom.Properties.Appearance.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.cmbFrom.Properties.Appearance.Options.UseFont = true;
      this.cmbFrom.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cmbFrom.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("NameCheckPoint", "Name")});
      this.cmbFrom.Properties.DisplayMember = "NameCheckPoint";
      this.cmbFrom.Properties.NullText = "--выберите--";
      this.cmbFrom.Properties.ValueMember = "NameCheckPoint";
      this.cmbFrom.Size = new System.Drawing.Size(210, 26);
      this.cmbFrom.TabIndex = 0;
      // 
      // cmbTo
      // 
      this.cmbTo.Location = new System.Drawing.Point(107, 44);
      this.cmbTo.Name = "cmbTo";
      this.cmbTo.Properties.Appearance.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.cmbTo.Properties.Appearance.Options.UseFont = true;
      this.cmbTo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cmbTo.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("NameCheckPoint", "Name")});
      this.cmbTo.Properties.DisplayMember = "NameCheckPoint";
      this.cmbTo.Properties.NullText = "--выберите--";
      this.cmbTo.Properties.ValueMember = "NameCheckPoint";
      this.cmbTo.Size = new System.Drawing.Size(211, 26);
      this.cmbTo.TabIndex = 1;
      // 
      // labelControl4
      // 
      this.labelControl4.Location = new System.Drawing.Point(4, 20);
      this.labelControl4.Name = "labelControl4";
      this.labelControl4.Size = new System.Drawing.Size(86, 13);
      this.labelControl4.TabIndex = 2;
      this.labelControl4.Text = "Пункт отправления";
      // 
      // labelControl5
      // 
      this.labelControl5.Location = new System.Drawing.Point(4, 52);
      this.labelControl5.Name = "labelControl5";
      this.labelControl5.Size = new System.Drawing.Size(97, 13);
      this.labelControl5.TabIndex = 3;
      this.labelControl5.Text = "Пункт назначения";
      // 
      // getDirectionBtn
      // 
      this.getDirectionBtn.Location = new System.Drawing.Point(164, 96);
      this.getDirectionBtn.Name = "getDirectionBtn";
      this.getDirectionBtn.Size = new System.Drawing.Size(154, 23);
      this.getDirectionBtn.TabIndex = 6;
      this.getDirectionBtn.Text = "Показать маршрут";
      this.getDirectionBtn.Click += new System.EventHandler(this.getDirectionBtn_Click);
      // 
      // cancelBtn
      // 
      this.cancelBtn.Location = new System.Drawing.Point(164, 125);
      this.cancelBtn.Name = "cancelBtn";
      this.cancelBtn.Size = new System.Drawing.Size(154, 23);
      this.cancelBtn.TabIndex = 7;
      this.cancelBtn.Text = "Отмена";
      this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
      // 
      // allBtn
      // 
      this.allBtn.Location = new System.Drawing.Point(4, 96);
      this.allBtn.Name = "allBtn";
      this.allBtn.Size = new System.Drawing.Size(154, 23);
      this.allBtn.TabIndex = 5;
      this.allBtn.Text = "Оптимальный маршрут";
      this.allBtn.Click += new System.EventHandler(this.simpleButton5_Click);
      // 
      // checkCurrent
      // 
      this.checkCurrent.Location = new System.Drawing.Point(2, 71);
      this.checkCurrent.Name = "checkCurrent";
      this.checkCurrent.Properties.Caption = "Откуда текущий пункт";
      this.checkCurrent.Size = new System.Drawing.Size(316, 19);
      this.checkCurrent.TabIndex = 4;
      // 
      // xfGetDirectionsChpForm
      // 
      this.AcceptButton = this.allBtn;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(325, 153);
      this.Controls.Add(this.checkCurrent);
      this.Controls.Add(this.allBtn);
      this.Controls.Add(this.cancelBtn);
      this.Controls.Add(this.getDirectionBtn);
      this.Controls.Add(this.labelControl5);
      this.Controls.Add(this.labelControl4);
      this.Controls.Add(this.cmbTo);
      this.Controls.Add(this.cmbFrom);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Margin = new System.Windows.Forms.Padding(4);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "xfGetDirectionsChpForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "xfGetDirectionsChpForm";
      this.Shown += new System.EventHandler(this.xfGetDirectionsChpForm_Shown);
      ((System.ComponentModel.ISupportInitialize)(this.cmbFrom.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cmbTo.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkCurrent.Properties)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    private LookUpEdit cmbFrom;
    private LookUpEdit cmbTo;
    private LabelControl labelControl4;
    private LabelControl labelControl5;
    private SimpleButton getDirectionBtn;
    private SimpleButton cancelBtn;
    private SimpleButton allBtn;
    private CheckEdit checkCurrent;
  }
}
