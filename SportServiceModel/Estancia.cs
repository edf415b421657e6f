/*
 * Represents one stay or booking of a customer on a service at a venue: its time span, status,
 * amounts and, when it comes from a recurring booking, the ReservaPeriodica behind it. Two
 * read-only properties format the start date and the hour range for display. Verificar collects
 * every failed rule into one Comando. The amount rules apply only once Estado is FINALIZADO, so a
 * pending stay may carry zero amounts.
 */
using AlveRen;
using AlveRen.Extensions;
using AlveRen.Sql;
using System;

namespace SportServiceModel
{
    public class Estancia
    {
        [Campo("Id", true)]
        public string Id { get; set; }

        [Campo("Responsable", typeof(Usuario))]
        public Usuario Responsable { get; set; }

        [Campo("Entidad", typeof(Entidad))]
        public Entidad Entidad { get; set; }

        [Campo("Cliente", typeof(Cliente))]
        public Cliente Cliente { get; set; }

        [Campo("Servicio", typeof(Servicio))]
        public Servicio Servicio { get; set; }

        [Campo("FechaInicio")]
        public DateTime FechaInicio { get; set; }

        [Campo("FechaFin")]
        public DateTime FechaFin { get; set; }

        [Campo("Reserva")]
        public bool Reserva { get; set; }

        [Campo("Estado")]
        public string Estado { get; set; }

        [Campo("Observaciones")]
        public string Observaciones { get; set; }

        [Campo("FechaRegistro")]
        public DateTime FechaRegistro { get; set; }

        [Campo("ValorBase")]
        public decimal ValorBase { get; set; }

        [Campo("ValorDescuento")]
        public decimal ValorDescuento { get; set; }

        [Campo("ValorFinal")]
        public decimal ValorFinal { get; set; }

        [Campo("ReservaPeriodica", typeof(ReservaPeriodica))]
        public ReservaPeriodica ReservaPeriodica { get; set; }

        public string FechaIncioTexto
        {
            get
            {
                // Uses the current culture's long date pattern before Capitalize is applied to the
                // text.
                return this.FechaInicio.ToLongDateString().Capitalize();
            }
        }

        public string RangoHorasTexto
        {
            get
            {
                // Shows times only, on a 12-hour clock, so a stay ending the next day reads like a
                // same-day range, e.g. 23:00 to 00:00 gives 11:00 PM - 12:00 AM under an English
                // culture.
                return "Desde: " +FechaInicio.ToString("hh:mm tt") + " - Hasta: " + FechaFin.ToString("hh:mm tt") ;
            }
        }

        public Comando Verificar()
        {
            Comando verificacion = new Comando();
            if (this.Entidad == null)
                verificacion.Validaciones.Add("La Entidad es Obligatoria.");

            if (this.Servicio == null)
                verificacion.Validaciones.Add("El Servicio es Obligatorio.");

            if (this.Cliente == null)
                verificacion.Validaciones.Add("El Cliente es Obligatorio.");

            // An unset DateTime has year 1, so any year before 1991 is treated as missing rather
            // than as a real date.
            if (FechaInicio.Year < 1991)
                verificacion.Validaciones.Add("La Fecha de inicio es Obligatoria.");

            if (FechaFin.Year < 1991)
                verificacion.Validaciones.Add("La Fecha de fin es Obligatoria.");

            if (String.IsNullOrWhiteSpace(this.Estado))
                verificacion.Validaciones.Add("El Estado es Obligatorio.");

            if (FechaRegistro.Year < 1991)
                verificacion.Validaciones.Add("La Fecha de registro es Obligatoria.");

            // ValorDescuento is not checked, so a zero discount passes; only the base and final
            // amounts must be positive once the stay is finished.
            if (this.Estado == "FINALIZADO")
            {
                if (this.ValorBase <= 0)
                    verificacion.Validaciones.Add("El Valor Base es Obligatorio.");

                if (this.ValorFinal <= 0)
                    verificacion.Validaciones.Add("El Valor Final es Obligatorio.");
            }


            return verificacion;
        }

    }
}
