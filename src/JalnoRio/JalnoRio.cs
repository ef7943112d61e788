/*
 * Map plugin, exported through MEF as IMapPlugin, that exposes the map control in MapWindow to
 * other plugins. Once imports are satisfied, it restores the map extent saved in
 * JalnoRioProperties on the first properties update, and it writes the current extent back into
 * the properties when the main window closes. Initialized must run before the plugin's own mouse,
 * gesture and extent events can fire, because it attaches the map handlers that raise them. Those
 * handlers convert screen positions to map points and pass a ref handled flag that is copied back
 * into the WPF event. The remaining members forward directly to the map, the overview map or the
 * panels of MapWindow.
 */
using System.Windows;
using System.ComponentModel.Composition;
using GisCore;
using GisCore.PluginProperties;
using GisCore.PluginInterfaces;
using ESRI.ArcGIS.Client.Geometry;
using System.Windows.Input;
using ESRI.ArcGIS.Client;
using System.Windows.Media;
using ESRI.ArcGIS.Client.Projection;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using ESRI.ArcGIS.Client.Toolkit;
using System.ComponentModel;
using ESRI.ArcGIS.Client.Behaviors;
using System;


namespace JalnoRio
{
    /// <summary>
    /// Plugin pro mapu zajišťující její inicializace a provádění akcí s ní spojených
    /// </summary>
    [Export, 
     Export(typeof(IMapPlugin))]
    public class JalnoRio : SinglePlugin, IMapPlugin
    {

        /// <summary>
        /// Komponenta s uživatelským rozhraním plugunu
        /// </summary>
        [Import]
        private MapWindow _mapWindow = null;

        /// <summary>
        /// Uživatelská nastavení pluginu
        /// </summary>
        [Import]
        private JalnoRioProperties _properties = null;
        #region Conversion Factors

        //used for precision zoom
        private const Double ZoomCoeficient = 0.00026458386250105;

        #endregion Conversion Factors

        /// <inheritdoc />
        public override void OnImportsSatisfied()
        {
            // This runs after MEF has set both imported fields, so _mapWindow and _properties can
            // be used here.
            Application.Current.MainWindow.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
            _properties.Updated += new EventHandler(_properties_Updated);
        }

        #region Eventy
        /// <inheritdoc />
        public override void NotifyEvent(IPluginInfo sender, PluginEvent e)
        {
        }

        void _properties_Updated(object sender, EventArgs e)
        {
            // Nastavení pocáteční Extentu po načtení properti souboru
            if (_properties.InitialExtent != null)
            {
                // The saved extent is skipped only when all four coordinates are NaN. An extent
                // with just some NaN coordinates is still applied.
                if (!(double.IsNaN(_properties.InitialExtent.XMin) && double.IsNaN(_properties.InitialExtent.XMax) && double.IsNaN(_properties.InitialExtent.YMin) && double.IsNaN(_properties.InitialExtent.YMax)))
                {
                    _mapWindow.MyMap.Extent = _properties.InitialExtent;
                }
            }
            // The handler unsubscribes after its first call, whether or not an extent was applied,
            // so later property updates do not move the map again.
            _properties.Updated -= _properties_Updated;
        }

        /// <summary>
        /// Stores the extent the map shows at closing in the properties, where the Updated handler
        /// above reads it back on the next load.
        /// </summary>
        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Uložení extentu při ukončení aplikace
            _properties.InitialExtent = _mapWindow.MyMap.Extent;
        }
        #endregion Eventy

        /// <summary>
        /// Inicializace mapy předané parametrem
        /// </summary>
        public override void Initialized()
        {
            // These subscriptions are the only source of the plugin's map events, so nothing
            // reaches subscribers before Initialized has run.
            _mapWindow.MyMap.MouseMove += MyMap_MouseMove;
            _mapWindow.MyMap.MouseDown += MyMap_MouseDown;
            _mapWindow.MyMap.MouseUp += MyMap_MouseUp;
            _mapWindow.MyMap.MapGesture += MyMap_MapGesture;
            _mapWindow.MyMap.ExtentChanging += MyMap_ExtentChanging;
            _mapWindow.MyMap.ExtentChanged += MyMap_ExtentChanged;
        }


