/*
 * A WPF window that re-raises its own closing as the ToastClosed event, passing itself as sender
 * and forwarding the original EventArgs.
 */
using System;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls.Toast
{
    public partial class Toast : Window
    {
        public event EventHandler ToastClosed;

        public Toast()
        {
            InitializeComponent();
        }

        public void OnClosed(object sender, EventArgs e)
        {
            if (ToastClosed != null)
            {
                ToastClosed(this, e);
            }
        }
    }
}
