/*
 * Edits one Servicio. On load, the form fills the service-type list and then either starts a new
 * Servicio or copies an existing one into the fields. On save, the fields are read back into that
 * same object, which is sent to the server on a background thread, and the window is closed with
 * it on success. SetObjeto and GetObjeto mirror each other over the shared ServicioActual, which
 * Loaded guarantees is non-null before any save.
 */
using AlveRen.Extensions;
using AlveRen.WPF;
using SportServiceModel;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SportServiceDesktop.Vistas
{
    public partial class frmServicioReg : UserControl
    {
        /// <summary>
        /// If set before the control loads, the form edits this instance; otherwise Loaded creates
        /// an empty one.
        /// </summary>
        public Servicio ServicioActual { get; set; }

        public frmServicioReg()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The items must be assigned before SetObjeto so that SelectedValue can find the
            // stored type id.
            cbxTipoServicio.ItemsSource = TipoServicio.GetTipoServicios();
            if (ServicioActual == null)
            {
                ServicioActual = new Servicio();
            }
            else
            {
                SetObjeto(ServicioActual);
            }
        }

        public Servicio GetObjeto()
        {
            try
            {
                // With nothing selected, the cast throws and the catch stores a null type instead
                // of failing.
                ServicioActual.TipoServicio = ((TipoServicio)cbxTipoServicio.SelectedItem).Id;
            }
            catch
            {
                ServicioActual.TipoServicio = null;
            }
            ServicioActual.Nombre = Operadores.Capitalize(txbNombre.Text.ToTextDatabase());
            ServicioActual.Descripcion = txbDescripcion.Text.ToTextDatabase();
            // If no option is checked, Intervalo keeps whatever value it already had.
            if (rbnMinutos.IsChecked == true) ServicioActual.Intervalo = "MINUTO";
            if (rbnHoras.IsChecked == true) ServicioActual.Intervalo = "HORA";
            if (rbnDias.IsChecked == true) ServicioActual.Intervalo = "DIA";
            ServicioActual.Entidad = Sesion.UsuarioActual.Entidad;
            // Only records without an Id are marked active; existing records keep their current
            // Estado.
            if (string.IsNullOrWhiteSpace(ServicioActual.Id))
                ServicioActual.Estado = "ACTIVO";
            return ServicioActual;
        }

        public void SetObjeto(Servicio objeto)
        {
            ServicioActual = objeto;
            txbNombre.Text = ServicioActual.Nombre;
            cbxTipoServicio.SelectedValue = ServicioActual.TipoServicio;
            if (ServicioActual.Intervalo == "MINUTO") rbnMinutos.IsChecked = true;
            if (ServicioActual.Intervalo == "HORA") rbnHoras.IsChecked = true;
            if (ServicioActual.Intervalo == "DIA") rbnDias.IsChecked = true;
            txbDescripcion.Text = ServicioActual.Descripcion;
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            Wind.Close(null, this);
        }

        private async void btnGuardar_Click(object sender, RoutedEventArgs e)
        {
            ServicioActual = GetObjeto();
            Loading.SetCargando(this, "Guardando...");
            // The save runs off the UI thread so the loading overlay stays responsive while
            // waiting.
            AlveRen.Sql.Comando res = await Task.Run(() => AlveRen.Web.WebQuery.SaveObject(ServicioActual));
            Loading.RemoveCargando(this);
            // Response types other than these three show nothing and leave the form open.
            switch (res.TipoRespuesta)
            {
                case AlveRen.Sql.TipoRespuesta.Ok: Mensaje.Show("Datos Guardados"); Wind.Close(ServicioActual, this); break;
                case AlveRen.Sql.TipoRespuesta.ErrorInterno: Mensaje.Show(res.Error, "Error Interno"); break;
                case AlveRen.Sql.TipoRespuesta.ErrorInvalidos: Mensaje.Show(res.Error, "Datos Inválidos"); break;
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textBox = sender as TextBox;
            // The text is checked as it would look after the keystroke, and the key is rejected if
            // it fails: typing "." after "12" gives "12.", which is accepted, while typing "."
            // after "1.2" gives "1.2.", which is rejected.
            string nuevoText = textBox.Text.Insert(textBox.SelectionStart, e.Text);
            Regex regex = new Regex(@"^[.][0-9]+$|^[0-9]*[.]{0,1}[0-9]*$");
            e.Handled = !regex.IsMatch(nuevoText);
        }
    }
}
