// The one short example that does the host program's part: it loads SelectSystemPlugin.dll from
// its own folder, hands the plug-in its settings and shows the plug-in's form.
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using PluginInterface;
namespace SelectSystemHost
{
    /// <summary>
    /// The host's side of the contract: the plug-in's XML from the program's folder, and the
    /// sections of the program's App.config.
    /// </summary>
    class PluginHost : IPluginHost, IConfigurationInfo
    {
        Hashtable htConfigInfo = new Hashtable();

        public PluginHost(IPlugin plugin, string folder)
        {
            PluginConfigInfo pluginConfigInfo = new PluginConfigInfo();
            string path = Path.Combine(folder, plugin.ConfigFileName);
            if (File.Exists(path))
            {
                pluginConfigInfo.XmlDoc = new XmlDocument();
                pluginConfigInfo.XmlDoc.Load(path);
            }
            htConfigInfo[plugin.Name] = pluginConfigInfo;
        }

        public Hashtable HtConfigInfo
        {
            get { return htConfigInfo; }
        }

        public IConfigurationInfo ConfigurationInfo
        {
            get { return this; }
        }

        public Hashtable getSection(string sectionName)
        {
            return (Hashtable)ConfigurationManager.GetSection(sectionName);
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, "SelectSystemPlugin.dll"));
            Type pluginType = assembly.GetTypes().First(t => typeof(IPlugin).IsAssignableFrom(t));
            IPlugin plugin = (IPlugin)Activator.CreateInstance(pluginType);
            plugin.Host = new PluginHost(plugin, folder);
            plugin.Initialize();
            Console.WriteLine("{0} {1} IsEnable={2} Text={3} CommunicationUrl={4}",
                plugin.Name, plugin.Version, plugin.IsEnable, plugin.Text, plugin.CommunicationUrl);
            if (plugin.IsEnable)
            {
                string info = String.Empty;
                plugin.Logon(ref info);
                Application.Run(plugin.GetForm(true, ref info));
            }
            plugin.Dispose();
        }
    }
}
