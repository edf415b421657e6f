/*
 * Models a sports venue with its opening and closing hours, and turns those hours into one-hour
 * slots represented by Hora. Hora.getHoraDate places an hour number on a given day, treating 24 or
 * more as midnight of the next day. Both Hora.Nombre and the recurring booking code build their
 * times through it.
 */
using AlveRen;
using AlveRen.Extensions;
using AlveRen.Sql;
using System;
using System.Collections.Generic;

namespace SportServiceModel
{
    public class Entidad
    {
        [Campo("Id", true)]
        public string Id { get; set; }
        [Campo("Nombre")]
        public string Nombre { get; set; }
        [Campo("HoraAbre")]
        public int HoraAbre { get; set; }

        [Campo("HoraCierra")]
        public int HoraCierra { get; set; }

        [Campo("Direccion")]
        public string Direccion { get; set; }

        [Campo("Descripcion")]
        public string Descripcion { get; set; }

        [Campo("Imagen")]
        public string Imagen { get; set; }

        [Campo("ManejaApp")]
        public bool ManejaApp { get; set; }


        /// <summary>
        /// Gives one Hora per whole hour from HoraAbre up to but not including HoraCierra, e.g. 6
        /// and 22 give 16 slots, 6 to 21; a HoraCierra not above HoraAbre gives an empty list.
        /// </summary>
        public List<Hora> GetHorasActivo()
        {
            List<Hora> horas = new List<Hora>();
            int horasDisponibles = this.HoraCierra - this.HoraAbre;
            for (int i = 0; i < horasDisponibles; i++)
            {
                int horaActual = this.HoraAbre + i;
                horas.Add(new Hora() { Valor = horaActual });
            }
            return horas;
        }

    }

    public class Hora
    {
        public int Valor { get; set; }

        public string Nombre
        {
            get
            {
                
                // Only the time part matters here; the 12-hour format turns 15 into 03:00 plus the
                // current culture's PM designator.
                DateTime horaT = Hora.getHoraDate(this.Valor);
                return horaT.ToString("hh:mm tt");
            }
        }

        public static DateTime getHoraDate(int hora, DateTime? fecha = null)
        {
            // With no date the result falls on DateTime's default date. Any hour of 24 or more
            // gives 00:00 of the following day, so 24 and 30 both give midnight.
            if (fecha == null) fecha = default(DateTime);

            if(hora >= 24)
            {
                DateTime fechaDb = fecha.Value.AddDays(1);
                return new DateTime(fechaDb.Year,fechaDb.Month,fechaDb.Day, 00, 00, 00);
            }
            else
            {
                return new DateTime(fecha.Value.Year,fecha.Value.Month,fecha.Value.Day, hora, 0, 0);
            }
        }
    }
}
