/*
 * A WPF user control that lays out an agenda either for one day, with one column per category, or
 * for a week, with seven day columns for the selected category. RenderizarControl builds the hour
 * column and the header row, and ActualizarFecha rebuilds the timeline columns and the date
 * caption. Each created timeline raises ActualizarEventos, so the host must listen to it to fill
 * timelines for the shown date and category. Category headers are kept in CtrlsCategorias and the
 * selected one in catSeleccionada. Navigation buttons, the mode combo box and changes to
 * Categorias all route back through these two methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace AlveRen.WPF.Scheduler
{
    /// <summary>
    /// The numeric values are what the mode combo box items carry in their Tag; SelectCbx and
    /// CbxTipo_SelectionChanged convert between the enum and that text.
    /// </summary>
    public enum TipoScheduler { Dia = 0, Semana = 1 }

    /// <summary>
    /// Scheduler
    /// </summary>
    public partial class SchedulerControl : UserControl
    {
        #region Propiedades
        public static readonly DependencyProperty AltoHoraProperty =
            DependencyProperty.Register("AltoHora", typeof(double), typeof(SchedulerControl),
                    new FrameworkPropertyMetadata(45.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double AltoHora
        {
            get { return (double)GetValue(AltoHoraProperty); }
            set { SetValue(AltoHoraProperty, value); }
        }
        public static readonly DependencyProperty FechaProperty =
            DependencyProperty.Register("Fecha", typeof(DateTime), typeof(SchedulerControl),
                    new FrameworkPropertyMetadata(DateTime.Now.Date, FrameworkPropertyMetadataOptions.AffectsRender));

        public DateTime Fecha
        {
            get { return (DateTime)GetValue(FechaProperty); }
            set { SetValue(FechaProperty, value); }
        }

        public static readonly DependencyProperty HoraInicioProperty =
            DependencyProperty.Register("HoraInicio", typeof(int), typeof(SchedulerControl),
                    new FrameworkPropertyMetadata(8, FrameworkPropertyMetadataOptions.AffectsRender));

        public int HoraInicio
        {
            get { return (int)GetValue(HoraInicioProperty); }
            set { SetValue(HoraInicioProperty, value); }
        }

        public static readonly DependencyProperty HoraFinProperty =
            DependencyProperty.Register("HoraFin", typeof(int), typeof(SchedulerControl),
                    new FrameworkPropertyMetadata(18, FrameworkPropertyMetadataOptions.AffectsRender));

        public int HoraFin
        {
            get { return (int)GetValue(HoraFinProperty); }
            set { SetValue(HoraFinProperty, value); }
        }


        public static readonly DependencyProperty MostrarBarraCambioDeFechaProperty =
            DependencyProperty.Register("MostrarBarraCambioDeFecha", typeof(bool), typeof(SchedulerControl),
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool MostrarBarraCambioDeFecha
        {
            get { return (bool)GetValue(MostrarBarraCambioDeFechaProperty); }
            set { SetValue(MostrarBarraCambioDeFechaProperty, value); }
        }

        public static readonly DependencyProperty TipoProperty =
            DependencyProperty.Register("Tipo", typeof(TipoScheduler), typeof(SchedulerControl),
                    new FrameworkPropertyMetadata(TipoScheduler.Dia, FrameworkPropertyMetadataOptions.AffectsRender));

        public TipoScheduler Tipo
        {
            get { return (TipoScheduler)GetValue(TipoProperty); }
            set { SetValue(TipoProperty, value); }
        }

        public static readonly DependencyProperty CategoriasProperty =
            DependencyProperty.Register("Categorias", typeof(TrulyObservableCollection<SchedulerCategory>), typeof(SchedulerControl),
                    new FrameworkPropertyMetadata(new TrulyObservableCollection<SchedulerCategory>(), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Hidden from designer serialization, so the designer does not write the collection's
        /// contents into the markup.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TrulyObservableCollection<SchedulerCategory> Categorias
        {
            get { return (TrulyObservableCollection<SchedulerCategory>)GetValue(CategoriasProperty); }
            set { SetValue(CategoriasProperty, value); }
        }

        #endregion Propiedades

        #region Eventos
        public event EventHandler CambioCategoria;
        public event EventHandler<ActualizaEventosEventArgs> ActualizarEventos;

        /// <summary>
        /// Reached from CrearTimeline for every timeline built. It calls DescargarControl on the
        /// timeline first, then passes the timeline, its category and its date to every
        /// ActualizarEventos handler; with no handler nothing further happens. In week mode the
        /// category can be null when no header has been selected.
        /// </summary>
        public void SolicitarActualizaEventos(ctrlDayTimeline timeline)
        {
            timeline.DescargarControl();
            ActualizaEventosEventArgs args = new ActualizaEventosEventArgs
            {
                Control = timeline,
                Categoria = timeline.CategoriaActual,
                Fecha = timeline.Fecha
            };
            ActualizarEventos?.Invoke(this, args);
        }

        #endregion Eventos

        public bool PermitirCrearEventosHorasAtras { get; set; } = true;

        /// <summary>
        /// Category header controls in the same order as Categorias. RenderizarCategorias replaces
        /// the list on each rebuild, and the separator and selection logic depends on these
        /// indexes.
        /// </summary>
        private List<ctrlSchedulerCategory> CtrlsCategorias = new List<ctrlSchedulerCategory>();
        /// <summary>
        /// The last header passed to ActualizarCategorias as selected. After a rebuild it may still
        /// point to a control from an earlier list, but only its CategoriaActual is read.
        /// </summary>
        private ctrlSchedulerCategory catSeleccionada = null;


        public SchedulerControl()
        {
            InitializeComponent();
            pnlHoras.Children.Clear();
            pnlCategoriasSemana.Visibility = Visibility.Collapsed;
            // The header panels leave room for the vertical scrollbar's width and the hour panel
            // for the horizontal scrollbar's height, so they line up with the scrolled content
            // area.
            pnlCategoriasSemana.Margin = new Thickness(0, 0, 10 + SystemParameters.VerticalScrollBarWidth, 5);
            pnlZonasHeader.Margin = new Thickness(0, 0, 10 + SystemParameters.VerticalScrollBarWidth, 5);
            pnlHoras.Margin = new Thickness(0, 0, 0, 20 + SystemParameters.HorizontalScrollBarHeight);
            pnlCategoriasSemana.Children.Clear();
            pnlZonasHeader.Children.Clear();
            LimpiarTimeline();
            // Each control holds a collection of its own, not the metadata's shared default. Only the
            // collection held at construction is watched. A collection assigned to Categorias later
            // does not trigger RenderizarControl.
            Categorias = new TrulyObservableCollection<SchedulerCategory>();
            Categorias.CollectionChanged += Categorias_CollectionChanged;
        }

        private void Categorias_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RenderizarControl();
        }

        /// <summary>
        /// Syncs the combo box to the current Tipo before the first build. Selecting an item can
        /// raise CbxTipo_SelectionChanged, which also renders through CambiarTipo.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SelectCbx(cbxTipo, Convert.ToInt32(Tipo).ToString());
            RenderizarControl();
            ActualizarFecha();
        }

        /// <summary>
        /// Rebuilds on render only inside the designer, so a preview appears there; at run time the
        /// Loaded handler does the first build instead.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                RenderizarControl();
                ActualizarFecha();
            }
        }

        /// <summary>
        /// Rebuilds the hour column and the header row for the current Tipo, but not the timeline
        /// columns; ActualizarFecha must run afterwards to fill them. Day mode places the category
        /// headers in pnlZonasHeader. Week mode places them in the extra pnlCategoriasSemana row
        /// and fills pnlZonasHeader with seven day headers starting on Monday.
        /// </summary>
        public void RenderizarControl()
        {
            // Sets the calling thread's culture to Spanish (Colombia), so ToLongDateString and the
            // "MMMM" month names used in the captions come out in that language.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("es-CO");

            // A date before the year 1991, such as an unset DateTime.MinValue, is replaced with
            // today.
            if (Fecha.Year < 1991) Fecha = DateTime.Now.Date;
            Fecha = Fecha;
            pnlControlsDay.Visibility = MostrarBarraCambioDeFecha ? Visibility.Visible : Visibility.Collapsed;
            pnlHoras.Children.Clear();
            // The hour column is a timeline flagged with Horas and given a fixed width of 60.
            pnlHoras.Children.Add(new ctrlDayTimeline { Horas = true, ParentControl = this, Width = 60 });


            try
            {
                btnHoy.ToolTip = Fecha.ToLongDateString();

                pnlZonasHeader.Children.Clear();
                pnlCategoriasSemana.Children.Clear();
                if (Tipo == TipoScheduler.Dia)
                {
                    btnDiaAnt.ToolTip = "Día Anterior";
                    btnDiaSig.ToolTip = "Día Siguiente";

                    pnlCategoriasSemana.Visibility = Visibility.Collapsed;
                    RenderizarCategorias(pnlZonasHeader);
                }
                else if (Tipo == TipoScheduler.Semana)
                {
                    btnDiaAnt.ToolTip = "Semana Anterior";
                    btnDiaSig.ToolTip = "Semana Siguiente";

                    pnlCategoriasSemana.Visibility = Visibility.Visible;
                    RenderizarCategorias(pnlCategoriasSemana);

                    DateTime start = StartOfWeek(Fecha, DayOfWeek.Monday);
                    DateTime d = start;
                    for (int i = 0; i < 7; i++)
                    {
                        pnlZonasHeader.Children.Add(CrearHeaderDiaSemana(d, 1));
                        d = d.AddDays(1);

                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Adds one header per category to the given grid, then refreshes all of them with no
        /// selection change. With an empty Categorias it returns early and keeps the previous
        /// CtrlsCategorias list.
        /// </summary>
        public void RenderizarCategorias(UniformGrid grid)
        {
            if (Categorias.Count <= 0) return;
            CtrlsCategorias = new List<ctrlSchedulerCategory>();
            foreach (SchedulerCategory categoria in Categorias)
            {
                grid.Children.Add(CrearHeaderCategoria(categoria));
            }
            ActualizarCategorias(null);

        }

        /// <summary>
        /// Counts the days back to the given weekday, wrapping around with modulo 7. With Monday as
        /// the start, a Sunday (value 0) gives (7 + (0 - 1)) % 7 = 6 days back, and a Wednesday (3)
        /// gives (7 + 2) % 7 = 2.
        /// </summary>
        private static DateTime StartOfWeek(DateTime dt, DayOfWeek startOfWeek)
        {
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.AddDays(-1 * diff).Date;
        }

        /// <summary>
        /// Keeps the hour column's vertical offset and the header row's horizontal offset equal to
        /// the main viewer's, so labels stay aligned while scrolling.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            scrollHoras.ScrollToVerticalOffset(scrollViewer.VerticalOffset);
            scrollZonasHeader.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset);
        }

        /// <summary>
        /// Clears and rebuilds the timeline columns and writes the caption for the current Fecha.
        /// Day mode creates one timeline per category for that date. Week mode also rebuilds the
        /// seven day headers, then creates seven timelines for the selected category, one per day
        /// from Monday.
        /// </summary>
        public void ActualizarFecha()
        {

            LimpiarTimeline();
            pnlTimelines.Children.Clear();
            string texto = "";
            if (Tipo == TipoScheduler.Dia)
            {
                texto = Fecha.ToLongDateString();


                foreach (SchedulerCategory categoria in Categorias)
                {
                    pnlTimelines.Children.Add(CrearTimeline(categoria, Fecha));
                }
            }
            else if (Tipo == TipoScheduler.Semana)
            {
                pnlZonasHeader.Children.Clear();

                DateTime start = StartOfWeek(Fecha, DayOfWeek.Monday).Date;
                DateTime final = start.AddDays(6);
                DateTime d = start;
                // A week inside one month is captioned with the month name and year. If it spans
                // two months, both names are cut to their first three letters followed by a
                // period. If it also spans two years, each name gets its own year.
                if (start.Month == final.Month)
                {
                    texto = start.ToString("MMMM") + " de " + start.ToString("yyyy");
                }
                else
                {
                    if (start.Year == final.Year)
                    {
                        texto = start.ToString("MMMM").Substring(0, 3) + ". - " + final.ToString("MMMM").Substring(0, 3) + ". de " + final.ToString("yyyy");
                    }
                    else
                    {
                        texto = start.ToString("MMMM").Substring(0, 3) + ". de " + start.ToString("yyyy") + " - " + final.ToString("MMMM").Substring(0, 3) + ". de " + final.ToString("yyyy");
                    }
                }
                SchedulerCategory servicio = null;
                if (catSeleccionada != null)
                    servicio = catSeleccionada.CategoriaActual;
                for (int i = 0; i < 7; i++)
                {
                    pnlZonasHeader.Children.Add(CrearHeaderDiaSemana(d, 1));
                    pnlTimelines.Children.Add(CrearTimeline(servicio, d, 1));
                    d = d.AddDays(1);
                }
            }
            // FirstCharToUpper throws on an empty string, so each path above has to set texto.
            lbDiaActual.Text = FirstCharToUpper(texto);
        }

        private void LimpiarTimeline()
        {
            pnlTimelines.Children.Clear();
        }

        /// <summary>
        /// Wraps a new category header control in a Border and subscribes to its selection. The
        /// header is also added to CtrlsCategorias, so the list keeps the order in which headers
        /// are created. Day mode gives each column a minimum width of 250; week mode stretches the
        /// headers across the grid instead.
        /// </summary>
        private Border CrearHeaderCategoria(SchedulerCategory categoria)
        {
            Border b = new Border();
            ctrlSchedulerCategory c = new ctrlSchedulerCategory { CategoriaActual = categoria, ParentControl = this };
            c.Seleccionado += Categoria_Seleccionado;
            b.Child = c;

            if (Tipo == TipoScheduler.Dia)
                b.MinWidth = 250;
            else
                b.HorizontalAlignment = HorizontalAlignment.Stretch;
            c.Margin = new Thickness(2, 5, 2, 0);
            c.ActualizarControl();
            CtrlsCategorias.Add(c);
            return b;
        }

        private void Categoria_Seleccionado(object sender, EventArgs e)
        {
            ctrlSchedulerCategory categoriaActual = (ctrlSchedulerCategory)sender;
            SeleccionarCategoria(categoriaActual);
        }

        /// <summary>
        /// The change check has to run before ActualizarCategorias, because that call overwrites
        /// catSeleccionada. ActualizarFecha then rebuilds the timelines, so week mode shows the new
        /// category. CambioCategoria is raised only when a different header was chosen.
        /// </summary>
        public void SeleccionarCategoria(ctrlSchedulerCategory categoriaSeleccionada)
        {
            bool cambio = categoriaSeleccionada != catSeleccionada;
            categoriaSeleccionada.CategoriaActual.Seleccionado = true;
            ActualizarCategorias(categoriaSeleccionada);
            ActualizarFecha();
            if (cambio)
                CambioCategoria?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every header shows a separator except the last one. When a header is selected, the one
        /// before it also hides its separator, that header is flagged Seleccionado and all others
        /// are unflagged. With a null argument the flags are left as they are and only the
        /// separators and the displays are refreshed.
        /// </summary>
        public void ActualizarCategorias(ctrlSchedulerCategory categoriaSeleccionada)
        {
            foreach (ctrlSchedulerCategory c in CtrlsCategorias)
            {
                c.MostrarSeparador = CtrlsCategorias.IndexOf(c) < CtrlsCategorias.Count - 1;

                if (categoriaSeleccionada != null)
                {
                    if (c == categoriaSeleccionada)
                    {
                        if (CtrlsCategorias.IndexOf(c) > 0)
                        {
                            CtrlsCategorias[CtrlsCategorias.IndexOf(c) - 1].MostrarSeparador = false;
                            CtrlsCategorias[CtrlsCategorias.IndexOf(c) - 1].ActualizarControl();
                        }

                        c.CategoriaActual.Seleccionado = true;
                        catSeleccionada = categoriaSeleccionada;
                    }
                    else
                        c.CategoriaActual.Seleccionado = false;
                }
                c.ActualizarControl();
            }


        }

        /// <summary>
        /// Wraps a day-of-week header in a Border with the given minimum width and a minimum height
        /// of 50. Both callers pass 1 as the width, so the grid sizes the columns.
        /// </summary>
        private Border CrearHeaderDiaSemana(DateTime date, double minAncho = 250)
        {
            Border b = new Border();
            ctrlSchedulerDayOfWeek c = new ctrlSchedulerDayOfWeek { Fecha = date };
            b.Child = c;
            b.MinWidth = minAncho;
            b.MinHeight = 50;
            c.Margin = new Thickness(2, 5, 2, 0);
            return b;
        }

        /// <summary>
        /// The new timeline raises ActualizarEventos through SolicitarActualizaEventos before it is
        /// placed in a panel.
        /// </summary>
        private ctrlDayTimeline CrearTimeline(SchedulerCategory servicio, DateTime fecha, double minAncho = 250)
        {
            ctrlDayTimeline c = new ctrlDayTimeline { CategoriaActual = servicio, ParentControl = this, Fecha = fecha };
            c.MinWidth = minAncho;
            SolicitarActualizaEventos(c);
            return c;
        }

        private void BtnHoy_Click(object sender, RoutedEventArgs e)
        {
            // Uses the current time of day, not just the date; the timeline and caption are
            // rebuilt right after.
            Fecha = DateTime.Now;
            ActualizarFecha();
        }

        /// <summary>
        /// Moves back one day in day mode or seven days in week mode, then rebuilds the timelines
        /// and caption.
        /// </summary>
        private void BtnDiaAnt_Click(object sender, RoutedEventArgs e)
        {
            if (Tipo == TipoScheduler.Dia)
                Fecha = Fecha.AddDays(-1);
            else if (Tipo == TipoScheduler.Semana)
                Fecha = Fecha.AddDays(-7);
            ActualizarFecha();
        }

        private void BtnDiaSig_Click(object sender, RoutedEventArgs e)
        {
            if (Tipo == TipoScheduler.Dia)
                Fecha = Fecha.AddDays(1);
            else if (Tipo == TipoScheduler.Semana)
                Fecha = Fecha.AddDays(7);
            ActualizarFecha();
        }

        /// <summary>
        /// Uppercases only the first character and leaves the rest unchanged; it throws on null or
        /// an empty string.
        /// </summary>
        public static string FirstCharToUpper(string input)
        {
            switch (input)
            {
                case null: throw new ArgumentNullException(nameof(input));
                case "": throw new ArgumentException($"{nameof(input)} cannot be empty", nameof(input));
                default: return input.First().ToString().ToUpper() + input.Substring(1);
            }
        }

        private void CbxTipo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Item Tags hold the enum's numeric value as text, for example "1" for Semana.
            TipoScheduler nuevoTipo = (TipoScheduler)Convert.ToInt32(((ComboBoxItem)cbxTipo.SelectedItem).Tag);
            CambiarTipo(nuevoTipo);
        }

        /// <summary>
        /// Does nothing until InitializeComponent has connected the named elements, since pnlHoras
        /// is null before that. Week mode needs a selected category, so one is chosen before Tipo
        /// changes. The handler is detached while the combo box is synced, because setting
        /// SelectedItem would otherwise call this method again.
        /// </summary>
        public void CambiarTipo(TipoScheduler nuevoTipo)
        {
            if (pnlHoras != null)
            {
                if (nuevoTipo == TipoScheduler.Semana)
                    SeleccionarPrimerCategoria();

                Tipo = nuevoTipo;
                RenderizarControl();

                ActualizarFecha();
                ActualizarCategorias(null);
                cbxTipo.SelectionChanged -= CbxTipo_SelectionChanged;
                SelectCbx(cbxTipo, Convert.ToInt32(Tipo).ToString());
                cbxTipo.SelectionChanged += CbxTipo_SelectionChanged;
            }
        }

        /// <summary>
        /// Selects the first header only when categories exist and none is flagged Seleccionado. It
        /// uses CtrlsCategorias[0], so the headers must already have been built by
        /// RenderizarCategorias.
        /// </summary>
        public void SeleccionarPrimerCategoria()
        {
            if (Categorias.Count > 0)
                if (Categorias.Where(c => c.Seleccionado).Count() == 0)
                    SeleccionarCategoria(CtrlsCategorias[0]);
        }
        /// <summary>
        /// Compares each item's Tag text with the value and selects the first match; with no match
        /// the selection stays as it is.
        /// </summary>
        static void SelectCbx(ComboBox cbx, string value)
        {
            foreach (ComboBoxItem item in cbx.Items)
            {
                if (item.Tag.ToString() == value)
                {
                    cbx.SelectedItem = item;
                    return;
                }
            }
        }
    }

    public class ActualizaEventosEventArgs : EventArgs
    {
        public ctrlDayTimeline Control { get; set; }
        public SchedulerCategory Categoria { get; set; }
        public DateTime Fecha { get; set; }
    }
    /// <summary>
    /// Convert returns the bound value as a double minus 20, for example 300 becomes 280.
    /// </summary>
    public class AnchoToMenorAnchoConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToDouble(value) - 20;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToDouble(value) + 5;
        }
    }
}
