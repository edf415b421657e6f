/*
 * Edits one stay (Estancia) that the caller sets in EstanciaActual before the control loads.
 * Loaded fetches the entity's clients, applies the stay with SetObjeto, then fetches its payments
 * and recalculates totals. SetObjeto picks the action buttons from the stay's Estado, and
 * ActualizarValores derives base, discount, final price and the outstanding balance kept in
 * valorFaltantePago. The identification box looks the client up in Clientes and flags a new
 * client, which BtnReservar saves first through GuardaCliente. The action buttons stamp
 * EstanciaActual through GetObjeto, mostly set a new Estado, and call Guardar, which saves, may
 * send an SMS and closes the window with the stay.
 */
using AlveRen.Extensions;
using AlveRen.Sql;
using AlveRen.Web;
using AlveRen.WPF;
using SportServiceModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SportServiceDesktop.Vistas
{
    /// <summary>
    /// Lógica de interacción para frmEstanciaReg.xaml
    /// </summary>
    public partial class frmEstanciaReg : UserControl
    {
        #region Propiedades
        /// <summary>
        /// Must be set before Loaded runs, because a null value closes the window there; its
        /// Servicio is dereferenced by ActualizarValores.
        /// </summary>
        public Estancia EstanciaActual { get; set; }
        /// <summary>
        /// Filled by CargarClientes and searched by identification in
        /// TxbIdentificacion_TextChanged.
        /// </summary>
        public List<Cliente> Clientes { get; set; }
        /// <summary>
        /// Starts as an empty list so ActualizarValores can count it before CargarPagos replaces
        /// it.
        /// </summary>
        public List<Pago> Pagos { get; set; } = new List<Pago>();

        /// <summary>
        /// Length of the stay in whole hours, rounded up in SetObjeto.
        /// </summary>
        private int cantTiempo = 0;
        /// <summary>
        /// Final price minus payments so far, recomputed by ActualizarValores and handed to the
        /// payment dialog as the balance due.
        /// </summary>
        private decimal valorFaltantePago = 0;
        /// <summary>
        /// True when the typed identification matched no loaded client; BtnReservar then saves the
        /// client before the stay.
        /// </summary>
        private bool clienteNuevo = false;
        #endregion

        #region Principal
        public frmEstanciaReg()
        {
            InitializeComponent();

            //Ocultar Botones
            btnCancelarReserva.Visibility = Visibility.Collapsed;
            // Every state-dependent control starts hidden, and SetObjeto later shows only those
            // that the stay's Estado allows.
            btnReservar.Visibility = Visibility.Collapsed;
            btnActivar.Visibility = Visibility.Collapsed;
            btnLiquidar.Visibility = Visibility.Collapsed;
            pnlValorPagado.Visibility = Visibility.Collapsed;

            //Inicializar
            lbCantTiempo.Text = "0";
            lbFecha.Text = "...";
            lbHoraDesde.Text = "...";
            lbHoraHasta.Text = "...";
        }
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Clientes
            Loading.SetCargando(this, "Cargando Clientes...");
            // Clients must be loaded before SetObjeto, because writing the stay's client
            // identification into txbIdentificacion raises TextChanged, which looks the client up
            // in Clientes.
            await CargarClientes();
            Loading.RemoveCargando(this);

            if (EstanciaActual != null)
            {
                //Establecer
                SetObjeto(EstanciaActual);

                //Cargar Datos
                Loading.SetCargando(this, "Cargando Pagos...");
                // Payments arrive after SetObjeto has already computed totals, so
                // ActualizarValores runs again below to include them.
                await CargarPagos();
                Loading.RemoveCargando(this);


                ActualizarValores();
            }
            else
            {
                // Without a stay there is nothing to edit, so the window closes with a null
                // result.
                Wind.Close(null, this);
            }
            txbIdentificacion.Focus();
        }
        #endregion

        #region Cargas Iniciales
        private async Task<bool> CargarClientes()
        {
            // No filter expression is passed; the second argument is the session entity's Id.
            Clientes = await Task.Run(() => WebQuery.GetWebList<Cliente>(null, Sesion.UsuarioActual.Entidad.Id));
            return true;
        }
        private async Task<bool> CargarPagos()
        {
            // The filter text selects payments whose Estancia equals this stay's Id.
            Pagos = await Task.Run(() => WebQuery.GetWebList<Pago>("(Estancia = " + EstanciaActual.Id + ")"));
            return true;
        }
        #endregion

        #region Datos
        /// <summary>
        /// Stamps EstanciaActual with the observations and the session user and entity, and returns
        /// that same object. Only a stay with a blank Id gets Estado PENDIENTE and a registration
        /// time; an existing stay keeps its Estado, which callers overwrite afterwards when they
        /// change state.
        /// </summary>
        public Estancia GetObjeto()
        {
            //Metadata
            if (string.IsNullOrWhiteSpace(EstanciaActual.Id)) //Es Nuevo (No tiene Id-> es pendiente)
            {
                EstanciaActual.Estado = "PENDIENTE";
                EstanciaActual.FechaRegistro = DateTime.Now;
            }

            EstanciaActual.Observaciones = txbObservaciones.Text.ToTextDatabase();


            EstanciaActual.Responsable = Sesion.UsuarioActual;
            EstanciaActual.Entidad = Sesion.UsuarioActual.Entidad;

            return EstanciaActual;
        }

        public void SetObjeto(Estancia objeto)
        {
            EstanciaActual = objeto;

            // A null or unknown Estado falls to default, so a stay not yet registered shows only
            // the reserve button. Example: PENDIENTE shows cancel, activate, reserve and the paid
            // panel, while CANCELADO shows nothing extra.
            switch (EstanciaActual.Estado)
            {
                case "RESERVA":
                    btnCancelarReserva.Visibility = Visibility.Visible;
                    btnReservar.Visibility = Visibility.Visible;
                    break;

                case "PENDIENTE":
                    btnCancelarReserva.Visibility = Visibility.Visible;
                    btnActivar.Visibility = Visibility.Visible;
                    pnlValorPagado.Visibility = Visibility.Visible;
                    btnReservar.Visibility = Visibility.Visible;
                    break;

                case "ACTIVO":
                    btnLiquidar.Visibility = Visibility.Visible;
                    pnlValorPagado.Visibility = Visibility.Visible;
                    btnReservar.Visibility = Visibility.Visible;
                    break;

                case "FINALIZADO":
                    // A finished stay keeps its observations read-only.
                    txbObservaciones.IsReadOnly = true;
                    pnlValorPagado.Visibility = Visibility.Visible;
                    break;

                case "CANCELADO":
                    break;

                default:
                    btnReservar.Visibility = Visibility.Visible;
                    break;
            }


            //Cliente
            if (EstanciaActual.Cliente != null)
            {
                txbIdentificacion.Text = EstanciaActual.Cliente.Identificacion;
                // Setting Text raises TextChanged, which fills and locks the client fields;
                // read-only stops the client from being swapped.
                txbIdentificacion.IsReadOnly = true;
            }


            //General
            txbObservaciones.Text = EstanciaActual.Observaciones;
            // Rounded up to whole hours: a stay from 18:00 to 19:30 spans 1.5 hours and shows 2.
            cantTiempo = Convert.ToInt32(Math.Ceiling((EstanciaActual.FechaFin - EstanciaActual.FechaInicio).TotalHours));
            lbCantTiempo.Text = cantTiempo.ToString();
            lbFecha.Text = EstanciaActual.FechaInicio.ToString("dddd, dd MMMM").Capitalize();
            lbHoraDesde.Text = "Desde las " + EstanciaActual.FechaInicio.ToString("hh:mm tt");
            lbHoraHasta.Text = "Hasta las " + EstanciaActual.FechaFin.ToString("hh:mm tt") + " (" + EstanciaActual.Estado + ")";

            ActualizarValores();
        }
        /// <summary>
        /// Recomputes the money fields on EstanciaActual and the labels. The base price comes from
        /// Servicio.GetValorEnRango with only the start and end hours, so minutes do not enter the
        /// lookup: 18:30 to 20:00 is priced as 18 to 20.
        /// </summary>
        private void ActualizarValores()
        {
            //Validar desde y hasta
            decimal valorCalc = EstanciaActual.Servicio.GetValorEnRango(EstanciaActual.FechaInicio.Hour, EstanciaActual.FechaFin.Hour);

            EstanciaActual.ValorBase = valorCalc;

            //Validar Descuento
            if (EstanciaActual.ValorDescuento > EstanciaActual.ValorBase)
            {
                // The discount is capped at the base price so the final value never goes negative:
                // base 50,000 with discount 60,000 becomes discount 50,000 and final 0.
                EstanciaActual.ValorDescuento = EstanciaActual.ValorBase;
            }

            EstanciaActual.ValorFinal = EstanciaActual.ValorBase - EstanciaActual.ValorDescuento;

            lbTotal.Text = EstanciaActual.ValorFinal.ToString("$#,##0");

            //Pagos
            decimal valorPagos = 0;
            // With no payments the paid label keeps its previous text and the balance equals the
            // final value.
            if (Pagos.Count > 0)
            {
                valorPagos = Pagos.Sum(p => p.Valor);
                lbTotalPagado.Text = valorPagos.ToString("$#,##0");

                if (valorPagos >= EstanciaActual.ValorFinal)
                {
                    // Once payments cover the final value the pay button hides, and nothing in
                    // this control shows it again.
                    btnRegistrarPago.Visibility = Visibility.Collapsed;
                }
            }

            // Example: final 80,000 with payments of 30,000 and 20,000 leaves 30,000 due;
            // overpayment gives a negative value.
            valorFaltantePago = EstanciaActual.ValorFinal - valorPagos;
        }

        #endregion

        #region Botones
        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            Wind.Close(null, this);
        }

        /// <summary>
        /// Saves EstanciaActual and reacts to the result. It is async void, so callers return
        /// before the save finishes; on either error type the window stays open with a message, and
        /// any other result shows nothing.
        /// </summary>
        private async void Guardar()
        {
            Loading.SetCargando(this, "Guardando...");
            Comando res = await Task.Run(() => WebQuery.SaveObject(EstanciaActual));
            Loading.RemoveCargando(this);

            switch (res.TipoRespuesta)
            {
                case TipoRespuesta.Ok:

                    // An SMS goes out only for a pending stay whose Id is still blank on
                    // EstanciaActual after the save. NotificarPorSMS is not awaited, so the window
                    // closes while messages may still be sending.
                    if (EstanciaActual.Estado == "PENDIENTE" && string.IsNullOrWhiteSpace(EstanciaActual.Id))
                        NotificarPorSMS(EstanciaActual);

                    Mensaje.Show("Datos Guardados");
                    Wind.Close(EstanciaActual, this);
                    break;
                case TipoRespuesta.ErrorInterno:
                    Mensaje.Show(res.Error, "Error Interno");
                    break;
                case TipoRespuesta.ErrorInvalidos:
                    Mensaje.Show(res.Error, "Datos Inválidos");
                    break;
            }
        }
        /// <summary>
        /// Builds one confirmation text and sends it to each client phone of exactly 10 characters,
        /// one after the other. Name and phones come from EstanciaActual.Cliente while the date
        /// comes from the argument; Guardar passes EstanciaActual, so both agree. Cliente must not
        /// be null.
        /// </summary>
        private async void NotificarPorSMS(Estancia estancia)
        {
            // The long date follows the current culture's format, and the time uses a 12-hour
            // clock with an AM/PM designator.
            string mensaje = "SportService, Hola "
                            + EstanciaActual.Cliente.Nombres
                            + " su reserva en "
                            + Sesion.UsuarioActual.Entidad.Nombre
                            + " fue confirmada para el dia "
                            + estancia.FechaInicio.ToLongDateString()
                            + " a las "
                            + estancia.FechaInicio.ToString("hh:mm tt");

            //Envio de SMS Saliente
            if (!string.IsNullOrWhiteSpace(EstanciaActual.Cliente.Telefono1))
            {
                // Numbers of any other length are skipped without notice.
                if (EstanciaActual.Cliente.Telefono1.Length == 10)
                {
                    await Task.Run(() => SmsControl.EnviarSMS(EstanciaActual.Cliente.Telefono1, mensaje));
                }
            }

            if (!string.IsNullOrWhiteSpace(EstanciaActual.Cliente.Telefono2))
            {
                if (EstanciaActual.Cliente.Telefono2.Length == 10)
                {
                    // If both phones hold the same number, the client gets the message twice.
                    await Task.Run(() => SmsControl.EnviarSMS(EstanciaActual.Cliente.Telefono2, mensaje));
                }
            }
        }

        #endregion

        #region Eventos UI
        /// <summary>
        /// The text box is not read here; totals are recomputed from the discount already held on
        /// EstanciaActual.
        /// </summary>
        private void txbDescuento_TextChanged(object sender, TextChangedEventArgs e)
        {
            ActualizarValores();
        }
        /// <summary>
        /// Runs on every keystroke. A match fills and locks the client fields and assigns the
        /// client to the stay; no match marks a new client and unlocks the fields. An empty box
        /// only resets the label, leaving clienteNuevo and the assigned client unchanged.
        /// </summary>
        private void TxbIdentificacion_TextChanged(object sender, TextChangedEventArgs e)
        {
            string documento = txbIdentificacion.Text;

            if (!string.IsNullOrWhiteSpace(documento))
            {
                Cliente cliente = null;

                try
                {
                    // First throws when nothing matches, and the empty catch turns that into a
                    // null cliente, which selects the new-client branch.
                    cliente = Clientes.First(c => c.Identificacion == documento);
                }
                catch { }

                if (cliente != null)
                {
                    clienteNuevo = false;
                    EstanciaActual.Cliente = cliente;
                    txbNombreCliente.Text = EstanciaActual.Cliente.NombreCompleto;
                    txbTelefono1.Text = EstanciaActual.Cliente.Telefono1;
                    txbTelefono2.Text = EstanciaActual.Cliente.Telefono2;
                    txbCorreo.Text = EstanciaActual.Cliente.Correo;

                    txbNombreCliente.IsEnabled = false;
                    txbTelefono1.IsEnabled = false;
                    txbTelefono2.IsEnabled = false;
                    txbCorreo.IsEnabled = false;

                    lbCliente.Text = "Cliente (Existente)";
                }
                else //No existe
                {
                    clienteNuevo = true;
                    lbCliente.Text = "Cliente (Nuevo)";

                    //Si estaban inhabilitados los campos limpiarlos
                    if (txbNombreCliente.IsEnabled == false)
                    {
                        txbNombreCliente.Text = null;
                        txbTelefono1.Text = null;
                        txbTelefono2.Text = null;
                        txbCorreo.Text = null;
                    }

                    txbNombreCliente.IsEnabled = true;
                    txbTelefono1.IsEnabled = true;
                    txbTelefono2.IsEnabled = true;
                    txbCorreo.IsEnabled = true;
                }
            }
            else
            {
                lbCliente.Text = "Cliente";
            }
        }

        /// <summary>
        /// Stamps the stay, saves a flagged new client first, and only then saves the stay. If the
        /// client save fails, the stay is not saved and the form stays open.
        /// </summary>
        private async void BtnReservar_Click(object sender, RoutedEventArgs e)
        {

            EstanciaActual = GetObjeto();

            bool ok = true;

            if (clienteNuevo)
            {
                // The saved client, now carrying its Id, replaces whatever client the stay held.
                var cliente = await GuardaCliente();

                if (cliente != null)
                    EstanciaActual.Cliente = cliente;
                else
                    ok = false;

            }

            if (ok)
                Guardar();
        }

        /// <summary>
        /// Saves a client built from the form. On Ok the returned RootId becomes its Id; every
        /// other result returns null, with a message for the two error types.
        /// </summary>
        public async Task<Cliente> GuardaCliente()
        {
            var cliente = GetObjetoCliente();

            Loading.SetCargando(this, "Guardando Cliente...");
            Comando res = await Task.Run(() => WebQuery.SaveObject(cliente));
            Loading.RemoveCargando(this);

            switch (res.TipoRespuesta)
            {
                case TipoRespuesta.Ok:
                    cliente.Id = res.RootId;
                    break;
                case TipoRespuesta.ErrorInterno:
                    cliente = null;
                    Mensaje.Show(res.Error, "Error Interno (Cliente)");
                    break;
                case TipoRespuesta.ErrorInvalidos:
                    cliente = null;
                    Mensaje.Show(res.Error, "Datos Inválidos (Cliente)");
                    break;
                default:
                    cliente = null;
                    break;
            }

            return cliente;
        }
        public Cliente GetObjetoCliente()
        {
            Cliente cliente = new Cliente();
            // OrdenarNombre splits the single full-name box into given names and surnames.
            Persona nombre = txbNombreCliente.Text.OrdenarNombre();

            cliente.Nombres = nombre.Nombres;
            cliente.Apellidos = nombre.Apellidos;
            cliente.Telefono1 = txbTelefono1.Text.ToTextDatabase();
            cliente.Telefono2 = txbTelefono2.Text.ToTextDatabase();
            cliente.Correo = txbCorreo.Text.ToTextDatabase();
            // The identification type is fixed to "CC" for clients created here.
            cliente.TipoIdenticacion = "CC";
            cliente.Identificacion = txbIdentificacion.Text.ToTextDatabase();

            cliente.Entidad = Sesion.UsuarioActual.Entidad;

            return cliente;
        }

        /// <summary>
        /// Estado is set after GetObjeto, so a new stay goes straight to ACTIVO rather than
        /// PENDIENTE, and Guardar sends no SMS for it.
        /// </summary>
        private void BtnActivar_Click(object sender, RoutedEventArgs e)
        {
            EstanciaActual = GetObjeto();
            EstanciaActual.Estado = "ACTIVO";

            Guardar();
        }

        /// <summary>
        /// After a Yes, a RESERVA stay is cancelled by saving a CANCELA detail for its date on its
        /// periodic reservation, leaving the stay itself untouched; that reservation's Id must
        /// convert to an integer. Any other state becomes CANCELADO through Guardar, which sends no
        /// SMS because Estado is no longer PENDIENTE.
        /// </summary>
        private async void btnCancelarReserva_Click(object sender, RoutedEventArgs e)
        {
            if (Mensaje.Show("¿Esta seguro de cancelar esta Reserva?", "Confirmacion", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                if (EstanciaActual.Estado == "RESERVA")
                {
                    if (EstanciaActual.ReservaPeriodica != null)
                    {
                        //Periodica, desde registro en detalles
                        var nuevoDetalle = new ReservaPeriodicaDetalle
                        {
                            Estado = "CANCELA",
                            Fecha = EstanciaActual.FechaInicio.Date,
                            ReservaPeriodica = Convert.ToInt32(EstanciaActual.ReservaPeriodica.Id)
                        };

                        Loading.SetCargando(this, "Guardando Cancelación...");
                        Comando res = await Task.Run(() => WebQuery.SaveObject(nuevoDetalle));
                        Loading.RemoveCargando(this);

                        switch (res.TipoRespuesta)
                        {
                            case TipoRespuesta.Ok:
                                // The window closes returning the stay object, whose own Estado is
                                // still RESERVA.
                                Wind.Close(EstanciaActual, this);
                                break;
                            case TipoRespuesta.ErrorInterno:
                                Mensaje.Show(res.Error, "Error Interno");
                                break;
                            case TipoRespuesta.ErrorInvalidos:
                                Mensaje.Show(res.Error, "Datos Inválidos");
                                break;
                        }
                    }
                    else
                    {
                        Mensaje.Show("La estancia no tiene una reserva periodica asociada.", "Error Logico");
                    }
                }
                else
                {
                    //Normal
                    EstanciaActual = GetObjeto();
                    EstanciaActual.Estado = "CANCELADO";

                    Guardar();
                }
            }
        }

        /// <summary>
        /// Marks the stay FINALIZADO and saves; when reopened in that state its observations are
        /// read-only.
        /// </summary>
        private void btnLiquidar_Click(object sender, RoutedEventArgs e)
        {
            EstanciaActual = GetObjeto();
            EstanciaActual.Estado = "FINALIZADO";

            Guardar();
        }

        /// <summary>
        /// Blocks any typed chunk that contains a non-digit: "7" passes, while "7a" or "-" is
        /// marked handled and not inserted.
        /// </summary>
        private void NumberValidationTextBox(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// A non-null dialog result reloads the client list; the current identification is not
        /// looked up again until its text changes.
        /// </summary>
        private async void BtnNuevoCliente_Click(object sender, RoutedEventArgs e)
        {
            object res = Wind.Show(new frmClienteReg { }, "Nuevo Cliente", this, 500, 400, false, false);

            if (res != null)
                await CargarClientes();
        }

        /// <summary>
        /// Opens the payment dialog with the balance from the last ActualizarValores; after a
        /// recorded payment, payments are reloaded and totals recomputed, which can hide the pay
        /// button.
        /// </summary>
        private async void BtRegistrarPago_Click(object sender, RoutedEventArgs e)
        {
            object res = Wind.Show(new frmPagoReg() { EstanciaActual = EstanciaActual, SaldoActual = valorFaltantePago }, "Registrar Pago", this, 400, 400, false, false);

            if (res != null)
            {
                await CargarPagos();
                ActualizarValores();
            }
        }
        #endregion

    }
}
