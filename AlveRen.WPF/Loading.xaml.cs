using MaterialDesignThemes.Wpf;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Media;

namespace AlveRen.WPF
{
    /// <summary>
    /// Interaction logic for Loading.xaml
    /// </summary>
    public partial class Loading : UserControl
    {
        /// <summary>
        /// Color de fondo del control
        /// </summary>
        public Brush ColorFondo { get; set; }

        /// <summary>
        /// Obtiene o Establece el Texto del Mensaje para el control Modo Mensaje
        /// </summary>
        public string Texto
        {
            get { return this.txtNoElement.Text; }
            set { this.txtNoElement.Text = value; }
        }

        /// <summary>
        /// Obtiene o Establece el icono del mensaje del control Modo Mensaje
        /// </summary>
        public PackIconKind Icono
        {
            get { return Icon.Kind; }
            set { Icon.Kind = value; }
        }

        /// <summary>
        /// When set before ModoCarga, the cancel button is shown and its click calls Cancel on this
        /// source; this control never disposes it.
        /// </summary>
        public CancellationTokenSource tokenSource = null;

        public Loading()
        {
            InitializeComponent();
            // Both cards start hidden, so nothing shows until ModoCarga or ModoTexto picks a mode.
            this.progress.Visibility = Visibility.Hidden;
            this.Mensaje.Visibility = Visibility.Hidden;
            this.btnCancelar.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Activa el modo Carga
        /// </summary>
        public void ModoCarga()
        {
            Mostrar();
            this.progress.Visibility = Visibility.Visible;
            this.Mensaje.Visibility = Visibility.Hidden;
            // The cancel button only appears if tokenSource was set first, and nothing here hides
            // it again.
            if (tokenSource != null) btnCancelar.Visibility = Visibility.Visible;
        }

        private void btnCancelar_Click(object sender, RoutedEventArgs e)
        {
            if (tokenSource != null)
            {
                // The status text changes before Cancel, which runs the token's registered
                // callbacks synchronously on this thread.
                SetText("Cancelando Tarea...");
                tokenSource.Cancel();
            }
            
        }


        /// <summary>
        /// Activa el modo Mensaje
        /// </summary>
        /// <param name="_texto">Texto del Mensaje</param>
        /// <param name="_icono">Icono del Mensaje</param>
        public void ModoTexto(string _texto = null, PackIconKind _icono = PackIconKind.Information)
        {
            Mostrar();
            this.progress.Visibility = Visibility.Hidden;
            this.Mensaje.Visibility = Visibility.Visible;
            // A null text keeps the previous message, but the icon is always reset, to Information
            // by default.
            if (_texto != null) this.Texto = _texto;
            this.Icono = _icono;
        }

        /// <summary>
        /// Establece el Texto de cargando
        /// </summary>
        /// <param name="text"></param>
        public void SetText(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                // Blank text lets the card shrink below its 200 width; later text does not restore
                // that minimum.
                this.progress.MinWidth = 0;
            }

            lbTextoCarga.Text = text;
        }

        /// <summary>
        /// Establece el progreso del control del control modo carga
        /// </summary>
        /// <param name="value">Valor</param>
        /// <param name="max">Máximo</param>
        public void SetProgreso(double value, double max = 100)
        {
            // Only an exact match is nudged below max, e.g. SetProgreso(100) shows 99.99999 of
            // 100; values above max are left to the bar's coercion.
            if (value == max) value = max - 0.00001;
            prgBarra.Maximum = max;
            prgBarra.Value = value;
        }

        /// <summary>
        /// Establece la barra del progreso del control en Indeterminada
        /// </summary>
        public void SetProgresoIndeterminado()
        {
            prgBarra.Maximum = 100;
            prgBarra.Value = 0;
        }

