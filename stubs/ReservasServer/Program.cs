// Stand-in for the web service that DataConec names (GetData.asmx, SetData.ashx, Methods.asmx) and for
// its SQL Server: it serves the model's own classes from the local PostgreSQL database over HTTPS.
// Settings, from the environment (RESERVAS_ prefix) or arguments (--PORT=...): PORT, CERT and KEY
// (PEM files), DB_HOST, DB_NAME, DB_USER, DB_PASSWORD, OUTBOX (the file the SMS are written to).
using AlveRen;
using Newtonsoft.Json;
using Npgsql;
using ReservasServer;
using SportServiceModel;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Configuration.AddEnvironmentVariables("RESERVAS_").AddCommandLine(args);
IConfiguration cfg = builder.Configuration;
int puerto = int.Parse(cfg["PORT"] ?? "5443");
X509Certificate2 certificado = X509Certificate2.CreateFromPemFile(cfg["CERT"], cfg["KEY"]);
builder.WebHost.ConfigureKestrel(k => k.ListenLocalhost(puerto, l => l.UseHttps(certificado)));
builder.Logging.SetMinimumLevel(LogLevel.Warning);

DataConec.UrlWebService = "localhost:" + puerto;
DataConec.SetConexion();
Conexion.host = cfg["DB_HOST"] ?? "localhost";
Conexion.db = cfg["DB_NAME"] ?? "reservas";
Conexion.user = cfg["DB_USER"] ?? "postgres";
Conexion.pass = cfg["DB_PASSWORD"] ?? "postgres";
string cadena = new NpgsqlConnectionStringBuilder { Host = Conexion.host, Database = Conexion.db, Username = Conexion.user, Password = Conexion.pass }.ConnectionString;
string outbox = cfg["OUTBOX"] ?? "sms-outbox.txt";

WebApplication app = builder.Build();

async Task<IResult> Responder(HttpRequest req, Func<IFormCollection, NpgsqlConnection, object> trabajo)
{
    IFormCollection form = await req.ReadFormAsync();
    try
    {
        using NpgsqlConnection con = new(cadena);
        con.Open();
        return Results.Text(JsonConvert.SerializeObject(trabajo(form, con)), "application/json");
    }
    catch (Exception ex)
    {
        return Results.Text(ex.Message, statusCode: 500);
    }
}

static DateTime Fecha(string texto) => DateTime.ParseExact(texto, "dd/MM/yyyy", CultureInfo.InvariantCulture);

app.MapPost("/GetData.asmx/{clase}", (string clase, HttpRequest req) => Responder(req, (f, con) =>
{
    Type tipo = Mapeo.Clase(clase);
    string condicion = string.IsNullOrWhiteSpace(f["filtro"]) ? "" : "(" + f["filtro"] + ")";
    if (!string.IsNullOrWhiteSpace(f["entidad"]) && tipo.GetProperty("Entidad") != null)
        return Mapeo.Leer(con, tipo, (condicion == "" ? "" : condicion + " AND ") + "Entidad = @entidad", ("entidad", long.Parse(f["entidad"])));
    return Mapeo.Leer(con, tipo, condicion);
}));

app.MapPost("/SetData.ashx", (HttpRequest req) => Responder(req, (f, con) =>
    Mapeo.Guardar(con, JsonConvert.DeserializeObject(f["objeto"], Mapeo.Clase(f["entidad"])))));

app.MapPost("/Methods.asmx/getEstanciasAndRservasPeriodicas", (HttpRequest req) => Responder(req, (f, con) =>
{
    DateTime fecha = Fecha(f["fecha"]);
    List<object> estancias = Mapeo.Leer(con, typeof(Estancia), "Servicio = @servicio AND Entidad = @entidad AND FechaInicio >= @desde AND FechaInicio < @hasta",
        ("servicio", long.Parse(f["servicio"])), ("entidad", long.Parse(f["entidad"])), ("desde", fecha), ("hasta", fecha.AddDays(1)));
    // A calculated booking whose hours a stored stay already holds is left out, as the day timeline does.
    estancias.AddRange(ReservaPeriodica.GetEstanciasCalculadasDeReservas(fecha, f["servicio"], f["entidad"])
        .Where(c => !estancias.Cast<Estancia>().Any(e => e.FechaInicio == c.FechaInicio && e.FechaFin == c.FechaFin)).ToList());
    return estancias;
}));

app.MapPost("/Methods.asmx/getEstadisticasServicioPorDias", (HttpRequest req) => Responder(req, (f, con) =>
{
    DateTime inicio = Fecha(f["fechaInicio"]), fin = Fecha(f["fechaFin"]);
    using NpgsqlCommand cmd = new("SELECT e.FechaInicio::date, count(*), sum(ceil(extract(epoch FROM e.FechaFin - e.FechaInicio) / 3600))::int, sum(e.ValorFinal), " +
        "sum((SELECT coalesce(sum(p.Valor), 0) FROM Pago p WHERE p.Estancia = e.Id)) FROM Estancia e " +
        "WHERE e.Servicio = @servicio AND e.Estado <> 'CANCELADO' AND e.FechaInicio >= @desde AND e.FechaInicio < @hasta GROUP BY 1", con);
    cmd.Parameters.AddWithValue("servicio", long.Parse(f["servicio"]));
    cmd.Parameters.AddWithValue("desde", inicio);
    cmd.Parameters.AddWithValue("hasta", fin.AddDays(1));
    Dictionary<DateTime, object> dias = new();
    using (NpgsqlDataReader r = cmd.ExecuteReader())
        while (r.Read())
            dias[r.GetDateTime(0)] = new { CantEstancias = r.GetInt64(1), TotalHoras = r.GetInt32(2), TotalEsperado = r.GetDecimal(3), TotalRecaudado = r.GetDecimal(4) };
    List<object> lista = new();
    for (DateTime dia = inicio; dia <= fin; dia = dia.AddDays(1))
        lista.Add(new { Fecha = dia, Info = dias.GetValueOrDefault(dia, new { CantEstancias = 0L, TotalHoras = 0, TotalEsperado = 0m, TotalRecaudado = 0m }) });
    return lista;
}));

// No SMS gateway here: the message goes to the outbox file.
app.MapPost("/Methods.asmx/EnviarSMS", (HttpRequest req) => Responder(req, (f, con) =>
{
    lock (outbox)
        File.AppendAllText(outbox, f["telefono"] + "\t" + f["mensaje"] + Environment.NewLine);
    return true;
}));

app.Run();
