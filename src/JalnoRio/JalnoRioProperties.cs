using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows;

using GisCore.PluginProperties;
using GisCore;
using System.ComponentModel;
using Microsoft.Win32;

namespace JalnoRio
{
    /// <summary>
    /// Plugin zajišťující nastavení a uživatelský přístup k nastavení pluginu s mapou
    /// </summary>
    [Export]
    public class JalnoRioProperties : APluginProperties<JalnoRioProperties>
    {
        /// <summary>
        /// Informace o pluginu mapy
        /// </summary>
        [Import(typeof(JalnoRio))]
        IPluginInfo _pluginInfo;

        /// <inheritdoc />
        public override IPluginInfo GetPluginInfo()
        {
            // MEF fills this field from the JalnoRio export, so it stays null until the container
            // has composed this object.
            return _pluginInfo;
        }

        #region Slouží pro načtení / uložení aktuálního extentu
        /// <summary>
        /// Extent mapy
        /// </summary>
        [Browsable(false)]
        public ESRI.ArcGIS.Client.Geometry.Envelope InitialExtent { get; set; }
        #endregion

        /// <inheritdoc />
        public override UserControl GetControl()
        {
            return null;
        }
    }
}
