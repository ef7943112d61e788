// Ukázkový hostitel: dělá za GisCore jen to, co plugin mapy potřebuje ke startu.
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Windows;
using GisCore.PluginInterfaces;

namespace JalnoRioExample
{
    /// <summary>
    /// Složí plugin mapy přes MEF, zobrazí jeho okno a drží jeho nastavení v souboru vedle programu
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Start ukázky
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application application = new Application();
            Window mainWindow = new Window();
            application.MainWindow = mainWindow;
            string settingsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalnoRioProperties.xml");

            using (CompositionContainer container = new CompositionContainer(new AssemblyCatalog(typeof(JalnoRio.JalnoRio).Assembly)))
            {
                JalnoRio.JalnoRio plugin = container.GetExportedValue<JalnoRio.JalnoRio>();
                IPluginWindow pluginWindow = container.GetExportedValue<IPluginWindow>();
                JalnoRio.JalnoRioProperties properties = container.GetExportedValue<JalnoRio.JalnoRioProperties>();

                mainWindow.Title = pluginWindow.Title;
                mainWindow.Content = pluginWindow;
                plugin.Initialized();
                properties.Load(settingsPath);

                application.Run(mainWindow);
                properties.Save(settingsPath);
            }
        }
    }
}
