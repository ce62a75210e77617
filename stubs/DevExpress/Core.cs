/*
 * Plain WPF stand-in for the DevExpress WPF controls (not served here), written from the program's
 * callers: a Theme is a named look that ThemeManager attaches to a window or control (the stand-in
 * keeps WPF's own look); ThemedWindow is a WPF Window; ThemedMessageBox shows WPF's message box.
 */
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]

namespace DevExpress.Xpf.Core
{
    public class Theme
    {
        public Theme(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.RegisterAttached("Theme", typeof(Theme), typeof(ThemeManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetTheme(DependencyObject element, Theme theme) => element.SetValue(ThemeProperty, theme);
    }

    public class ThemedWindow : Window
    {
    }

    public static class ThemedMessageBox
    {
        public static MessageBoxResult Show(string title, string text, MessageBoxButton button, MessageBoxImage image) =>
            MessageBox.Show(text, title, button, image);
    }
}
