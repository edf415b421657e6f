/*
 * Shows one SchedulerCategory as a clickable card. On Loaded it copies the title and image from
 * CategoriaActual, and shows the subtitle and description only when they are not blank, otherwise
 * collapsing them. ActualizarControl restyles the card from the parent's Tipo and the category's
 * Seleccionado flag. A click only raises the Seleccionado event, leaving selection to subscribers.
 * CategoriaActual must be set before the control loads.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AlveRen.WPF.Scheduler
{
    /// <summary>
    /// Interaction logic for ctrlSchedulerCategory.xaml
    /// </summary>
    public partial class ctrlSchedulerCategory : UserControl
    {
        /// <summary>
        /// Raised with this control as sender on every click; the control never changes
        /// CategoriaActual.Seleccionado itself.
        /// </summary>
        public event EventHandler Seleccionado;

        public SchedulerCategory CategoriaActual { get; set; }
        public SchedulerControl ParentControl { get; set; }
        /// <summary>
        /// Only used for unselected categories in week mode.
        /// </summary>
        public bool MostrarSeparador { get; set; }

        public ctrlSchedulerCategory()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            lbNombre.Text = CategoriaActual.Titulo;

            if (!string.IsNullOrWhiteSpace(CategoriaActual.Subtitulo))
            {
                lbSubtitulo.Visibility = Visibility.Visible;
                lbSubtitulo.Text = CategoriaActual.Subtitulo;
            }
            else
            {
                lbSubtitulo.Visibility = Visibility.Collapsed;
            }

            if (!string.IsNullOrWhiteSpace(CategoriaActual.Descripcion))
            {
                lbDescripcion.Visibility = Visibility.Visible;
                lbDescripcion.Text = CategoriaActual.Descripcion;
            }
            else
            {
                lbDescripcion.Visibility = Visibility.Collapsed;
            }

            img.Source = CategoriaActual.Imagen;
        }

        /// <summary>
        /// Does nothing while ParentControl is null; call it again after the category's selected
        /// flag changes so the styling follows.
        /// </summary>
        public void ActualizarControl()
        {
            if (ParentControl != null)
            {
                if (ParentControl.Tipo == TipoScheduler.Semana)
                {
                    
                    border.BorderThickness = new Thickness(3);

                    // Selected: the card is shown at full opacity and the ripple is turned off.
                    // Unselected: the card is hidden at 0.3 opacity, the ripple is on, and the
                    // separator follows MostrarSeparador.
                    if (CategoriaActual.Seleccionado)
                    {
                        card.Visibility = Visibility.Visible;
                        separator.Visibility = Visibility.Hidden;
                        this.Opacity = 1;
                        RippleAssist.SetIsDisabled(boton, true);
                    }
                    else
                    {
                        card.Visibility = Visibility.Hidden;
                        if (MostrarSeparador)
                            separator.Visibility = Visibility.Visible;
                        else
                            separator.Visibility = Visibility.Hidden;
                        this.Opacity = 0.3;
                        RippleAssist.SetIsDisabled(boton, false);
                    }
                }
                else
                {
                    // Outside week mode, card visibility and opacity are left as they were; only
                    // the border, separator and ripple are reset.
                    border.BorderThickness = new Thickness(0);
                    separator.Visibility = Visibility.Hidden;
                    RippleAssist.SetIsDisabled(boton, true);
                }
            }
        }

        private void Boton_Click(object sender, RoutedEventArgs e)
        {
            Seleccionado?.Invoke(this, EventArgs.Empty);
        }
    }
}
