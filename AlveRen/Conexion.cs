/*
 * Runs an SQL text against PostgreSQL using the four static settings. Each call opens its own
 * connection, loads every returned row into a new DataTable and disposes the connection before
 * returning.
 */
using Npgsql;
using System.Data;

namespace AlveRen
{
    /// <summary>
    /// Direct connection to the database, set by DataConec.SetConexion. The database here is PostgreSQL.
    /// </summary>
    public static class Conexion
    {
        /// <summary>
        /// These settings are read on every call, so they must be set before the first SqlQuery.
        /// </summary>
        public static string host;
        public static string db;
        public static string user;
        public static string pass;

        public static DataTable SqlQuery(string sql)
        {
            using (NpgsqlConnection con = new NpgsqlConnection(new NpgsqlConnectionStringBuilder { Host = host, Database = db, Username = user, Password = pass }.ConnectionString))
            using (NpgsqlCommand cmd = new NpgsqlCommand(sql, con))
            {
                con.Open();
                DataTable tabla = new DataTable();
                using (NpgsqlDataReader lector = cmd.ExecuteReader())
                    tabla.Load(lector);
                return tabla;
            }
        }
    }
}
