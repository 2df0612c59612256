using System.Windows;
using System.Windows.Controls;
using strings = Resto.Front.Api.VivaWalletPlugin.Resources.strings;

namespace Resto.Front.Api.VivaWalletPlugin.VivaWalletProcessor
{
    /// <summary>
    /// Shown while the terminal works. Closing it, by its button or otherwise, raises Closing, on
    /// which the processor cancels the terminal call.
    /// </summary>
    public sealed class WaitWindow : Window
    {
        public WaitWindow(string message)
        {
            Title = message;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = true;

            var close = new Button { Content = strings.Close, Margin = new Thickness(10), Padding = new Thickness(20, 5, 20, 5) };
            close.Click += (o, e) => Close();

            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = message, Margin = new Thickness(10) });
            panel.Children.Add(close);
            Content = panel;
        }
    }
}
