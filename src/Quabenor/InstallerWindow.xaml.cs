/*
 * A window whose button closes it; closing it also shuts down the dispatcher of its thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quabenor
{
    public partial class InstallerWindow : Window
    {
        public InstallerWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Runs after base.OnClosed, so the window's Closed handlers fire before the message
            // loop stops.
            this.Dispatcher.InvokeShutdown();
        }

        private void HandleButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
