/*
 * A themed modal message box with the same Show overloads as the standard MessageBox. The shorter
 * overloads fill in defaults (no caption, an OK button, no icon) and pass everything to
 * internalShow. internalShow builds a new Mensaje window, sets its text and caption, picks an
 * owner, maps the icon and button set onto its controls, then blocks in ShowDialog. Each button
 * handler stores its MessageBoxResult in DialogResultMensaje and closes the window. internalShow
 * returns that field once the dialog ends.
 */
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlveRen.WPF
{
    /// <summary>
    /// Interaction logic for Mensaje.xaml
    /// </summary>
    public partial class Mensaje : Window
    {
        /// <summary>
        /// Starts as None, so a window closed without clicking any of its buttons reports None to
        /// the caller.
        /// </summary>
        public MessageBoxResult DialogResultMensaje = MessageBoxResult.None;

        public Mensaje()
        {
            InitializeComponent();
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            DialogResultMensaje = MessageBoxResult.Cancel;
            this.Close();
        }

        private void btnSi_Click(object sender, RoutedEventArgs e)
        {
            DialogResultMensaje = MessageBoxResult.Yes;
            this.Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResultMensaje = MessageBoxResult.No;
            this.Close();
        }

        private void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            DialogResultMensaje = MessageBoxResult.OK;
            this.Close();
        }

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, null, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Show(messageBoxText, caption, button, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return internalShow(messageBoxText, caption, button, icon);
        }

        protected static MessageBoxResult internalShow(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Mensaje ventana = new Mensaje();
            ventana.lbMensaje.Text = messageBoxText;

            ventana.lbVentana.Header = caption;
            ventana.Topmost= true;
            // The owner is the last window in Wind.Ventanas, or Data.PantallaPrincipal when that
            // list is empty; if the assignment throws, the dialog has no owner and is centered on
            // the screen instead.
            try
            {
                if (Wind.Ventanas.Count > 0)
                    ventana.Owner = Wind.Ventanas[Wind.Ventanas.Count - 1]; 
                else
                    ventana.Owner = Data.PantallaPrincipal;
            }
            catch
            {
                ventana.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // MessageBoxImage aliases share values, so Error and Stop land on the Hand case,
            // Warning on Exclamation, and Information on Asterisk.
            switch (icon)
            {
                case MessageBoxImage.None:
                    ventana.iconMensaje.Visibility = Visibility.Hidden;
                    break;
                case MessageBoxImage.Question:
                    ventana.iconMensaje.Kind = PackIconKind.QuestionMarkCircleOutline;
                    break;
                case MessageBoxImage.Hand:
                    ventana.iconMensaje.Kind = PackIconKind.AlertOctagon;
                    break;
                case MessageBoxImage.Exclamation:
                    ventana.iconMensaje.Kind = PackIconKind.Alert;
                    break;
                case MessageBoxImage.Asterisk:
                    ventana.iconMensaje.Kind = PackIconKind.InformationBox;
                    break;
            }

            // The first button of each set gets IsDefault, so Enter picks OK or Yes. Any value not
            // listed falls back to a single OK button.
            switch (button)
            {
                case MessageBoxButton.OK:
                    ventana.btnAceptar.Visibility = Visibility.Visible;
                    ventana.btnAceptar.IsDefault = true;
                    break;
                case MessageBoxButton.OKCancel:
                    ventana.btnAceptar.Visibility = Visibility.Visible;
                    ventana.btnCancelar.Visibility = Visibility.Visible;
                    ventana.btnAceptar.IsDefault = true;
                    break;
                case MessageBoxButton.YesNoCancel:
                    ventana.btnSi.Visibility = Visibility.Visible;
                    ventana.btnNo.Visibility = Visibility.Visible;
                    ventana.btnCancelar.Visibility = Visibility.Visible;
                    ventana.btnSi.IsDefault = true;
                    break;
                case MessageBoxButton.YesNo:
                    ventana.btnSi.Visibility = Visibility.Visible;
                    ventana.btnNo.Visibility = Visibility.Visible;
                    ventana.btnSi.IsDefault = true;
                    break;
                default:
                    ventana.btnAceptar.Visibility = Visibility.Visible;
                    ventana.btnAceptar.IsDefault = true;
                    break;
            }

            // Blocks until a button handler calls Close, which is when DialogResultMensaje holds
            // the answer.
            ventana.ShowDialog();

            return ventana.DialogResultMensaje;
        }

        /// <summary>
        /// Lets the user move the window by dragging its caption header.
        /// </summary>
        private void lbVentana_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
