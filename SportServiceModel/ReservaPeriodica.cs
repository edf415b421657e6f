/*
 * Models a booking that repeats every CantIntervalo days, weeks or months from FechaDesde at
 * HoraInicio, optionally ending at FechaHasta. Occurrences are not stored; they are rebuilt as
 * Estancia objects on demand. GetEstanciasCalculadasDeReservas fetches a service's active
 * recurring bookings through WebQuery. GetEstanciaEnFecha expands each one with
 * GetListaEstanciasHastaFecha and drops the date when a ReservaPeriodicaDetalle row marks it
 * CANCELA. GetTextoRepeticion describes the pattern in Spanish.
 */
using AlveRen;
using AlveRen.Extensions;
using AlveRen.Sql;
using AlveRen.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace SportServiceModel
{
    public class ReservaPeriodica
    {
        [Campo("Id", true)]
        public string Id { get; set; }

        [Campo("Entidad", typeof(Entidad))]
        public Entidad Entidad { get; set; }

        [Campo("Servicio", typeof(Servicio))]
        public Servicio Servicio { get; set; }

        [Campo("Cliente", typeof(Cliente))]
        public Cliente Cliente { get; set; }

        [Campo("FechaDesde")]
        public DateTime FechaDesde { get; set; }

        [Campo("FechaHasta")]
        public DateTime FechaHasta { get; set; }

        [Campo("Estado")]
        public string Estado { get; set; }

        [Campo("Observaciones")]
        public string Observaciones { get; set; }

        [Campo("Intervalo")]
        public string Intervalo { get; set; }

        [Campo("CantIntervalo")]
        public int CantIntervalo { get; set; }

        [Campo("CantTiempoReserva")]
        public decimal CantTiempoReserva { get; set; }

        [Campo("HoraInicio")]
        public int HoraInicio { get; set; }

        /// <summary>
        /// Computed, not stored: Convert.ToInt32 rounds halves to even, so from hour 20 a duration
        /// of 2.5 gives 22 and 3.5 gives 24, which getHoraDate turns into midnight of the next day.
        /// </summary>
        public int HoraFin
        {
            get
            {
                return HoraInicio + Convert.ToInt32(this.CantTiempoReserva);
            }
        }

        [Campo("FinalizaReserva")]
        public bool FinalizaReserva { get; set; }

        public Comando Verificar()
        {
            Comando verificacion = new Comando();
            if (this.Entidad == null)
                verificacion.Validaciones.Add("La Entidad es Obligatoria.");

            if (this.Servicio == null)
                verificacion.Validaciones.Add("El Servicio es Obligatorio.");

            if (this.Cliente == null)
                verificacion.Validaciones.Add("El Cliente es Obligatorio.");

            if (FechaDesde.Year < 1991)
                verificacion.Validaciones.Add("La Fecha desde es Obligatoria.");

            // FechaHasta is required only when the booking has an end; an open-ended booking may
            // leave it unset.
            if(this.FinalizaReserva)
                if (FechaHasta.Year < 1991)
                    verificacion.Validaciones.Add("La Fecha hasta es Obligatoria.");

            if (String.IsNullOrWhiteSpace(this.Estado))
                verificacion.Validaciones.Add("El Estado es Obligatorio.");

            if (String.IsNullOrWhiteSpace(this.Intervalo))
                verificacion.Validaciones.Add("El Intervalo es Obligatorio.");

            if (!(this.CantIntervalo > 0))
                verificacion.Validaciones.Add("La Cantidad de Intervalo es Obligatoria.");
            
            if (this.CantTiempoReserva <= 0)
                verificacion.Validaciones.Add("La Cantidad de tiempo reserva es Obligatoria.");

            // Hour 0 is rejected here, so a recurring booking cannot start at midnight.
            if (!(this.HoraInicio > 0))
                verificacion.Validaciones.Add("La Hora de inicio es Obligatoria.");

            return verificacion;
        }

        /// <summary>
        /// Returns an empty string for any interval code other than the three handled. The day
        /// comes from Fecha, e.g. MES, 3 and the 15th give "El día 15 cada 3 meses."
        /// </summary>
        public static string GetTextoRepeticion(string Intervalo, int CantIntervalo, DateTime Fecha)
        {
            string texto = "";

            switch(Intervalo)
            {
                case "DIA":

                    if(CantIntervalo == 1)
                    {
                        texto = "Todos los días.";
                    }
                    else
                    {
                        texto = "Cada " + CantIntervalo + " días.";
                    }

                    break;

                case "SEMANA":

                    if(CantIntervalo == 1)
                    {
                        texto = "Cada semana";
                    }
                    else
                    {
                        texto = "Cada " + CantIntervalo + " semanas";
                    }

                    // A fixed Spanish culture keeps the weekday name independent of the machine's
                    // culture.
                    CultureInfo cultura = new CultureInfo("Es-Es");
                    texto += ", el " + cultura.DateTimeFormat.GetDayName(Fecha.DayOfWeek).Capitalize() + ".";
                    break;

                case "MES":

                    texto = "El día " + Fecha.Day;

                    if(CantIntervalo == 1)
                    {
                        texto+= " de cada mes.";
                    }
                    else
                    {
                        texto += " cada " + CantIntervalo + " meses.";
                    }

                    break;

                default:
                    break;

            }

            return texto;
        }

        /// <summary>
        /// Keeps ACTIVO bookings of the service that have started by fecha and either have no end
        /// or end on or after it, with fecha written dd/MM/yyyy. A non-numeric servicioId leaves
        /// servicio at 0. Bookings with no occurrence on fecha are skipped.
        /// </summary>
        public static List<Estancia> GetEstanciasCalculadasDeReservas(DateTime fecha, string servicioId, string entidadId)
        {
            List<Estancia> estancias = new List<Estancia>();
            long servicio;
            long.TryParse(servicioId, out servicio);
            List<ReservaPeriodica> reservas = WebQuery.GetWebList<ReservaPeriodica>("(Servicio = "+ servicio + ") AND (Estado = 'ACTIVO') AND ((FinalizaReserva = 1 AND FechaHasta >= '" + fecha.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "') OR (FinalizaReserva = 0)) AND ('" + fecha.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "' >= FechaDesde) ",entidadId);

            foreach (ReservaPeriodica rp in reservas)
            {
                Estancia e = ReservaPeriodica.GetEstanciaEnFecha(rp, fecha);
                if(e!=null)
                {
                    estancias.Add(e);
                }
            }

            return estancias;
        }

        /// <summary>
        /// Lists every occurrence from FechaDesde through fecha, also stopping after FechaHasta
        /// when FinalizaReserva is set. Each gets Estado RESERVA and its hours placed on that day,
        /// e.g. weekly from the 1st at 18 for 2 hours gives 18:00-20:00 on the 1st, 8th, 15th and
        /// so on. The loop advances only for a positive CantIntervalo and an Intervalo of DIA,
        /// SEMANA or MES.
        /// </summary>
        public static List<Estancia> GetListaEstanciasHastaFecha(ReservaPeriodica reserva, DateTime fecha)
        {
            List<Estancia> lista = new List<Estancia>();

            DateTime fechaIterar = reserva.FechaDesde;

            while(fechaIterar <= fecha && (!reserva.FinalizaReserva || fechaIterar <= reserva.FechaHasta))
            {
                Estancia estancia = new Estancia()
                {
                    ReservaPeriodica = reserva,
                    FechaInicio = Hora.getHoraDate(reserva.HoraInicio, fechaIterar),
                    FechaFin = Hora.getHoraDate(reserva.HoraFin, fechaIterar),
                    Cliente = reserva.Cliente,
                    Entidad = reserva.Entidad,
                    Estado = "RESERVA",
                    Observaciones = reserva.Observaciones,
                    Reserva = true,
                    Servicio = reserva.Servicio                    
                };

                lista.Add(estancia);

                // DIA and SEMANA step from the previous occurrence, while MES recomputes from
                // FechaDesde using the count so far, e.g. every 2 months from 31 January gives 31
                // January, 31 March, then 31 May.
                switch(reserva.Intervalo)
                {
                    case "DIA":
                        fechaIterar = fechaIterar.AddDays(reserva.CantIntervalo);
                        break;

                    case "SEMANA":
                        fechaIterar = fechaIterar.AddDays(7 * reserva.CantIntervalo);
                        break;

                    case "MES":
                        // Counted from FechaDesde, so a day 31 that falls on the 28th of February is the 31st again in March.
                        fechaIterar = reserva.FechaDesde.AddMonths(reserva.CantIntervalo * lista.Count);
                        break;

                }
                

            }
            return lista;
        }

        /// <summary>
        /// Returns the occurrence that starts on fecha's calendar day, or null when the day is
        /// cancelled. It also returns null when First finds no match or when the query or Id
        /// parsing throws, because the empty catch absorbs the exception. The whole series up to
        /// fecha is rebuilt on each call.
        /// </summary>
        public static Estancia GetEstanciaEnFecha(ReservaPeriodica reserva, DateTime fecha)
        {
            List<Estancia> listaEstancias = ReservaPeriodica.GetListaEstanciasHastaFecha(reserva, fecha);
            Estancia estancia = null;
            Boolean cancelada = false;

            try
            {
                DataTable datos = Conexion.SqlQuery("SELECT COUNT(*) FROM ReservaPeriodicaDetalle WHERE (Estado = 'CANCELA') " +
                "AND (Fecha = '" + fecha.ToFechaDB() + "') AND (ReservaPeriodica = " + long.Parse(reserva.Id) + ")");
                // Cell 0,0 holds the COUNT(*); any value above zero means this booking was
                // cancelled on that date.
                cancelada = Convert.ToInt32(datos.Rows[0][0]) > 0;
                if (!cancelada)
                {
                    estancia = listaEstancias.First(e => DateTime.Compare(e.FechaInicio.Date, fecha.Date) == 0);
                }
            }
            catch 
            {
                
            }


            return estancia;
        }

    }
    public class TipoIntervaloPeriodico
    {
        public string Id { get; set; }
        public string Nombre { get; set; }

        /// <summary>
        /// Builds a new list on each call; these Id codes are the ones the Intervalo switches in
        /// ReservaPeriodica match.
        /// </summary>
        public static List<TipoIntervaloPeriodico> GetIntervalosPeriodicos()
        {
            List<TipoIntervaloPeriodico> intervalos = new List<TipoIntervaloPeriodico>()
            {
                new TipoIntervaloPeriodico()
                {
                    Id = "DIA",
                    Nombre = "Diario"
                },
                new TipoIntervaloPeriodico()
                {
                    Id = "SEMANA",
                    Nombre = "Semanal"
                },
                new TipoIntervaloPeriodico()
                {
                    Id = "MES",
                    Nombre = "Mensual"
                }
            };

            return intervalos;
        }
        
    }

    /// <summary>
    /// A per-date record for a recurring booking; GetEstanciaEnFecha counts rows with Estado
    /// CANCELA to leave that date out.
    /// </summary>
    public class ReservaPeriodicaDetalle
    {
        [Campo("Id", true)]
        public string Id { get; set; }

        [Campo("ReservaPeriodica")]
        public int ReservaPeriodica { get; set; }

        [Campo("Fecha")]
        public DateTime Fecha { get; set; }

        [Campo("Estado")]
        public string Estado { get; set; }

        [Campo("Observaciones")]
        public string Observaciones { get; set; }

    }

}
