/*
 * Checks the model's rules and the AlveRen string helpers without calling the web service. The
 * tests cover hourly fees, repeat texts and dates of periodic bookings, hour 24, validation
 * messages, the local rejection in SaveObject, name splitting and text helpers. Each test builds
 * its own objects and compares exact strings, so a change in the wording of a message breaks them.
 */
using AlveRen.Extensions;
using AlveRen.Sql;
using AlveRen.Web;
using SportServiceModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

// WebQuery's addresses and ListUrlRequest are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SportService.Tests
{
    public class ReglasTests
    {
        [Fact]
        public void GetValorEnRango_SumaLasTarifasDeCadaHoraOUsaElValorDelIntervalo()
        {
            Servicio conTarifas = new Servicio();
            conTarifas.ConfiguracionServicio.Tarifas.Add(new RangoPrecio { HoraDesde = 6, HoraHasta = 17, Tarifa = 60000 });
            conTarifas.ConfiguracionServicio.Tarifas.Add(new RangoPrecio { HoraDesde = 18, HoraHasta = 22, Tarifa = 80000 });
            // The expected sum counts hours 16 and 17 at the 6–17 rate and hour 18 at the 18–22
            // rate: 60000 + 60000 + 80000 = 200000. Hour 19 is not charged.
            Assert.Equal(2 * 60000 + 80000, conTarifas.GetValorEnRango(16, 19));

            Servicio plano = new Servicio { IntervaloValor = 50000 };
            // With no rates, each hour costs IntervaloValor: hours 10, 11 and 12 give 3 × 50000 =
            // 150000.
            Assert.Equal(150000, plano.GetValorEnRango(10, 13));
        }

        [Theory]
        [InlineData("DIA", 1, "Todos los días.")]
        [InlineData("DIA", 3, "Cada 3 días.")]
        [InlineData("SEMANA", 1, "Cada semana, el Lunes.")]
        [InlineData("SEMANA", 2, "Cada 2 semanas, el Lunes.")]
        [InlineData("MES", 1, "El día 7 de cada mes.")]
        [InlineData("MES", 4, "El día 7 cada 4 meses.")]
        public void GetTextoRepeticion_DescribeElIntervalo(string intervalo, int cant, string texto)
        {
            // 7 January 2030 is a Monday, so the weekly texts name Monday and the monthly ones day
            // 7.
            Assert.Equal(texto, ReservaPeriodica.GetTextoRepeticion(intervalo, cant, new DateTime(2030, 1, 7)));
        }

        [Theory]
        [InlineData("DIA", 2, false, "01/03/05/07/09")]
        [InlineData("SEMANA", 1, false, "01/08")]
        [InlineData("MES", 1, false, "01")]
        [InlineData("DIA", 2, true, "01/03/05")]
        public void GetListaEstanciasHastaFecha_RepiteHastaLaFechaOElFinDeLaReserva(string intervalo, int cant, bool finaliza, string dias)
        {
            // The booking starts on 1 January. Daily every 2 gives 1, 3, 5, 7 and 9 up to the
            // 10th, weekly gives 1 and 8, and monthly gives only the 1st. With FinalizaReserva
            // set, FechaHasta on the 6th stops the daily run after the 5th.
            ReservaPeriodica reserva = new ReservaPeriodica
            {
                FechaDesde = new DateTime(2030, 1, 1), Intervalo = intervalo, CantIntervalo = cant, HoraInicio = 18, CantTiempoReserva = 2,
                FinalizaReserva = finaliza, FechaHasta = new DateTime(2030, 1, 6)
            };

            List<Estancia> lista = ReservaPeriodica.GetListaEstanciasHastaFecha(reserva, new DateTime(2030, 1, 10));

            Assert.Equal(dias, string.Join("/", lista.Select(e => e.FechaInicio.ToString("dd"))));
            // Each stay runs from HoraInicio for CantTiempoReserva hours, 18 to 20 here, and
            // starts in state RESERVA.
            Assert.All(lista, e => Assert.Equal((18, 20, "RESERVA"), (e.FechaInicio.Hour, e.FechaFin.Hour, e.Estado)));
        }

        [Fact]
        public void GetListaEstanciasHastaFecha_MensualVuelveAlDiaDeInicioTrasUnMesCorto()
        {
            ReservaPeriodica reserva = new ReservaPeriodica { FechaDesde = new DateTime(2030, 1, 31), Intervalo = "MES", CantIntervalo = 1, HoraInicio = 18, CantTiempoReserva = 1 };

            List<Estancia> lista = ReservaPeriodica.GetListaEstanciasHastaFecha(reserva, new DateTime(2030, 5, 31));

            // 2030 is not a leap year, so February takes its last day, the 28th. March goes back
            // to the 31st rather than keeping the 28th.
            Assert.Equal("31/01 28/02 31/03 30/04 31/05", string.Join(" ", lista.Select(e => e.FechaInicio.ToString("dd'/'MM"))));
        }

        [Fact]
        public void Hora_24EsLaMedianocheDelDiaSiguiente()
        {
            // Hour 24 maps to 00:00 on the next day, not to an invalid hour of the same day.
            Assert.Equal(new DateTime(2030, 1, 2), Hora.getHoraDate(24, new DateTime(2030, 1, 1)));
            Assert.Equal(new DateTime(2030, 1, 1, 23, 0, 0), Hora.getHoraDate(23, new DateTime(2030, 1, 1)));
        }

        [Fact]
        public void Verificar_NombraCadaDatoQueFalta()
        {
            Cliente cliente = new Cliente { Entidad = new Entidad(), Nombres = "Ana", Telefono1 = "3000000000", Identificacion = "1", TipoIdenticacion = "CC", Correo = "ana@" };
            // Apellidos is missing, and "ana@" fails the address pattern because it has no domain.
            // The messages come back in this order.
            Assert.Equal(new[] { "El Apellido es Obligatorio.", "El Correo no es valido." }, cliente.Verificar().Validaciones);

            Estancia estancia = new Estancia { Entidad = new Entidad(), Servicio = new Servicio(), Cliente = cliente, Estado = "FINALIZADO",
                FechaInicio = DateTime.Now, FechaFin = DateTime.Now, FechaRegistro = DateTime.Now };
            Assert.Equal(new[] { "El Valor Base es Obligatorio.", "El Valor Final es Obligatorio." }, estancia.Verificar().Validaciones);

            ReservaPeriodica reserva = new ReservaPeriodica { Entidad = new Entidad(), Servicio = new Servicio(), Cliente = cliente, FechaDesde = DateTime.Now,
                FinalizaReserva = true, Estado = "ACTIVO", Intervalo = "DIA", CantIntervalo = 1, CantTiempoReserva = 1, HoraInicio = 0 };
            // FechaHasta is required only because FinalizaReserva is true. HoraInicio 0 counts as
            // missing.
            Assert.Equal(new[] { "La Fecha hasta es Obligatoria.", "La Hora de inicio es Obligatoria." }, reserva.Verificar().Validaciones);
        }

        [Fact]
        public void SaveObject_RechazaUnObjetoInvalidoSinLlamarAlServicio()
        {
            // Post adds each URL to ListUrlRequest before it sends anything, so an unchanged count
            // proves that nothing was sent.
            int llamadas = WebQuery.ListUrlRequest.Count;

            Comando res = WebQuery.SaveObject(new Pago { Estancia = "1" });

            Assert.Equal(TipoRespuesta.ErrorInvalidos, res.TipoRespuesta);
            // SaveObject joins the Validaciones with NewLine to build Error.
            Assert.Equal("El Valor es Obligatorio." + Environment.NewLine + "El Medio de pago es Obligatorio.", res.Error);
            Assert.Equal(llamadas, WebQuery.ListUrlRequest.Count);
        }

        [Theory]
        [InlineData("Juan", "Juan", null)]
        [InlineData(" juan  pérez ", "juan", "pérez")]
        [InlineData("Juan Pérez Gómez", "Juan", "Pérez Gómez")]
        [InlineData("Juan Carlos Pérez Gómez", "Juan Carlos", "Pérez Gómez")]
        public void OrdenarNombre_SeparaNombresYApellidos(string texto, string nombres, string apellidos)
        {
            // Empty entries are dropped, so " juan  pérez " splits into two words and keeps its
            // lower case. Four words make the first two the given names.
            Persona persona = texto.OrdenarNombre();
            Assert.Equal((nombres, apellidos), (persona.Nombres, persona.Apellidos));
        }

        [Fact]
        public void Operadores_DeLosQueDependeLoQueMuestraUnaPantalla()
        {
            Assert.Equal("Hora", "HORA".Capitalize());
            // Capitalize lowers everything after the first letter, so "Enero" becomes "enero".
            Assert.Equal("Lunes, 7 de enero", "lunes, 7 de Enero".Capitalize());
            Assert.True("ana.perez@correo.com".EsCorreoElectronico());
            // The space breaks the pattern, which allows no whitespace anywhere in the address.
            Assert.False("ana perez@correo".EsCorreoElectronico());
            // Only the date is kept, and the 18:00 time is dropped.
            Assert.Equal("20300107", new DateTime(2030, 1, 7, 18, 0, 0).ToFechaDB());
            Assert.Null("   ".ToTextDatabase());
            Assert.Equal("Ana", " Ana ".ToTextDatabase());
        }
    }
}
