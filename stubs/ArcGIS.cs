// Náhrada (stand-in) za ArcGIS API for WPF (ESRI.ArcGIS.Client): mapa, která nevykresluje vrstvy ani měření,
// jen drží, co jí plugin nastaví, ohlašuje změny extentu, kliknutí a dotyky (obojí jako gesto Tap)
// a přepočítává body obrazovky na svůj extent.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Windows.Media;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Projection;

[assembly: XmlnsDefinition("http://schemas.esri.com/arcgis/client/2009", "ESRI.ArcGIS.Client")]
[assembly: XmlnsDefinition("http://schemas.esri.com/arcgis/client/2009", "ESRI.ArcGIS.Client.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.esri.com/arcgis/client/2009", "ESRI.ArcGIS.Client.Behaviors")]

namespace ESRI.ArcGIS.Client
{
    /// <summary>
    /// Mapa: extent, vrstvy a přepočet obrazovky na mapové souřadnice
    /// </summary>
    public class Map : Control
    {
        /// <summary>
        /// Pixelů na metr při 96 dpi (39,37 palce na metr)
        /// </summary>
        private const double PixelsPerMeter = 96 * 39.37;

        private Envelope extent;

        static Map()
        {
            // Pozadí je jediné, co náhrada kreslí: dělá z mapy plochu, která přijímá myš
            BackgroundProperty.OverrideMetadata(typeof(Map), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        /// <summary>
        /// Gesto dotykem nebo myší (klepnutí i kliknutí je Tap)
        /// </summary>
        public event EventHandler<MapGestureEventArgs> MapGesture;

        /// <summary>
        /// Extent se mění
        /// </summary>
        public event EventHandler<ExtentEventArgs> ExtentChanging;

        /// <summary>
        /// Extent se změnil
        /// </summary>
        public event EventHandler<ExtentEventArgs> ExtentChanged;

        /// <summary>
        /// Zobrazená oblast; každé nastavení ohlásí ExtentChanging a ExtentChanged
        /// </summary>
        public Envelope Extent
        {
            get
            {
                return this.extent;
            }

            set
            {
                this.extent = value;
                ExtentEventArgs args = new ExtentEventArgs { NewExtent = value };
                this.ExtentChanging?.Invoke(this, args);
                this.ExtentChanged?.Invoke(this, args);
            }
        }

        /// <summary>
        /// Vrstvy mapy
        /// </summary>
        public ObservableCollection<Layer> Layers { get; } = new ObservableCollection<Layer>();

        /// <summary>
        /// Mapových jednotek na pixel
        /// </summary>
        public double Resolution => this.Extent == null ? double.NaN : this.Extent.Width / this.ActualWidth;

        /// <summary>
        /// Měřítko při 96 dpi
        /// </summary>
        public double Scale => this.Resolution * PixelsPerMeter;

        /// <summary>
        /// Nejmenší rozlišení
        /// </summary>
        public double MinimumResolution { get; set; }

        /// <summary>
        /// Největší rozlišení
        /// </summary>
        public double MaximumResolution { get; set; }

        /// <summary>
        /// Natočení mapy ve stupních
        /// </summary>
        public double Rotation { get; set; }

        /// <summary>
        /// Souřadnicový systém mapy
        /// </summary>
        public SpatialReference SpatialReference { get; set; }

        /// <summary>
        /// Je zapnuté opakování mapy přes 180. poledník?
        /// </summary>
        public bool WrapAroundIsActive { get; set; }

        /// <summary>
        /// Převede bod obrazovky na bod extentu, bez extentu vrací null
        /// </summary>
        public MapPoint ScreenToMap(Point screenPoint)
        {
            if (this.Extent == null)
            {
                return null;
            }

            return new MapPoint
            {
                X = this.Extent.XMin + screenPoint.X * this.Extent.Width / this.ActualWidth,
                Y = this.Extent.YMax - screenPoint.Y * this.Extent.Height / this.ActualHeight,
                SpatialReference = this.SpatialReference
            };
        }

        /// <summary>
        /// Přiblíží mapu kolem středu extentu; factor větší než 1 přibližuje
        /// </summary>
        public void Zoom(double factor)
        {
            this.ShowAround(
                (this.Extent.XMin + this.Extent.XMax) / 2,
                (this.Extent.YMin + this.Extent.YMax) / 2,
                this.Extent.Width / factor,
                this.Extent.Height / factor);
        }

        /// <summary>
        /// Nastaví extent o dané šířce a výšce se středem v x, y
        /// </summary>
        internal void ShowAround(double x, double y, double width, double height)
        {
            // The extent is set exactly as given and never limited by MinimumResolution or
            // MaximumResolution in this stub, unlike ArcGIS, which keeps the map's resolution
            // within them.
            this.Extent = new Envelope { XMin = x - width / 2, XMax = x + width / 2, YMin = y - height / 2, YMax = y + height / 2 };
        }

        /// <inheritdoc />
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(this.Background ?? Brushes.Transparent, null, new Rect(this.RenderSize));
        }

        /// <inheritdoc />
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // Myš povýšená z dotyku se neohlašuje, dotyk ohlašuje MapGesture sám
            if (e.StylusDevice == null)
            {
                this.MapGesture?.Invoke(this, new MapGestureEventArgs { Gesture = GestureType.Tap, MapPoint = this.ScreenToMap(e.GetPosition(this)) });
            }
        }

