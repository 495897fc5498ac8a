// Stand-in for the host program's plug-in contract (PluginInterface), which is not part of this
// project. It declares only what SelectSystemPlugin names; a host hands in the IPluginHost.
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
namespace PluginInterface
{
    public delegate void EventAgencyLogOut();
    public delegate void EventLogOut();
    public delegate void EventReLoad();
    public delegate void EventInitData();
    public delegate void EventPlayMessage();
    public delegate void EventLockTree();

    public enum DisplayTypes
    {
        Form
    }

    public class ChgPWD
    {
    }

    public class PluginCommunicateInfo
    {
    }

    /// <summary>
    /// One plug-in's settings, as the host loaded them from the plug-in's ConfigFileName.
    /// </summary>
    public class PluginConfigInfo
    {
        public XmlDocument XmlDoc { get; set; }
    }

    /// <summary>
    /// The host's own configuration, read by section.
    /// </summary>
    public interface IConfigurationInfo
    {
        Hashtable getSection(string sectionName);
    }

    public interface IPluginHost
    {
        /// <summary>
        /// PluginConfigInfo entries keyed by the plug-in's Name.
        /// </summary>
        Hashtable HtConfigInfo { get; }
        IConfigurationInfo ConfigurationInfo { get; }
    }

    public interface IPlugin
    {
        string Description { get; }
        string Author { get; }
        IPluginHost Host { get; set; }
        int PluginNO { get; }
        string Name { get; }
        string ConfigFileName { get; }
        string Version { get; }
        string Text { get; }
        bool IsEnable { get; }
        bool IsNeedLoad { get; }
        DisplayTypes DisplayType { get; }
        string IpAddress { get; }
        int Port { get; }
        string CommunicationUrl { get; }
        void SetMessageEvent(EventHandler _messageEvent);
        void SetAgencyLogoutEvent(EventAgencyLogOut _AgencyLogoutEvent);
        void SetLogoutEvent(EventLogOut _LogoutEvent);
        void SetReLoad(EventReLoad _ReLoad);
        void SetProgressEvent(EventInitData _initDataMainForm);
        void SetUnLock(bool _UnLock);
        void SetPlayMessage(EventPlayMessage _PlayMessage);
        void CloseForm();
        void SetLockTree(EventLockTree _LockTreeEvent);
        void Initialize();
        bool AgencyLogon(ref string info);
        bool Logon(ref string info);
        bool chgPWD(ChgPWD chgpwd, string newPWD, string oldPWD, ref string info);
        Form GetForm(bool isLoad, ref string info);
        void AcceptInfo(PluginCommunicateInfo pluginCommunicateInfo, IPlugin Plugin);
        void Dispose();
    }
}
