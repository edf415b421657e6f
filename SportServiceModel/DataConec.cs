/*
 * Holds the app's fixed identity strings and the host from which the web service endpoints are
 * built. SetConexion copies those endpoints and the database settings into the static WebQuery and
 * Conexion members. The three endpoint properties are rebuilt from UrlWebService on every read, so
 * a new UrlWebService set before SetConexion redirects all three, while one set afterwards leaves
 * WebQuery with the old addresses.
 */
using AlveRen;
using AlveRen.Web;
using SportServiceModel;
using System.Configuration;

namespace SportServiceModel
{
    public class DataConec
    {
        public static string LocalVersion = "0.0.0.0";

        public const string NombreApp = "SportServiceApp";
        public const string NombreAppCode = "SportServiceApp";
        public const string DescripcionApp = "Sistema para el control de reservas y estancias en zonas deportivas.";

        public static string UrlBase = "reservas.example";
        /// <summary>
        /// Copied from UrlBase once, when the type's static fields are initialized; reassigning
        /// UrlBase later does not change it.
        /// </summary>
        public static string UrlWebService = UrlBase;
        public static string UrlWebServiceGetData
        {
            get
            {
                return "https://" + DataConec.UrlWebService + "/GetData.asmx/";
            }
        }
        public static string UrlWebServiceSetData
        {
            get
            {
                return "https://" + DataConec.UrlWebService + "/SetData.ashx";
            }
        }
        public static string UrlWebServiceMethods
        {
            get
            {
                return "https://" + DataConec.UrlWebService + "/Methods.asmx/";
            }
        }

        //OJO: No poner el https en las lineas de URL
        public static void SetConexion()
        {
            WebQuery.UrlGetData = DataConec.UrlWebServiceGetData;
            WebQuery.UrlSetData = DataConec.UrlWebServiceSetData;
            WebQuery.UrlMethods = DataConec.UrlWebServiceMethods;

            Conexion.host = "sqlhost.example\\SQLINSTANCE";
            Conexion.db = "ReservasDeportivas";
            // The database's account comes from the settings (App.config or Web.config) of the program that needs it, not from this assembly.
            Conexion.user = ConfigurationManager.AppSettings["ConexionUser"];
            Conexion.pass = ConfigurationManager.AppSettings["ConexionPass"];
        }
    }
}
