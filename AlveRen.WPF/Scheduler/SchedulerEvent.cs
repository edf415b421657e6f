/*
 * Plain data for one scheduled event: title, description, background brush, start and end times,
 * category, a free Tag object and a card opacity.
 */
using System;
using System.Windows.Media;

namespace AlveRen.WPF.Scheduler
{
    public class SchedulerEvent
    {
        public string Titulo { get; set; }
        public string Descripcion { get; set; }
        public Brush ColorFondo { get; set; }
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public SchedulerCategory Categoria { get; set; }

        public object Tag { get; set; }

        public double Opacidad { get; set; } = 1.0;
    }
}
