/*
 * Shows a searchable list of clients. The filter box text becomes a condition string, and the
 * matching clients are fetched on a worker thread for the current session's entity. The list,
 * count label and search button colour are then refreshed. Loading the control, pressing Enter,
 * clicking search, or a create or edit dialog returning a result all rerun the same query.
 */
using AlveRen.Web;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading.Tasks;
using SportServiceModel;
using AlveRen.WPF;
using System.Windows.Controls.Primitives;
using MaterialDesignThemes.Wpf;

namespace SportServiceDesktop.Vistas
{
    /// <summary>
    /// Interaction logic for frmClienteMain.xaml
    /// </summary>
    public partial class frmClienteMain : UserControl
    {
        /// <summary>
        /// Holds the last fetched result, replaced on every query and bound as the list's items
        /// source.
        /// </summary>
        public List<Cliente> listaClientes { get; set; }

        public frmClienteMain()
        {
            InitializeComponent();
            // WPF rejects setting ItemsSource while Items holds entries, so any entries declared
            // in the markup are cleared first.
            lstClientes.Items.Clear();
        }

        private async Task<bool> ConsultarLista()
        {
            string filtro = "";
            string textoFiltro = txbFiltro.Text;
            if (!string.IsNullOrWhiteSpace(textoFiltro))
            {
                // Each word gets its own condition joined with AND, so every word must match some
                // field; "ana  gomez" becomes "ana" and "gomez".
                string[] palabrasClave = textoFiltro.Trim().Replace("  ", " ").Split(' ');
                foreach (string palabra in palabrasClave)
                {
                    // Doubles single quotes so a word such as O'Neil stays inside its quoted
                    // literal.
                    string valor = palabra.Replace("'", "''");
                    string condicion = $"((Identificacion = '{valor}') OR (Nombres like '%{valor}%') OR (Apellidos like '%{valor}%') OR (Telefono1 like '%{valor}%') OR (Telefono2 like '%{valor}%') OR (Correo like '%{valor}%') )";
                    AgregarWhere(ref filtro, condicion);
                }
            }

            Loading.SetCargando(this, "Cargando...");
            // Runs the fetch off the UI thread; a blank filter box passes an empty filter.
            listaClientes = await Task.Run(() => WebQuery.GetWebList<Cliente>(filtro, Sesion.UsuarioActual.Entidad.Id));
            Loading.RemoveCargando(this);
            lstClientes.ItemsSource = listaClientes;
            lbCant.Text = "Cant. Registros: " + listaClientes.Count.ToString();
            BusquedaCompletada();
            return true;
        }

        /// <summary>
        /// Adds AND only once the string already holds a condition.
        /// </summary>
        private void AgregarWhere(ref string where, string condicion)
        {
            where += (string.IsNullOrWhiteSpace(where) ? "" : " AND ") + condicion;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            await ConsultarLista();
        }

        private async void btnNuevoCLiente_Click(object sender, RoutedEventArgs e)
        {
            object res = Wind.Show(new frmClienteReg(), "Nuevo Cliente", this, 500, 400);
            if (res != null)
                await ConsultarLista();
        }

        private async void btnEditar_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            // The button's Tag carries the client of its row.
            Cliente objeto = (Cliente)btn.Tag;
            object res = Wind.Show(new frmClienteReg() { ClienteActual = objeto }, "Editar Cliente " + objeto.Nombres, this, 500, 400);
            if (res != null)
                await ConsultarLista();
        }

        private async void TxbFiltro_KeyUp(object sender, KeyEventArgs e)
        {
            // Any key, Enter included, turns the button red; a completed query restores its
            // colour.
            BusquedaPendiente();
            if (e.Key == Key.Return)
            {
                await ConsultarLista();
                txbFiltro.Focus();
            }
        }

        private async void BtnBuscar_Click(object sender, RoutedEventArgs e)
        {
            await ConsultarLista();
        }

        private void BusquedaPendiente()
        {
            btnBuscar.Foreground = Brushes.Red;
        }

        private void BusquedaCompletada()
        {
            btnBuscar.Foreground = (Brush)FindResource("SecondaryAccentBrush");
        }
    }
}
