/*
 * Shows the session entity's name, description and logo, then loads that entity's pending stays
 * into a list grouped by their start-date text and ordered by start time. Loaded drives this
 * sequence, and ConsultarEstancias runs the query with a progress indicator shown around it.
 */
using AlveRen.Web;
using SportServiceModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Sentry;
using AlveRen;

namespace SportServiceDesktop.Vistas
{
    /// <summary>
    /// Lógica de interacción para frmInicio.xaml
    /// </summary>
    public partial class frmInicio : UserControl
    {
        #region Principal
        public frmInicio()
        {
            InitializeComponent();

            lstReservasPendientes.Items.Clear();
        }
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            lbEntidadNombre.Text = Sesion.UsuarioActual.Entidad.Nombre;
            lbEntidadEslogan.Text = Sesion.UsuarioActual.Entidad.Descripcion;

            try
            {
                // The logo comes from a relative path under Resources\logos named by the entity's
                // image; any failure to load or size it leaves the logo as it was.
                BitmapImage imagen = new BitmapImage(new Uri(@"..\Resources\logos\" + Sesion.UsuarioActual.Entidad.Imagen, UriKind.Relative));
                picLogo.Source = imagen;
                // The width keeps the image's aspect ratio at the control's height: a 400 by 200
                // image at height 60 gives width 120.
                var relacionaspecto = (imagen.PixelWidth * picLogo.Height) / imagen.PixelHeight;
                picLogo.Width = relacionaspecto;
            }
            catch { }

            await ConsultarEstancias();

            SentrySdk.CaptureMessage("Hello Sentry");

        }
        #endregion

        #region Cargas
        /// <summary>
        /// Clears the list and shows the progress bar before the query, then binds a grouped,
        /// sorted view of the result.
        /// </summary>
        private async Task<bool> ConsultarEstancias()
        {
            lstReservasPendientes.ItemsSource = null;
            ProgresoReservas.Visibility = Visibility.Visible;

            //cargar Datos Reservas
            List<Estancia> listaEstancias = await Task.Run(() => WebQuery.GetWebList<Estancia>("(Estado = 'PENDIENTE')", Sesion.UsuarioActual.Entidad.Id));

            ProgresoReservas.Visibility = Visibility.Collapsed;

            // Grouping and sorting are set on the default view, so the fetched list itself keeps
            // its order.
            ICollectionView view = CollectionViewSource.GetDefaultView(listaEstancias);
            view.GroupDescriptions.Clear();
            view.SortDescriptions.Clear();
            view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(Estancia.FechaIncioTexto)));
            view.SortDescriptions.Add(new SortDescription(nameof(Estancia.FechaInicio), ListSortDirection.Ascending));
            lstReservasPendientes.ItemsSource = view;

            return true;
        }
        #endregion

        #region Botones
        private void BtnItemEvento_Click(object sender, RoutedEventArgs e)
        {

        }

        #endregion
    }
}
