/*
 * Lets the user pick one filter and one of its options, then closes its hosting window through
 * Wind.Close with a new FiltroSeleccionado. With no FiltroActual, it lists only the filters whose
 * Codigo is not already in FiltrosSeleccionados, and a click on one shows that filter's options.
 * With FiltroActual preset, the filter list and divider are hidden and only that filter's options
 * are offered. If every filter is already selected, the window closes at once with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AlveRen.WPF
{
    /// <summary>
    /// Lógica de interacción para FilterAdd.xaml
    /// </summary>
    public partial class FilterAdd : UserControl
    {

        public List<Filtro> Filtros { get; set; }
        public List<FiltroSeleccionado> FiltrosSeleccionados { get; set; }
        public Filtro FiltroActual { get; set; }


        public FilterAdd()
        {
            InitializeComponent();
            // Setting ItemsSource while Items holds entries throws, so both lists are emptied
            // before the Loaded handler assigns their sources.
            lstFiltros.Items.Clear();
            lstOpciones.Items.Clear();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (FiltroActual == null)
            {
                List<Filtro> origen = new List<Filtro>();
                if (FiltrosSeleccionados == null)
                {
                    origen = Filtros;
                }
                else
                {
                    foreach (Filtro itm in Filtros)
                    {
                        // Matching is by Codigo, not by reference, so a filter already chosen is
                        // left out even if it is a different instance.
                        if (FiltrosSeleccionados.Where(f => f.Filtro.Codigo == itm.Codigo).Count() == 0)
                        {
                            origen.Add(itm);
                        }
                    }
                }
                if(origen.Count > 0) lstFiltros.ItemsSource = origen;
                else
                {
                    // Nothing is left to add, so the window closes with null and the caller adds
                    // nothing.
                    Wind.Close(null, this);
                }
            }
            else
            {
                linea.Visibility = Visibility.Collapsed;
                pnlFiltros.Visibility = Visibility.Collapsed;
                lstOpciones.ItemsSource = FiltroActual.Opciones;
            }
        }

        private void ItmFiltro_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            Filtro itm = (Filtro)btn.Tag;
            // Remembered so ItmOpcion_Click can pair the clicked option with its filter.
            FiltroActual = itm;
            lstOpciones.ItemsSource = itm.Opciones;
        }

        private void ItmOpcion_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            FiltroOpcion itm = (FiltroOpcion)btn.Tag;
            FiltroSeleccionado selected = new FiltroSeleccionado();
            // FiltroActual comes either from the caller or from ItmFiltro_Click.
            selected.Filtro = FiltroActual;
            selected.Opcion = itm;
            Wind.Close(selected, this);
        }
    }
}
