// Stand-in for the WPF toolkit's About easter egg (not available here): the credits text crawling up its box.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Lantedor.Windows.Controls.About
{
    public class StarWars : Border
    {
        private readonly TextBlock m_text = new TextBlock { TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap, Foreground = Brushes.Gold };

        public StarWars()
        {
            Background = Brushes.Black;
            ClipToBounds = true;
            m_text.Text = string.Join(Environment.NewLine + Environment.NewLine, AppDomain.CurrentDomain.FriendlyName, Environment.UserName, DateTime.Now.Year.ToString());
            var transform = new TranslateTransform();
            m_text.RenderTransform = transform;
            Child = m_text;
            Loaded += (sender, e) => transform.BeginAnimation(TranslateTransform.YProperty,
                new DoubleAnimation(ActualHeight, -ActualHeight, TimeSpan.FromSeconds(20)) { RepeatBehavior = RepeatBehavior.Forever });
        }
    }
}