        /// <inheritdoc />
        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
            this.MapGesture?.Invoke(this, new MapGestureEventArgs { Gesture = GestureType.Tap, MapPoint = this.ScreenToMap(e.GetTouchPoint(this).Position) });
        }

        /// <summary>
        /// Událost myši nad mapou
        /// </summary>
        public class MouseEventArgs : EventArgs
        {
            /// <summary>
            /// Bod v mapových souřadnicích
            /// </summary>
            public MapPoint MapPoint { get; internal set; }

            /// <summary>
            /// Byla událost obsloužena?
            /// </summary>
            public bool Handled { get; set; }
        }

        /// <summary>
        /// Gesto nad mapou
        /// </summary>
        public class MapGestureEventArgs : MouseEventArgs
        {
            /// <summary>
            /// Druh gesta
            /// </summary>
            public GestureType Gesture { get; internal set; }
        }
    }

    /// <summary>
    /// Druh gesta
    /// </summary>
    public enum GestureType
    {
        /// <summary>
        /// Klepnutí prstem nebo kliknutí myší
        /// </summary>
        Tap
    }

    /// <summary>
    /// Změna extentu mapy
    /// </summary>
    public class ExtentEventArgs : EventArgs
    {
        /// <summary>
        /// Nový extent
        /// </summary>
        public Envelope NewExtent { get; internal set; }
    }

    /// <summary>
    /// Mapová vrstva; vykreslení obstarává skutečné ArcGIS
    /// </summary>
    public class Layer
    {
        /// <summary>
        /// Identifikátor vrstvy
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Je vrstva viditelná?
        /// </summary>
        public bool Visible { get; set; } = true;
    }
}

namespace ESRI.ArcGIS.Client.Projection
{
    /// <summary>
    /// Souřadnicový systém podle kódu WKID
    /// </summary>
    public class SpatialReference
    {
        /// <summary>
        /// Kód souřadnicového systému (4326 je WGS 84)
        /// </summary>
        public int WKID { get; set; }
    }
}

namespace ESRI.ArcGIS.Client.Geometry
{
    /// <summary>
    /// Geometrie v souřadnicovém systému
    /// </summary>
    public abstract class Geometry
    {
        /// <summary>
        /// Souřadnicový systém geometrie
        /// </summary>
        public SpatialReference SpatialReference { get; set; }

        /// <summary>
        /// Vrátí bod posunutý o celé obvody Země do rozsahu kolem nultého poledníku
        /// (stupně pro WGS 84, jinak metry Web Mercatoru); jinou geometrii vrací beze změny
        /// </summary>
        public static Geometry NormalizeCentralMeridian(Geometry geometry)
        {
            MapPoint point = geometry as MapPoint;
            if (point == null)
            {
                return geometry;
            }

            double width = point.SpatialReference?.WKID == 4326 ? 360 : 2 * 20037508.342789244;
            double x = point.X - width * Math.Floor((point.X + width / 2) / width);
            return new MapPoint { X = x, Y = point.Y, SpatialReference = point.SpatialReference };
        }
    }

