/*
 * Plain data types for the filter UI: a Filtro with its list of FiltroOpcion entries, a
 * FiltroSeleccionado pairing one filter with one option, a FiltroConfiguracion naming a group of
 * such pairs, and Data holding a shared window.
 */
using System.Collections.Generic;
using System.Windows;

namespace AlveRen.WPF
{
    public class Filtro
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }

        /// <summary>
        /// Returns 0 rather than throwing if Opciones has been set to null.
        /// </summary>
        public int CantOpciones
        {
            get
            {
                if (Opciones != null) return Opciones.Count;
                else return 0;
            }
        }

        /// <summary>
        /// Starts as an empty list, so a new Filtro has zero options instead of null.
        /// </summary>
        public List<FiltroOpcion> Opciones { get; set; } = new List<FiltroOpcion>();

    }

    public class FiltroOpcion
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
    }

    public class FiltroSeleccionado
    {
        public Filtro Filtro { get; set; }
        public FiltroOpcion Opcion { get; set; }
    }

    public class FiltroConfiguracion
    {
        public string Tipo { get; set; }
        public string Nombre { get; set; }
        public List<FiltroSeleccionado> Filtros { get; set; }
    }

    public static class Data
    {
        /// <summary>
        /// FilterBar passes this window to every Wind.Show call.
        /// </summary>
        public static Window PantallaPrincipal { get; set; }
    }
}
