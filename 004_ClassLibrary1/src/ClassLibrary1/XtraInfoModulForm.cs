namespace ClassLibrary1
{

  using System.Reflection;
  using System.Windows.Forms;
  using DevExpress.XtraEditors;

  /// <summary>
  /// Информация о модуле карты: имя и версия сборки
  /// </summary>
  public class XtraInfoModulForm : XtraForm
  {
    public XtraInfoModulForm()
    {
      // The executing assembly is this map module, so the name and version shown are the module's,
      // not the shell's.
      AssemblyName name = Assembly.GetExecutingAssembly().GetName();
      LabelControl label = new LabelControl();
      // The \n splits the label into two lines, and AutoSize sizes it to fit both.
      label.Text = string.Format("Модуль векторной карты\n{0}, версия {1}", name.Name, name.Version);
      label.Location = new System.Drawing.Point(12, 12);
      label.AutoSize = true;
      SimpleButton button = new SimpleButton();
      button.Text = "OK";
      button.DialogResult = DialogResult.OK;
      button.Location = new System.Drawing.Point(100, 70);
      Text = "Информация";
      ClientSize = new System.Drawing.Size(280, 110);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      AcceptButton = button;
      Controls.Add(label);
      Controls.Add(button);
    }
  }
}
