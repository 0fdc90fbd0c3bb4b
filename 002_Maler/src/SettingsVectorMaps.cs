/*
 * Holds the view state used to draw a vector map: the zoom with a cached product of zoom and pi,
 * pan offsets, level of detail, scale, 3D mode and the switches for POI markers and their text.
 * The current selection is kept as level/index pairs for points, polylines and polygons, and -1
 * means nothing is selected. The selection can be copied out to a SettingsSelect, restored from
 * one, or reset. Drawing code checks for cancellation by polling a ManualResetEvent without
 * waiting. Clone copies the value fields but shares the event and the abort delegate with the
 * original.
 */
using System;
using System.Drawing.Drawing2D;
using GeoClasses;
using System.Threading;

namespace Maler
{
    /// <summary>
    /// Установки для работы с векторной картой.
    /// Zoom-масштабирование карты.
    /// DeltaMouseX-смещение по оси X.
    /// DeltaMouseY-смещение по оси Y.
    /// </summary>
    public class SettingsVectorMaps : ICloneable
    {
        /// <summary>
        /// The setter keeps ZoomPi in step with the zoom; writing the internal _Zoom directly skips
        /// this and leaves ZoomPi stale. For example, Zoom = 2 makes ZoomPi about 6.283.
        /// </summary>
        public double Zoom
        {
            get
            {
                return _Zoom;
            }
            set
            {
                _Zoom = value;
                ZoomPi = _Zoom * Math.PI;
            }
        }
        public int DeltaMouseX;
        public int DeltaMouseY;
        public int levelOfDetail;
        public double MeterPerCentimeter = 1;
        public TypeMode3D typeMode3D;
        internal bool EnableDisableMalerPoi = true;
        internal bool EnableDisableMalerTextPoi = true;
        // Выбранный элемент
        internal int LevelSelectPolygone = -1;
        internal int LevelSelectPointers = -1;
        internal int LevelSelectPolyline = -1;
        /// <summary>
        /// Each Index field pairs with the Level field of the same object type; -1 in both is the
        /// state that ResetSelectSettings restores.
        /// </summary>
        internal int IndexSelectPolyline = -1;
        internal int IndexSelectPolygone = -1;
        internal int IndexSelectPointers = -1;
        internal double _Zoom = 1;
        /// <summary>
        /// The start value matches _Zoom = 1, so ZoomPi = 1 × π holds even before the setter runs.
        /// </summary>
        internal double ZoomPi = Math.PI;
        /// <summary>
        /// Локальный флаг, для режима автоматического перебора слоев.
        /// </summary>
        internal bool AvtoMpRegim = false;

        /// <summary>
        /// Делегат для отмены, или приостановки процесса отрисовки.
        /// </summary>
        public AbortDelegate ExternalAbortDelegate;
        /// <summary>
        /// May stay null, in which case AbortByManualEvent always returns false.
        /// </summary>
        public ManualResetEvent abortDrawEvent;

        internal bool AbortByManualEvent()
        {
            // WaitOne(0) tests the signalled state without blocking. A ManualResetEvent stays
            // signalled until it is reset, so every later check also returns true until then.
            return (abortDrawEvent != null && abortDrawEvent.WaitOne(0));
        }
        /// <summary>
        /// Получить настройки выбранного объекта.
        /// </summary>
        /// <returns>Клон настроек для выбранного объекта.</returns>
        public SettingsSelect GetSettingsSelect()
        {
            // A new object is returned, so changes the caller makes to it do not touch these
            // settings.
            SettingsSelect result = new SettingsSelect();
            result.LSelectPointers = LevelSelectPointers;
            result.LSelectPolyline = LevelSelectPolyline;
            result.LSelectPolygone = LevelSelectPolygone;
            result.ISelectPointers = IndexSelectPointers;
            result.ISelectPolyline = IndexSelectPolyline;
            result.ISelectPolygone = IndexSelectPolygone;
            return result;
        }
        /// <summary>
        /// Задать параметры выбранного объекта.
        /// </summary>
        /// <param name="settingsSelect">Установки для выделенного объекта.</param>
        public void SetSettingsSelect(SettingsSelect settingsSelect)
        {
            // The values are copied field by field; a null argument throws NullReferenceException
            // before anything changes.
            LevelSelectPointers = settingsSelect.LSelectPointers;
            LevelSelectPolygone = settingsSelect.LSelectPolygone;
            LevelSelectPolyline = settingsSelect.LSelectPolyline;
            IndexSelectPointers = settingsSelect.ISelectPointers;
            IndexSelectPolygone = settingsSelect.ISelectPolygone;
            IndexSelectPolyline = settingsSelect.ISelectPolyline;
        }
        /// <summary>
        /// Сбросить выделение объекта.
        /// </summary>
        public void ResetSelectSettings()
        {
            LevelSelectPolygone = -1;
            LevelSelectPointers = -1;
            LevelSelectPolyline = -1;
            IndexSelectPolyline = -1;
            IndexSelectPolygone = -1;
            IndexSelectPointers = -1;
        }


        public object Clone()
        {
            SettingsVectorMaps cs = new SettingsVectorMaps();
            // Assigning through the Zoom property also recomputes ZoomPi in the copy.
            cs.Zoom = this.Zoom;
            cs.DeltaMouseX = this.DeltaMouseX;
            cs.DeltaMouseY = this.DeltaMouseY;
            cs.levelOfDetail = this.levelOfDetail;
            cs.MeterPerCentimeter = this.MeterPerCentimeter;
            cs.typeMode3D = this.typeMode3D;
            cs.AvtoMpRegim = this.AvtoMpRegim;
            cs.EnableDisableMalerPoi = this.EnableDisableMalerPoi;
            cs.EnableDisableMalerTextPoi = this.EnableDisableMalerTextPoi;
            cs.LevelSelectPointers = this.LevelSelectPointers;
            cs.LevelSelectPolygone = this.LevelSelectPolygone;
            cs.LevelSelectPolyline = this.LevelSelectPolyline;
            cs.IndexSelectPolyline = this.IndexSelectPolyline;
            cs.IndexSelectPolygone = this.IndexSelectPolygone;
            cs.IndexSelectPointers = this.IndexSelectPointers;
            // The event and the delegate are shared references, so signalling the event stops
            // drawing for both the clone and the original.
            cs.abortDrawEvent = this.abortDrawEvent;
            cs.ExternalAbortDelegate = this.ExternalAbortDelegate;
           return cs;
        }
    }
}