        /// <summary>
        /// Uvolnění prostředků dynamicky alokovaných pluginem.
        /// </summary>
        /// <param name="disposing">true pokud jsou prostředky uvalněny standardní cestou</param>
        protected override void Dispose(bool disposing)
        {
        }

        #region Vlastnosti IMapPlugin
        /// <inheritdoc />
        public override string Title
        {
            get { return "Mapa"; }
        }

        /// <summary>
        /// Je plugin připraven?
        /// </summary>
        public bool IsReady
        {
            get
            {
                // True once the map control reports that it is initialized.
                return _mapWindow.MyMap.IsInitialized;
            }
        }

        /// <inheritdoc />
        public double MapResolution
        {
            get { return _mapWindow.MyMap.Resolution; }
        }

        /// <inheritdoc />
        public void SetMapResolution(double max, double min)
        {
            // The map limits how far it can zoom out (maximum resolution) and in (minimum
            // resolution) using these two values.
            _mapWindow.MyMap.MaximumResolution = max;
            _mapWindow.MyMap.MinimumResolution = min;
        }

        /// <inheritdoc />
        public bool IsBusy
        {
            // Busy state lives entirely in the window's indicator, and the plugin stores no flag
            // of its own.
            get { return _mapWindow.IsBusyIndicator.IsBusy; }
            set { _mapWindow.IsBusyIndicator.IsBusy = value; }
        }

        #endregion

        #region Funkce IMapPlugin
        /// <inheritdoc />
        public void Zoom(double value)
        {
            _mapWindow.MyMap.Zoom(value);
        }

        /// <inheritdoc />
        public bool ZoomTo(double x, double y, double scale)
        {
            // The extent size in map units is the control size in pixels times the scale times
            // ZoomCoeficient. For example, ActualWidth 800 at scale 1000 gives 800 × 1000 ×
            // 0.00026458386250105 ≈ 211.67, so XMin = x − 105.83 and XMax = x + 105.83.
            double actWidth = _mapWindow.MyMap.ActualWidth * scale * ZoomCoeficient;
            double actHeight = _mapWindow.MyMap.ActualHeight * scale * ZoomCoeficient;

            Envelope extent = new Envelope()
            {
                XMin = x - actWidth / 2,
                XMax = x + actWidth / 2,
                YMin = y - actHeight / 2,
                YMax = y + actHeight / 2
            };
            // The extent goes through MapWindow.ZoomTo instead of being assigned directly, and the
            // method returns true in every case.
            _mapWindow.ZoomTo(extent);
            return true;
        }

        /// <inheritdoc />
        public bool ZoomTo(ESRI.ArcGIS.Client.Geometry.Envelope extent)
        {
            _mapWindow.ZoomTo(extent);

            return true;
        }

        /// <inheritdoc />
        public void SetExtent(ESRI.ArcGIS.Client.Geometry.Envelope extent)
        {
            // Unlike ZoomTo, this sets the map extent directly rather than going through
            // MapWindow.
            _mapWindow.MyMap.Extent = extent;
        }
        /// <inheritdoc />
        public ESRI.ArcGIS.Client.Geometry.Envelope GetExtent()
        {
            return _mapWindow.MyMap.Extent;
        }
        /// <inheritdoc />
        public bool CenterTo(double x, double y, double screenPercentage)
        {
            // CenterTo keeps the current extent size and only moves it. screenPercentage sets
            // where y lies vertically. With height 100 and screenPercentage 0.25, YMin = y − 75
            // and YMax = y + 25, so y sits a quarter of the height below the top. A value of 0.5
            // centers y.
            double actWidth = _mapWindow.MyMap.Extent.Width;
            double actHeight = _mapWindow.MyMap.Extent.Height;

            Envelope extent = new Envelope()
            {
                XMin = x - actWidth / 2,
                XMax = x + actWidth / 2,
                YMin = y - actHeight * (1 - screenPercentage),
                YMax = y + actHeight * screenPercentage
            };
            _mapWindow.ZoomTo(extent);
            return true;
        }


