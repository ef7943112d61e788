// Náhrada (stand-in) za hostitelský framework GisCore: jen typy a členy, které JalnoRio volá nebo implementuje.
// Samotného hostitele, který pluginy skládá přes MEF, zastupuje ukázka v example/.
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Projection;

namespace GisCore
{
    /// <summary>
    /// Informace o pluginu
    /// </summary>
    public interface IPluginInfo
    {
        /// <summary>
        /// Název pluginu
        /// </summary>
        string Title { get; }
    }

    /// <summary>
    /// Událost, kterou si pluginy předávají přes hostitele
    /// </summary>
    public class PluginEvent : EventArgs
    {
    }

    /// <summary>
    /// Plugin, který hostitel vytváří jednou
    /// </summary>
    public abstract class SinglePlugin : IPluginInfo, IPartImportsSatisfiedNotification, IDisposable
    {
        /// <inheritdoc />
        public abstract string Title { get; }

        /// <summary>
        /// Volá MEF po naplnění importů pluginu
        /// </summary>
        public abstract void OnImportsSatisfied();

        /// <summary>
        /// Přijme událost jiného pluginu
        /// </summary>
        public abstract void NotifyEvent(IPluginInfo sender, PluginEvent e);

        /// <summary>
        /// Volá hostitel, když je okno pluginu zobrazené
        /// </summary>
        public abstract void Initialized();

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Uvolnění prostředků pluginu
        /// </summary>
        /// <param name="disposing">true pokud jsou prostředky uvolněny standardní cestou</param>
        protected abstract void Dispose(bool disposing);
    }
}

namespace GisCore.PluginProperties
{
    /// <summary>
    /// Nastavení pluginu, které hostitel načítá a ukládá
    /// </summary>
    /// <typeparam name="T">Třída nastavení</typeparam>
    public abstract class APluginProperties<T>
        where T : APluginProperties<T>
    {
        /// <summary>
        /// Nastavení bylo načteno
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Plugin, kterému nastavení patří
        /// </summary>
        public abstract IPluginInfo GetPluginInfo();

        /// <summary>
        /// Ovládací prvek pro úpravu nastavení, nebo null
        /// </summary>
        public abstract UserControl GetControl();

        /// <summary>
        /// Načte nastavení ze souboru XML, pokud existuje, a vyvolá Updated
        /// </summary>
        public void Load(string path)
        {
            if (File.Exists(path))
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    object loaded = new XmlSerializer(typeof(T)).Deserialize(stream);
                    foreach (var property in typeof(T).GetProperties())
                    {
                        if (property.CanRead && property.CanWrite)
                        {
                            property.SetValue(this, property.GetValue(loaded));
                        }
                    }
                }
            }

            this.Updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Uloží nastavení do souboru XML
        /// </summary>
        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, this);
            }
        }
    }
}

namespace GisCore.PluginInterfaces
{
    /// <summary>
    /// Pohyb myši nad mapou; obsluha nastaví handled, když událost obsloužila
    /// </summary>
    public delegate void MapMouseMoveHandler(MapPoint point, ref bool handled);

    /// <summary>
    /// Stisk tlačítka myši nad mapou
    /// </summary>
    public delegate void MapMouseDownHandler(MapPoint point, ref bool handled);

    /// <summary>
    /// Uvolnění tlačítka myši nad mapou
    /// </summary>
    public delegate void MapMouseUpHandler(MapPoint point, ref bool handled);

    /// <summary>
    /// Kliknutí do mapy
    /// </summary>
    public delegate void MapMouseClickHandler(MapPoint point, ref bool handled);

    /// <summary>
    /// Gesto nad mapou (dotykem nebo myší)
    /// </summary>
    public delegate void MapGestureHandler(MapPoint point, ref Map.MapGestureEventArgs e);

    /// <summary>
    /// Extent mapy se mění
    /// </summary>
    public delegate void MapExtentChangingHandler(Envelope extent, double scale, double resolution);

    /// <summary>
    /// Extent mapy se změnil
    /// </summary>
    public delegate void MapExtentChangedHandler(Envelope extent, double scale, double resolution);

    /// <summary>
    /// Plugin s mapou, přes který ostatní pluginy mapu ovládají
    /// </summary>
    public interface IMapPlugin
    {
        /// <summary>
        /// Název pluginu
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Je plugin připraven?
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Rozlišení mapy v mapových jednotkách na pixel
        /// </summary>
        double MapResolution { get; }

        /// <summary>
        /// Je mapa zaneprázdněná?
        /// </summary>
        bool IsBusy { get; set; }

        /// <summary>
        /// Nastaví největší a nejmenší rozlišení mapy
        /// </summary>
        void SetMapResolution(double max, double min);

        /// <summary>
        /// Přiblíží mapu daným faktorem
        /// </summary>
        void Zoom(double value);

        /// <summary>
        /// Zobrazí bod x, y v daném měřítku
        /// </summary>
        bool ZoomTo(double x, double y, double scale);

        /// <summary>
        /// Zobrazí daný extent
        /// </summary>
        bool ZoomTo(Envelope extent);

        /// <summary>
        /// Nastaví extent mapy
        /// </summary>
        void SetExtent(Envelope extent);

