/*
 * Displays one periodic booking as a card and lets the user toggle its status or edit it. The host
 * assigns ReservaActual before the control loads, and SetObjeto fills every label and the pause
 * button from it. After a successful status save, or after the edit dialog returns a result,
 * CargarReserva fetches the record again by Id and repaints it through SetObjeto.
 */
using AlveRen.WPF;
using MaterialDesignThemes.Wpf;
using SportServiceModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SportServiceDesktop.Vistas
{
    /// <summary>
    /// Lógica de interacción para ctrlReservaPeriodica.xaml
    /// </summary>
    public partial class ctrlReservaPeriodica : UserControl
    {
        public ReservaPeriodica ReservaActual { get; set; }
        public ctrlReservaPeriodica()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // If no booking was assigned, the labels keep whatever the XAML defines.
            if (ReservaActual != null)
            {
                SetObjeto();
            }
        }

        private async System.Threading.Tasks.Task<bool> CargarReserva()
        {
            // The filter is built by concatenation, so an Id of 5 becomes "(Id = 5)". The query
            // runs on a worker thread so the UI stays responsive.
            var reservas = await System.Threading.Tasks.Task.Run(() => AlveRen.Web.WebQuery.GetWebList<ReservaPeriodica>("(Id = " + ReservaActual.Id + ")", null));
            // When nothing matches, the current object and the display stay as they were. The
            // method returns true in either case.
            if (reservas.Count > 0)
            {
                ReservaActual = reservas[0];
                SetObjeto();
            }
            return true;
        }
        private void SetObjeto()
        {
            // Expects Cliente and Servicio to be loaded on the booking, since both are
            // dereferenced without checks.
            lbCliente.Text = ReservaActual.Cliente.NombreCompleto + " (" + ReservaActual.Cliente.Telefonos + ")";
            lbServicio.Text = ReservaActual.Servicio.Nombre;
            lbRepeticion.Text = ReservaPeriodica.GetTextoRepeticion(ReservaActual.Intervalo,ReservaActual.CantIntervalo,ReservaActual.FechaDesde);
            lbHora.Text = new Hora() { Valor = ReservaActual.HoraInicio }.Nombre;
            lbCantHoras.Text = ReservaActual.CantTiempoReserva.ToString("N0")+" horas";
            // Any end date in 1991 or earlier is shown as an open-ended booking rather than as a
            // date.
            if(ReservaActual.FechaHasta.Year>1991) lbFinalizacion.Text = ReservaActual.FechaHasta.ToLongDateString();
            else lbFinalizacion.Text = "No finaliza, (Indefinido)";
            if(!string.IsNullOrWhiteSpace(ReservaActual.Observaciones)) lbObservacion.Text = ReservaActual.Observaciones;
            else lbObservacion.Text = "Sin Observaciones";
            lbEstado.Text = ReservaActual.Estado;
            
            // Only the exact string "ACTIVO" counts as active. Any other value, including null,
            // gets the red label and the play icon.
            if(ReservaActual.Estado == "ACTIVO")
            {
                lbEstado.Foreground = Brushes.Green;
                iconPausa.Kind = PackIconKind.PauseCircle;
                iconPausa.Foreground = Brushes.Blue;
                // The tooltip set here is reused as the wording of the confirmation question in
                // BtnPausar_Click.
                btnPausar.ToolTip = "Inactivar (Pausar Reserva)";
            }
            else
            {
                lbEstado.Foreground = Brushes.Red;
                iconPausa.Kind = PackIconKind.PlayCircled;
                iconPausa.Foreground = Brushes.Green;
                btnPausar.ToolTip = "Activar Reserva";
            }
        }

        private async void BtnPausar_Click(object sender, RoutedEventArgs e)
        {
            var confirma = Mensaje.Show("¿Esta seguro que desea " + btnPausar.ToolTip.ToString() + "?", "Confirmación", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if(confirma == MessageBoxResult.Yes)
            {
                // Any status other than ACTIVO becomes ACTIVO. A save that fails puts the old status back.
                string estadoAnterior = ReservaActual.Estado;
                if (ReservaActual.Estado == "ACTIVO") ReservaActual.Estado = "INACTIVO";
                else ReservaActual.Estado = "ACTIVO";
                Loading.SetCargando(this, "Cambiando...", null);
                // The save runs off the UI thread while the loading overlay blocks the control.
                var res = await System.Threading.Tasks.Task.Run(() => AlveRen.Web.WebQuery.SaveObject(ReservaActual));
                Loading.RemoveCargando(this);
                if (res.TipoRespuesta != AlveRen.Sql.TipoRespuesta.Ok) ReservaActual.Estado = estadoAnterior;
                // Result types other than these three show no message.
                switch (res.TipoRespuesta)
                {
                    case AlveRen.Sql.TipoRespuesta.Ok:
                        // Reloading after a successful save shows the server's copy of the record
                        // instead of the local edit.
                        await CargarReserva();
                        break;
                    case AlveRen.Sql.TipoRespuesta.ErrorInterno:
                        Mensaje.Show(res.Error, "Error Interno");
                        break;
                    case AlveRen.Sql.TipoRespuesta.ErrorInvalidos:
                        Mensaje.Show(res.Error, "Datos Inválidos");
                        break;
                }
            }
        }

        private async void BtnEditar_Click(object sender, RoutedEventArgs e)
        {
            // The form receives the same ReservaActual instance. A null result skips the reload.
            var res = Wind.Show(new SportServiceDesktop.Vistas.frmReservaPeriodicaReg { ReservaActual = ReservaActual }, "Editar Reserva Periodica", this, 600, 450, false, false, false);
            if(res!=null) await CargarReserva();
        }
    }
}
