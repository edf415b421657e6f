using AlveRen;
using AlveRen.Web;
using SportServiceModel;

namespace SportServiceModel
{
    public class DataConec
    {
        public static string LocalVersion = "0.0.0.0";

        public const string NombreApp = "SportServiceApp";
        public const string NombreAppCode = "SportServiceApp";
        public const string DescripcionApp = "Sistema para el control de reservas y estancias en zonas deportivas.";

        public static string UrlBase = "reservas.example";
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
            Conexion.user = "sa";
            Conexion.pass = "<DB_PASSWORD>";
        }
    }
}
