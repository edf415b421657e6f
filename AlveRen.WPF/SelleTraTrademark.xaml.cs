using System.Windows;
using System.Windows.Controls;

namespace AlveRen.WPF
{
    /// <summary>
    /// Logica de interacción para SelleTraTrademark.xaml
    /// </summary>
    public partial class SelleTraTrademark : UserControl
    {
        /// <summary>
        /// Passed as the parent argument when the SelleTraInfo window opens.
        /// </summary>
        public object VentanaPadre { get; set; }

        public SelleTraTrademark()
        {
            InitializeComponent();
        }

        private void BtnSelleTra_Click(object sender, RoutedEventArgs e)
        {
            Wind.Show(new SelleTraInfo(), "SelleTra", VentanaPadre, 450, 700, false, false, false);
        }

        /// <summary>
        /// Reads and writes lbTitulo directly, so it works only after InitializeComponent.
        /// </summary>
        public string Titulo { get { return lbTitulo.Text; } set { lbTitulo.Text = value; } }
    }
}