    /// <summary>
    /// Bod
    /// </summary>
    public class MapPoint : Geometry
    {
        /// <summary>
        /// Souřadnice X
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Souřadnice Y
        /// </summary>
        public double Y { get; set; }
    }

    /// <summary>
    /// Obdélník rovnoběžný s osami; nezadané meze jsou NaN
    /// </summary>
    public class Envelope : Geometry
    {
        /// <summary>
        /// Nejmenší X
        /// </summary>
        public double XMin { get; set; } = double.NaN;

        /// <summary>
        /// Největší X
        /// </summary>
        public double XMax { get; set; } = double.NaN;

        /// <summary>
        /// Nejmenší Y
        /// </summary>
        public double YMin { get; set; } = double.NaN;

        /// <summary>
        /// Největší Y
        /// </summary>
        public double YMax { get; set; } = double.NaN;

        /// <summary>
        /// Šířka
        /// </summary>
        public double Width => this.XMax - this.XMin;

        /// <summary>
        /// Výška
        /// </summary>
        public double Height => this.YMax - this.YMin;
    }
}

namespace ESRI.ArcGIS.Client.Actions
{
    /// <summary>
    /// Nastaví extent cílové mapy na Geometry
    /// </summary>
    public class ZoomToAction : TargetedTriggerAction<Map>
    {
        /// <summary>
        /// Cílový extent
        /// </summary>
        public Envelope Geometry { get; set; }

        /// <inheritdoc />
        protected override void Invoke(object parameter)
        {
            this.Target.Extent = this.Geometry;
        }
    }

    /// <summary>
    /// Posune cílovou mapu tak, aby byl předaný bod uprostřed; velikost extentu zůstává
    /// </summary>
    public class PanToAction : TargetedTriggerAction<Map>
    {
        /// <inheritdoc />
        protected override void Invoke(object parameter)
        {
            MapPoint center = parameter as MapPoint;
            if (center != null && this.Target.Extent != null)
            {
                this.Target.ShowAround(center.X, center.Y, this.Target.Extent.Width, this.Target.Extent.Height);
            }
        }
    }
}

namespace ESRI.ArcGIS.Client.Behaviors
{
    /// <summary>
    /// Druh měření
    /// </summary>
    public enum MeasureMode
    {
        /// <summary>
        /// Délka lomené čáry
        /// </summary>
        Polyline
    }

    /// <summary>
    /// Měření v mapě. Měření kreslí do mapy, kterou náhrada nevykresluje, proto akce nic nedělá.
    /// </summary>
    public class MeasureAction : TargetedTriggerAction<Map>
    {
        /// <summary>
        /// Druh měření
        /// </summary>
        public MeasureMode MeasureMode { get; set; }

        /// <inheritdoc />
        protected override void Invoke(object parameter)
        {
        }
    }
}

namespace ESRI.ArcGIS.Client.Toolkit
{
    /// <summary>
    /// Přehledová mapa; nic nekreslí
    /// </summary>
    public class OverviewMap : Control
    {
        /// <summary>
        /// Vlastnost Map, aby ji šlo svázat v XAML
        /// </summary>
        public static readonly DependencyProperty MapProperty = DependencyProperty.Register("Map", typeof(Map), typeof(OverviewMap));

        /// <summary>
        /// Hlavní mapa, jejíž extent přehledová mapa ukazuje
        /// </summary>
        public Map Map
        {
            get { return (Map)this.GetValue(MapProperty); }
            set { this.SetValue(MapProperty, value); }
        }

        /// <summary>
        /// Vrstva přehledové mapy
        /// </summary>
        public Layer Layer { get; set; }
    }

    /// <summary>
    /// Informační okno nad mapou
    /// </summary>
    public class InfoWindow : ContentControl
    {
        /// <summary>
        /// Mapa, nad kterou se okno zobrazuje
        /// </summary>
        public Map Map { get; set; }
    }
}
