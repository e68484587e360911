// The welcome pane shown at start: a docked pane with a short help
// text; whether it shows at start is kept in the settings.
using System.Windows;
using System.Windows.Controls;
using FluentEditor2015.Properties;
using Xceed.Wpf.AvalonDock.Layout;

namespace FluentEditor2015
{
    public class WelcomeHelpPane : LayoutAnchorable
    {
        public static bool ShowStartupWindow
        {
            get { return Settings.Default.ShowStartupWindow; }
            set { Settings.Default.ShowStartupWindow = value; Settings.Default.Save(); }
        }

        public WelcomeHelpPane()
        {
            Title = "Welcome";
            var help = new Button { Content = "Open the help", Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Left };
            help.Click += (s, e) => HelpWindow.ShowHelp(HelpWindow.HelpTopic.Main);
            Content = new StackPanel
            {
                Children =
                {
                    new TextBlock { Margin = new Thickness(8), TextWrapping = TextWrapping.Wrap, Text = "Write your ontology in controlled English, one sentence a line, e.g. \"Every cat is a mammal.\"" },
                    help
                }
            };
        }
    }
}
