/*
 * Ingresar queries users matching the typed login and password, makes the first match the session
 * user and passes it to MainWindow.CargarPantalla, or shows the alert when none match. Enter in
 * the user box moves to the password box, and Enter there or the button calls Ingresar; the input
 * panel is disabled and a progress bar shown while the query runs.
 */
using SportServiceModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlveRen.Web;
using AlveRen.Extensions;

namespace SportServiceDesktop.Vistas
{
    /// <summary>
    /// Lógica de interacción para frmLogin.xaml
    /// </summary>
    public partial class frmLogin : UserControl
    {
        #region Principal
        public frmLogin()
        {
            InitializeComponent();

            Progreso.Visibility = Visibility.Hidden;
            lbAlerta.Visibility = Visibility.Hidden;
        }
        private async Task<bool> Ingresar()
        {
            //Get Datos de Usuario
            string user = txbUsuario.Text;
            string pass = txbContraseña.Password;

            // Single quotes are doubled before the values go into the filter text, so a'b becomes
            // a''b.
            string userFiltro = (user ?? string.Empty).Replace("'", "''");
            string passFiltro = (pass ?? string.Empty).Replace("'", "''");

            //Estilo Proceso
            pnlIngreso.IsEnabled = false;
            Progreso.Visibility = Visibility.Visible;

            //Get Datos Usuario
            List<Usuario> usuarios = await Task.Run(() => WebQuery.GetWebList<Usuario>("(Login = '" + userFiltro + "') AND (Contrasena = '" + passFiltro + "')"));

            string url = WebQuery.ListUrlRequest.ToString();

            //Estilo Proceso
            Progreso.Visibility = Visibility.Hidden;

            // With several matching users, only the first is used.
            if (usuarios.Count > 0)
            {
                Sesion.UsuarioActual = usuarios[0];
                // The session user's Contrasena gets the password as typed, not the doubled-quote
                // form.
                Sesion.UsuarioActual.Contrasena = pass;

                MainWindow.CargarPantalla(Sesion.UsuarioActual);
            }
            else
            {
                lbAlerta.Visibility = Visibility.Visible;
            }

            //Estilo Proceso
            pnlIngreso.IsEnabled = true;

            //Conservar Focus
            txbUsuario.Focus();

            // Always true; callers do not use the result.
            return true;
        }
        #endregion

        #region Botones
        private async void BtnIngresar_Click(object sender, RoutedEventArgs e)
        {
            await Ingresar();
        }
        #endregion

        #region Eventos UI
        private async void TxbContraseña_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                await Ingresar();
        }
        private void TxbUsuario_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                txbContraseña.Focus();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Conservar Focus
            txbUsuario.Focus();
        }
        #endregion
    }
}
