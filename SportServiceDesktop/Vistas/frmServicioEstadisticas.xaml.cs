/*
 * Shows a statistics control for each service of the logged-in user's entity. Services are fetched
 * on a worker thread, then the controls are added one at a time, and the loop waits for each
 * control to report TerminoGrafico before adding the next, so the charts are drawn in sequence.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AlveRen.Extensions;
using AlveRen.Sql;
using AlveRen.Web;
using AlveRen.WPF;
using SportServiceModel;

namespace SportServiceDesktop.Vistas
{
    /// <summary>
    /// Lógica de interacción para frmServicioEstadisticas.xaml
    /// </summary>
    public partial class frmServicioEstadisticas : UserControl
    {
        public List<Servicio> ListaServicios;

        public frmServicioEstadisticas()
        {
            InitializeComponent();
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Loading.SetCargando(this, "Cargando Zonas...");

            //CARGAR DATOS
            ListaServicios = await Task.Run(() => WebQuery.GetWebList<Servicio>(null, Sesion.UsuarioActual.Entidad.Id));

            // The overlay is removed before the controls are built, so the user sees services
            // appear one after another.
            Loading.RemoveCargando(this);

            pnlServicios.Children.Clear();
            foreach(Servicio servicio in ListaServicios)
            {
                ctrlServicioEstadistica control = CrearHeader(servicio);
                pnlServicios.Children.Add(control);

                // Polls every 100 ms on a worker thread so the UI thread stays free between
                // checks. A control that never sets TerminoGrafico stalls this loop, and no later
                // service is shown.
                while (!control.TerminoGrafico)
                    await Task.Run(() => { Thread.Sleep(100); });
            }
        }
        private ctrlServicioEstadistica CrearHeader(Servicio servicio)
        {
            ctrlServicioEstadistica control = new ctrlServicioEstadistica();
            control.ServicioActual = servicio;
            control.Margin = new Thickness(0, 20, 0, 20);
            return control;
        }
    }
}
