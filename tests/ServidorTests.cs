/*
 * Integration tests that run the reservation screens' data jobs over WebQuery against a running
 * server and check what comes back. The constructor sets up the shared static DataConec
 * connection, then saves a fresh entity and an administrator user for each test. Every object is
 * saved through Guardar, which copies the server's root id back onto it. Tests then read rows with
 * filter strings scoped to that entity, or call named remote methods. Steps run in order: an
 * object is saved before it is read, and an Estancia is saved again over its own Id to move it
 * through its states.
 */
using AlveRen.Sql;
using AlveRen.Web;
using SportServiceModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace SportService.Tests
{
    /// <summary>
    /// Each data job of the screens, through WebQuery against the server stand-in that stubs/up.sh starts
    /// (RESERVAS_PORT, 5443 when unset). Each test works in an entity of its own.
    /// </summary>
    public class ServidorTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, and the Guid in the name makes this entity
        /// new each time, so lists scoped by entidad.Id see only this test's rows.
        /// </summary>
        private readonly Entidad entidad;
        /// <summary>
        /// Responsable of every Estancia that NuevaEstancia makes; its password holds an apostrophe
        /// so the login test exercises Filtro.
        /// </summary>
        private readonly Usuario usuario;

        public ServidorTests()
        {
            // Host and port with no scheme; the port comes from RESERVAS_PORT and falls back to
            // 5443.
            DataConec.UrlWebService = "localhost:" + (Environment.GetEnvironmentVariable("RESERVAS_PORT") ?? "5443");
            DataConec.SetConexion();
            entidad = Guardar(new Entidad { Nombre = "Complejo " + Guid.NewGuid(), HoraAbre = 6, HoraCierra = 23, Descripcion = "Pruebas" });
            // Format "N" gives 32 hex digits without hyphens, so the login stays unique across
            // runs.
            usuario = Guardar(new Usuario { Entidad = entidad, Nombre = "Ana", Login = "ana" + Guid.NewGuid().ToString("N"), Contrasena = "Clave'1", Rol = "ADMINISTRADOR" });
        }

        /// <summary>
        /// Fails the test with the server's Error text unless the answer is Ok. It then sets the
        /// public property Id by reflection from RootId, so T must have a settable Id whose type
        /// matches RootId. It returns the same object so calls can be chained.
        /// </summary>
        private static T Guardar<T>(T objeto)
        {
            Comando res = WebQuery.SaveObject(objeto);
            Assert.True(res.TipoRespuesta == TipoRespuesta.Ok, res.Error);
            typeof(T).GetProperty("Id").SetValue(objeto, res.RootId);
            return objeto;
        }

        /// <summary>
        /// The first 10 hex digits of a Guid give each client its own Identificacion; the default
        /// names give the NombreCompleto checked in the Inicio test.
        /// </summary>
        private Cliente NuevoCliente(string nombres = "Juan Carlos", string apellidos = "Pérez Gómez") =>
            Guardar(new Cliente { Entidad = entidad, Nombres = nombres, Apellidos = apellidos, Telefono1 = "3001234567", Identificacion = Guid.NewGuid().ToString("N").Substring(0, 10), TipoIdenticacion = "CC" });

        /// <summary>
        /// Rate of 50000 per HORA, which the Estancia test expects to give 100000 for the two hours
        /// from 18 to 20.
        /// </summary>
        private Servicio NuevoServicio() =>
            Guardar(new Servicio { Entidad = entidad, Nombre = "Cancha", Intervalo = "HORA", IntervaloValor = 50000, TipoServicio = "CANCHA", Estado = "ACTIVO" });

        /// <summary>
        /// FechaFin is inicio plus horas, and ValorBase and ValorFinal both take valor.
        /// </summary>
        private Estancia NuevaEstancia(Servicio servicio, Cliente cliente, DateTime inicio, int horas, string estado = "PENDIENTE", decimal valor = 0) =>
            Guardar(new Estancia { Entidad = entidad, Responsable = usuario, Servicio = servicio, Cliente = cliente, FechaInicio = inicio, FechaFin = inicio.AddHours(horas),
                Estado = estado, FechaRegistro = DateTime.Now, ValorBase = valor, ValorFinal = valor });

        /// <summary>
        /// Doubles single quotes for a quoted filter literal: Clave'1 becomes Clave''1.
        /// </summary>
        private static string Filtro(string texto) => texto.Replace("'", "''");

        [Fact]
        public void Login_DevuelveElUsuarioConSuEntidad_YNingunoConOtraClave()
        {
            // Exactly one user must match when both login and the quoted password match.
            List<Usuario> usuarios = WebQuery.GetWebList<Usuario>("(Login = '" + Filtro(usuario.Login) + "') AND (Contrasena = '" + Filtro("Clave'1") + "')");
            Assert.Equal(entidad.Nombre, Assert.Single(usuarios).Entidad.Nombre);

            // A wrong password gives an empty list, not an error answer.
            Assert.Empty(WebQuery.GetWebList<Usuario>("(Login = '" + Filtro(usuario.Login) + "') AND (Contrasena = 'otra')"));
        }

        [Fact]
        public void Inicio_ListaSoloLasEstanciasPendientesDeLaEntidad()
        {
            Servicio servicio = NuevoServicio();
            Cliente cliente = NuevoCliente();
            Estancia pendiente = NuevaEstancia(servicio, cliente, new DateTime(2030, 2, 1, 10, 0, 0), 1);
            NuevaEstancia(servicio, cliente, new DateTime(2030, 2, 1, 12, 0, 0), 1, "ACTIVO");

            // The second argument scopes the query to an entity; passing "0" below must leave this
            // entity's pending stay out.
            List<Estancia> lista = WebQuery.GetWebList<Estancia>("(Estado = 'PENDIENTE')", entidad.Id);

            Estancia leida = Assert.Single(lista);
            // A single tuple compares the id with the joined client name and service name.
            Assert.Equal((pendiente.Id, "Juan Carlos Pérez Gómez", "Cancha"), (leida.Id, leida.Cliente.NombreCompleto, leida.Servicio.Nombre));
            Assert.DoesNotContain(WebQuery.GetWebList<Estancia>("(Estado = 'PENDIENTE')", "0"), e => e.Id == pendiente.Id);
        }

        [Fact]
        public void Clientes_SeGuardanYSeBuscanComoEnLaPantalla()
        {
            // Saved without Guardar so that res.RootId is kept for the search assertion below.
            Comando res = WebQuery.SaveObject(new Cliente { Entidad = entidad, Nombres = "María", Apellidos = "López", Telefono1 = "3009876543", Identificacion = "900", TipoIdenticacion = "CC" });
            Assert.Equal(TipoRespuesta.Ok, res.TipoRespuesta);
            // Mario López matches LÓPEZ but not maría, so only the AND of both word clauses
            // narrows the result to María. The search is expected to ignore case.
            NuevoCliente("Mario", "López");

            // The filter frmClienteMain builds from the words typed, in another case than the stored one.
            string filtro = string.Join(" AND ", "maría LÓPEZ".Split(' ').Select(valor =>
                $"((Identificacion = '{valor}') OR (Nombres like '%{valor}%') OR (Apellidos like '%{valor}%') OR (Telefono1 like '%{valor}%') OR (Telefono2 like '%{valor}%') OR (Correo like '%{valor}%') )"));
            Assert.Equal(res.RootId, Assert.Single(WebQuery.GetWebList<Cliente>(filtro, entidad.Id)).Id);

            // A client with no surname, phone or id must come back as ErrorInvalidos; Guardar
            // would fail the test here.
            Comando invalido = WebQuery.SaveObject(new Cliente { Entidad = entidad, Nombres = "Sin Apellido" });
            Assert.Equal(TipoRespuesta.ErrorInvalidos, invalido.TipoRespuesta);
        }

        [Fact]
        public void Servicio_ConTarifasSeLeeConLasMismasTarifas()
        {
            Servicio servicio = new Servicio { Entidad = entidad, Nombre = "Voleiplaya", Intervalo = "HORA", TipoServicio = "VOLEIPLAYA", Estado = "ACTIVO" };
            servicio.ConfiguracionServicio.Tarifas.Add(new RangoPrecio { HoraDesde = 6, HoraHasta = 17, Tarifa = 30000 });
            servicio.ConfiguracionServicio.Tarifas.Add(new RangoPrecio { HoraDesde = 18, HoraHasta = 22, Tarifa = 45000 });
            Guardar(servicio);

            // Reads back by Id within the entity so that the tariffs come from the server.
            Servicio leido = Assert.Single(WebQuery.GetWebList<Servicio>("(Id = " + servicio.Id + ")", entidad.Id));

            Assert.Equal(2, leido.ConfiguracionServicio.Tarifas.Count);
            // Compares the price computed from each copy rather than a fixed number, so the
            // tariffs must round-trip with the same effect.
            Assert.Equal(servicio.GetValorEnRango(16, 20), leido.GetValorEnRango(16, 20));
        }

        [Fact]
        public void Estancia_PasaPorSusEstados_YSusPagosSeListan()
        {
            Servicio servicio = NuevoServicio();
            Estancia estancia = NuevaEstancia(servicio, NuevoCliente(), new DateTime(2030, 3, 1, 18, 0, 0), 2);
            estancia.Estado = "ACTIVO";
            // Saving the same object again, now with its Id, updates the stored stay's state.
            Guardar(estancia);
            estancia.Estado = "FINALIZADO";
            estancia.ValorBase = estancia.ValorFinal = servicio.GetValorEnRango(18, 20);
            Guardar(estancia);

            Estancia leida = Assert.Single(WebQuery.GetWebList<Estancia>("(Id = " + estancia.Id + ")", entidad.Id));
            Assert.Equal(("FINALIZADO", 100000m, usuario.Nombre), (leida.Estado, leida.ValorFinal, leida.Responsable.Nombre));

            // Pago.Estancia holds the stay's id, not the object.
            Pago pago = Guardar(new Pago { Estancia = estancia.Id, Fecha = DateTime.Now, Valor = 40000, MedioPago = "EFECTIVO" });
            Assert.Equal(pago.Id, Assert.Single(WebQuery.GetWebList<Pago>("(Estancia = " + estancia.Id + ")")).Id);
            // The Id of a new, unsaved Estancia must match no payments.
            Assert.Empty(WebQuery.GetWebList<Pago>("(Estancia = " + new Estancia().Id + ")"));
        }

        [Fact]
        public void ReservaPeriodica_DaSuEstanciaDelDia_HastaQueSeCancela()
        {
            Servicio servicio = NuevoServicio();
            Cliente cliente = NuevoCliente();
            // Every 2 days from 1 April, for 2 hours from 19:00, so it falls on 3 and 5 April but
            // not on 4 April.
            ReservaPeriodica reserva = Guardar(new ReservaPeriodica { Entidad = entidad, Servicio = servicio, Cliente = cliente, FechaDesde = new DateTime(2030, 4, 1),
                Estado = "ACTIVO", Intervalo = "DIA", CantIntervalo = 2, CantTiempoReserva = 2, HoraInicio = 19 });
            // A stored stay at 08:00 on 3 April, clear of the booking's 19:00 slot.
            Estancia real = NuevaEstancia(servicio, cliente, new DateTime(2030, 4, 3, 8, 0, 0), 1);

            // The date is passed as a dd/MM/yyyy string; the arguments are name and value pairs.
            List<Estancia> dia = WebQuery.RequestMethod<List<Estancia>>("getEstanciasAndRservasPeriodicas", "fecha", "03/04/2030", "servicio", servicio.Id, "entidad", entidad.Id);

            // Stored stays come first; the stay computed from the booking follows, with no Id.
            Assert.Equal(new[] { real.Id, null }, dia.Select(e => e.Id));
            Estancia calculada = dia[1];
            // The computed stay starts at HoraInicio on that day, has the state RESERVA and links
            // back to the booking.
            Assert.Equal((new DateTime(2030, 4, 3, 19, 0, 0), "RESERVA", reserva.Id), (calculada.FechaInicio, calculada.Estado, calculada.ReservaPeriodica.Id));
            // 4 April falls between two occurrences, so the list is empty.
            Assert.Empty(WebQuery.RequestMethod<List<Estancia>>("getEstanciasAndRservasPeriodicas", "fecha", "04/04/2030", "servicio", servicio.Id, "entidad", entidad.Id));

            // A day confirmed through "Reservar": the stored stay at the booking's hours stands alone.
            Estancia confirmada = NuevaEstancia(servicio, cliente, new DateTime(2030, 4, 5, 19, 0, 0), 2);
            // On 5 April the stored stay at 19:00 takes the place of the computed one, leaving a
            // single entry.
            Assert.Equal(new[] { confirmada.Id }, WebQuery.RequestMethod<List<Estancia>>("getEstanciasAndRservasPeriodicas", "fecha", "05/04/2030", "servicio", servicio.Id, "entidad", entidad.Id).Select(e => e.Id));

            // frmEstanciaReg's cancel of that day.
            Guardar(new ReservaPeriodicaDetalle { Estado = "CANCELA", Fecha = calculada.FechaInicio.Date, ReservaPeriodica = Convert.ToInt32(calculada.ReservaPeriodica.Id) });

            // After the CANCELA detail for 3 April, only the stored morning stay is left.
            dia = WebQuery.RequestMethod<List<Estancia>>("getEstanciasAndRservasPeriodicas", "fecha", "03/04/2030", "servicio", servicio.Id, "entidad", entidad.Id);
            Assert.Equal(new[] { real.Id }, dia.Select(e => e.Id));
        }

        // The shape of the screen's own classes (ctrlServicioEstadistica), which reads the answer.
        private class EstadisticaInfo
        {
            /// <summary>
            /// RequestMethod reads the answer into these properties.
            /// </summary>
            public int CantEstancias { get; set; }
            public int TotalHoras { get; set; }
            public double TotalEsperado { get; set; }
            public double TotalRecaudado { get; set; }
        }

        private class Estadistica
        {
            public DateTime Fecha { get; set; }
            public EstadisticaInfo Info { get; set; }
        }

        [Fact]
        public void Estadisticas_SumanCadaDia()
        {
            Servicio servicio = NuevoServicio();
            Cliente cliente = NuevoCliente();
            Estancia una = NuevaEstancia(servicio, cliente, new DateTime(2030, 5, 2, 8, 0, 0), 2, "FINALIZADO", 100000);
            NuevaEstancia(servicio, cliente, new DateTime(2030, 5, 2, 18, 0, 0), 1, "PENDIENTE", 50000);
            NuevaEstancia(servicio, cliente, new DateTime(2030, 5, 2, 20, 0, 0), 1, "CANCELADO", 50000);
            Guardar(new Pago { Estancia = una.Id, Fecha = DateTime.Now, Valor = 60000, MedioPago = "EFECTIVO" });
            Guardar(new Pago { Estancia = una.Id, Fecha = DateTime.Now, Valor = 40000, MedioPago = "TARJETA" });

            // 1 to 3 May inclusive gives one entry for each day, even days with no stays.
            List<Estadistica> dias = WebQuery.RequestMethod<List<Estadistica>>("getEstadisticasServicioPorDias", "fechaInicio", "01/05/2030", "fechaFin", "03/05/2030", "servicio", servicio.Id);

            Assert.Equal(new[] { 1, 2, 3 }, dias.Select(d => d.Fecha.Day));
            // 2 May: the FINALIZADO stay (2 h, 100000) and the PENDIENTE stay (1 h, 50000) count,
            // giving 2 stays, 3 hours and 150000 expected. The CANCELADO stay is left out.
            // Collected is 60000 + 40000 = 100000.
            Assert.Equal((2, 3, 150000d, 100000d), (dias[1].Info.CantEstancias, dias[1].Info.TotalHoras, dias[1].Info.TotalEsperado, dias[1].Info.TotalRecaudado));
            // 1 May has no stays and sums to zeros.
            Assert.Equal((0, 0), (dias[0].Info.CantEstancias, dias[0].Info.TotalHoras));
        }

        [Fact]
        public void Sms_LlegaALaBandejaDeSalida()
        {
            // The Guid makes the message unique, so the search below finds only this run's line.
            string mensaje = "Reserva confirmada " + Guid.NewGuid();

            Assert.True(SmsControl.EnviarSMS("3001234567", mensaje));

            // The outbox file path comes from RESERVAS_OUTBOX; each sent message is expected as
            // the number, a tab, then the text.
            Assert.Contains("3001234567\t" + mensaje, File.ReadAllText(Environment.GetEnvironmentVariable("RESERVAS_OUTBOX")));
        }
    }
}
