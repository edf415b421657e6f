// Stand-in for the web service that DataConec names: reads and writes the model's objects by their
// [Campo] mapping, one table per class.
using AlveRen.Sql;
using Newtonsoft.Json;
using Npgsql;
using NpgsqlTypes;
using System.Globalization;
using System.Reflection;

namespace ReservasServer;

public static class Mapeo
{
    public static Type Clase(string nombre)
    {
        Type tipo = typeof(SportServiceModel.Estancia).Assembly.GetType("SportServiceModel." + nombre);
        if (tipo == null || !Campos(tipo).Any())
            throw new ArgumentException("Clase desconocida: " + nombre);
        return tipo;
    }

    static IEnumerable<(PropertyInfo Propiedad, CampoAttribute Campo)> Campos(Type tipo) =>
        tipo.GetProperties().Select(p => (p, p.GetCustomAttribute<CampoAttribute>())).Where(c => c.Item2 != null);

    /// <summary>
    /// Rows of the class that meet the condition; objects of typeof(X) columns are read by their Id.
    /// </summary>
    public static List<object> Leer(NpgsqlConnection con, Type tipo, string condicion, params (string, object)[] parametros)
    {
        var campos = Campos(tipo).ToList();
        string columnas = string.Join(", ", campos.Select(c => c.Campo.subQuery != null ? $"({c.Campo.subQuery}) AS {c.Campo.Nombre}" : c.Campo.Nombre));
        string sql = $"SELECT {columnas} FROM {tipo.Name}" + (string.IsNullOrWhiteSpace(condicion) ? "" : " WHERE " + condicion) + " ORDER BY Id";

        List<Dictionary<string, object>> filas = new();
        using (NpgsqlCommand cmd = new(sql, con))
        {
            foreach ((string nombre, object valor) in parametros)
                cmd.Parameters.AddWithValue(nombre, valor);
            using NpgsqlDataReader lector = cmd.ExecuteReader();
            while (lector.Read())
            {
                Dictionary<string, object> fila = new(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < lector.FieldCount; i++)
                    fila[lector.GetName(i)] = lector.GetValue(i);
                filas.Add(fila);
            }
        }

        List<object> lista = new();
        foreach (Dictionary<string, object> fila in filas)
        {
            object objeto = Activator.CreateInstance(tipo);
            foreach ((PropertyInfo propiedad, CampoAttribute campo) in campos)
            {
                object valor = fila[campo.Nombre];
                if (valor is DBNull)
                    continue;
                if (campo.Tipo != null)
                    valor = Leer(con, campo.Tipo, "Id = @id", ("id", valor)).FirstOrDefault();
                else if (campo.subQuery != null)
                    valor = JsonConvert.DeserializeObject((string)valor, propiedad.PropertyType);
                else
                    valor = Convert.ChangeType(valor, propiedad.PropertyType, CultureInfo.InvariantCulture);
                propiedad.SetValue(objeto, valor);
            }
            lista.Add(objeto);
        }
        return lista;
    }

    /// <summary>
    /// Inserts the object when it has no Id, else updates its row; subQuery fields are not written.
    /// </summary>
    public static Comando Guardar(NpgsqlConnection con, object objeto)
    {
        Type tipo = objeto.GetType();
        var campos = Campos(tipo).Where(c => !c.Campo.Llave && c.Campo.subQuery == null).ToList();
        string id = Campos(tipo).Where(c => c.Campo.Llave).Select(c => c.Propiedad.GetValue(objeto) as string).FirstOrDefault();

        using NpgsqlCommand cmd = new() { Connection = con };
        for (int i = 0; i < campos.Count; i++)
        {
            object valor = campos[i].Propiedad.GetValue(objeto);
            if (campos[i].Campo.Tipo != null && valor != null)
                valor = campos[i].Campo.Tipo.GetProperty("Id").GetValue(valor);
            if (valor is bool b)
                valor = (short)(b ? 1 : 0);
            // Text goes untyped, so that the column's own type reads it (an Id kept as text).
            NpgsqlParameter parametro = cmd.Parameters.AddWithValue("p" + i, valor ?? DBNull.Value);
            if (valor is string)
                parametro.NpgsqlDbType = NpgsqlDbType.Unknown;
        }

        if (string.IsNullOrWhiteSpace(id))
            cmd.CommandText = $"INSERT INTO {tipo.Name} ({string.Join(", ", campos.Select(c => c.Campo.Nombre))}) VALUES ({string.Join(", ", campos.Select((c, i) => "@p" + i))}) RETURNING Id";
        else
        {
            cmd.Parameters.AddWithValue("id", long.Parse(id));
            cmd.CommandText = $"UPDATE {tipo.Name} SET {string.Join(", ", campos.Select((c, i) => c.Campo.Nombre + " = @p" + i))} WHERE Id = @id RETURNING Id";
        }

        object nuevoId = cmd.ExecuteScalar();
        if (nuevoId == null)
            return new Comando { TipoRespuesta = TipoRespuesta.ErrorInterno, Error = "No existe el registro " + id };
        return new Comando { TipoRespuesta = TipoRespuesta.Ok, RootId = nuevoId.ToString() };
    }
}
