/*
 * Fills a day scheduler with one category per active service of the current user's entity, then
 * loads and colors each category's stays for the shown date when the scheduler asks for them.
 * Opening hours, and whether past hours accept new events, are taken from the session before any
 * data is requested. Stays are fetched off the UI thread and turned into events. After they are
 * drawn, the timeline's selection and creation handlers are attached. Both handlers open the same
 * stay form, and a non-null result makes the parent scheduler refresh its date.
 */
using AlveRen.Web;
using AlveRen.WPF;
using AlveRen.WPF.Scheduler;
using SportServiceModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SportServiceDesktop.Vistas
    {
    public partial class frmCalendario : UserControl
        {
        #region Propiedades

        /// <summary>
        /// Filled in the Loaded handler; each service is also stored as its category's Tag, which
        /// the event handlers cast back to Servicio.
        /// </summary>
        public List<Servicio> ListaServicios { get; set; }
        #endregion

        #region Constructor
        public frmCalendario()
            {
            InitializeComponent();

            }
        #endregion

        #region Eventos
        async private void UserControl_Loaded(object sender, RoutedEventArgs e)
            {
            // Hours and the past-hours rule are set before the categories are built and the
            // control is rendered below.
            Agenda.HoraInicio = Sesion.UsuarioActual.Entidad.HoraAbre;
            Agenda.HoraFin = Sesion.UsuarioActual.Entidad.HoraCierra;

            Agenda.PermitirCrearEventosHorasAtras = Sesion.UsuarioActual.PuedeRegistrarEstanciasAnteriores;

            Loading.SetCargando(this, "Cargando Zonas...");
            // Runs on a worker thread while the loading overlay is shown; the filter keeps only
            // services in state ACTIVO for the current entity.
            ListaServicios = await Task.Run(() => WebQuery.GetWebList<Servicio>("(Estado = 'ACTIVO')", Sesion.UsuarioActual.Entidad.Id));
            Loading.RemoveCargando(this);
            // Clearing first means a repeated Loaded does not stack duplicate categories.
            Agenda.Categorias.Clear();
            foreach (Servicio servicio in ListaServicios)
                {
                SchedulerCategory Pista = new SchedulerCategory
                    {
                    Titulo = servicio.Nombre,
                    Descripcion = servicio.Descripcion,
                    Subtitulo = servicio.TipoServicio,
                    Imagen = GetImage(servicio),
                    Tag = servicio,
                    };
                Agenda.Categorias.Add(Pista);
                }
            // Called only after every category is added, so rendering sees the full list before
            // the view switches to a single day.
            Agenda.RenderizarControl();
            Agenda.ActualizarFecha();
            Agenda.CambiarTipo(TipoScheduler.Dia);
            }

        /// <summary>
        /// Maps the service type to a bundled picture; any type other than CANCHA, VOLEIBOL or
        /// VOLEIPLAYA returns null, leaving the category without an image.
        /// </summary>
        private ImageSource GetImage(Servicio servicio)
            {
            ImageSource imageSource = null;
            switch (servicio.TipoServicio)
                {
                case "CANCHA":
                    imageSource = new BitmapImage(new System.Uri(@"\Resources\Servicios\cancha.jpg", System.UriKind.Relative));
                    break;
                case "VOLEIBOL":
                    imageSource = new BitmapImage(new System.Uri(@"\Resources\Servicios\volei.jpg", System.UriKind.Relative));
                    break;
                case "VOLEIPLAYA":
                    imageSource = new BitmapImage(new System.Uri(@"\Resources\Servicios\playa.jpg", System.UriKind.Relative));
                    break;
                }
            return imageSource;
            }
        /// <summary>
        /// Same pattern for the stay state; a state not listed returns a null brush.
        /// </summary>
        private Brush GetColorEstancia(Estancia estancia)
            {
            Brush brush = null;
            switch (estancia.Estado)
                {
                case "RESERVA":
                    brush = Brushes.Gray;
                    break;
                case "PENDIENTE":
                    brush = Brushes.MediumBlue;
                    break;
                case "ACTIVO":
                    brush = Brushes.Green;
                    break;
                case "FINALIZADO":
                    brush = Brushes.OrangeRed;
                    break;
                case "CANCELADO":
                    brush = Brushes.Black;
                    break;
                }
            return brush;
            }

        /// <summary>
        /// Raised per category and date; the timeline is disabled and dimmed to 0.2 while the
        /// request runs.
        /// </summary>
        async private void Agenda_ActualizarEventos(object sender, ActualizaEventosEventArgs e)
            {
            Servicio serv = (Servicio)e.Categoria.Tag;
            e.Control.IsEnabled = false;
            e.Control.Opacity = 0.2;
            try
                {
                // Parameters go as flat name/value pairs, and the date is sent as text, so day 5
                // of month 3 becomes 05/03 followed by the four-digit year.
                List<Estancia> ListaEstancias = await Task.Run(() => WebQuery.RequestMethod<List<Estancia>>("getEstanciasAndRservasPeriodicas", new string[] {
                    "fecha", e.Fecha.ToString("dd/MM/yyyy"),
                    "servicio", serv.Id,
                    "entidad", Sesion.UsuarioActual.Entidad.Id
                    }));
                foreach (Estancia estancia in ListaEstancias)
                    {
                    SchedulerEvent Evento = new SchedulerEvent()
                        {
                        Titulo = estancia.Cliente.NombreCompleto,
                        Descripcion = estancia.Observaciones,
                        Categoria = e.Categoria,
                        FechaDesde = estancia.FechaInicio,
                        FechaHasta = estancia.FechaFin,
                        ColorFondo = GetColorEstancia(estancia),
                        Opacidad = estancia.Estado == "RESERVA" ? 0.5 : 1,
                        Tag = estancia
                        };
                    e.Control.Eventos.Add(Evento);
                    }

                e.Control.RenderizarEventos();
                e.Control.EventoSeleccionado += Control_EventoSeleccionado;
                e.Control.EventoCreado += Control_EventoCreado;
                e.Control.IsEnabled = true;
                e.Control.Opacity = 1;
                }
            catch
                {
                // On any failure the timeline turns red and regains full opacity but stays
                // disabled, and no selection or creation handlers are attached.
                e.Control.Background = Brushes.Red;
                e.Control.Opacity = 1;
                }
            }

        private void Control_EventoCreado(object sender, EventoEventArgs e)
            {
            // A new stay gets only its start, end and the service read from the category Tag; the
            // rest is left for the form to fill.
            Servicio serv = (Servicio)e.Evento.Categoria.Tag;
            Estancia estancia = new Estancia()
                {
                FechaInicio = e.Evento.FechaDesde,
                FechaFin = e.Evento.FechaHasta,
                Servicio = serv
                };

            GestionarEstancia(estancia, e.Control);
            }

        private void Control_EventoSeleccionado(object sender, EventoEventArgs e)
            {
            // Existing events carry their Estancia in Tag, set when the events were built from the
            // query result.
            Estancia estancia = (Estancia)e.Evento.Tag;
            GestionarEstancia(estancia, e.Control);
            }
        private void GestionarEstancia(Estancia estancia, ctrlDayTimeline ctrl)
            {
            frmEstanciaReg frmEstancia = new frmEstanciaReg();
            frmEstancia.EstanciaActual = estancia;
            var resultado = Wind.Show(frmEstancia, "Datos de Estancia", OwnerMainWindow: this, width: 550, height: 600);
            // A null result means nothing changed; otherwise the timeline's parent scheduler
            // refreshes its date.
            if (resultado != null)
                ctrl.ParentControl.ActualizarFecha();
            }
        #endregion
        }
    }
