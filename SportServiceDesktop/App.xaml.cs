/*
 * At startup, an UrlWebService entry in the app settings replaces the default address before
 * SetConexion runs. Any exception left unhandled on the UI thread then goes to ExControl with the
 * app name, version and current login.
 */
using AlveRen.WPF;
using SportServiceModel;
using System.Configuration;
using System.Windows;

namespace SportServiceDesktop
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            DataConec.UrlWebService = ConfigurationManager.AppSettings["UrlWebService"] ?? DataConec.UrlWebService;
            DataConec.SetConexion();
            DispatcherUnhandledException += (sender, args) =>
                ExControl.GenericExceptionHandler(args.Exception, DataConec.NombreApp, DataConec.LocalVersion, Sesion.UsuarioActual?.Login);
            base.OnStartup(e);
        }
    }
}
