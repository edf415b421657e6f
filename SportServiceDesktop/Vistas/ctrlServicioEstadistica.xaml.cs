/*
 * Loads one service's per-day statistics for the current calendar month from a web method and
 * draws them as a money line chart. The Loaded handler hands the service to pnlServicio, shows a
 * loading overlay, fetches the list on a worker thread, then binds empty series to the chart and
 * fills them one day at a time on the UI thread. TerminoGrafico is the shared flag that tells
 * outside code the handler has finished. The file also holds the deserialized statistic types and
 * a width converter.
 */
using AlveRen.Web;
using AlveRen.WPF;
using LiveCharts;
using LiveCharts.Events;
using LiveCharts.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SportServiceDesktop.Vistas
{
    public partial class ctrlServicioEstadistica : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Must be set before the control loads, because the Loaded handler reads it for
        /// pnlServicio and for the request's service Id.
        /// </summary>
        public SportServiceModel.Servicio ServicioActual { get; set; }
        public List<Estadistica> Estadisticas { get; set; }

        /// <summary>
        /// Public field that stays false until the Loaded handler has run to the end, on both the
        /// success and the failure path.
        /// </summary>
        public bool TerminoGrafico = false;

        public ctrlServicioEstadistica()
        {
            InitializeComponent();
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {


            pnlServicio.ServicioActual = ServicioActual;


            Loading.SetCargando(this, "Cargando...");

            try
            {
                // In a 30-day month this gives day 1 to day 30, since the 1st plus one month minus
                // one day is the month's last day. The invariant culture keeps the dd/MM/yyyy
                // slashes whatever the machine's locale.
                var fechaDesde = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                var fechaHasta = fechaDesde.AddMonths(1).AddDays(-1);

                // If the request throws, or ServicioActual is null, the user is told and nothing is drawn.
                Estadisticas = await Task.Run(() => WebQuery.RequestMethod<List<Estadistica>>("getEstadisticasServicioPorDias", "fechaInicio", fechaDesde.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), "fechaFin", fechaHasta.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), "servicio", ServicioActual.Id));


            }
            catch (Exception ex)
            {
                Estadisticas = null;
                Mensaje.Show(ex.Message, "Error Interno");
            }

            // Runs after both the try and the catch, so the overlay is cleared even when the
            // request fails.
            Loading.RemoveCargando(this);


            if (Estadisticas != null)
            {
                // The empty collections are bound to the chart first and filled afterwards, so the
                // chart redraws as each day is added.
                ChartValues<string> SerieFechas = new ChartValues<string>();
                ChartValues<double> SerieHoras = new ChartValues<double>();
                ChartValues<double> SerieDineroEsperado = new ChartValues<double>();
                ChartValues<double> SerieDineroPercibido = new ChartValues<double>();

                // The labels come from SerieFechas, so a date label has the same index as its
                // values, and Step 1 shows every day.
                graficoDinero.AxisX = new AxesCollection() { new Axis() { Title = "Dias", Labels = SerieFechas, Separator = new LiveCharts.Wpf.Separator() { IsEnabled = false, Step = 1 } } };
                // The formatter uses the current culture: 1234.5 becomes "$ 1,235" under an
                // English locale.
                graficoDinero.AxisY = new AxesCollection() { new Axis() { Title = "Dinero", MinValue = 0, LabelFormatter = val => val.ToString("$ #,##0") } };
                graficoDinero.Series = new SeriesCollection()
                {
                     new LineSeries()
                    {
                         // With transparent fill and stroke, hours draw no visible line but still
                         // appear in the tooltip, on the money axis.
                         Values = SerieHoras,
                         Title = "Horas Usado",
                         DataLabels = false,
                         LabelPoint = val => val.Y.ToString(),
                         LineSmoothness=0,
                         Fill = System.Windows.Media.Brushes.Transparent,
                         Stroke = System.Windows.Media.Brushes.Transparent
                    },
                     new LineSeries()
                    {
                         Values = SerieDineroEsperado,
                         Title = "Dinero Esperado",
                         DataLabels = true,
                         Fill = System.Windows.Media.Brushes.White,
                         Stroke= System.Windows.Media.Brushes.Orange
                    },
                     new LineSeries()
                    {
                         Values = SerieDineroPercibido,
                         Title = "Dinero Recaudado",
                         DataLabels = true,
                         Fill = System.Windows.Media.Brushes.White,
                         Stroke= System.Windows.Media.Brushes.Green
                    },
                };

                // The loop runs on a worker thread, but each addition is sent to the UI thread
                // because the bound collections must change there. Invoke waits for each day, so
                // the days are added in order.
                await Task.Run(() =>
                {
                    foreach (var stat in Estadisticas)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            SerieFechas.Add(stat.Fecha.ToString("dd/MM"));
                            SerieHoras.Add(stat.Info.TotalHoras);
                            SerieDineroEsperado.Add(stat.Info.TotalEsperado);
                            SerieDineroPercibido.Add(stat.Info.TotalRecaudado);
                        });



                    }
                });

            }
            // This is set after every day has been added, or when no figures arrived, so that
            // frmServicioEstadisticas goes on to the next service.
            TerminoGrafico = true;
        }

        private void Grafico_DataClick(object sender, ChartPoint chartPoint)
        {
        }
    }

    /// <summary>
    /// Totals for one day as returned by the web method; only hours and the two money figures are
    /// charted.
    /// </summary>
    public class EstadisticaInfo
    {
        public int CantEstancias { get; set; }
        public int TotalHoras { get; set; }
        public double TotalEsperado { get; set; }
        public double TotalRecaudado { get; set; }

    }

    public class Estadistica
    {
        public DateTime Fecha { get; set; }
        public EstadisticaInfo Info { get; set; }
    }

    public class AnchoToMenorAnchoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value) - 5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value) + 5;
        }
    }

}
