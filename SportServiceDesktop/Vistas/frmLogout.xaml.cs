/*
 * Ends the current session as soon as this control is loaded, so displaying the control is itself
 * the logout action.
 */
using System.Windows;
using System.Windows.Controls;
using SportServiceModel;

namespace SportServiceDesktop.Vistas
{
    /// <summary>
    /// Lógica de interacción para frmLogout.xaml
    /// </summary>
    public partial class frmLogout : UserControl
    {
        public frmLogout()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Sesion.CerrarSesion();
        }
    }
}
