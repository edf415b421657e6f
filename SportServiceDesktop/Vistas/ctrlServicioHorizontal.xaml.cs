/*
 * Shows a service as a horizontal card with its name, description, type, price and a picture
 * chosen by type. When the service's configuration has rate ranges, the price is replaced by a
 * link, and clicking it shows those ranges in a message built by GetTarifasTexto instead of
 * navigating.
 */
using AlveRen.WPF;
using SportServiceModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace SportServiceDesktop.Vistas
{
    /// <summary>
    /// Lógica de interacción para ctrlServicioHorizontal.xaml
    /// </summary>
    public partial class ctrlServicioHorizontal : UserControl
    {
        public Servicio ServicioActual { get; set; }
        public ctrlServicioHorizontal()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Everything is filled once on load, so ServicioActual must be set before the control
            // is displayed.
            if(ServicioActual != null)
            {
                lbNombre.Text = ServicioActual.Nombre;
                lbDescripcion.Text = ServicioActual.Descripcion;


                lbInfo.Inlines.Clear();
                lbInfo.Inlines.Add(ServicioActual.TipoServicio);
                // A non-empty rate list takes precedence over the flat IntervaloValor price.
                if(ServicioActual.ConfiguracionServicio.Tarifas.Count>0)
                {
                    Hyperlink hl1 = new Hyperlink(new Run("Tarifa variable"));
                    hl1.NavigateUri = new Uri("https://tarifas.example/");
                    hl1.RequestNavigate += Link_RequestNavigate;
                    lbInfo.Inlines.Add(" - ");
                    lbInfo.Inlines.Add(hl1);
                }
                else
                {
                    // With comma grouping, an IntervaloValor of 15000 and an Intervalo of "hora"
                    // produce " - $15,000/Hora" after capitalization.
                    lbInfo.Inlines.Add(" - " + ServicioActual.IntervaloValor.ToString("$#,##0")+"/"+AlveRen.Extensions.Operadores.Capitalize(ServicioActual.Intervalo));
                }

                // Types other than these three keep the image defined in XAML.
                switch(ServicioActual.TipoServicio)
                {
                    case "CANCHA":
                        img.Source = new BitmapImage(new Uri(@"\Resources\Servicios\cancha.jpg", UriKind.Relative));
                        break;
                    case "VOLEIBOL":
                        img.Source = new BitmapImage(new Uri(@"\Resources\Servicios\volei.jpg", UriKind.Relative));
                        break;
                    case "VOLEIPLAYA":
                        img.Source = new BitmapImage(new Uri(@"\Resources\Servicios\playa.jpg", UriKind.Relative));
                        break;
                }
            }
        }

        private void Link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Mensaje.Show("Tarifas: " + GetTarifasTexto(ServicioActual.ConfiguracionServicio), "Tarifas del servicio", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public string GetTarifasTexto(ConfiguracionServicio configuracion)
        {
            string TablaTarifas = "";
            foreach (RangoPrecio rango in configuracion.Tarifas)
            {
                // Each range starts on its own line, so the text begins with a line break. An
                // empty list returns an empty string.
                TablaTarifas += "\r\n";
                TablaTarifas += "   ● " + Hora.getHoraDate(rango.HoraDesde).ToString("hh:mm tt") + " - " + Hora.getHoraDate(rango.HoraHasta).ToString("hh:mm tt") + " = " + rango.Tarifa.ToString("C0");
            }
            return TablaTarifas;
        }
    }
}
