/*
 * A toolbar or dialog button declared with only a command. When no content is given it shows its
 * tooltip text, or else the text of its RoutedUICommand (Save, Find, Refresh, ...).
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Galrador.UI
{
    public class ImageButton : Button
    {
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (Content == null)
            {
                RoutedUICommand command = Command as RoutedUICommand;
                Content = ToolTip as string ?? (command != null ? command.Text : null);
            }
        }
    }
}
