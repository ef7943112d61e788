/*
 * A map user control exported through MEF as itself, as a map container and as a plugin window.
 * Moving the mouse over the map converts the cursor position to map coordinates and stores them in
 * LonValue and LatValue. Because the control is its own DataContext, bindings pick these changes
 * up through PropertyChanged. ChangeCoordinateSystemCmd switches the UseWGS flag. ZoomTo drives a
 * ZoomToAction through a ManualTrigger, and both are wired to MyMap in the constructor, so the
 * constructor must finish before ZoomTo is called.
 */
namespace JalnoRio
{
    using ESRI.ArcGIS.Client;
    using ESRI.ArcGIS.Client.Actions;
    using ESRI.ArcGIS.Client.Geometry;
    using GisCore;
    using GisCore.PluginInterfaces;
    using GisCore.Utils;
    using GisCore.WPF;
    using GisCore.WindowComponents;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;

    [Export]
    [Export(typeof(IMapContainer))]
    [Export(typeof(IPluginWindow))]
    public partial class MapWindow : UserControl, IPluginWindow, IMapContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// X of the last map point under the cursor, bound through LonValue.
        /// </summary>
        private double lonValue;

        private double latValue;

        /// <summary>
        /// Starts as true, so WGS is the selected system until the command switches it.
        /// </summary>
        private bool useWGS = true;

        private ICommand changeCoordinateSystemCmd;

        /// <summary>
        /// Action and trigger pair built in the constructor. A ManualTrigger runs its actions only
        /// when Invoke is called.
        /// </summary>
        private ZoomToAction zoomToAction;
        private ManualTrigger zoomToActionTrigger;

        private PanToAction panToAction;
        private ManualTrigger panToActionTrigger;

        /// <summary>
        /// Each setter raises this event even when the value is unchanged, so bound views refresh
        /// on every assignment.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public double LonValue
        {
            get
            {
                return this.lonValue;
            }

            set
            {
                this.lonValue = value;
                this.PropertyChanged.Raise(() => this.LonValue);
            }
        }

        public double LatValue
        {
            get
            {
                return this.latValue;
            }

            set
            {
                this.latValue = value;
                this.PropertyChanged.Raise(() => this.LatValue);
            }
        }

        public bool UseWGS
        {
            get
            {
                return this.useWGS;
            }

            set
            {
                this.useWGS = value;
                this.PropertyChanged.Raise(() => this.UseWGS);
            }
        }

        public ICommand ChangeCoordinateSystemCmd
        {
            get
            {
                // The command is created on the first get and then cached, so every binding shares
                // one instance.
                return this.changeCoordinateSystemCmd ?? (this.changeCoordinateSystemCmd = new RelayCommand(
                                                                                               (param) =>
                                                                                                   {
                                                                                                       // The flag is flipped only when the parameter names
                                                                                                       // the system that is not active. For example, "WGS"
                                                                                                       // while UseWGS is false sets it to true, while "WGS"
                                                                                                       // while it is already true does nothing. A null
                                                                                                       // parameter matches neither string, so nothing
                                                                                                       // changes.
                                                                                                       if
                                                                                                           ((string)param
                                                                                                               == "WGS"
                                                                                                               && !this
                                                                                                                   .UseWGS
                                                                                                            || (string)
                                                                                                            param
                                                                                                            == "SJTSK"
                                                                                                            && this
                                                                                                                .UseWGS)
                                                                                                       {
                                                                                                           this
                                                                                                               .UseWGS =
                                                                                                               !this
                                                                                                                   .UseWGS;
                                                                                                       }
                                                                                                   }));
            }
        }

        public MapWindow()
        {
            this.InitializeComponent();
            // Setting DataContext to this lets the XAML bind directly to the properties above.
            this.DataContext = this;

            // MyMap only exists after InitializeComponent, so the actions have to be created after
            // that call.
            this.zoomToAction = new ZoomToAction { TargetObject = this.MyMap };
            this.zoomToActionTrigger = new ManualTrigger();
            this.zoomToActionTrigger.Actions.Add(this.zoomToAction);

            this.panToAction = new PanToAction { TargetObject = this.MyMap };
            this.panToActionTrigger = new ManualTrigger();
            this.panToActionTrigger.Actions.Add(this.panToAction);
        }

        /// <summary>
        /// Updates the coordinate readout from the cursor position on every mouse move over the
        /// map.
        /// </summary>
        private void MyMap_MouseMove(object sender, MouseEventArgs e)
        {
            // Not sure why it crashes when there's no extent so this is set as a fix because every valid map has an extent.
            if (this.MyMap.Extent != null)
            {
                // The position is taken relative to the map control, because ScreenToMap expects
                // control-relative screen coordinates.
                Point p = e.GetPosition(this.MyMap);
                MapPoint m = this.MyMap.ScreenToMap(p);

                // With wrap-around on, the point is normalized around the central meridian. The
                // 'as' cast can yield null, which the following check guards against.
                if (this.MyMap.WrapAroundIsActive)
                {
                    m = Geometry.NormalizeCentralMeridian(m) as MapPoint;
                }

                if (m != null)
                {
                    if (this.UseWGS)
                    {
                        m.X = m.X;
                        m.Y = m.Y;
                    }

                    // Each assignment raises PropertyChanged, so the readout updates twice per
                    // move.
                    this.LonValue = m.X;
                    this.LatValue = m.Y;
                }
            }
        }

        public bool IsMap => true;

        public string Title => "Mapa";

        public string Description => "Mapové okno";

        public BitmapSource Icon => null;

        /// <summary>
        /// This is the runtime type name, so it is "MapWindow" unless a subclass is used.
        /// </summary>
        public string Id => this.GetType().Name;

        /// <summary>
        /// Exposes the XAML stack panel so other components can place content in it.
        /// </summary>
        public StackPanel LeftPanel => this.LeftPanelStackPanel;

        public void ZoomTo(Envelope extent)
        {
            // The geometry is replaced on each call, and Invoke then zooms MyMap to the latest
            // extent.
            this.zoomToAction.Geometry = extent;
            this.zoomToActionTrigger.Invoke(null);
        }
    }
}
