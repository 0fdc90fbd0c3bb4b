/*
 * Lets the user pick a serial port. The caller can set PortName beforehand and reads PortName and
 * CountFindProt afterwards. When the form is shown, the current port names fill the lookup, and
 * PortName is preselected if present, otherwise the first port. On closing, the chosen value is
 * copied to PortName and checked against a fresh port list: if it is still there, CountFindProt
 * gets the port count, otherwise both are cleared.
 */
using System;
using System.Windows.Forms;

namespace NavigatorShell
{
    /// <summary>
    /// Форма для выбора COM порта
    /// </summary>
    public partial class XtraSelectPortForm : DevExpress.XtraEditors.XtraForm
    {
        private void XtraListResources_Shown(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            try
            {
                string[] ports = System.IO.Ports.SerialPort.GetPortNames();

                System.Data.DataTable dt = new System.Data.DataTable();
                System.Data.DataColumn dc;
                dc = dt.Columns.Add("Name");

                _PortsLookUpEdit.Properties.DisplayMember = "Name";
                _PortsLookUpEdit.Properties.ValueMember = "Name";

                for (int i = 0; i < ports.Length; i++)
                {
                    dt.Rows.Add(ports[i]);
                }
                _PortsLookUpEdit.Properties.DataSource = dt;

                // For example, with ports {COM1, COM3}, PortName "COM3" selects COM3, but "COM5"
                // leaves this true and selects COM1.
                bool _bSelectFirst = true;
                for (int i = 0; i < ports.Length; i++)
                {
                    if (ports[i] == PortName)
                    {
                        _PortsLookUpEdit.EditValue = ports[i];
                        _bSelectFirst = false;
                        break;
                    }

                }
                if (_bSelectFirst)
                    _PortsLookUpEdit.EditValue = ports[0];

            }
            catch
            {
                // With no ports, ports[0] throws, which ends up here.
                PortName = "";
            }
        }

        private void xtraResourcesForm_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, where the selection is captured.
            Close();
        }

        private void XtraFormSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            PortName = _PortsLookUpEdit.EditValue.ToString();

            string[] ports = System.IO.Ports.SerialPort.GetPortNames();

            int i = 0;
            while (i < ports.Length)
            {
                if (ports[i] == PortName)
                    break;
                i++;
            }

            // The loop leaves i equal to ports.Length only when the name was not found.
            if (i == ports.Length)
            {
                PortName = "";
                CountFindProt = 0;
            }
            else
                CountFindProt = ports.Length;
        }
    }
}
