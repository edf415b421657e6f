/*
 * Draws one day of a service as a column of hour rows, from HoraInicio up to HoraFin, with a card
 * for each stay loaded from the web service for Fecha and a line marking the current time when
 * Fecha is today. When Horas is true the control is only a column of hour labels; otherwise its
 * cells react to the mouse. Pressing a free cell starts a new card in cardActual, dragging over
 * later cells stretches it, and releasing opens the stay form through GestionarEstancia. On
 * success the cards are reloaded and EventoCreado is raised. Cards doubles as the occupancy record
 * that blocks overlapping drags.
 */
using AlveRen.WPF;
using SportServiceModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SportServiceDesktop.Vistas
{
    /// <summary>
    /// Lógica de interacción para ctrlServicioTimeline.xaml
    /// </summary>
    public partial class ctrlServicioTimeline : UserControl
    {
        /// <summary>
        /// Pixel height of one hour row, shared by every instance since it is static; the time line
        /// divides it by 60 to get a per-minute offset.
        /// </summary>
        public static double AltoHora = 45;
        public Border borderHoraActual = new Border();
        /// <summary>
        /// Card being drawn by a press-and-drag on empty cells; null when no drag is in progress,
        /// and reset to null by AgregarCard.
        /// </summary>
        private MaterialDesignThemes.Wpf.Card cardActual;
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        public Servicio ServicioActual { get; set; }
        public List<Estancia> ListaEstancias { get; set; }
        public bool Horas { get; set; }
        private DateTime fecha = new DateTime();

        public DateTime Fecha
        {
            get { return fecha; }
            set { fecha = value; }
        }

        /// <summary>
        /// HoraInicio and HoraFin bound the rows, with the end exclusive: 8 and 22 give 14 rows,
        /// the last one starting at hour 21.
        /// </summary>
        public int HoraInicio { get; set; }
        public int HoraFin { get; set; }

        /// <summary>
        /// Cards of the stays loaded from the service; espacioDisponible reads their rows and spans
        /// to decide which cells are taken.
        /// </summary>
        private List<MaterialDesignThemes.Wpf.Card> Cards = new List<MaterialDesignThemes.Wpf.Card>();

        public event EventHandler EventoCreado;

        public ctrlServicioTimeline()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Rows and cells are rebuilt from scratch on every load, so changes to HoraInicio or
            // HoraFin take effect on the next load.
            int NUMHORAS = HoraFin - HoraInicio;
            gridHoras.Children.Clear();
            gridHoras.RowDefinitions.Clear();

            for (int i = 0; i < NUMHORAS; i++)
            {
                gridHoras.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(AltoHora) });
            }

            for (int i = 0; i < NUMHORAS; i++)
            {
                DateTime horaDate = getHoraDate(i);
                var border = new Border();
                border.BorderThickness = new Thickness(1);
                border.BorderBrush = Brushes.LightGray;
                // The negative bottom margin lets each cell overlap the next by one pixel, so
                // adjacent borders merge into a single line.
                border.Margin = new Thickness(0, 0, 0, -1);
                border.Background = Brushes.White;
                if (Horas)
                {
                    border.Background = Brushes.Transparent;
                    border.BorderThickness = new Thickness(0, 1, 0, 1);
                    // The label is pulled up 10 pixels so it sits on the row's top line, and the
                    // paper background hides the line behind the text.
                    border.Child = new TextBlock()
                    {
                        Text = horaDate.ToString("h tt").ToUpper().Replace(".", ""),
                        Margin = new Thickness(0, -10, 0, 0),
                        Padding = new Thickness(0, 0, 5, 0),
                        Background = (System.Windows.Media.Brush)this.FindResource("MaterialDesignPaper"),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Foreground = (System.Windows.Media.Brush)this.FindResource("SecondaryAccentBrush")
                    };
                    this.MinWidth = 50;
                }
                else
                {
                    border.Background = (System.Windows.Media.Brush)this.FindResource("MaterialDesignPaper");
                    border.MouseDown += Border_MouseDown;
                    border.MouseEnter += Border_MouseEnter;
                    border.MouseUp += Border_MouseUp;
                    border.MouseLeave += Border_MouseLeave;
                }
                Grid.SetRow(border, i);
                gridHoras.Children.Add(border);
            }

            // Only a top border is drawn, so the indicator shows as a horizontal line whose height
            // within a row is set by its top margin.
            borderHoraActual.BorderThickness = new Thickness(0, 2, 0, 0);
            Panel.SetZIndex(borderHoraActual, 1000);
            gridHoras.Children.Add(borderHoraActual);

            if (dispatcherTimer == null)
                dispatcherTimer = new DispatcherTimer();
            // Ticks every half second keep the time line current; the indicator is also positioned
            // once right away so it is correct before the first tick.
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            dispatcherTimer.Start();
            ActualizarHoraIndicador();

            if (Horas)
                borderHoraActual.Opacity = 0.6;
            else
                borderHoraActual.Opacity = 0.5;

            if (ServicioActual != null)
            {
                CargarEventos(true);
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            ActualizarHoraIndicador();
        }

        private void ActualizarHoraIndicador()
        {
            // A zero day difference means Fecha is today; on any other date the indicator is
            // hidden.
            if ((DateTime.Now.Date - Fecha.Date).TotalDays == 0)
            {
                borderHoraActual.Visibility = Visibility.Visible;
                var HoraActual = DateTime.Now;

                borderHoraActual.ToolTip = "Hora: " + HoraActual.ToString("hh:mm tt");

                // When the current hour is before HoraInicio the line sits grey at the top of the
                // first row.
                int index = HoraActual.Hour - HoraInicio;
                if (index < 0)
                {
                    Grid.SetRow(borderHoraActual, 0);
                    borderHoraActual.Margin = new Thickness(0, 0, 0, -1);
                    borderHoraActual.BorderBrush = Brushes.Gray;
                }
                else
                {
                    Grid.SetRow(borderHoraActual, index);

                    // Example: AltoHora 45 gives 0.75 per minute, so at 10:20 with HoraInicio 8
                    // the line goes in row 2 with a top margin of 15.
                    double alturaMinuto = AltoHora / 60;

                    borderHoraActual.BorderBrush = Brushes.Red;

                    double topMargin = 0;
                    // Past the last hour the row index runs beyond the defined rows, which a WPF
                    // Grid places in its last row, and the line is pinned at minute 59 so it stays
                    // near that row's bottom.
                    if (index < (HoraFin - HoraInicio))
                        topMargin = HoraActual.Minute * alturaMinuto;
                    else
                        topMargin = 59 * alturaMinuto;

                    borderHoraActual.Margin = new Thickness(0, topMargin, 0, -1);
                }
            }
            else
                borderHoraActual.Visibility = Visibility.Hidden;
        }

        private async void CargarEventos(bool showLoading)
        {
            // Does nothing in the label column or without a logged-in user, so the grid keeps
            // whatever cards it has.
            if (!Horas && Sesion.UsuarioActual != null)
            {

                Cards.Clear();
                // Existing cards are gathered first and removed in a second loop, because removing
                // from Children while enumerating it would throw.
                foreach (var item in gridHoras.Children)
                    if (item is MaterialDesignThemes.Wpf.Card)
                        Cards.Add((MaterialDesignThemes.Wpf.Card)item);

                foreach (var item in Cards)
                    gridHoras.Children.Remove(item);

                Cards.Clear();

                if (showLoading)
                    Loading.SetCargando(this);

                try
                {
                    // The request runs on a worker thread so the UI stays responsive; the date is
                    // sent as day/month/year in the invariant culture.
                    ListaEstancias = await Task.Run(() => AlveRen.Web.WebQuery.RequestMethod<List<Estancia>>("getEstanciasAndRservasPeriodicas", "fecha", Fecha.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), "servicio", ServicioActual.Id, "entidad", Sesion.UsuarioActual.Entidad.Id));
                }
                catch (Exception ex)
                {
                    ListaEstancias = null;
                    Mensaje.Show(ex.Message, "Error Interno");
                }

                // A null response, or a failed request, is drawn as an empty day.
                if (ListaEstancias == null)
                    ListaEstancias = new List<Estancia>();

                var reservasYaConfirmadas = new List<Estancia>();
                // A periodic reservation is dropped when a stay in another state has exactly the
                // same start and end, so a confirmed slot is drawn once. For example, a RESERVA
                // and an ACTIVO both 10:00–12:00 leave only the ACTIVO card.
                foreach (var reserva in ListaEstancias.Where(e => e.Estado == "RESERVA"))
                    if (ListaEstancias.Where(e => e.Estado != "RESERVA" && DateTime.Compare(e.FechaInicio, reserva.FechaInicio) == 0 && DateTime.Compare(e.FechaFin, reserva.FechaFin) == 0).Count() > 0)
                    {
                        reservasYaConfirmadas.Add(reserva);
                    }

                foreach (var reserva in reservasYaConfirmadas)
                    ListaEstancias.Remove(reserva);

                if (showLoading)
                    Loading.RemoveCargando(this);

                foreach (Estancia estancia in ListaEstancias)
                {
                    var card = CrearCard(estancia);
                    gridHoras.Children.Add(card);
                    Cards.Add(card);
                }
            }

        }

        /// <summary>
        /// Starts a new card only on a free cell and, for users lacking the right, only at the
        /// current or a later hour; the card begins one row high.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var border = (Border)sender;
            if (espacioDisponible(border, false))
            {

                bool accionValida = true;
                if (!HoraValida(border))
                {
                    accionValida = false;
                    Mensaje.Show("No puede registrar en horas anteriores", "Accion Invalida", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                if (accionValida)
                {
                    cardActual = CrearCard(Grid.GetRow(border), Grid.GetRow(border));
                    gridHoras.Children.Add(cardActual);
                }
            }
        }

        private MaterialDesignThemes.Wpf.Card CrearCard(Estancia estancia)
        {
            // States not listed leave the brush null, so such cards get no background colour.
            System.Windows.Media.Brush color = null;
            switch (estancia.Estado)
            {
                case "RESERVA":
                    color = Brushes.Gray;
                    break;

                case "PENDIENTE":
                    color = Brushes.MediumBlue;
                    break;

                case "ACTIVO":
                    color = Brushes.Green;
                    break;

                case "FINALIZADO":
                    color = Brushes.OrangeRed;
                    break;

                case "CANCELADO":
                    color = Brushes.Black;
                    break;

            }
            // Rows come from whole hours, and minutes are ignored. For example, 09:00–11:00 with
            // HoraInicio 8 gives row 1 and span 2. A stay ending on a later date spans to the last
            // row.
            int indexStart = estancia.FechaInicio.Hour - HoraInicio;
            int indexEnd = 0;
            if (estancia.FechaFin.Date > Fecha.Date)
                indexEnd = HoraFin - HoraInicio;
            else
                indexEnd = estancia.FechaFin.Hour - HoraInicio;

            return CrearCard(color, indexStart, indexEnd, estancia);
        }

        /// <summary>
        /// Card for a drag in progress; start and end are both inclusive row indexes, so equal
        /// values mean one hour.
        /// </summary>
        private MaterialDesignThemes.Wpf.Card CrearCard(int indexStart, int indexEnd)
        {
            var color = (Brush)this.FindResource("SecondaryAccentBrush");
            return CrearCard(color, indexStart, indexEnd, null);
        }

        private MaterialDesignThemes.Wpf.Card CrearCard(System.Windows.Media.Brush color, int indexStart, int indexEnd, Estancia estancia)
        {
            MaterialDesignThemes.Wpf.Card card = new MaterialDesignThemes.Wpf.Card();

            card.Background = color;
            card.Margin = new Thickness(2, 2, 5, 5);

            if (estancia == null)
            {
                Grid.SetRow(card, indexStart);
                card.IsHitTestVisible = false; //necesario para poder hacer el drag&&drop hasta el final.
                // The end row is inclusive for drag cards, so one is added to show the end of that
                // row's hour, e.g. row 2 to 2 with HoraInicio 8 reads 10:00 to 11:00.
                card.Content = CrearContenidoTile(indexStart, indexEnd + 1);
            }
            else
            {
                Grid.SetRow(card, indexStart);
                // For stays loaded from the service, the end hour is exclusive, so the span is end
                // minus start, and one row for a stay within a single hour.
                Grid.SetRowSpan(card, Math.Max(1, indexEnd - indexStart));
                card.Tag = estancia;
                card.IsHitTestVisible = true;
                card.MouseDown += CardActual_MouseDown;
                card.Content = CrearContenidoTile(indexStart, indexEnd, estancia);
                // Releasing the button over a loaded card still ends a drag that reached it.
                card.MouseUp += Card_MouseUp;
                if (estancia.Estado == "RESERVA") card.Opacity = 0.8;
                if (!string.IsNullOrWhiteSpace(estancia.Observaciones)) card.ToolTip = estancia.Observaciones;
            }

            return card;
        }

        private void Card_MouseUp(object sender, MouseButtonEventArgs e)
        {
            AgregarCard();
        }

        /// <summary>
        /// The cursor shows whether the hovered hour can be booked, and the same handler grows the
        /// drag card as the pointer moves down.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            var border = (Border)sender;
            if (HoraValida(border))
                Mouse.OverrideCursor = Cursors.Hand;
            else
                Mouse.OverrideCursor = Cursors.No;

            if (cardActual != null && e.LeftButton == MouseButtonState.Pressed)
            {
                if (espacioDisponible(border, true))
                {
                    // Example: card in row 2, pointer entering row 4 gives a span of 3; moving
                    // above the card's row gives zero or less and is ignored, so a card only grows
                    // downward.
                    int nuevoSpan = Grid.GetRow(border) - Grid.GetRow(cardActual) + 1;
                    if (nuevoSpan > 0)
                    {
                        Grid.SetRowSpan(cardActual, nuevoSpan);
                        cardActual.Content = CrearContenidoTile(Grid.GetRow(cardActual), Grid.GetRow(border) + 1);
                    }
                }
            }
            // If the button was released outside the control, entering any cell afterwards
            // completes the pending card.
            if (cardActual != null && e.LeftButton == MouseButtonState.Released)
            {
                AgregarCard();
            }
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            AgregarCard();
        }

        /// <summary>
        /// horaDesde and horaHasta are row indexes turned into clock times; for loaded stays the
        /// text also carries the client name and, for periodic reservations, an unconfirmed note.
        /// </summary>
        private Grid CrearContenidoTile(int horaDesde, int horaHasta, Estancia estancia = null)
        {
            Grid grid = new Grid();

            TextBlock txtBlock = new TextBlock()
            {
                Text = "Desde: " + getHoraText(horaDesde) + " - Hasta: " + getHoraText(horaHasta),
                Foreground = Brushes.White,
                Margin = new Thickness(5, 2, 5, 2),
                FontWeight = FontWeights.Bold,
                TextTrimming = TextTrimming.CharacterEllipsis,
                MaxWidth = 235,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            if (estancia != null)
            {
                if (estancia.Estado == "RESERVA")
                    txtBlock.Text += "\r\nReserva Periodica (Sin Confirmar)";

                txtBlock.Text += "\r\n" + estancia.Cliente.NombreCompleto;
            }

            grid.Children.Add(txtBlock);

            return grid;
        }

        /// <summary>
        /// The stay runs from the card's first row to the row just past its span: row 2 with span 3
        /// and HoraInicio 8 passes hours 10 and 13 to Hora.getHoraDate. A null result from the form
        /// discards the card; otherwise the cards are reloaded and EventoCreado is raised.
        /// </summary>
        private void AgregarCard()
        {
            if (cardActual != null)
            {
                Estancia estancia = new Estancia()
                {
                    FechaInicio = getHoraDate(Grid.GetRow(cardActual)),
                    FechaFin = getHoraDate(Grid.GetRow(cardActual) + Grid.GetRowSpan(cardActual)),
                    Servicio = ServicioActual,
                };
                object result = GestionarEstancia(estancia);
                if (result != null)
                {
                    cardActual.IsHitTestVisible = true;
                    cardActual.MouseDown += CardActual_MouseDown;
                    Cards.Add(cardActual);
                    // Reloading collects every card in the grid, this one included, and replaces
                    // them with the stays returned by the service.
                    CargarEventos(false);
                    if (EventoCreado != null)
                        EventoCreado(this, new EventArgs());
                }
                else
                    gridHoras.Children.Remove(cardActual);


                cardActual = null;
            }
        }

        private int getHora(int index)
        {
            return HoraInicio + index;
        }

        /// <summary>
        /// Row index to clock time on Fecha, e.g. index 3 with HoraInicio 8 is hour 11.
        /// </summary>
        private DateTime getHoraDate(int index)
        {
            var hora = getHora(index);
            return Hora.getHoraDate(hora, Fecha);
        }

        private string getHoraText(int index)
        {
            return getHoraDate(index).ToString("hh:mm tt");
        }

        private void CardActual_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var card = (MaterialDesignThemes.Wpf.Card)sender;
            var estancia = (Estancia)card.Tag;
            var result = GestionarEstancia(estancia);
            if (result != null)
                CargarEventos(false);
        }

        /// <summary>
        /// Opens the stay form as a dialog over this control; callers treat a non-null result as
        /// the stay having been saved.
        /// </summary>
        private object GestionarEstancia(Estancia estancia)
        {
            var frmEstancia = new frmEstanciaReg()
            {
                EstanciaActual = estancia
            };
            return Wind.Show(frmEstancia, "Datos de Estancia", this, 550, 600, false, false, true);
        }

        /// <summary>
        /// At 14:30 today, the 14:00 row is still valid and 13:00 is not; any earlier date is
        /// refused unless the user has PuedeRegistrarEstanciasAnteriores.
        /// </summary>
        private bool HoraValida(Border border)
        {
            var index = Grid.GetRow(border);
            var hora = HoraInicio + index;
            if (!Sesion.UsuarioActual.PuedeRegistrarEstanciasAnteriores)
            {
                if (DateTime.Compare(Fecha.Date, DateTime.Now.Date) < 0 || (Fecha.Date == DateTime.Now.Date && hora < DateTime.Now.Hour))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A row is taken when any loaded card covers it. With validateNext, a card starting below
        /// the drag card also blocks the hundred rows from its start downward, so a drag cannot
        /// stretch across or past an existing stay.
        /// </summary>
        private bool espacioDisponible(Border border, bool validateNext)
        {
            var disponible = true;
            var listRows = new List<int>();
            var row = Grid.GetRow(border);
            //lista de cards existentes.
            foreach (MaterialDesignThemes.Wpf.Card card in Cards)
            {
                var rowCard = Grid.GetRow(card);
                var spanCard = Grid.GetRowSpan(card);
                if (spanCard > 1)
                {
                    for (int i = 0; i < spanCard; i++)
                    {
                        listRows.Add(rowCard + i);
                    }
                }
                else
                {
                    listRows.Add(rowCard);
                }
                if (validateNext)
                {
                    if (rowCard > Grid.GetRow(cardActual))
                    {
                        for (int i = 0; i < 100; i++)
                            listRows.Add(rowCard + i);
                    }
                }

            }

            if (listRows.Where(f => f == row).Count() > 0)
                disponible = false;

            return disponible;
        }


        /// <summary>
        /// The timer is stopped and dropped here; a later load creates a new one.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
                dispatcherTimer.IsEnabled = false;
                dispatcherTimer = null;
            }
        }
    }
}
