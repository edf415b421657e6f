/*
 * Describes a bookable service at a venue and how its price is computed. Hourly prices come from
 * the ranges in ConfiguracionServicio.Tarifas, or from IntervaloValor per hour when there are
 * none. The configuration is kept as a JSON string in Configuracion. The Campo subQuery reads it
 * back into ConfiguracionServicio, and Verificar writes it again by serializing that object. Edits
 * to ConfiguracionServicio therefore reach Configuracion only when Verificar is called.
 */
using AlveRen.Extensions;
using AlveRen.Sql;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SportServiceModel
{
    public class Servicio
    {
        [Campo("Id", true)]
        public string Id { get; set; }

        [Campo("Entidad", typeof(Entidad))]
        public Entidad Entidad { get; set; }

        [Campo("Nombre")]
        public string Nombre { get; set; }

        [Campo("Descripcion")]
        public string Descripcion { get; set; }

        [Campo("Intervalo")]
        public string Intervalo { get; set; }

        [Campo("IntervaloValor")]
        public decimal IntervaloValor { get; set; }

        [Campo("TipoServicio")]
        public string TipoServicio { get; set; }

        [Campo("Estado")]
        public string Estado { get; set; }

        /// <summary>
        /// The subQuery wraps the stored text in brackets and takes element 0, falling back to '{}'
        /// when the result is NULL, so a NULL Configuracion still gives an object.
        /// </summary>
        [Campo("ConfiguracionServicio", subQuery = "isnull(JSON_QUERY('['+Configuracion+']', '$[0]'),'{}')")]
        public ConfiguracionServicio ConfiguracionServicio { get; set; } = new ConfiguracionServicio();

        [Campo("Configuracion")]
        public string Configuracion { get; set; }

        [Campo("Latitud")]
        public double Latitud { get; set; }

        [Campo("Longitud")]
        public double Longitud { get; set; }

        [Campo("RequiereAdelanto")]
        public bool RequiereAdelanto { get; set; }

        [Campo("PorcentajeAdelanto")]
        public decimal PorcentajeAdelanto { get; set; }

        public DatosServicio Datos { get; set; } = new DatosServicio();

        /// <summary>
        /// Adds Tarifa once for each hour h of every range, counting HoraDesde through HoraHasta
        /// inclusive, that meets horaDesde &lt;= h &lt; horaHasta. E.g. ranges 6-17 at 50 and 18-23
        /// at 70, booked 16 to 20, add hours 16 and 17 at 50 and 18 and 19 at 70, for 240. Hours
        /// covered by no range add nothing.
        /// </summary>
        public decimal GetValorEnRango(int horaDesde, int horaHasta)
        {
            decimal valorEncontrado = default(decimal);

            int rangoHoras = horaHasta - horaDesde ;

            if (this.ConfiguracionServicio.Tarifas.Count > 0)
            {
                foreach (RangoPrecio rango in this.ConfiguracionServicio.Tarifas)
                {

                    int horasEnRango = rango.HoraHasta - rango.HoraDesde;
                    for (int i = 0; i < horasEnRango + 1; i++)
                    {
                        int horaC = rango.HoraDesde + i;
                        if (horaC >= horaDesde  )
                            if(!(horaC > horaHasta- 1 ))
                            {
                             valorEncontrado += rango.Tarifa;
                            }
                    }
                }
            }
            else
            {
                // Without tariffs the price is linear: 16 to 20 at an IntervaloValor of 40 gives 4
                // * 40 = 160.
                valorEncontrado = rangoHoras * this.IntervaloValor;
            }


            return valorEncontrado;
        }

        public Comando Verificar()
        {
            Comando verificacion = new Comando();
            if (this.Entidad == null)
                verificacion.Validaciones.Add("La Entidad es Obligatoria.");
            
            if (String.IsNullOrWhiteSpace(this.Nombre))
                verificacion.Validaciones.Add("El Nombre es Obligatorio.");

            if (String.IsNullOrWhiteSpace(this.Intervalo))
                verificacion.Validaciones.Add("El Intervalo es Obligatorio.");

            if (String.IsNullOrWhiteSpace(this.TipoServicio))
                verificacion.Validaciones.Add("El Tipo es Obligatorio.");

            // Runs even when validation messages were added, so the JSON string is refreshed
            // whether or not the service passes.
            this.Configuracion = JsonConvert.SerializeObject(this.ConfiguracionServicio);

            return verificacion;
        }

    }


    public class TipoServicio
    {
        public string Id { get; set; }
        public string Nombre { get; set; }

        public static List<TipoServicio> GetTipoServicios()
        {
            List<TipoServicio> tipos = new List<TipoServicio>()
            {
                new TipoServicio()
                {
                    Id = "CANCHA",
                    Nombre = "Cancha Sintética"
                },
                new TipoServicio()
                {
                    Id = "VOLEIBOL",
                    Nombre = "Cancha Voleibol"
                },
                new TipoServicio()
                {
                    Id = "VOLEIPLAYA",
                    Nombre = "Cancha VoleiPlaya"
                }
            };

            return tipos;
        }
    }


    public class ConfiguracionServicio
    {
        public List<RangoPrecio> Tarifas { get; set; } = new List<RangoPrecio>();
    }

    /// <summary>
    /// In GetValorEnRango HoraHasta counts as included, so a range from 18 to 23 covers six hours.
    /// </summary>
    public  class RangoPrecio
    {
        public int HoraDesde { get; set; }
        public int HoraHasta { get; set; }
        public decimal Tarifa { get; set; }
    }

    public class DatosServicio
    {
        public object TimeData { get; set; }

        public object OpcionesDia { get; set; }

        public object GpsData { get; set; }
    }


}
