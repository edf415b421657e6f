/*
 * Keeps the last MainWindow built in a static field, so that the static CargarLogin and
 * CargarPantalla can switch the content panel from any screen. CargarLogin shows the login with
 * the menu hidden. CargarPantalla shows the start screen with the menu visible and a title naming
 * the user's entity and name. Menu buttons choose a screen by their Tag, and every click builds a
 * new instance of that screen; NuevoServicio opens a modal dialog instead.
 */
using AlveRen.WPF;
using SportServiceDesktop.Vistas;
using SportServiceModel;
using System.Windows;
using System.Windows.Controls;

namespace SportServiceDesktop
{
    /// <summary>
    /// Shows frmLogin, then the menu of the screens for the user logged in.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The constructor must run before either static method is called, since both use this
        /// field.
        /// </summary>
        private static MainWindow ventana;

        public MainWindow()
        {
            InitializeComponent();
            ventana = this;
            Data.PantallaPrincipal = this;
            CargarLogin();
        }

        public static void CargarLogin()
        {
            ventana.Title = DataConec.NombreApp;
            ventana.pnlMenu.Visibility = Visibility.Collapsed;
            ventana.pnlContenido.Content = new frmLogin();
        }

        public static void CargarPantalla(Usuario usuario)
        {
            ventana.Title = DataConec.NombreApp + " - " + usuario.Entidad.Nombre + " (" + usuario.Nombre + ")";
            ventana.pnlMenu.Visibility = Visibility.Visible;
            ventana.pnlContenido.Content = new frmInicio();
        }

        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            // A Tag that is not listed leaves the current screen as it is.
            switch (((Button)sender).Tag)
            {
                case "Inicio": pnlContenido.Content = new frmInicio(); break;
                case "Calendario": pnlContenido.Content = new frmCalendario(); break;
                case "ServicioReserva": pnlContenido.Content = new frmServicioReserva(); break;
                case "Clientes": pnlContenido.Content = new frmClienteMain(); break;
                case "ReservasPeriodicas": pnlContenido.Content = new frmReservaPeriodicaMain(); break;
                case "Estadisticas": pnlContenido.Content = new frmServicioEstadisticas(); break;
                case "NuevoServicio": Wind.Show(new frmServicioReg(), "Nuevo Servicio", this, 450, 450); break;
                case "Logout": pnlContenido.Content = new frmLogout(); break;
            }
        }
    }
}
