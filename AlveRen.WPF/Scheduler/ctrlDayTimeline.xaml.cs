/*
 * Draws one day as a grid with one row per hour from the parent's HoraInicio to HoraFin, either as
 * a label column (Horas true) or as an interactive column holding event cards. On load it builds
 * the rows, adds a red current-time line moved by a 100 ms timer, and renders Eventos as Material
 * Design cards. In the interactive column, pressing on a free, permitted row starts a temporary
 * card. Dragging down stretches it, and releasing raises EventoCreado with a SchedulerEvent
 * covering those rows, then removes the card. Clicking a rendered card raises EventoSeleccionado.
 * ParentControl must be set before Loaded runs outside the designer.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace AlveRen.WPF.Scheduler
{
    /// <summary>
    /// Lógica de interacción para ctrlDayTimeline.xaml
    /// </summary>
    public partial class ctrlDayTimeline : UserControl
    {
        /// <summary>
        /// Static, so it is shared by every timeline; each Loaded overwrites it with its own
        /// parent's row height.
        /// </summary>
        public static double AltoHora = 45;

        public SchedulerControl ParentControl { get; set; }
        /// <summary>
        /// Read only by RenderizarEventos; DescargarControl replaces it with an empty list.
        /// </summary>
        public List<SchedulerEvent> Eventos { get; set; } = new List<SchedulerEvent>();

        public DateTime Fecha { get; set; }
        /// <summary>
        /// True turns the control into the hour label column: no mouse handlers, no cards, and the
        /// time line follows ParentControl.Fecha.
        /// </summary>
        public bool Horas { get; set; }

        public event EventHandler<EventoEventArgs> EventoCreado;
        public event EventHandler<EventoEventArgs> EventoSeleccionado;

        /// <summary>
        /// One line element kept for the control's lifetime and re-added to the grid on every load.
        /// </summary>
        public Border borderHoraActual = new Border();
        public SchedulerCategory CategoriaActual { get; set; }

        /// <summary>
        /// The card being dragged out; null whenever no drag is in progress.
        /// </summary>
        Card cardActual;

        /// <summary>
        /// Cards drawn from Eventos, which espacioDisponible uses to find occupied rows; the drag
        /// card is not kept here.
        /// </summary>
        private List<Card> Cards = new List<Card>();

        DispatcherTimer dispatcherTimer = new DispatcherTimer();

        public ctrlDayTimeline()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // A default parent with hours 9 to 22 lets the designer draw the control.
                if (ParentControl == null) ParentControl = new SchedulerControl() { Fecha = DateTime.Now, HoraInicio = 9, HoraFin = 22 };
            }

            AltoHora = ParentControl.AltoHora;

            // For example, 9 to 22 gives 13 rows, the last one covering 21:00 to 22:00.
            var totalHoras = ParentControl.HoraFin - ParentControl.HoraInicio;

            // Clearing first means a reload does not duplicate rows; it also drops cards and the
            // time line, which are added again below.
            gridHoras.Children.Clear();
            gridHoras.RowDefinitions.Clear();

            for (int i = 0; i < totalHoras; i++)
            {
                gridHoras.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(AltoHora) });
            }

            for (int i = 0; i < totalHoras; i++)
            {
                var fecha = getHoraDate(i);

                Border border = new Border();
                border.BorderThickness = new Thickness(1);
                border.BorderBrush = Brushes.LightGray;
                // The -1 bottom margin overlaps neighbouring borders so the lines between rows are
                // not drawn twice as thick.
                border.Margin = new Thickness(0, 0, 0, -1);
                border.Background = Brushes.White;


                if (Horas)
                {
                    border.Background = Brushes.Transparent;
                    border.BorderThickness = new Thickness(0, 1, 0, 1);
                    // Shows the hour such as "9 AM", with any periods removed from the AM/PM
                    // designator; the negative top margin lifts the label onto the row's top line.
                    border.Child = new TextBlock() { Text = fecha.ToString("h tt").ToUpper().Replace(".", ""), Margin = new Thickness(0, -10, 0, 0), Padding = new Thickness(0, 0, 5, 0), Background = (Brush)this.FindResource("MaterialDesignPaper"), HorizontalAlignment = HorizontalAlignment.Left, Foreground = (Brush)this.FindResource("SecondaryAccentBrush") };
                    this.MinWidth = 50;
                }
                else
                {
                    border.Background = (Brush)this.FindResource("MaterialDesignPaper");
                    // Only the interactive column handles the mouse for creating events.
                    border.MouseDown += Border_MouseDown;
                    border.MouseEnter += Border_MouseEnter;
                    border.MouseUp += Border_MouseUp;
                    border.MouseLeave += Border_MouseLeave;
                }

                Grid.SetRow(border, i);

                gridHoras.Children.Add(border);
            }

            borderHoraActual.BorderThickness = new Thickness(0, 2, 0, 0);
            // The high Z-index keeps the time line above the event cards.
            Panel.SetZIndex(borderHoraActual, 1000);

            gridHoras.Children.Add(borderHoraActual);

            // Unloaded sets the timer to null, so a later load creates a fresh one here.
            if (dispatcherTimer == null) dispatcherTimer = new DispatcherTimer();

            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dispatcherTimer.Start();
            // Called once now so the line is placed before the first tick.
            ActualizarHoraIndicador();

            if (Horas) borderHoraActual.Opacity = 0.6; else borderHoraActual.Opacity = 0.5;

            // Cards are rendered last, after the rows they are placed in exist.
            RenderizarEventos();
        }

        public void ActualizarEventos()
        {
            // Hands the refresh to the parent, passing this timeline.
            ParentControl.SolicitarActualizaEventos(this);
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            ActualizarHoraIndicador();
        }

        /// <summary>
        /// Positions the time line only when the compared date is today. With HoraInicio 9,
        /// AltoHora 45 and the time 14:20, it goes to row 5 with a top margin of 20 × 0.75 = 15.
        /// Before the first hour it sits at the top of row 0. After the last hour, the margin is
        /// fixed at 59 minutes (44.25), and the Grid puts the out-of-range row into the last row.
        /// </summary>
        void ActualizarHoraIndicador()
        {
            var fecha = Fecha;

            // In the label column the parent's date decides whether the line is shown.
            if (Horas) fecha = ParentControl.Fecha;

            if (System.DateTime.Compare(DateTime.Now.Date, fecha.Date) == 0)
            {
                borderHoraActual.Visibility = Visibility.Visible;

                var HoraActual = DateTime.Now;

                int numericHoraActual = HoraActual.Hour - ParentControl.HoraInicio;

                if (numericHoraActual < 0)
                {
                    Grid.SetRow(borderHoraActual, 0);
                    borderHoraActual.Margin = new Thickness(0, 0, 0, -1);
                    borderHoraActual.BorderBrush = Brushes.Red;
                }
                else
                {
                    Grid.SetRow(borderHoraActual, numericHoraActual);

                    double alturaMinuto = AltoHora / 60;

                    double marginTop = 0;

                    if (numericHoraActual < ParentControl.HoraFin - ParentControl.HoraInicio)
                        marginTop = HoraActual.Minute * alturaMinuto;
                    else
                        marginTop = 59 * alturaMinuto;

                    borderHoraActual.Margin = new Thickness(0, marginTop, 0, -1);
                    borderHoraActual.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                borderHoraActual.Visibility = Visibility.Collapsed;
            }
        }

        public void RenderizarEventos()
        {
            // With no events nothing is removed, so cards already drawn stay in place.
            if (Eventos.Count > 0)
            {
                if (!Horas)
                {
                    // Cards are gathered first and removed in a separate loop, so the children
                    // collection is not changed while it is being enumerated.
                    Cards.Clear();
                    foreach (object element in gridHoras.Children)
                    {
                        if (element is Card) Cards.Add((Card)element);
                    }

                    foreach (var item in Cards)
                    {
                        gridHoras.Children.Remove(item);
                    }

                    Cards.Clear();

                    // Each event card is also kept in Cards so later drags can find the rows it
                    // covers.
                    foreach (var c in Eventos)
                    {
                        var card = CrearCard(c);
                        gridHoras.Children.Add(card);
                        Cards.Add(card);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a drag only on a row not covered by a rendered card; a row blocked by HoraValida
        /// only plays the exclamation sound.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var border = (Border)sender;

            if (espacioDisponible(border, false))
            {
                var range = true;

                if (!HoraValida(border))
                {
                    range = false;
                    System.Media.SystemSounds.Exclamation.Play();
                }

                if (range)
                {
                    // The new card starts on a single row, with start and end on the same index.
                    cardActual = CrearCard(Grid.GetRow(border), Grid.GetRow(border));
                    gridHoras.Children.Add(cardActual);
                }
            }
        }

        /// <summary>
        /// Turns event times into row indexes. With HoraInicio 9, an event from 10:30 to 12:45 gets
        /// start 1 and end 3, so it spans rows 1 and 2 (10:00 to 12:00).
        /// </summary>
        private Card CrearCard(SchedulerEvent evento)
        {
            var color = evento.ColorFondo;

            // Only the hour is read, so an event from 10:30 starts on the 10:00 row. An event that
            // began on an earlier day starts on the first row.
            var horaInicio = evento.FechaDesde.Hour - ParentControl.HoraInicio;
            if (System.DateTime.Compare(evento.FechaDesde.Date, Fecha.Date) < 0) horaInicio = 0;

            int horaFin = 0;

            // An event that ends on a later day runs to the bottom of the last row.
            if (System.DateTime.Compare(evento.FechaHasta.Date, Fecha.Date) > 0)
            {
                horaFin = ParentControl.HoraFin - ParentControl.HoraInicio;
            }
            else
            {
                horaFin = evento.FechaHasta.Hour - ParentControl.HoraInicio;
            }

            return CrearCard(color, horaInicio, horaFin, evento);
        }

        /// <summary>
        /// The drag card uses the accent brush and carries no event.
        /// </summary>
        private Card CrearCard(int indexStart, int indexEnd)
        {
            Brush color = (Brush)this.FindResource("SecondaryAccentBrush");

            return CrearCard(color, indexStart, indexEnd, null);
        }

        private Card CrearCard(Brush color, int indexStart, int indexEnd, SchedulerEvent evento)
        {
            Card card = new Card();
            card.Background = color;
            card.Margin = new Thickness(2, 2, 5, 5);

            // A null event means the temporary drag card, otherwise a card for an existing event.
            if (evento == null)
            {
                Grid.SetRow(card, indexStart);

                // Not hit-testable, so while dragging the mouse events keep reaching the hour
                // borders underneath.
                card.IsHitTestVisible = false;
                card.Content = CrearContenidoTile(indexStart, indexEnd + 1, null); //se le suma un número al final por el +1 para que aparezca con fecha siguiente
            }
            else
            {
                Grid.SetRow(card, indexStart);
                // At least one row, for an event within a single hour.
                Grid.SetRowSpan(card, Math.Max(1, indexEnd - indexStart));
                // The Tag holds the event that CardActual_MouseDown hands to EventoSeleccionado.
                card.Tag = evento;
                card.IsHitTestVisible = true;
                card.MouseDown += CardActual_MouseDown;

                card.Content = CrearContenidoTile(indexStart, indexEnd, evento);

                card.Opacity = evento.Opacidad;

                // Releasing the button over a card also finishes any drag in progress.
                card.MouseUp += Card_MouseUp;

                string Tip = "";

                Tip += evento.Titulo + "\r\n";
                // The tooltip shows whole-hour row times, not the event's exact minutes.
                Tip += "Desde las " + getHoraText(indexStart) + ", hasta las " + getHoraText(indexEnd);

                if (!string.IsNullOrWhiteSpace(evento.Descripcion))
                    Tip += "\r\n" + evento.Descripcion;

                card.ToolTip = Tip;
            }

            return card;
        }

        private void Card_MouseUp(object sender, MouseButtonEventArgs e)
        {
            AgregarCard();
        }

        /// <summary>
        /// Sets the cursor to Hand or No from HoraValida and stretches the drag card while the left
        /// button is held.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            var border = (Border)sender;

            if (HoraValida(border))
                Mouse.OverrideCursor = Cursors.Hand;
            else Mouse.OverrideCursor = Cursors.No;

            if (cardActual != null && e.LeftButton == MouseButtonState.Pressed)
            {
                // Passing true also blocks every row from the first card below the drag start, so
                // the drag cannot grow over an event.
                if (espacioDisponible(border, true))
                {
                    // A card starting on row 2, entered at row 4, spans 3 rows; moving above the
                    // start gives a count of 0 or less and is ignored.
                    var totalItems = Grid.GetRow(border) - Grid.GetRow(cardActual) + 1;

                    if (totalItems > 0)
                    {
                        Grid.SetRowSpan(cardActual, totalItems);
                        // Adding 1 makes the end label show the end of the hovered hour.
                        cardActual.Content = CrearContenidoTile(Grid.GetRow(cardActual), Grid.GetRow(border) + 1);
                    }
                }
            }

            // Entering a row with the button already released means it was let go elsewhere, so
            // the drag is finished here.
            if (cardActual != null && e.LeftButton == MouseButtonState.Released)
            {
                AgregarCard();
            }
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so it is cleared on leaving each
            // row.
            Mouse.OverrideCursor = null;
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            AgregarCard();
        }

        /// <summary>
        /// Builds the card text: "start - end" and, for a real event, its title on a second line.
        /// </summary>
        private Grid CrearContenidoTile(int horaDesde, int horaHasta, SchedulerEvent evento = null)
        {
            Grid grid = new Grid();

            TextBlock textBlockHoras = new TextBlock()
            {
                Text = getHoraText(horaDesde) + " - " + getHoraText(horaHasta),
                Foreground = Brushes.White,
                Margin = new Thickness(5, 2, 5, 2),
                FontWeight = FontWeights.Bold,
                TextTrimming = TextTrimming.CharacterEllipsis,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            // Ties the text's maximum width to this control's ActualWidth through
            // AnchoToMenorAnchoConverter, and long text is trimmed with an ellipsis.
            Binding bindingAncho = new Binding("ActualWidth");
            bindingAncho.Source = this;
            bindingAncho.Converter = new AnchoToMenorAnchoConverter();

            textBlockHoras.SetBinding(TextBlock.MaxWidthProperty, bindingAncho);


            if (evento != null)
            {
                textBlockHoras.Text = textBlockHoras.Text + "\r\n" + evento.Titulo;
            }

            grid.Children.Add(textBlockHoras);

            return grid;
        }

        /// <summary>
        /// Converts the drag card into a new event. Rows 2 to 4 with HoraInicio 9 give 11:00 to
        /// 14:00 (row 2 plus a span of 3). Only the times and the category are set.
        /// </summary>
        private void AgregarCard()
        {
            if (cardActual != null)
            {
                SchedulerEvent evento = new SchedulerEvent()
                {
                    FechaDesde = getHoraDate(Grid.GetRow(cardActual)),
                    FechaHasta = getHoraDate(Grid.GetRow(cardActual) + Grid.GetRowSpan(cardActual)),
                    Categoria = CategoriaActual
                };

                var args = new EventoEventArgs()
                {
                    Control = this,
                    Categoria = CategoriaActual,
                    Evento = evento
                };

                // The temporary card is removed whatever the handlers do, so the new event shows
                // only once it is in Eventos and rendered again.
                EventoCreado?.Invoke(this, args);

                gridHoras.Children.Remove(cardActual);
                // Setting this to null ends the drag, so later mouse-up calls do nothing.
                cardActual = null;
            }
        }

        private int getHora(int index)
        {
            return ParentControl.HoraInicio + index;
        }

        /// <summary>
        /// Any hour of 24 or more maps to midnight of the next day. With HoraInicio 9, index 15
        /// gives 00:00 the next day, and index 16 also gives 00:00, not 01:00.
        /// </summary>
        private DateTime getHoraDate(int index)
        {
            int hora = getHora(index);

            if (hora >= 24)
            {
                var fechaSiguiente = Fecha.AddDays(1);

                return new DateTime(fechaSiguiente.Year, fechaSiguiente.Month, fechaSiguiente.Day, 0, 0, 0);
            }
            else
                return new DateTime(Fecha.Year, Fecha.Month, Fecha.Day, hora, 0, 0);
        }

        /// <summary>
        /// Gives text such as "02:00 PM", using the current culture's designator.
        /// </summary>
        private string getHoraText(int index)
        {
            return getHoraDate(index).ToString("hh:mm tt").ToUpper();
        }

        /// <summary>
        /// Categoria in the arguments is the control's current category, not the event's own.
        /// </summary>
        private void CardActual_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var card = (Card)sender;
            var evento = (SchedulerEvent)card.Tag;

            var args = new EventoEventArgs()
            {
                Control = this,
                Categoria = CategoriaActual,
                Evento = evento
            };

            EventoSeleccionado?.Invoke(this, args);
        }

        /// <summary>
        /// When PermitirCrearEventosHorasAtras is set, every row is allowed. Otherwise past days
        /// are blocked and future days allowed. For today, the current and later hours are allowed,
        /// and the previous hour only up to minute 15. At 14:10 the 13:00 row is accepted, but at
        /// 14:20 it is not.
        /// </summary>
        private bool HoraValida(Border border)
        {
            var fila = Grid.GetRow(border);

            var hora = ParentControl.HoraInicio + fila;

            var range = true;

            if (!ParentControl.PermitirCrearEventosHorasAtras)
            {
                range = false;

                var fechaCompare = System.DateTime.Compare(Fecha.Date, DateTime.Now.Date);

                if (fechaCompare == 0)
                {
                    if (hora < DateTime.Now.Hour)
                    {
                        if (hora == DateTime.Now.Hour - 1)
                        {
                            if (DateTime.Now.Minute > 15) range = false; else range = true;
                        }
                        else
                            range = false;
                    }
                    else
                    {
                        range = true;
                    }
                }
                else
                if (fechaCompare < 0) range = false;
                else
                    if (fechaCompare > 0) range = true;
            }

            return range;
        }

        /// <summary>
        /// Collects every row covered by a rendered card and reports whether the given row is free.
        /// </summary>
        private bool espacioDisponible(Border border, bool validateNext)
        {
            var espacioDisponible = true;

            List<int> indicesOcupados = new List<int>();

            var row = Grid.GetRow(border);

            foreach (Card card in Cards)
            {
                var cardRow = Grid.GetRow(card);
                var cardRowSpan = Grid.GetRowSpan(card);

                if (cardRowSpan > 1)
                {
                    for (int i = 0; i < cardRowSpan; i++)
                    {
                        indicesOcupados.Add(cardRow + i);
                    }
                }
                else
                {
                    indicesOcupados.Add(cardRow);
                }

                if (validateNext)
                {
                    // Each card starting below the drag card marks 100 rows from its own start,
                    // which blocks everything at or after it. With a drag started at row 3 and a
                    // card at row 6, rows 6 to 105 count as taken.
                    if (cardRow > Grid.GetRow(cardActual))
                    {
                        for (int i = 0; i < 100; i++)
                        {
                            indicesOcupados.Add(cardRow + i);
                        }
                    }
                }
            }

            if (indicesOcupados.Where(f => f == row).Count() > 0) espacioDisponible = false;

            return espacioDisponible;
        }

        /// <summary>
        /// Stops and drops the timer before the cards are unhooked, so no tick runs on an unloaded
        /// control.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Stop();
                dispatcherTimer.IsEnabled = false;

                dispatcherTimer = null;
            }

            DescargarControl();
        }

        /// <summary>
        /// Unhooks and removes the rendered cards, then empties Cards and Eventos, so events must
        /// be assigned again before the next render.
        /// </summary>
        public void DescargarControl()
        {
            if (Cards != null)
            {
                if (Cards.Count > 0)
                {
                    foreach (Card card in Cards)
                    {
                        card.MouseDown -= CardActual_MouseDown;
                        card.MouseUp -= Card_MouseUp;
                        if (gridHoras.Children.Contains(card)) gridHoras.Children.Remove(card);
                    }
                }
            }

            Cards = new List<Card>();
            Eventos = new List<SchedulerEvent>();
        }
    }

    /// <summary>
    /// Control is the timeline that raised the event; Categoria is that timeline's CategoriaActual.
    /// </summary>
    public class EventoEventArgs : EventArgs
    {
        public ctrlDayTimeline Control { get; set; }
        public SchedulerCategory Categoria { get; set; }
        public SchedulerEvent Evento { get; set; }
    }
}