        /// <inheritdoc />
        public void RegisterLayer(Layer layer)
        {
            // The layer is appended to the end of the map's layer collection.
            _mapWindow.MyMap.Layers.Add(layer);
        }

        /// <inheritdoc />
        public void RemoveMapLayer(string id)
        {
            // Only the first layer with a matching ID is removed. An unknown ID does nothing.
            Layer lyr = _mapWindow.MyMap.Layers.FirstOrDefault(ly => ly.ID == id);

            if (lyr != null)
            {
                _mapWindow.MyMap.Layers.Remove(lyr);
            }
        }
        /// <inheritdoc />
        public void RegisterOverViewLayer(Layer layer)
        {
            // Any layer the overview map already shows is replaced, not added to.
            _mapWindow.MyOverviewMap.Layer = layer;
        }

        /// <inheritdoc />
        public void RegisterControlToMainGrid(Control control)
        {
            // An InfoWindow is linked to the main map before it is added to the grid. Other
            // controls are added unchanged.
            if (control is InfoWindow)
            {
                (control as InfoWindow).Map = _mapWindow.MyMap;
            }

            _mapWindow.MainGrid.Children.Add(control);
        }

        /// <inheritdoc />
        public void ChangeCoordinatePanel(Control control)
        {
            // The left panel is cleared first, so it only ever holds the control passed last.
            _mapWindow.LeftPanelMainGrid.Children.Clear();
            _mapWindow.LeftPanelMainGrid.Children.Add(control);
        }

        /// <inheritdoc />
        public void SortMapLayers(string[] layerIds)
        {
            // Each listed layer is moved to the position of its index in layerIds. An ID that is
            // not found is skipped but still uses up its index. For example, layers [A,B,C] with
            // ids ["X","C"] become [A,C,B]. Layers that are not listed end up after the listed
            // ones.
            for (int i = 0; i < layerIds.Length; i++)
            {
                Layer lyr = _mapWindow.MyMap.Layers.FirstOrDefault(ly => ly.ID == layerIds[i]);
                if (lyr != null)
                {
                    // If the requested index is past the end of the collection, the layer is moved
                    // to the last position.
                    if (!(i < _mapWindow.MyMap.Layers.Count))
                    {
                        _mapWindow.MyMap.Layers.Move(_mapWindow.MyMap.Layers.IndexOf(lyr), _mapWindow.MyMap.Layers.Count - 1);
                    }
                    else
                    {
                        _mapWindow.MyMap.Layers.Move(_mapWindow.MyMap.Layers.IndexOf(lyr), i);
                    }
                }
            }
        }

        /// <inheritdoc />
        public void SetRotation(double rotate)
        {
            _mapWindow.MyMap.Rotation = rotate;
        }

        /// <inheritdoc />
        public void RefreshExtent()
        {
            // Assigning the current extent to itself makes the map apply it again.
            _mapWindow.MyMap.Extent = _mapWindow.MyMap.Extent;
        }

        /// <inheritdoc />
        public void VisibilityLayer(string layerId, bool visibility)
        {
            // Unknown IDs are ignored, and only the first layer with a matching ID changes.
            Layer layer = _mapWindow.MyMap.Layers.FirstOrDefault(l => l.ID == layerId);
            if (layer != null)
                layer.Visible = visibility;
        }

        /// <inheritdoc />
        public double GetScale()
        {
            return _mapWindow.MyMap.Scale;
        }
        /// <inheritdoc />
        public double GetActualWidth()
        {
            return _mapWindow.MyMap.ActualWidth;
        }
        /// <inheritdoc />
        public double GetActualHeight()
        {
            return _mapWindow.MyMap.ActualHeight;
        }
        /// <inheritdoc />
        public void SetMapBackground(System.Windows.Media.Brush brush)
        {
            _mapWindow.MyMap.Background = brush;
        }
        /// <inheritdoc />
        public SpatialReference GetSpatialReference()
        {
            return _mapWindow.MyMap.SpatialReference;
        }
        #endregion

