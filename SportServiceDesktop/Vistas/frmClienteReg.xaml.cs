/*
 * WPF form for creating or editing a client. On load it fills the document-type list, then either
 * starts a blank Cliente or copies the assigned one into the fields. Save reads the fields back
 * into that same Cliente, sends it with WebQuery.SaveObject on a background thread behind a
 * loading overlay, and reports the result. Only a successful save closes the host window with the
 * client. Cancel closes it with null.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Text.RegularExpressions;

using SportServiceModel;
using AlveRen.WPF;
using AlveRen.Sql;
using AlveRen.Web;
using AlveRen.Extensions;
namespace SportServiceDesktop.Vistas
{
    #region UserControl frmClienteReg
    public partial class frmClienteReg : UserControl
    {
        /// <summary>
        /// Assign this before the control loads to edit an existing client. GetObjeto writes into
        /// this same instance and does not create a new one.
        /// </summary>
        public Cliente ClienteActual { get; set; }
        #region Observadores
        public frmClienteReg()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The items are bound before SetObjeto runs, so the SelectedValue it assigns has
            // entries to match against.
            cbxTipoDocumento.ItemsSource = TipoDocumento.GetTiposDocumento();
            if (ClienteActual == null)
            {
                ClienteActual = new Cliente();
            }
            else
            { SetObjeto(ClienteActual);}
        }

        #endregion

        #region Métodos
        public Cliente GetObjeto()
        {
            ClienteActual.Nombres = txbNombres.Text.ToTextDatabase();
            ClienteActual.Apellidos = txbApellidos.Text.ToTextDatabase();
            ClienteActual.Telefono1 = txbTelefono1.Text.ToTextDatabase();
            ClienteActual.Telefono2 = txbTelefono2.Text.ToTextDatabase();
            ClienteActual.Correo = txbCorreo.Text.ToTextDatabase();
            // SelectedValue is null when nothing is chosen, so ToString throws and the catch
            // stores a null document type instead.
            try
            { ClienteActual.TipoIdenticacion = cbxTipoDocumento.SelectedValue.ToString();}
            catch { ClienteActual.TipoIdenticacion = null; }
            // Unlike the other text fields, the identification is stored exactly as typed, without
            // ToTextDatabase.
            ClienteActual.Identificacion = txbIdentificacion.Text;
            // The client's entity always comes from the logged-in user's session, not from the
            // form.
            ClienteActual.Entidad = Sesion.UsuarioActual.Entidad;
            return ClienteActual;
        }

        public void SetObjeto(Cliente objeto)
        {
            ClienteActual = objeto;
            txbNombres.Text = ClienteActual.Nombres;
            txbApellidos.Text = ClienteActual.Apellidos;
            txbTelefono1.Text = ClienteActual.Telefono1;
            txbTelefono2.Text = ClienteActual.Telefono2;
            txbCorreo.Text = ClienteActual.Correo;
            cbxTipoDocumento.SelectedValue = ClienteActual.TipoIdenticacion;
            txbIdentificacion.Text = ClienteActual.Identificacion;
        }
        #endregion


        #region Métodos de clicks

        private async void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            ClienteActual = GetObjeto();

            Loading.SetCargando(this, "Guardando...", null);


            // The save runs on the thread pool so the UI stays responsive. The await resumes on
            // the UI thread, so removing the overlay and showing messages happen there.
            Comando res = await Task.Run(() => WebQuery.SaveObject(ClienteActual));


            Loading.RemoveCargando(this);

            // Only Ok closes the window. The two error types show the server's message and leave
            // the form open for correction, and any other type does nothing.
            switch (res.TipoRespuesta)
            {
                case TipoRespuesta.Ok:
                    Mensaje.Show("Datos Guardados");
                    Wind.Close(ClienteActual, this);
                    break;
                case TipoRespuesta.ErrorInterno:
                    Mensaje.Show(res.Error, "Error Interno");
                    break;
                case TipoRespuesta.ErrorInvalidos:
                    Mensaje.Show(res.Error, "Datos Inválidos");
                    break;
                default:
                    break;
            }
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            // A null result lets the caller tell a cancel apart from a saved client.
            Wind.Close(null, this);
        }
        #endregion
        /// <summary>
        /// Marks the input as handled when it contains any non-digit, so it never reaches the
        /// TextBox. For example, "7" passes but "7a" is blocked.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// This uses the same digits-only filter as TextBox_PreviewTextInput.
        /// </summary>
        private void txbTelefono1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void txbTelefono2_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
    }
    #endregion
}
