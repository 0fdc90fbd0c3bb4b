/*
 * Shows a dialog for choosing a start and a destination checkpoint and turns the choice into a
 * list of route coordinates. The caller fills groupCheckPoints and may preset firstSelectedName,
 * secondSelectedName and trackData before showing the form. The Shown handler preselects both
 * lookups and caches the centre of each checkpoint's first ExternalPoint. The change handlers keep
 * those cached coordinates in step with the user's picks. Either route button then fills
 * routePoints, sets confirmed and closes the form, and the caller reads both values afterwards.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Shared;

namespace NavigatorShell
{
  public partial class xfGetDirectionsChpForm : XtraForm
  {
    /// <summary>
    /// Serves as the data source for both lookups and must be set before the form is shown.
    /// </summary>
    internal GroupCheckPoint[] groupCheckPoints;
    /// <summary>
    /// Becomes true only when a route button builds routePoints while _init is true; Cancel never
    /// sets it.
    /// </summary>
    internal bool confirmed;
    /// <summary>
    /// Cleared in Shown when the first checkpoint has no usable ExternalPoint; after that, both
    /// route buttons close the form without building a route.
    /// </summary>
    private bool _init = true;
    /// <summary>
    /// Cached start (A) and destination (B) coordinates, taken from the centre of the chosen
    /// checkpoint's ExternalPoint[0].
    /// </summary>
    private double _latA;
    private double _lonA;
    private double _latB;
    private double _lonB;
    /// <summary>
    /// These act as both input and output: a preset value preselects its lookup, and the final
    /// choice is written back here.
    /// </summary>
    internal string firstSelectedName;
    internal string secondSelectedName;
    internal LatLonDouble[] routePoints;
    /// <summary>
    /// The current position; when it is null, the "from current point" option is disabled.
    /// </summary>
    internal TheTrackData trackData;
    private System.ComponentModel.IContainer components;

    public xfGetDirectionsChpForm()
    {
      this.InitializeComponent();
    }


    private void xfGetDirectionsChpForm_Shown(object sender, EventArgs e)
    {
      // Forcing the box off means neither route button reads a null trackData.
      if (this.trackData == null)
      {
        this.checkCurrent.Checked = false;
        this.checkCurrent.Enabled = false;
      }
      // Only the first checkpoint is validated, because it is the fallback for a missing or
      // unknown preset name.
      if (this.groupCheckPoints != null && this.groupCheckPoints.Length >= 1 && this.groupCheckPoints[0].ExternalPoint != null &&
          this.groupCheckPoints[0].ExternalPoint.Length >= 1)
      {
        this.cmbTo.Properties.DataSource = this.cmbFrom.Properties.DataSource = this.groupCheckPoints;
        try
        {
          if (!string.IsNullOrEmpty(this.firstSelectedName))
          {
            // Takes the first checkpoint whose name matches. For example, a preset "X" that is
            // absent gives an empty chp and falls back to element 0. A match with a null
            // ExternalPoint throws here and lands in the catch.
            LatLonDouble[] chp = this.groupCheckPoints.Where(gr => gr.NameCheckPoint == this.firstSelectedName).Select(gr =>
              {
                var latLonDouble = new LatLonDouble();
                latLonDouble.Longitude = gr.ExternalPoint[0].CenterLng;
                latLonDouble.Latitude = gr.ExternalPoint[0].CenterLat;
                return latLonDouble;
              }).ToArray();
            if (chp != null && chp.Length >= 1)
            {
              this.cmbFrom.EditValue = this.firstSelectedName;
              this._latA = chp[0].Latitude;
              this._lonA = chp[0].Longitude;
            }
            else
            {
              this.firstSelectedName = this.groupCheckPoints[0].NameCheckPoint;
              this.cmbFrom.EditValue = this.firstSelectedName;
              this._latA = this.groupCheckPoints[0].ExternalPoint[0].CenterLat;
              this._lonA = this.groupCheckPoints[0].ExternalPoint[0].CenterLng;
            }
          }
          else
          {
            this.firstSelectedName = this.groupCheckPoints[0].NameCheckPoint;
            this.cmbFrom.EditValue = this.firstSelectedName;
            this._latA = this.groupCheckPoints[0].ExternalPoint[0].CenterLat;
            this._lonA = this.groupCheckPoints[0].ExternalPoint[0].CenterLng;
          }
          if (!string.IsNullOrEmpty(this.secondSelectedName))
          {
            LatLonDouble[] chp = this.groupCheckPoints.Where(gr => gr.NameCheckPoint == this.secondSelectedName).Select(gr =>
            {
              var latLonDouble = new LatLonDouble();
              latLonDouble.Longitude = gr.ExternalPoint[0].CenterLng;
              latLonDouble.Latitude = gr.ExternalPoint[0].CenterLat;
              return latLonDouble;
            }).ToArray();
            if (chp != null && chp.Length >= 1)
            {
              this.cmbTo.EditValue = this.secondSelectedName;
              this._latB = chp[0].Latitude;
              this._lonB = chp[0].Longitude;
            }
            else
            {
              this.secondSelectedName = this.groupCheckPoints[0].NameCheckPoint;
              this.cmbTo.EditValue = this.secondSelectedName;
              this._latB = this.groupCheckPoints[0].ExternalPoint[0].CenterLat;
              this._lonB = this.groupCheckPoints[0].ExternalPoint[0].CenterLng;
            }
          }
          else
          {
            this.secondSelectedName = this.groupCheckPoints[0].NameCheckPoint;
            this.cmbTo.EditValue = this.secondSelectedName;
            this._latB = this.groupCheckPoints[0].ExternalPoint[0].CenterLat;
            this._lonB = this.groupCheckPoints[0].ExternalPoint[0].CenterLng;
          }
        }
        catch
        {
          // Any failure resets both ends to the first checkpoint.
          this.cmbFrom.EditValue = this.cmbTo.EditValue = this.firstSelectedName = this.secondSelectedName = this.groupCheckPoints[0].NameCheckPoint;
          this._latA = this._latB = this.groupCheckPoints[0].ExternalPoint[0].CenterLat;
          this._lonA = this._lonB = this.groupCheckPoints[0].ExternalPoint[0].CenterLng;
        }

        // Subscribed only after preselection, so setting EditValue above does not fire these
        // handlers.
        this.cmbFrom.EditValueChanged += this.cmbFrom_EditValueChanged;
        this.cmbTo.EditValueChanged += this.cmbTo_EditValueChanged;
      }
      else
        this._init = false;
    }

    private void cancelBtn_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    private void getDirectionBtn_Click(object sender, EventArgs e)
    {
      if (this._init)
      {
        // When checked, the route is [current, A, B]; otherwise it is [A, B].
        if (this.checkCurrent.Checked)
        {
          this.routePoints = new LatLonDouble[3];
          this.routePoints[0] = new LatLonDouble
          {
            Latitude = this.trackData.Lat,
            Longitude = this.trackData.Lng
          };
          this.routePoints[1] = new LatLonDouble
          {
            Latitude = this._latA,
            Longitude = this._lonA
          };
          this.routePoints[2] = new LatLonDouble
          {
            Latitude = this._latB,
            Longitude = this._lonB
          };
        }
        else
        {
          this.routePoints = new LatLonDouble[2];
          this.routePoints[0] = new LatLonDouble
          {
            Latitude = this._latA,
            Longitude = this._lonA
          };
          this.routePoints[1] = new LatLonDouble
          {
            Latitude = this._latB,
            Longitude = this._lonB
          };
        }
        this.confirmed = true;
      }
      this.Close();
    }

    private void cmbFrom_EditValueChanged(object sender, EventArgs e)
    {
      // A row that is not a GroupCheckPoint, or has no ExternalPoint, is ignored, so the previous
      // coordinates and name are kept.
      GroupCheckPoint selectedDataRow = this.cmbFrom.GetSelectedDataRow() as GroupCheckPoint;
      if (selectedDataRow == null || selectedDataRow.ExternalPoint == null ||
          selectedDataRow.ExternalPoint.Length < 1)
        return;
      this._latA = selectedDataRow.ExternalPoint[0].CenterLat;
      this._lonA = selectedDataRow.ExternalPoint[0].CenterLng;
      this.firstSelectedName = this.cmbFrom.EditValue as string;
    }

    private void cmbTo_EditValueChanged(object sender, EventArgs e)
    {
      GroupCheckPoint selectedDataRow = this.cmbTo.GetSelectedDataRow() as GroupCheckPoint;
      if (selectedDataRow == null || selectedDataRow.ExternalPoint == null ||
          selectedDataRow.ExternalPoint.Length < 1)
        return;
      this._latB = selectedDataRow.ExternalPoint[0].CenterLat;
      this._lonB = selectedDataRow.ExternalPoint[0].CenterLng;
      this.secondSelectedName = this.cmbTo.EditValue as string;
    }

    /// <summary>
    /// Handles allBtn, which is also the form's AcceptButton. It routes through every checkpoint in
    /// list order, optionally starting from the current position.
    /// </summary>
    private void simpleButton5_Click(object sender, EventArgs e)
    {
      if (this._init)
      {
        // num is the write index into routePoints; it starts at 1 when slot 0 holds the current
        // position.
        int num = 0;
        if (this.checkCurrent.Checked)
        {
          num = 1;
          // For example, 3 checkpoints with the box checked give 4 slots: current, then the 3
          // checkpoints.
          this.routePoints = new LatLonDouble[this.groupCheckPoints.Length + 1];
          this.routePoints[0] = new LatLonDouble
          {
            Latitude = this.trackData.Lat,
            Longitude = this.trackData.Lng
          };
        }
        else
          this.routePoints = new LatLonDouble[this.groupCheckPoints.Length];
        // These values carry over between iterations, so a checkpoint without an ExternalPoint
        // repeats the previous coordinates. For example, [P, none, Q] gives [P, P, Q], and a
        // leading checkpoint without one gives (0, 0).
        double latitude = 0.0;
        double longitude = 0.0;
        for (int index = 0; index < this.groupCheckPoints.Length; ++index)
        {
          if (this.groupCheckPoints[index].ExternalPoint != null && this.groupCheckPoints[index].ExternalPoint.Length >= 1)
          {
            latitude = this.groupCheckPoints[index].ExternalPoint[0].CenterLat;
            longitude = this.groupCheckPoints[index].ExternalPoint[0].CenterLng;
          }
          this.routePoints[num] = new LatLonDouble
          {
            Latitude = latitude,
            Longitude = longitude
          };
          ++num;
        }
        this.confirmed = true;
      }
      this.Close();
    }
  }
}
