// Stand-in for the MaterialDesignThemes package (not served here): plain WPF controls with the
// members SportService calls. The icon art is missing: a PackIcon is a blank placeholder, an outlined
// box in its Foreground, 16x16 unless sized (the theme dictionary's style).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind
    {
        AccountPlus, Alert, AlertOctagon, Check, Close, Information, InformationBox, Magnify,
        PauseCircle, Pencil, PlayCircled, QuestionMarkCircleOutline
    }

    /// <summary>A content control drawn as a raised panel.</summary>
    public class Card : ContentControl
    {
    }

    /// <summary>An icon of the given kind; without the icon art it takes its place blank.</summary>
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register("Kind", typeof(PackIconKind), typeof(PackIcon));

        public PackIconKind Kind
        {
            get { return (PackIconKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }
    }

    /// <summary>A clickable label with a delete button when IsDeletable.</summary>
    public class Chip : Button
    {
        public static readonly RoutedEvent DeleteClickEvent =
            EventManager.RegisterRoutedEvent("DeleteClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Chip));

        public bool IsDeletable { get; set; }

        public event RoutedEventHandler DeleteClick
        {
            add { AddHandler(DeleteClickEvent, value); }
            remove { RemoveHandler(DeleteClickEvent, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (!IsDeletable || newContent is DockPanel)
                return;
            Button borrar = new Button { Content = "✕", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0) };
            borrar.Click += (s, e) => { e.Handled = true; RaiseEvent(new RoutedEventArgs(DeleteClickEvent, this)); };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(borrar, Dock.Right);
            panel.Children.Add(borrar);
            panel.Children.Add(new ContentPresenter { Content = newContent });
            Content = panel;
        }
    }

    public static class RippleAssist
    {
        public static readonly DependencyProperty IsDisabledProperty =
            DependencyProperty.RegisterAttached("IsDisabled", typeof(bool), typeof(RippleAssist));

        public static void SetIsDisabled(DependencyObject elemento, bool valor) { elemento.SetValue(IsDisabledProperty, valor); }

        public static bool GetIsDisabled(DependencyObject elemento) { return (bool)elemento.GetValue(IsDisabledProperty); }
    }

    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty =
            DependencyProperty.RegisterAttached("Hint", typeof(object), typeof(HintAssist));

        public static void SetHint(DependencyObject elemento, object valor) { elemento.SetValue(HintProperty, valor); }

        public static object GetHint(DependencyObject elemento) { return elemento.GetValue(HintProperty); }
    }
}