        #region Mouse Events

        /// <inheritdoc />
        public event MapMouseMoveHandler MapMouseMove;
        /// <inheritdoc />
        public event MapMouseDownHandler MapMouseDown;
        /// <inheritdoc />
        public event MapMouseUpHandler MapMouseUp;
        /// <inheritdoc />
        public event MapMouseClickHandler MapMouseClick;
        /// <inheritdoc />
        public event MapGestureHandler MapGesture;
        /// <inheritdoc />
        public event MapExtentChangingHandler MapExtentChanging;
        /// <inheritdoc />
        public event MapExtentChangedHandler MapExtentChanged;

        private void MyMap_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // With no subscriber, the handler returns before converting any coordinates. The
            // position is taken relative to the map control and converted to map coordinates.
            if (MapMouseMove == null) return;
            System.Windows.Point point = e.GetPosition(_mapWindow.MyMap);
            MapPoint mapPoint = _mapWindow.MyMap.ScreenToMap(point);
            bool eventHandled = false;
            // All subscribers share the same ref flag, so one handler sees a value set by an
            // earlier one, and the last value written is copied into e.Handled.
            MapMouseMove(mapPoint, ref eventHandled);
            e.Handled = eventHandled;
        }

        /// <summary>
        /// On a Tap, MapMouseClick is raised first and its result is written to e.Handled. After
        /// that, MapGesture is raised for every gesture, including the Tap.
        /// </summary>
        void MyMap_MapGesture(object sender, Map.MapGestureEventArgs e)
        {
            // Zachytávání události single click
            if (e.Gesture == GestureType.Tap && MapMouseClick != null)
            {
                bool eventHandled = false;
                MapMouseClick(e.MapPoint, ref eventHandled);
                e.Handled = eventHandled;
            }
            if (MapGesture == null) return;
            // Because e is passed by ref, a subscriber can reassign only this local variable.
            // Changes made to the argument object itself still reach the map.
            MapGesture(e.MapPoint, ref e);
        }
        void MyMap_MouseClick(object sender, Map.MouseEventArgs e)
        {
            if (MapMouseClick == null) return;
            bool eventHandled = false;
            MapMouseClick(e.MapPoint, ref eventHandled);
            e.Handled = eventHandled;
        }
        private void MyMap_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Follows the same steps as MyMap_MouseMove, for a button press.
            if (MapMouseDown == null) return;
            System.Windows.Point point = e.GetPosition(_mapWindow.MyMap);
            MapPoint mapPoint = _mapWindow.MyMap.ScreenToMap(point);
            bool eventHandled = false;
            MapMouseDown(mapPoint, ref eventHandled);
            e.Handled = eventHandled;
        }

        private void MyMap_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Follows the same steps as MyMap_MouseMove, for a button release.
            if (MapMouseUp == null) return;
            System.Windows.Point point = e.GetPosition(_mapWindow.MyMap);
            MapPoint mapPoint = _mapWindow.MyMap.ScreenToMap(point);
            bool eventHandled = false;
            MapMouseUp(mapPoint, ref eventHandled);
            e.Handled = eventHandled;
        }

        void MyMap_ExtentChanging(object sender, ExtentEventArgs e)
        {
            if (MapExtentChanging == null) return;
            // Scale and resolution are read from the map at the moment the event fires, next to
            // the new extent.
            MapExtentChanging(e.NewExtent, _mapWindow.MyMap.Scale, _mapWindow.MyMap.Resolution);
        }

        void MyMap_ExtentChanged(object sender, ExtentEventArgs e)
        {
            // MapExtentChanging is raised again when the change finishes, so its subscribers
            // always get a final call before MapExtentChanged.
            MyMap_ExtentChanging(sender, e);
            if (MapExtentChanged == null) return;
            MapExtentChanged(e.NewExtent, _mapWindow.MyMap.Scale, _mapWindow.MyMap.Resolution);
        }
        #endregion
    }
}