        /// <summary>
        /// Oculta el control
        /// </summary>
        public void Ocultar()
        {
            // Only hides; the overlay stays in the grid and the window stays disabled until
            // RemoveCargando.
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Muestra el control
        /// </summary>
        public void Mostrar()
        {
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Establece el modo carga del control Loading a una ventana
        /// </summary>
        /// <param name="ventana">Ventana o Control al estará el control Loading</param>
        /// <param name="text">Texto del control</param>
        /// <param name="CancelToken">CancellationTokenSource</param>
        public static void SetCargando(object ventana, string text = null, CancellationTokenSource CancelToken = null)
        {
           

            // ventana must be a ContentControl whose Content is a Grid, or the casts below throw
            // InvalidCastException.
            Loading control = new Loading();
            if(CancelToken!=null) control.tokenSource=CancelToken;
            control.ModoCarga();
            if (text != null) control.SetText(text);
            // Z index 10 and spans of 10 keep the overlay above lower siblings across grids of up
            // to 10 rows and columns.
            Panel.SetZIndex(control, 10);
            Grid.SetColumnSpan(control, 10);
            Grid.SetRowSpan(control, 10);
            Grid parentgrid = (Grid)((ContentControl)ventana).Content;
            parentgrid.Children.Add(control);
            // The Tag set next holds this overlay for RemoveCargando and replaces any earlier
            // Tag; a second call adds another overlay and only the newest is tracked.
            ((ContentControl)ventana).Tag = control; // UIElement para poder eliminarlo despues, porque no usa el child del child
            ((ContentControl)ventana).IsEnabled = false;
            
        }

        /// <summary>
        /// Obtiene el control Loading del control o ventana
        /// </summary>
        /// <param name="ventana">Ventana o control al que esta asociado el control Loading</param>
        /// <returns></returns>
        public static Loading GetLoadingControl(object ventana)
        {
            Loading control = null;

            Grid parentgrid = (Grid)((ContentControl)ventana).Content;
            // Returns the first Loading child, or null if none; failed casts on other children are
            // swallowed. With two overlays this may differ from the one in Tag.
            foreach (UIElement item in parentgrid.Children)
            {
                try
                {
                    control = (Loading)item;
                    break;
                }
                catch
                {

                }
            }

            return control;
        }

        /// <summary>
        /// Establece el Texto del Control Loading asociado a la Ventana
        /// </summary>
        /// <param name="text">Texto</param>
        /// <param name="ventana">Ventana o Control</param>
        public static void SetText(string text, object ventana)
        {
            var control = GetLoadingControl(ventana);
            if (control != null) control.SetText(text);
        }

        /// <summary>
        /// Establece el Progreso del Control Loading asociado a la Ventana o Control
        /// </summary>
        /// <param name="value">Valor</param>
        /// <param name="max">Máximo</param>
        /// <param name="ventana">Ventana o Control</param>
        /// <param name="text">Texto</param>
        public static void SetProgreso(double value, double max, object ventana, string text = null)
        {
            var control = GetLoadingControl(ventana);
            if (control != null)
            {
                control.SetProgreso(value, max);
                if (text != null) control.SetText(text);
            }
        }


        /// <summary>
        /// Establece el progreso del Control Loading asociado a la Ventana o Control en Indeterminado
        /// </summary>
        /// <param name="ventana">Ventana o Control</param>
        public static void SetProgresoIndeterminado(object ventana)
        {
            var control = GetLoadingControl(ventana);
            if (control != null) control.SetProgresoIndeterminado();
        }

        /// <summary>
        /// Remueve el control Loading del control o ventana
        /// </summary>
        /// <param name="ventana">Ventana o control al que esta asociado el control Loading</param>
        public static void RemoveCargando(object ventana)
        {
            Grid parentgrid = (Grid)((ContentControl)ventana).Content;
            // Removal goes by Tag, not by searching the grid; the cast throws if Tag holds
            // anything but a Loading or null.
            UIElement controltoremove = (Loading)((ContentControl)ventana).Tag;
            parentgrid.Children.Remove(controltoremove);
            ((ContentControl)ventana).Tag = null;
            ((ContentControl)ventana).IsEnabled = true;
        }
    }
}
