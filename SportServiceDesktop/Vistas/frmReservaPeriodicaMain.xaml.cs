/*
 * Lists the periodic reservations of the logged-in user's entity as cards, one
 * ctrlReservaPeriodica per reservation. Both the initial load and a successful add go through
 * CargarReservas, which fetches on a worker thread and then rebuilds the panel from scratch.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AlveRen.Extensions;
using AlveRen.Web;
using AlveRen.WPF;
using SportServiceModel;

namespace SportServiceDesktop.Vistas
{
    /// <summary>
    /// Lógica de interacción para frmReservaPeriodicaMain.xaml
    /// </summary>
    public partial class frmReservaPeriodicaMain : UserControl
    {
        public List<ReservaPeriodica> Reservas
        { get; set; }

        public frmReservaPeriodicaMain()
        {
            InitializeComponent();
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Loading.SetCargando(this, "Cargando Reservas...");

            await CargarReservas();

            Loading.RemoveCargando(this);
        }

        private async Task<bool> CargarReservas()
        {
            // Filters by the current user's entity, so Sesion.UsuarioActual must already be set.
            Reservas = await Task.Run(() => WebQuery.GetWebList<ReservaPeriodica>(null, Sesion.UsuarioActual.Entidad.Id));

            // The panel is cleared before rebuilding so that a reload does not duplicate cards.
            pnlLista.Children.Clear();

            foreach (ReservaPeriodica reserva in Reservas)
            {
                ctrlReservaPeriodica ctrlReserva = new ctrlReservaPeriodica();
                ctrlReserva.ReservaActual = reserva;
                ctrlReserva.Margin = new Thickness(5);
                pnlLista.Children.Add(ctrlReserva);
            }

            return true;
        }

        private async void BtnAgregarReserva_Click(object sender, RoutedEventArgs e)
        {
            // A null result from the dialog skips the reload; any other result refetches the whole
            // list.
            object res = Wind.Show(new frmReservaPeriodicaReg(), "Nueva Reserva Periodica", this, 600, 450);
            if (res != null)
                await CargarReservas();
        }
    }
}
