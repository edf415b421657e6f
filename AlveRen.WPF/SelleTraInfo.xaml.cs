/*
 * Information panel with two buttons, each handing a fixed URL to Process.Start so the system's
 * default handler opens the link.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlveRen.WPF
{
    /// <summary>
    /// Lógica de interacción para SelleTraInfo.xaml
    /// </summary>
    public partial class SelleTraInfo : UserControl
    {
        public SelleTraInfo()
        {
            InitializeComponent();
        }

        private void BtnWhatsapp_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://wa.me/15550100000");
        }

        private void BtnWebsite_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor-site.example/");
        }
    }
}
