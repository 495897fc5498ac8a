/*
 * Tests SelectSystemPlugin against a small in-memory host, checking what Initialize reads from the
 * plug-in's XML and from the host's "Systems" section, and how logon, password change and the form
 * behave. Environment builds one environment element of that XML. Initialized wraps the
 * environments in a Root element, attaches a TestHost holding the document and the Systems values,
 * and calls Initialize. Most tests then read the plug-in's properties. Every test that calls
 * Initialize sets Host first, and the first test loads the built DLL by reflection, as the example
 * host does.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using PluginInterface;
using Xunit;
namespace SelectSystemPluginTests
{
    /// <summary>
    /// The tests' own small host: the plug-in's XML under its Name, and a "Systems" section.
    /// </summary>
    class TestHost : IPluginHost, IConfigurationInfo
    {
        Hashtable htConfigInfo = new Hashtable();
        /// <summary>
        /// Values of the "Systems" section, the only section getSection returns; the keys are
        /// spelled as they stand, "Envrionment" included.
        /// </summary>
        Hashtable systems = new Hashtable();

        /// <summary>
        /// xmlDoc may be null, leaving PluginConfigInfo.XmlDoc null, as the example host does when
        /// the XML file does not exist.
        /// </summary>
        public TestHost(string pluginName, XmlDocument xmlDoc, string curEnvironmentKey, string curServer)
        {
            PluginConfigInfo pluginConfigInfo = new PluginConfigInfo();
            pluginConfigInfo.XmlDoc = xmlDoc;
            htConfigInfo[pluginName] = pluginConfigInfo;
            // The tests pass "1", "2" or "3" as curServer and expect it to act as the wanted
            // server Type when the environment's own CurServer is "-1".
            systems["CurEnvironmentKey"] = curEnvironmentKey;
            systems["Envrionment"] = "正式环境:DefaultEnvironment|测试环境:TestEnvironment";
            systems["CurServer"] = curServer;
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
            // Any other section name gives null.
            return sectionName == "Systems" ? systems : null;
        }
    }

    public class SelectSystemPluginTests
    {
        /// <summary>
        /// One environment of the plug-in's XML; server i has IP 127.0.0.(i+1), Port 8000+i and
        /// the i-th Type given.
        /// </summary>
        static string Environment(string key, string text, string curServer, params int[] serverTypes)
        {
            StringBuilder servers = new StringBuilder();
            for (int i = 0; i < serverTypes.Length; i++)
            {
                servers.AppendFormat("<ServerIntfo Type=\"{0}\"><ServerName>S{1}</ServerName><IPAddress>127.0.0.{2}</IPAddress><Port>{3}</Port></ServerIntfo>",
                    serverTypes[i], i, i + 1, 8000 + i);
            }
            return String.Format("<{0}><ConfigInfo><Enable>True</Enable><Text>{1}</Text><CommunicationUrl>buy/index.html</CommunicationUrl><CurServer>{2}</CurServer><AllServer>{3}</AllServer></ConfigInfo></{0}>",
                key, text, curServer, servers);
        }

        static IPlugin Initialized(string curEnvironmentKey, string systemsCurServer, params string[] environments)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // All environments become sibling elements under one Root; LoadXml throws if a key is
            // not a valid element name.
            xmlDoc.LoadXml("<Root>" + String.Concat(environments) + "</Root>");
            IPlugin plugin = new SelectSystemPlugin.SelectSystemPlugin();
            // The entry is keyed by the same Name that the plug-in reports.
            plugin.Host = new TestHost(plugin.Name, xmlDoc, curEnvironmentKey, systemsCurServer);
            plugin.Initialize();
            return plugin;
        }

        [Fact]
        public void HostLoadsPluginByReflectionAndInitializesItFromTheShippedXml()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // Loads the DLL from the test output folder, so SelectSystemPlugin.dll and the XML
            // named by its ConfigFileName must be copied there.
            Type pluginType = Assembly.LoadFrom(Path.Combine(folder, "SelectSystemPlugin.dll")).GetType("SelectSystemPlugin.SelectSystemPlugin");
            IPlugin plugin = (IPlugin)Activator.CreateInstance(pluginType);
            Assert.Equal("SelectSystem", plugin.Name);
            Assert.Equal(5, plugin.PluginNO);
            Assert.Equal("SelectSystem.xml", plugin.ConfigFileName);
            Assert.Equal("1.0.0.0", plugin.Version);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(Path.Combine(folder, plugin.ConfigFileName));
            // Only IsEnable and the URL prefix are checked, so the shipped XML's server details
            // can change without breaking this test.
            plugin.Host = new TestHost(plugin.Name, xmlDoc, "DefaultEnvironment", "1");
            plugin.Initialize();
            Assert.True(plugin.IsEnable);
            Assert.StartsWith("http://127.0.0.1:", plugin.CommunicationUrl);
        }

        [Fact]
        public void InitializeTakesTheServerAtTheCurServerIndex()
        {
            IPlugin plugin = Initialized("DefaultEnvironment", "1", Environment("DefaultEnvironment", "选购系统", "1", 1, 1, 2));
            Assert.True(plugin.IsEnable);
            Assert.Equal("选购系统", plugin.Text);
            Assert.Equal("127.0.0.2", plugin.IpAddress);
            Assert.Equal(8001, plugin.Port);
            Assert.Equal("http://127.0.0.2:8001/buy/index.html", plugin.CommunicationUrl);

            // An index past the end of the list takes no server and disables the plug-in.
            plugin = Initialized("DefaultEnvironment", "1", Environment("DefaultEnvironment", "选购系统", "3", 1, 1, 2));
            Assert.False(plugin.IsEnable);
        }

        [Theory]
        [InlineData("TestEnvironment", "测试")]
        [InlineData("NoSuchEnvironment", "正式")]
        public void InitializeReadsTheChosenEnvironmentAndFallsBackToDefault(string curEnvironmentKey, string text)
        {
            // Both environments have one server; the second case names a key absent from the XML
            // and expects the DefaultEnvironment text.
            IPlugin plugin = Initialized(curEnvironmentKey, "1",
                Environment("DefaultEnvironment", "正式", "0", 1), Environment("TestEnvironment", "测试", "0", 1));
            Assert.Equal(text, plugin.Text);
        }

        [Fact]
        public void InitializeWithoutConfigDocumentDisablesThePlugin()
        {
            IPlugin plugin = new SelectSystemPlugin.SelectSystemPlugin();
            plugin.Host = new TestHost(plugin.Name, null, "DefaultEnvironment", "1");
            plugin.Initialize();
            Assert.False(plugin.IsEnable);
        }

        [Fact]
        public void RandomServerIsDrawnAmongServersOfTheWantedType()
        {
            // One server of Type 2 among a hundred: a draw over all of them would seldom find it.
            int[] serverTypes = new int[100];
            for (int i = 0; i < serverTypes.Length; i++)
            {
                // Only index 37 gets Type 2, so a correct draw must give Port 8000 + 37 = 8037.
                serverTypes[i] = i == 37 ? 2 : 1;
            }
            // The environment's CurServer "-1" together with Systems CurServer "2" is the case
            // expected to draw at random among servers of Type 2.
            IPlugin plugin = Initialized("DefaultEnvironment", "2", Environment("DefaultEnvironment", "选购系统", "-1", serverTypes));
            Assert.Equal(8037, plugin.Port);

            // No server of the wanted Type: no server is taken and the plug-in is disabled.
            plugin = Initialized("DefaultEnvironment", "3", Environment("DefaultEnvironment", "选购系统", "-1", 1, 2));
            Assert.False(plugin.IsEnable);
        }

        [Fact]
        public void LogonSucceedsAndPasswordChangeIsRefused()
        {
            // No Host and no Initialize call precede Logon, AgencyLogon or chgPWD here.
            IPlugin plugin = new SelectSystemPlugin.SelectSystemPlugin();
            string info = String.Empty;
            Assert.True(plugin.Logon(ref info));
            Assert.Equal("登录成功！", info);
            info = String.Empty;
            Assert.True(plugin.AgencyLogon(ref info));
            Assert.Equal("登录成功！", info);
            // info still holds the logon message at this point, and chgPWD is expected to
            // overwrite it.
            Assert.False(plugin.chgPWD(new ChgPWD(), "new", "old", ref info));
            Assert.Equal("此插件不支持修改密码！", info);
        }

        [Fact]
        public void GetFormSharesOneBrowseFormUntilDisposed()
        {
            IPlugin plugin = Initialized("DefaultEnvironment", "1", Environment("DefaultEnvironment", "选购系统", "0", 1));
            string info = String.Empty;
            // isLoad is false here and true on the next call, yet both calls are expected to
            // return the same instance.
            Form form = plugin.GetForm(false, ref info);
            Assert.IsType<SelectSystemPlugin.BrowseForm>(form);
            Assert.Same(form, plugin.GetForm(true, ref info));

            // After Dispose the shared form is disposed, and the next GetForm is expected to build
            // a new one.
            plugin.Dispose();
            Assert.True(form.IsDisposed);
            Assert.NotSame(form, plugin.GetForm(false, ref info));
        }
    }
}