        /// <summary>
        /// Vrátí extent mapy
        /// </summary>
        Envelope GetExtent();

        /// <summary>
        /// Posune mapu na bod x, y; screenPercentage je jeho svislá poloha v okně
        /// </summary>
        bool CenterTo(double x, double y, double screenPercentage);

        /// <summary>
        /// Přidá vrstvu do mapy
        /// </summary>
        void RegisterLayer(Layer layer);

        /// <summary>
        /// Odebere vrstvu z mapy
        /// </summary>
        void RemoveMapLayer(string id);

        /// <summary>
        /// Nastaví vrstvu přehledové mapy
        /// </summary>
        void RegisterOverViewLayer(Layer layer);

        /// <summary>
        /// Přidá ovládací prvek nad mapu
        /// </summary>
        void RegisterControlToMainGrid(Control control);

        /// <summary>
        /// Nahradí levý panel (panel souřadnic) daným prvkem
        /// </summary>
        void ChangeCoordinatePanel(Control control);

        /// <summary>
        /// Seřadí vrstvy podle identifikátorů
        /// </summary>
        void SortMapLayers(string[] layerIds);

        /// <summary>
        /// Natočí mapu
        /// </summary>
        void SetRotation(double rotate);

        /// <summary>
        /// Znovu nastaví extent mapy
        /// </summary>
        void RefreshExtent();

        /// <summary>
        /// Zobrazí nebo skryje vrstvu
        /// </summary>
        void VisibilityLayer(string layerId, bool visibility);

        /// <summary>
        /// Vrátí měřítko mapy
        /// </summary>
        double GetScale();

        /// <summary>
        /// Vrátí šířku mapy v pixelech
        /// </summary>
        double GetActualWidth();

        /// <summary>
        /// Vrátí výšku mapy v pixelech
        /// </summary>
        double GetActualHeight();

        /// <summary>
        /// Nastaví pozadí mapy
        /// </summary>
        void SetMapBackground(Brush brush);

        /// <summary>
        /// Vrátí souřadnicový systém mapy
        /// </summary>
        SpatialReference GetSpatialReference();

        /// <summary>
        /// Pohyb myši nad mapou
        /// </summary>
        event MapMouseMoveHandler MapMouseMove;

        /// <summary>
        /// Stisk tlačítka myši nad mapou
        /// </summary>
        event MapMouseDownHandler MapMouseDown;

        /// <summary>
        /// Uvolnění tlačítka myši nad mapou
        /// </summary>
        event MapMouseUpHandler MapMouseUp;

        /// <summary>
        /// Kliknutí nebo klepnutí do mapy
        /// </summary>
        event MapMouseClickHandler MapMouseClick;

        /// <summary>
        /// Gesto nad mapou (dotykem nebo myší)
        /// </summary>
        event MapGestureHandler MapGesture;

        /// <summary>
        /// Extent mapy se mění
        /// </summary>
        event MapExtentChangingHandler MapExtentChanging;

        /// <summary>
        /// Extent mapy se změnil
        /// </summary>
        event MapExtentChangedHandler MapExtentChanged;
    }

    /// <summary>
    /// Okno pluginu, které hostitel zobrazuje
    /// </summary>
    public interface IPluginWindow
    {
        /// <summary>
        /// Je to mapové okno?
        /// </summary>
        bool IsMap { get; }

        /// <summary>
        /// Titulek okna
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Popis okna
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Ikona okna
        /// </summary>
        BitmapSource Icon { get; }

        /// <summary>
        /// Identifikátor okna
        /// </summary>
        string Id { get; }
    }
}

namespace GisCore.WindowComponents
{
    /// <summary>
    /// Okno, které obsahuje mapu; slouží jako kontrakt exportu, jeho členy nikdo nevolá
    /// </summary>
    public interface IMapContainer
    {
    }
}

namespace GisCore.Utils
{
    /// <summary>
    /// Rozšíření pro PropertyChanged
    /// </summary>
    public static class PropertyChangedExtensions
    {
        /// <summary>
        /// Vyvolá PropertyChanged vlastnosti z výrazu () => this.Vlastnost, s objektem this jako odesílatelem
        /// </summary>
        public static void Raise<T>(this PropertyChangedEventHandler handler, Expression<Func<T>> property)
        {
            if (handler != null)
            {
                MemberExpression member = (MemberExpression)property.Body;
                object sender = ((ConstantExpression)member.Expression).Value;
                handler(sender, new PropertyChangedEventArgs(member.Member.Name));
            }
        }
    }
}

namespace GisCore.WPF
{
    /// <summary>
    /// Příkaz, který spustí předanou akci
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;

        /// <summary>
        /// Příkaz s akcí execute
        /// </summary>
        public RelayCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// Příkaz lze spustit vždy, proto se nikdy nevyvolá
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <inheritdoc />
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <inheritdoc />
        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }

    /// <summary>
    /// Trigger spouštěný z kódu
    /// </summary>
    public class ManualTrigger : TriggerBase
    {
        /// <summary>
        /// Spustí akce triggeru
        /// </summary>
        public void Invoke(object parameter)
        {
            this.InvokeActions(parameter);
        }
    }
}
