/*
 * A text line holding one hyperlink to NavigateUrl; clicking it opens the address in the
 * default browser. WinUpdater shows it as its "more information" link.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PelteDex.Controls
{
    public class LinkLabel : TextBlock
    {
        Hyperlink link = new Hyperlink(new Run("More information"));

        public LinkLabel()
        {
            this.Inlines.Add(link);
            link.RequestNavigate += (s, e) => Galrador.Utils.OpenUrl(e.Uri.ToString());
        }

        public string NavigateUrl
        {
            get { return link.NavigateUri == null ? null : link.NavigateUri.ToString(); }
            set { link.NavigateUri = new Uri(value); }
        }
    }
}
