using SportServiceModel;

namespace SportServiceDesktop
{
    /// <summary>The user logged in, read by every screen.</summary>
    public static class Sesion
    {
        public static Usuario UsuarioActual { get; set; }

        /// <summary>Clears the user and takes the main window back to the login.</summary>
        public static void CerrarSesion()
        {
            UsuarioActual = null;
            MainWindow.CargarLogin();
        }
    }
}
