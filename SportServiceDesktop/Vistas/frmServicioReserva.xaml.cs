/*
 * Shows one day of reservations, with a header per service across the top and a timeline per
 * service below, spanning the session entity's opening and closing hours. Loaded fetches the
 * entity's services off the UI thread and builds the headers once. ActualizarDia then rebuilds
 * every timeline for DiaActual, and the day buttons move DiaActual and call it again.
 * ListaServicios must be loaded before ActualizarDia runs, because that method iterates it.
 */
using AlveRen.Extensions;
using AlveRen.WPF;
using SportServiceModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SportServiceDesktop.Vistas
{
    public partial class frmServicioReserva : UserControl
    {
        public List<Servicio> ListaServicios { get; set; }
        private DateTime DiaActual { get; set; }

        public frmServicioReserva()
        {
            InitializeComponent();
            ctrlHora.HoraInicio = Sesion.UsuarioActual.Entidad.HoraAbre;
            ctrlHora.HoraFin = Sesion.UsuarioActual.Entidad.HoraCierra;
            // The header and hour panels are padded by the scrollbar sizes so they stay aligned
            // with the scrollable content, which reserves room for its scrollbars.
            pnlZonasHeader.Margin = new Thickness(0, 0, 10 + SystemParameters.VerticalScrollBarWidth, 5);
            pnlHoras.Margin = new Thickness(0, 0, 0, 20 + SystemParameters.HorizontalScrollBarHeight);
            pnlZonasHeader.Children.Clear();
            LimpiarTimeline();
        }

        /// <summary>
        /// Only the main viewer is scrolled by the user; the hour column follows it vertically and
        /// the header row follows it horizontally.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            scrollHoras.ScrollToVerticalOffset(scrollViewer.VerticalOffset);
            scrollZonasHeader.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset);
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Dropping the time part keeps every later AddDays result at midnight.
            DiaActual = DateTime.Now.Date;
            btnHoy.ToolTip = DiaActual.ToLongDateString().Capitalize();
            AlveRen.WPF.Loading.SetCargando(this, "Cargando Zonas...");
            ListaServicios = await Task.Run(() => AlveRen.Web.WebQuery.GetWebList<Servicio>(null, Sesion.UsuarioActual.Entidad.Id));
            AlveRen.WPF.Loading.RemoveCargando(this);
            pnlZonasHeader.Children.Clear();
            foreach (var item in ListaServicios)
            {
                // Headers are built once here and are not rebuilt when the day changes.
                pnlZonasHeader.Children.Add(CrearHeader(item));
            }
            ActualizarDia();
        }

        private void ActualizarDia()
        {
            ctrlHora.Fecha = DiaActual.Date;
            lbDiaActual.Text = DiaActual.ToLongDateString().Capitalize();
            // Changing the day discards all timeline controls and creates new ones instead of
            // updating the old ones in place.
            LimpiarTimeline();
            foreach (var item in ListaServicios)
            {
                pnlTimelines.Children.Add(CrearTimeline(item));
            }
        }

        private void LimpiarTimeline()
        {
            pnlTimelines.Children.Clear();
        }

        private Border CrearHeader(Servicio servicio)
        {
            Border border = new Border();
            ctrlServicioHorizontal ctrlServicio = new ctrlServicioHorizontal();
            ctrlServicio.ServicioActual = servicio;
            border.Child = ctrlServicio;
            border.MinWidth = 250;
            ctrlServicio.Margin = new Thickness(2, 5, 2, 0);
            return border;
        }

        private ctrlServicioTimeline CrearTimeline(Servicio servicio)
        {
            ctrlServicioTimeline ctrlServicio = new ctrlServicioTimeline();
            ctrlServicio.ServicioActual = servicio;
            // Each timeline receives the current day and the same opening hours as the hour
            // column, so its rows match that column.
            ctrlServicio.Fecha = DiaActual;
            ctrlServicio.HoraInicio = Sesion.UsuarioActual.Entidad.HoraAbre;
            ctrlServicio.HoraFin = Sesion.UsuarioActual.Entidad.HoraCierra;
            return ctrlServicio;
        }

        private void BtnHoy_Click(object sender, RoutedEventArgs e)
        {
            DiaActual = DateTime.Now.Date;
            ActualizarDia();
        }

        private void BtnDiaAnt_Click(object sender, RoutedEventArgs e)
        {
            // Stepping a day back or forward from a midnight value stays at midnight, and the view
            // is then fully rebuilt.
            DiaActual = DiaActual.AddDays(-1);
            ActualizarDia();
        }

        private void BtnDiaSig_Click(object sender, RoutedEventArgs e)
        {
            DiaActual = DiaActual.AddDays(1);
            ActualizarDia();
        }
    }
}
