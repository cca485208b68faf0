/*
 * Stand-in for Xceed DataGrid for WPF's CancelRoutedEventArgs and its handler: routed event data whose
 * Cancel stops the action that raised it (a row edit ending, a deletion of the selected items).
 */
using System;
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
    public delegate void CancelRoutedEventHandler(object sender, CancelRoutedEventArgs e);

    public class CancelRoutedEventArgs : RoutedEventArgs
    {
        public CancelRoutedEventArgs()
        {
        }

        public CancelRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        public bool Cancel { get; set; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            CancelRoutedEventHandler handler = genericHandler as CancelRoutedEventHandler;
            if (handler != null)
                handler(genericTarget, this);
            else
                base.InvokeEventHandler(genericHandler, genericTarget);
        }
    }
}
