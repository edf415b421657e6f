using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AlveRen.WPF
{
    /// <summary>
    /// Shows a UserControl in a modal window and hands back what the control closed it with.
    /// </summary>
    public static class Wind
    {
        /// <summary>The windows open through Show, the newest last.</summary>
        public static List<Window> Ventanas { get; } = new List<Window>();

        /// <summary>
        /// The owner is OwnerMainWindow when it is a window, else the window holding it. Returns what
        /// Close was given, or null when the window was closed otherwise.
        /// </summary>
        public static object Show(UserControl control, string titulo, object OwnerMainWindow, double width, double height, bool redimensionable = true, bool maximizado = false, bool barraTareas = false)
        {
            Window ventana = new Window
            {
                Title = titulo,
                Content = control,
                Width = width,
                Height = height,
                ResizeMode = redimensionable ? ResizeMode.CanResize : ResizeMode.NoResize,
                WindowState = maximizado ? WindowState.Maximized : WindowState.Normal,
                ShowInTaskbar = barraTareas,
                Owner = OwnerMainWindow as Window ?? (OwnerMainWindow is DependencyObject elemento ? Window.GetWindow(elemento) : null)
            };
            ventana.WindowStartupLocation = ventana.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;

            Ventanas.Add(ventana);
            try
            {
                ventana.ShowDialog();
            }
            finally
            {
                Ventanas.Remove(ventana);
            }
            return ventana.Tag;
        }

        /// <summary>Closes the window that Show opened for the control, with that result (null: cancelled).</summary>
        public static void Close(object resultado, UserControl control)
        {
            Window ventana = Window.GetWindow(control);
            if (ventana == null || !Ventanas.Contains(ventana))
                return;
            ventana.Tag = resultado;
            ventana.Close();
        }
    }
}
