/*
 * Creates or edits a payment attached to a stay. A caller either supplies PagoActual for editing
 * or leaves it null, in which case the form starts a new payment prefilled with SaldoActual.
 * EstanciaActual must be set for new payments, because GetObjeto copies its Id. Saving reads the
 * controls into PagoActual, checks the amount against the outstanding balance, sends it with
 * WebQuery.SaveObject on a worker thread and, on success, passes the payment to Wind.Close.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using AlveRen.Extensions;
using AlveRen.Sql;
using AlveRen.Web;
using AlveRen.WPF;
using SportServiceModel;

namespace SportServiceDesktop.Vistas
{
    /// <summary>
    /// Lógica de interacción para frmPagoReg.xaml
    /// </summary>
    public partial class frmPagoReg : UserControl
    {
        public Pago PagoActual
        { get; set; }
        public Estancia EstanciaActual
        { get; set; }
        public decimal SaldoActual
        { get; set; }

        public frmPagoReg()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //CARGAR COMBOS
            cbxMedioPago.ItemsSource = MedioPago.GetMediosPago();

            //CARGAR DATOS
            if (PagoActual == null)
            {
                PagoActual = new Pago();
                // New payments default to cash and to paying the full balance owed.
                cbxMedioPago.SelectedValue = "EFECTIVO";
                txbValor.Text = SaldoActual.ToString();
            }
            else
                SetObjeto(PagoActual);

            txbValor.Focus();
        }

        public Pago GetObjeto()
        {
            // With no selection the cast yields null and reading Id throws, which the catch turns
            // into a null MedioPago.
            try { PagoActual.MedioPago = ((MedioPago)cbxMedioPago.SelectedItem).Id; }
            catch { PagoActual.MedioPago = null; }

            // Text that cannot be parsed as a decimal stores a Valor of 0 instead of stopping the
            // save.
            try { PagoActual.Valor = Convert.ToDecimal(txbValor.Text); }
            catch { PagoActual.Valor = 0; }

            PagoActual.Comentarios = txbObservaciones.Text.ToTextDatabase();

            // Only a payment without an Id gets the current time and the stay, so an edited
            // payment keeps its original date and stay.
            if (string.IsNullOrWhiteSpace(PagoActual.Id))
            {
                PagoActual.Fecha = DateTime.Now;
                PagoActual.Estancia = EstanciaActual.Id;
            }

            return PagoActual;
        }

        public void SetObjeto(Pago objeto)
        {
            PagoActual = objeto;

            cbxMedioPago.SelectedValue = PagoActual.MedioPago;
            txbValor.Text = PagoActual.Valor.ToString();
            txbObservaciones.Text = PagoActual.Comentarios;
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            // Closes with a null result so the caller can tell that nothing was saved.
            Wind.Close(null, this);
        }

        private async void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            PagoActual = GetObjeto();

            // The cap applies only when a balance is owed: with SaldoActual 50 a Valor of 80 is
            // rejected, but with SaldoActual 0 the same 80 passes.
            if(SaldoActual>0)
            {
                if (PagoActual.Valor > SaldoActual)
                {
                    Mensaje.Show("El valor ingresado es superior al saldo adeudado en la estancia.", "Datos Inválidos");
                    return;
                }
            }

            //SUBMIT
            Loading.SetCargando(this, "Guardando...");
            // The request runs on a worker thread so the UI stays responsive while the loading
            // overlay is shown.
            Comando res = await Task.Run(() => WebQuery.SaveObject(PagoActual));
            Loading.RemoveCargando(this);

            //RESPUESTA
            switch (res.TipoRespuesta)
            {
                case TipoRespuesta.Ok:
                    //ok
                    Mensaje.Show("Datos Guardados");
                    Wind.Close(PagoActual, this);
                    break;
                case TipoRespuesta.ErrorInterno:
                    //error
                    Mensaje.Show(res.Error, "Error Interno");
                    break;
                case TipoRespuesta.ErrorInvalidos:
                    Mensaje.Show(res.Error, "Datos Inválidos");
                    break;
            }
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Handling input that contains any non-digit rejects it as it is typed, so only 0-9
            // get through, with no decimal separator or minus sign.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
