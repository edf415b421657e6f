/*
 * Shows a day header for Fecha: the uppercase three-letter Colombian Spanish day name with a
 * period, plus the day number. On load, any day other than today loses its background and gets
 * black text, leaving today's styling from the markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlveRen.WPF.Scheduler
{
    /// <summary>
    /// Interaction logic for ctrlSchedulerDayOfWeek.xaml
    /// </summary>
    public partial class ctrlSchedulerDayOfWeek : UserControl
    {
        public DateTime Fecha { get; set; }

        public ctrlSchedulerDayOfWeek()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DateTime.Compare(Fecha.Date, DateTime.Now.Date) != 0)
            {
                border.Background = Brushes.Transparent;
                lbNombreDia.Foreground = Brushes.Black;
                lbNumeroDia.Foreground = Brushes.Black;
            }

            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("es-CO");

            // For example, Wednesday becomes "MIÉ.".
            lbNombreDia.Text = Fecha.ToString("dddd", culture).ToUpper().Substring(0, 3) + ".";
            lbNumeroDia.Text = Fecha.Day.ToString();
        }
    }
}
