namespace NavigatorShell
{
    partial class XtraSelectPortForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LookUpEdit _PortsLookUpEdit;
        private DevExpress.XtraEditors.SimpleButton _cancelSimpleButton;
        public int CountFindProt = 0;
        public string PortName = "";

        public XtraSelectPortForm()
        {
            if (DesignMode)
                return;

            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._PortsLookUpEdit = new DevExpress.XtraEditors.LookUpEdit();
            this._cancelSimpleButton = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this._PortsLookUpEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // _PortsLookUpEdit
            // 
            this._PortsLookUpEdit.EditValue = "(не найдено)";
            this._PortsLookUpEdit.Location = new System.Drawing.Point(12, 12);
            this._PortsLookUpEdit.Name = "_PortsLookUpEdit";
            this._PortsLookUpEdit.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._PortsLookUpEdit.Properties.Appearance.Options.UseFont = true;
            this._PortsLookUpEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this._PortsLookUpEdit.Size = new System.Drawing.Size(141, 26);
            this._PortsLookUpEdit.TabIndex = 1;
            // 
            // _cancelSimpleButton
            // 
            this._cancelSimpleButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelSimpleButton.Location = new System.Drawing.Point(108, 70);
            this._cancelSimpleButton.Name = "_cancelSimpleButton";
            this._cancelSimpleButton.Size = new System.Drawing.Size(75, 23);
            this._cancelSimpleButton.TabIndex = 2;
            this._cancelSimpleButton.Text = "Отмена";
            this._cancelSimpleButton.Click += new System.EventHandler(this.xtraResourcesForm_Click);
            // 
            // XtraSelectPortForm
            // 
            this.AcceptButton = this._cancelSimpleButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(195, 105);
            this.Controls.Add(this._cancelSimpleButton);
            this.Controls.Add(this._PortsLookUpEdit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "XtraListResources";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "COM порты";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.XtraFormSettings_FormClosing);
            this.Shown += new System.EventHandler(this.XtraListResources_Shown);
            ((System.ComponentModel.ISupportInitialize)(this._PortsLookUpEdit.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
