using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace NavigatorShell
{
	/// <summary>
	/// The Help dialog: name and version of the program, read from its assembly.
	/// </summary>
	public class XtraInfoProgForm : XtraForm
	{
		public XtraInfoProgForm()
		{
			AssemblyName name = Assembly.GetExecutingAssembly().GetName();
			LabelControl nameLabel = new LabelControl();
			nameLabel.AutoSize = true;
			nameLabel.Location = new Point(16, 16);
			nameLabel.Text = name.Name;
			LabelControl versionLabel = new LabelControl();
			versionLabel.AutoSize = true;
			versionLabel.Location = new Point(16, 40);
			versionLabel.Text = "Версия " + name.Version;
			SimpleButton okButton = new SimpleButton();
			okButton.Location = new Point(152, 72);
			okButton.Size = new Size(75, 23);
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			Controls.Add(nameLabel);
			Controls.Add(versionLabel);
			Controls.Add(okButton);
			AcceptButton = okButton;
			// OK is also the cancel button, so Esc closes the dialog with DialogResult.OK, just as
			// Enter does.
			CancelButton = okButton;
			ClientSize = new Size(243, 108);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "О программе";
		}
	}
}
