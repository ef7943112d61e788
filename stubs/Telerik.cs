// Náhrada (stand-in) za RadBusyIndicator z Telerik UI for WPF: po dobu zaneprázdnění je obsah zakázaný;
// animaci indikátoru nekreslí.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Obsah, který může být zaneprázdněný
    /// </summary>
    public class RadBusyIndicator : ContentControl
    {
        private bool isBusy;

        /// <summary>
        /// Je obsah zaneprázdněný?
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }

            set
            {
                this.isBusy = value;
                this.IsEnabled = !value;
            }
        }
    }
}
