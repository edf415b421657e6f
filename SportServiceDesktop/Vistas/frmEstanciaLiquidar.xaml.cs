/*
 * Form that settles a stay. It shows the court and client of an assigned Estancia, limits numeric
 * input to digits and closes its window with null on cancel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using SportServiceModel;
using AlveRen.WPF;
using AlveRen.Sql;
using AlveRen.Web;
namespace SportServiceDesktop.Vistas
{
    #region UserControl frmEstanciaLiquidar
    public partial class frmEstanciaLiquidar : UserControl
    {
        /// <summary>
        /// Must be set before Loaded, and its Servicio and Cliente must be non-null, because Loaded
        /// reads both directly.
        /// </summary>
        public Estancia EstanciaActual { get; set; }
        #region Observadores
        public frmEstanciaLiquidar()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            lbCancha.Text = EstanciaActual.Servicio.Nombre;
            lbCliente.Text = EstanciaActual.Cliente.NombreCompleto;
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Any composed text containing a non-digit is swallowed; for example, "12" passes and
            // "1,5" is rejected.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        #endregion

        #region Métodos de clicks

        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            // Closes the host window with a null result, the same as cancelling the client form.
            Wind.Close(null, this);
        }
        #endregion

        private void txbDescuento_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
    #endregion
}
