// The editor's help window: shows the help page of a topic.
using System;
using System.Windows;
using System.Windows.Controls;

namespace FluentEditor2015
{
    public class HelpWindow : Window
    {
        public enum HelpTopic
        {
            Main, RGraph, ExportingToLordario, ImportingOWL, LordarioMode, Materialization,
            RLmode, SWRLDebugger, ActiveRules, WordkindNotFound
        }

        static HelpWindow current;
        readonly TextBlock text = new TextBlock { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap };

        public HelpWindow()
        {
            Title = "Help";
            Width = 600;
            Height = 400;
            Content = new ScrollViewer { Content = text };
            Closed += (s, e) => current = null;
        }

        public HelpTopic Topic { get; private set; }

        /// <summary>Opens the help (one window, brought to the front) at the topic.</summary>
        public static void ShowHelp(HelpTopic topic)
        {
            if (current == null) current = new HelpWindow();
            current.Topic = topic;
            current.text.Text = "Help: " + topic;
            current.Show();
            current.Activate();
        }

        /// <summary>The topic that explains a rule violation of the editor (named as the topic); WordkindNotFound when there is none.</summary>
        public static HelpTopic GetSuggestion(string violationType)
        {
            HelpTopic topic;
            return Enum.TryParse(violationType, true, out topic) ? topic : HelpTopic.WordkindNotFound;
        }
    }
}
