using System;
using System.Windows.Forms;
namespace SelectSystemPlugin
{
    /// <summary>
    /// The plug-in's page form: a WebBrowser filling the form, sent to the page it is given.
    /// </summary>
    public class BrowseForm : Form
    {
        public BrowseForm(Uri url)
        {
            WebBrowser webBrowser = new WebBrowser();
            webBrowser.Dock = DockStyle.Fill;
            Controls.Add(webBrowser);
            webBrowser.Url = url;
        }
    }
}
