/*
 * Holds the display data for one scheduler category: a title, subtitle, description and image,
 * plus a selection flag and a free Tag object. Each of the four display setters stores its value
 * and then raises PropertyChanged with that property's name, so WPF bindings and collection
 * watchers can see the change. Seleccionado and Tag are plain auto-properties and raise no
 * notification.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace AlveRen.WPF.Scheduler
{
    public class SchedulerCategory : INotifyPropertyChanged
    {
        private string _Titulo;
        private string _Descripcion;
        private string _Subtitulo;
        private ImageSource _Imagen;

        public string Titulo
        {
            get => _Titulo;
            set
            {
                _Titulo = value;
                RaisePropertyChangedEvent("Titulo");
            }
        }
        public string Subtitulo
        {
            get => _Subtitulo;
            set
            {
                _Subtitulo = value;
                RaisePropertyChangedEvent("Subtitulo");
            }
        }

        public string Descripcion
        {
            get => _Descripcion;
            set
            {
                _Descripcion = value;
                RaisePropertyChangedEvent("Descripcion");
            }
        }

        public ImageSource Imagen
        {
            get => _Imagen;
            set
            {
                _Imagen = value;
                RaisePropertyChangedEvent("Imagen");
            }
        }

        /// <summary>
        /// Set by SchedulerControl when a category header is selected or deselected, and read there
        /// to tell whether any category is already chosen; changing it raises no PropertyChanged.
        /// </summary>
        public bool Seleccionado { get; set; } = false;

        public object Tag { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; otherwise it sends the given name, which must
        /// match the property's name for bindings to refresh.
        /// </summary>
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, args);
            }
        }
    }
}
