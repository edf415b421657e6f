/*
 * Lets a user create or edit a periodic reservation. On load it fetches clients and active
 * services for the session's entity off the UI thread and fills the combo boxes. It then either
 * starts a new ReservaPeriodica or, if ReservaActual was assigned before loading, copies it into
 * the controls through SetObjeto. GetObjeto reads the controls back into that same instance, and
 * btnGuardar_Click sends it to the web service. CalcularRepeticion refreshes a repetition summary
 * whenever the interval, count or start date changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using AlveRen.Extensions;
using AlveRen.Sql;
using AlveRen.Web;
using SportServiceModel;

namespace SportServiceDesktop.Vistas
{
    public partial class frmReservaPeriodicaReg : UserControl
    {
        public ReservaPeriodica ReservaActual { get; set; }
        public List<Servicio> ListaServicios { get; set; }
        public List<Cliente> ListaClientes { get; set; }

        public frmReservaPeriodicaReg()
        {
            InitializeComponent();
            // The end-date panel starts hidden and appears only when the finish checkbox is
            // ticked. Hidden rather than Collapsed keeps its layout space reserved.
            pnlFechaHasta.Visibility = Visibility.Hidden;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            AlveRen.WPF.Loading.SetCargando(this, "Cargando Clientes...");
            // Task.Run keeps the window responsive during the web call. Clients get no filter
            // string, while services below are limited to Estado = 'ACTIVO'.
            ListaClientes = await Task.Run(() => WebQuery.GetWebList<Cliente>(null, Sesion.UsuarioActual.Entidad.Id));
            AlveRen.WPF.Loading.RemoveCargando(this);
            cbxCliente.ItemsSource = ListaClientes;

            AlveRen.WPF.Loading.SetCargando(this, "Cargando Servicios...");
            ListaServicios = await Task.Run(() => WebQuery.GetWebList<Servicio>("(Estado = 'ACTIVO')", Sesion.UsuarioActual.Entidad.Id));
            AlveRen.WPF.Loading.RemoveCargando(this);
            cbxServicio.ItemsSource = ListaServicios;

            cbxIntervalo.ItemsSource = TipoIntervaloPeriodico.GetIntervalosPeriodicos();
            cbxHora.ItemsSource = Sesion.UsuarioActual.Entidad.GetHorasActivo();

            // A null ReservaActual means a new record, so the interval count defaults to 1.
            // Otherwise the existing record is loaded into the controls, which only works after
            // the ItemsSource assignments above so the selections can match list items.
            if (ReservaActual == null)
            {
                ReservaActual = new ReservaPeriodica();
                txbCantIntervalo.Text = "1";
            }
            else
                SetObjeto(ReservaActual);
            cbxServicio.Focus();
        }

        /// <summary>
        /// Each field is read in its own try so that one missing or unparsable input does not stop
        /// the rest. Failures fall back to sentinels: null Cliente, Servicio and Intervalo; 0 for
        /// the counts; default DateTime for dates; -1 for HoraInicio. For example, txbCantHoras
        /// holding "abc" yields CantTiempoReserva 0. Judging these values is left to the save
        /// response.
        /// </summary>
        public ReservaPeriodica GetObjeto()
        {
            try { ReservaActual.Cliente = (Cliente)cbxCliente.SelectedItem; }
            catch { ReservaActual.Cliente = null; }

            try { ReservaActual.Servicio = (Servicio)cbxServicio.SelectedItem; }
            catch { ReservaActual.Servicio = null; }

            try { ReservaActual.Intervalo = ((TipoIntervaloPeriodico)cbxIntervalo.SelectedItem).Id; }
            catch { ReservaActual.Intervalo = null; }

            try { ReservaActual.CantIntervalo = Convert.ToInt32(txbCantIntervalo.Text); }
            catch { ReservaActual.CantIntervalo = 0; }

            try { ReservaActual.FechaDesde = dtpFechaDesde.SelectedDate.Value.Date; }
            catch { ReservaActual.FechaDesde = new DateTime(); }

            ReservaActual.FinalizaReserva = chbFinalizaReserva.IsChecked.Value;
            if (ReservaActual.FinalizaReserva)
            {
                try { ReservaActual.FechaHasta = dtpFechaHasta.SelectedDate.Value.Date; }
                catch { ReservaActual.FechaHasta = new DateTime(); }
            }
            else
                ReservaActual.FechaHasta = new DateTime();

            try { ReservaActual.HoraInicio = ((Hora)cbxHora.SelectedItem).Valor; }
            catch { ReservaActual.HoraInicio = -1; }

            try { ReservaActual.CantTiempoReserva = Convert.ToDecimal(txbCantHoras.Text); }
            catch { ReservaActual.CantTiempoReserva = 0; }

            ReservaActual.Observaciones = txbObservaciones.Text.ToTextDatabase();

            // An empty Id marks a new record, which gets the session's entity and an ACTIVO state.
            // Existing records keep theirs.
            if (string.IsNullOrWhiteSpace(ReservaActual.Id))
            {
                ReservaActual.Entidad = Sesion.UsuarioActual.Entidad;
                ReservaActual.Estado = "ACTIVO";
            }
            return ReservaActual;
        }

        /// <summary>
        /// Requires Cliente and Servicio to be non-null, since their Id is read directly.
        /// </summary>
        public void SetObjeto(ReservaPeriodica objeto)
        {
            this.ReservaActual = objeto;
            cbxCliente.SelectedValue = ReservaActual.Cliente.Id;
            cbxServicio.SelectedValue = ReservaActual.Servicio.Id;
            cbxIntervalo.SelectedValue = ReservaActual.Intervalo;
            txbCantIntervalo.Text = ReservaActual.CantIntervalo.ToString();
            dtpFechaDesde.SelectedDate = ReservaActual.FechaDesde;
            chbFinalizaReserva.IsChecked = ReservaActual.FinalizaReserva;
            // A default DateTime (year 1) stands for "no end date", so the picker is left empty in
            // that case.
            if (ReservaActual.FinalizaReserva && ReservaActual.FechaHasta.Year > 1991)
                dtpFechaHasta.SelectedDate = ReservaActual.FechaHasta;
            cbxHora.SelectedValue = ReservaActual.HoraInicio;
            txbCantHoras.Text = ReservaActual.CantTiempoReserva.ToString();
            txbObservaciones.Text = ReservaActual.Observaciones;
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e) { AlveRen.WPF.Wind.Close(null, this); }

        private async void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            // GetObjeto fills and returns the same instance, so this assignment keeps
            // ReservaActual unchanged as a reference.
            ReservaActual = GetObjeto();

            AlveRen.WPF.Loading.SetCargando(this, "Guardando...");
            Comando res = await Task.Run(() => WebQuery.SaveObject(ReservaActual));
            AlveRen.WPF.Loading.RemoveCargando(this);

            // On ErrorInterno or ErrorInvalidos the form stays open, so the user can correct the data and
            // save again.
            switch (res.TipoRespuesta)
            {
                case TipoRespuesta.Ok:
                    AlveRen.WPF.Mensaje.Show("Datos Guardados");
                    // The saved reservation is passed to Wind.Close as the result, whereas Cancel
                    // passes null.
                    AlveRen.WPF.Wind.Close(ReservaActual, this);
                    break;
                case TipoRespuesta.ErrorInterno:
                    AlveRen.WPF.Mensaje.Show(res.Error, "Error Interno");
                    break;
                case TipoRespuesta.ErrorInvalidos:
                    AlveRen.WPF.Mensaje.Show(res.Error, "Datos Inválidos");
                    break;
            }
        }

        /// <summary>
        /// Blocks any typed input containing a non-digit: "12" is accepted, while "-" or "." is
        /// rejected.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e) { e.Handled = new System.Text.RegularExpressions.Regex("[^0-9]+").IsMatch(e.Text); }

        private void CbxIntervalo_SelectionChanged(object sender, SelectionChangedEventArgs e) { CalcularRepeticion(); }
        private void TxbCantIntervalo_TextChanged(object sender, TextChangedEventArgs e) { CalcularRepeticion(); }

        private void CalcularRepeticion()
        {
            string interval = "";
            int cant = 0;
            DateTime fechaDesde = new DateTime();

            try { interval = ((TipoIntervaloPeriodico)cbxIntervalo.SelectedItem).Id; }
            catch { interval = null; }

            try { cant = Convert.ToInt32(txbCantIntervalo.Text); }
            catch { cant = 0; }

            try { fechaDesde = dtpFechaDesde.SelectedDate.Value.Date; }
            catch { fechaDesde = new DateTime(); }

            // The summary appears only with an interval chosen and a positive count. Without a
            // start date, fechaDesde stays at the default DateTime.
            if (interval != null && cant > 0)
                lbRepeticion.Text = ReservaPeriodica.GetTextoRepeticion(interval, cant, fechaDesde);
            else
                lbRepeticion.Text = "...";
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Reads the checkbox's current state, so the same handler can serve both checking and
            // unchecking.
            if (chbFinalizaReserva.IsChecked.Value)
                pnlFechaHasta.Visibility = Visibility.Visible;
            else
                pnlFechaHasta.Visibility = Visibility.Hidden;
        }

        private void DtpFechaDesde_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            CalcularRepeticion();
            if (dtpFechaDesde.SelectedDate.HasValue)
                dtpFechaHasta.DisplayDateStart = dtpFechaDesde.SelectedDate.Value.AddDays(1);
        }
    }
}
