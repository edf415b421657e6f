/*
 * Prompts for a single value inside a Wind window. The constructor shows exactly one of a date
 * picker, text box or password box, chosen by TiposCampo, and fills in an optional default. Save
 * reads that control and closes with its value, or shows a message if it is empty. Cancel closes
 * with null. In Numero mode, keystrokes that would not leave a plain decimal are blocked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlveRen.WPF
{
    /// <summary>
    /// Lógica de interacción para RequestInfo.xaml
    /// </summary>
    public partial class RequestInfo : UserControl
    {

        public enum TiposCampo
        {
            Fecha,
            Texto,
            Numero,
            Contraseña
        }

        /// <summary>
        /// Set only by the constructor; btnGuardar_Click uses it to decide which control to read.
        /// </summary>
        public TiposCampo TipoActual { get; set; }

        public RequestInfo(string _TextoLabel,TiposCampo _tipo, object _valorDefecto=null)
        {
            InitializeComponent();
            this.TipoActual = _tipo;
            lbCampo.Text = _TextoLabel;
            // All three controls start collapsed so the switch turns exactly one back on.
            dtpCampo.Visibility = Visibility.Collapsed;
            txbCampo.Visibility = Visibility.Collapsed;
            pwbCampo.Visibility = Visibility.Collapsed;
            switch (_tipo)
            {
                case TiposCampo.Fecha:
                    dtpCampo.Visibility = Visibility.Visible;
                    if(_valorDefecto!=null)
                        dtpCampo.SelectedDate = Convert.ToDateTime(_valorDefecto);
                    break;
                case TiposCampo.Texto:
                    txbCampo.Visibility = Visibility.Visible;
                    if (_valorDefecto != null)
                        txbCampo.Text = _valorDefecto.ToString();
                    break;
                case TiposCampo.Numero:
                    txbCampo.Visibility = Visibility.Visible;
                    if (_valorDefecto != null)
                        txbCampo.Text = _valorDefecto.ToString();
                    // Only Numero attaches the key filter; otherwise it shares the plain text box
                    // with Texto.
                    txbCampo.PreviewTextInput += TextBox_PreviewTextInput;
                    break;
                case TiposCampo.Contraseña:
                    pwbCampo.Visibility = Visibility.Visible;
                    if (_valorDefecto != null)
                        pwbCampo.Password = _valorDefecto.ToString();
                    break;
                default:
                    break;
            }
        }

        private void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            // Stays null for an unselected date or blank or whitespace-only text, which leads to
            // the warning instead of closing.
            object res = null;
            switch (this.TipoActual)
            {
                case TiposCampo.Fecha:
                    if (dtpCampo.SelectedDate.HasValue)
                        res = dtpCampo.SelectedDate.Value;
                    break;
                case TiposCampo.Texto:
                    if (!string.IsNullOrWhiteSpace(txbCampo.Text))
                        res = txbCampo.Text;
                    break;
                case TiposCampo.Numero:
                    // The number is returned as the raw string, not parsed.
                    if (!string.IsNullOrWhiteSpace(txbCampo.Text))
                        res = txbCampo.Text;
                    break;
                case TiposCampo.Contraseña:
                    if (!string.IsNullOrWhiteSpace(pwbCampo.Password))
                        res = pwbCampo.Password;
                    break;
            }
            if (res != null)
            {
                Wind.Close(res, this);
            }
            else
            {
                Mensaje.Show("Escriba la información primero", "Datos Inválidos", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            Wind.Close(null, this);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Accepts either a leading dot followed by digits, or digits with at most one dot
            // anywhere. Letters and signs never match.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[.][0-9]+$|^[0-9]*[.]{0,1}[0-9]*$");
            // Tests the text as it would look with the typed characters inserted at the caret, and
            // sets Handled to true to reject them when it fails. For example, typing "." into "12"
            // gives "12." and is allowed, while "." into "1.2" gives "1.2." and is blocked.
            e.Handled = !regex.IsMatch((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text));
        }
    }
}
