/*
 * Keeps the user's chosen filter/option pairs and shows each as a deletable chip, ahead of the
 * fixed controls at the end of pnlFiltros. Adding a filter opens FilterAdd in a modal Wind window
 * with all filters and the current selections. Clicking a chip reopens FilterAdd for that chip's
 * filter only, so the option can be swapped, and deleting a chip removes its pair. Every change
 * goes through ActualizarPantalla, which rebuilds the chips from FiltrosSeleccionados and raises
 * FiltrosCambiados.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AlveRen.WPF
{
    /// <summary>
    /// Lógica de interacción para FilterBar.xaml
    /// </summary>
    public partial class FilterBar : UserControl
    {

        public List<Filtro> Filtros { get; set; }
        public List<FiltroSeleccionado> FiltrosSeleccionados { get; set; } = new List<FiltroSeleccionado>();

        /// <summary>
        /// Raised with null event args after every rebuild of the chips, whatever caused it.
        /// </summary>
        public event EventHandler FiltrosCambiados;

        public FilterBar()
        {
            InitializeComponent();
            QuitarFiltros();
        }

        private void BtnAgregarFiltro_Click(object sender, RoutedEventArgs e)
        {
            // Passing FiltrosSeleccionados lets FilterAdd hide filters that are already chosen. A
            // null result means the window closed with no pick.
            object res = Wind.Show(new FilterAdd() { Filtros=this.Filtros,FiltrosSeleccionados=this.FiltrosSeleccionados }, "Agregar filtro", Data.PantallaPrincipal, 400, 600, false, false, false);
            if (res != null)
            {
                FiltroSeleccionado selected = (FiltroSeleccionado)res;
                FiltrosSeleccionados.Add(selected);
                ActualizarPantalla();
            }
        }

        private void BtnQuitarFiltros_Click(object sender, RoutedEventArgs e)
        {
            QuitarFiltros();
        }

        private void QuitarFiltros()
        {
            // The list is replaced rather than cleared, so a reference taken earlier keeps the old
            // entries.
            FiltrosSeleccionados = new List<FiltroSeleccionado>();
            ActualizarPantalla();
        }

        private void ActualizarPantalla()
        {
            // Removes every child except the last four, which are the fixed controls. The panel
            // must hold at least four children, or the negative count throws.
            pnlFiltros.Children.RemoveRange(0, pnlFiltros.Children.Count - 4);
            // Walking backwards and always inserting at index 0 keeps list order. For [A, B], B
            // goes in first and then A lands before it, giving A, B, then the fixed controls.
            for (int i = FiltrosSeleccionados.Count; i > 0; i--)
            {
                pnlFiltros.Children.Insert(0, GetChip(FiltrosSeleccionados[i-1]));
            }
            if (FiltrosCambiados != null) FiltrosCambiados(this, null);
        }

        /// <summary>
        /// The pair is stored in Tag so the click and delete handlers can find it. The chip shows
        /// the filter name in small bold text above the option name.
        /// </summary>
        public Chip GetChip(FiltroSeleccionado seleccionado)
        {
            Chip c = new Chip();
            c.Tag = seleccionado;
            c.IsDeletable = true;
            c.Margin = new Thickness(2);
            StackPanel s = new StackPanel();
            s.Children.Add(new TextBlock()
            {
                FontSize=10,
                FontWeight=FontWeights.DemiBold,
                Text=seleccionado.Filtro.Nombre
            });
            s.Children.Add(new TextBlock()
            {
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight,
                LineHeight=12,
                Text = seleccionado.Opcion.Nombre
            });
            c.Content = s;
            c.DeleteClick += Chip_DeleteClick;
            c.Click += Chip_Click; 
            return c;
        }

        private void Chip_Click(object sender, RoutedEventArgs e)
        {
            Chip c = (Chip)sender;
            FiltroSeleccionado f = (FiltroSeleccionado)c.Tag;
            // Passing only FiltroActual makes FilterAdd hide its filter list, which is why the
            // window is shorter.
            object res = Wind.Show(new FilterAdd() { FiltroActual = f.Filtro }, "Cambiar opción", Data.PantallaPrincipal, 400, 400, false, false, false);
            if(res!=null)
            {
                FiltroSeleccionado selected = (FiltroSeleccionado)res;
                // IndexOf compares by reference. It works because chips are rebuilt from the list
                // itself, so each Tag is the same instance as its list entry.
                FiltrosSeleccionados[FiltrosSeleccionados.IndexOf(f)] = selected;
                ActualizarPantalla();
            }
        }

        private void Chip_DeleteClick(object sender, RoutedEventArgs e)
        {
            Chip c = (Chip)sender;
            FiltroSeleccionado f = (FiltroSeleccionado)c.Tag;
            // Removes by reference, using the same instance held in the chip's Tag.
            FiltrosSeleccionados.Remove(f);
            ActualizarPantalla();
        }

        private void BtnCargarFiltros_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BtnGuardarFiltros_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
