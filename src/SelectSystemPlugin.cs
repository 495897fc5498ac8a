/*
 * Provides a plug-in for a host program that shows a browser form aimed at a server address taken
 * from the plug-in's XML configuration. Host must be set before Initialize runs. Initialize takes
 * the plug-in's document from the host's configuration table and picks the current environment
 * from the host's Systems section. It then reads that environment's ConfigInfo values, chooses one
 * server from the AllServer list and builds CommunicationUrl from scheme, address, port and path.
 * GetForm later opens a form on that URL, Dispose closes the forms it made, Logon and AgencyLogon
 * always succeed, and most other interface members do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using ToolsLibrary.util;
using PluginInterface;
namespace SelectSystemPlugin
{
    public class SelectSystemPlugin : IPlugin
    {
        int myPluginNO = 5;
        string myName = "SelectSystem";
        string myConfigFileName = "SelectSystem.xml";
        string myDescription = "选购系统";
        string myAuthor = "李华";
        string myText = String.Empty;
        bool myIsEnable = true;
        DisplayTypes myDisplayType = DisplayTypes.Form;
        string myIpAddress = String.Empty;
        string myCommunicationUrl = String.Empty;
        /// <summary>
        /// Default scheme prefix, replaced when ConfigInfo has an Http element; it is joined
        /// directly before the address, so it must carry its own separator.
        /// </summary>
        string strHttp = "http://";

        string strEnable = String.Empty;
        string strText = String.Empty;
        string strCommunicationUrl = String.Empty;
        string strServerInfo = String.Empty;
        //为了向下兼容而增加的代码三个<-----------------------
        string strCurServer = String.Empty;
        string strAllServer = String.Empty;
        /// <summary>
        /// Server type read from the host's Systems section CurServer entry; during a random pick
        /// only servers whose Type attribute equals it are candidates.
        /// </summary>
        int ServerType = -1;
        /// <summary>
        /// Every child of AllServer in document order, so a numeric CurServer value indexes
        /// straight into it.
        /// </summary>
        public List<IPAddressInfo> ipAddressInfoList = new List<IPAddressInfo>();
        /// <summary>
        /// Subset of ipAddressInfoList whose Type matches ServerType, filled only when CurServer is
        /// -1; Initialize adds to both lists without clearing them first.
        /// </summary>
        public List<IPAddressInfo> defaultAddressInfoList = new List<IPAddressInfo>();
        //为了向下兼容而增加的代码三个----------------------->        

        private bool myIsNeedLoad = false;
        /// <summary>
        /// Form shown before login; GetForm reuses it until it is disposed.
        /// </summary>
        private Form myPreLoginForm = null;
        /// <summary>
        /// GetForm sets this to the same instance it holds in myPreLoginForm.
        /// </summary>
        private Form myLoginedForm = null;
        /// <summary>
        /// Port of the chosen server; it stays 0 when no server is chosen, and that 0 still goes
        /// into the URL.
        /// </summary>
        int myPort;

        //接口中的属性
        public string Description
        {
            get { return myDescription; }
        }
        public void SetMessageEvent(EventHandler _messageEvent)
        {
        }
        public void SetAgencyLogoutEvent(EventAgencyLogOut _AgencyLogoutEvent)
        {
        }
        public void SetLogoutEvent(EventLogOut _LogoutEvent)
        {
        }
        public void SetReLoad(EventReLoad _ReLoad)
        {
        }
        public string Author
        {
            get { return myAuthor; }
        }
        private PluginInterface.IPluginHost myHost;
        public PluginInterface.IPluginHost Host
        {
            get
            {
                return myHost;
            }
            set
            {
                myHost = value;
            }
        }
        public int PluginNO
        {
            get { return myPluginNO; }
        }
        public string Name
        {
            get { return myName; }
        }
        public string ConfigFileName
        {
            get { return myConfigFileName; }
        }
        public string Version
        {
            // Reports the version of the assembly that contains this class, not a configured
            // value.
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }
        public string Text
        {
            get { return myText; }
        }
        public bool IsEnable
        {
            get { return myIsEnable; }
        }
        public bool IsNeedLoad
        {
            get { return myIsNeedLoad; }
        }
        public DisplayTypes DisplayType
        {
            get { return myDisplayType; }
        }
        public string IpAddress
        {
            get { return myIpAddress; }
        }
        public int Port
        {
            get { return myPort; }
        }
        public string CommunicationUrl
        {
            get { return myCommunicationUrl; }
        }
        public void SetProgressEvent(EventInitData _initDataMainForm)
        {
        }
        public void SetUnLock(bool _UnLock)
        {
        }
        public void SetPlayMessage(PluginInterface.EventPlayMessage _PlayMessage)
        {
        }
        public void CloseForm()
        {
        }

        public void SetLockTree(EventLockTree _LockTreeEvent)
        {
        }
        //-------------------------------------------
        //接口中的方法
        public void Initialize()//插件初始化
        {
            XmlDocument xmldoc = null;

            // Without a host or its configuration table the document stays null and the plug-in
            // disables itself, leaving every other setting at its default.
            if (myHost != null && myHost.HtConfigInfo != null)
            {
                // The host's table is keyed by plug-in name, so the entry must be stored under
                // Name.
                PluginConfigInfo pluginConfigInfo = (PluginConfigInfo)myHost.HtConfigInfo[myName];
                xmldoc = pluginConfigInfo.XmlDoc;
            }
            if (xmldoc == null)
            {
                myIsEnable = false;
                return;
            }

            XmlElement RootXel = (XmlElement)xmldoc.SelectSingleNode("Root");

            // The Systems section decides which environment element under Root is read;
            // DefaultEnvironment is used when no key is set.
            Hashtable hashtable = myHost.ConfigurationInfo.getSection("Systems");
            string curEnvironmentkey = "DefaultEnvironment";
            if (hashtable["CurEnvironmentKey"] != null)
            {
                curEnvironmentkey = (string)hashtable["CurEnvironmentKey"];
            }
            bool existEnvironment = false;
            // Envrionment holds '|'-separated entries whose second ':'-separated part is an
            // environment key; for example "a:Test|b:Prod" lists Test and Prod.
            string[] environmentInfos = hashtable["Envrionment"].ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string environmentInfo in environmentInfos)
            {
                string str = environmentInfo.Split(new char[] { ':' })[1];
                if (curEnvironmentkey.Equals(str))
                {
                    existEnvironment = true;
                    break;
                }
            }
            // A key that matches no listed entry falls back to DefaultEnvironment.
            if (!existEnvironment)
            {
                curEnvironmentkey = "DefaultEnvironment";
            }

            {

                // Settings come from <key>/ConfigInfo under Root, and each optional element below
                // overrides its field only when present.
                XmlElement curEnvironmentInfoXel = (XmlElement)RootXel.SelectSingleNode(String.Format("{0}/ConfigInfo", curEnvironmentkey));
                if (curEnvironmentInfoXel.SelectSingleNode("Enable") != null)
                {
                    strEnable = curEnvironmentInfoXel.SelectSingleNode("Enable").InnerText.Trim();
                }
                if (curEnvironmentInfoXel.SelectSingleNode("Text") != null)
                {
                    strText = curEnvironmentInfoXel.SelectSingleNode("Text").InnerText.Trim();
                }
                if (curEnvironmentInfoXel.SelectSingleNode("Http") != null)
                {
                    strHttp = curEnvironmentInfoXel.SelectSingleNode("Http").InnerText.Trim();
                }
                if (curEnvironmentInfoXel.SelectSingleNode("CommunicationUrl") != null)
                {
                    strCommunicationUrl = curEnvironmentInfoXel.SelectSingleNode("CommunicationUrl").InnerText.Trim();
                }
                #region  为了向下兼容而增加的代码<--------------------
                if (curEnvironmentInfoXel.SelectSingleNode("CurServer") != null)
                {
                    strCurServer = curEnvironmentInfoXel.SelectSingleNode("CurServer").InnerText.Trim();
                }
                if (curEnvironmentInfoXel.SelectSingleNode("AllServer") != null)
                {
                    strAllServer = curEnvironmentInfoXel.SelectSingleNode("AllServer").InnerText.Trim();
                }
                if (curEnvironmentInfoXel.SelectSingleNode("AllServer/ServerIntfo") != null)
                {
                    // Only the first ServerIntfo element under AllServer is read.
                    strServerInfo = curEnvironmentInfoXel.SelectSingleNode("AllServer/ServerIntfo").InnerText.Trim();
                }
                #endregion
                if (curEnvironmentInfoXel.SelectSingleNode("DisplayTypes") != null)
                {
                    // DisplayTypes holds the enum's integer value, not a member name; non-numeric
                    // text makes int.Parse throw FormatException.
                    myDisplayType = (DisplayTypes)int.Parse(curEnvironmentInfoXel.SelectSingleNode("DisplayTypes").InnerText.Trim());
                }
                // Enable is applied here, but the server choice below can still mark the plug-in
                // disabled.
                myIsEnable = Tools.StrToBool(strEnable);
                myText = strText;
                
                    #region 为了向下兼容而增加的代码<--------------------
                    XmlNode xmlNodeServer = curEnvironmentInfoXel.SelectSingleNode("AllServer");
                    // ServerType comes from the host's Systems section, while CurServer below
                    // comes from this document.
                    ServerType = Tools.StrToInt((string)hashtable["CurServer"]);
                        // Every child node of AllServer is read as one server and must have
                        // ServerName, IPAddress and Port children and a Type attribute.
                        foreach (XmlNode x in xmlNodeServer.ChildNodes)
                        {
                            IPAddressInfo ipInfo = new IPAddressInfo();
                            ipInfo.ipName = x.SelectSingleNode("ServerName").InnerText;
                            ipInfo.ipAddress = x.SelectSingleNode("IPAddress").InnerText;
                            ipInfo.port = Tools.StrToInt(x.SelectSingleNode("Port").InnerText);
                            // Type is parsed with int.Parse, so a missing or non-numeric attribute
                            // throws, whereas Port goes through Tools.StrToInt.
                            ipInfo.Type = int.Parse(x.Attributes["Type"].Value);
                            ipAddressInfoList.Add(ipInfo);
                        }


                        int myCurServer = Tools.StrToInt(strCurServer);
                        // If CurServer is -1, a server is chosen at random. Any other value is
                        // used directly as an index into the list, in document order; an index
                        // outside the list takes no server and disables the plug-in.
                        if (myCurServer == -1)
                        {
                            // Only servers whose Type equals ServerType become candidates for the
                            // draw.
                            for (int i = 0; i < ipAddressInfoList.Count; i++)
                            {

                                if (ServerType == ipAddressInfoList[i].Type)
                                {
                                    defaultAddressInfoList.Add(ipAddressInfoList[i]);
                                }
                            }
                            // The random draw covers only the matching servers, keeps the drawn
                            // server's index in the whole list, and the last draw wins. When no
                            // server matches, no draw happens, the index stays at -1 and no server
                            // is taken.
                            for (int i = 0; i < defaultAddressInfoList.Count; i++)
                            {
                                Random rmd = new Random();
                                myCurServer = ipAddressInfoList.IndexOf(defaultAddressInfoList[rmd.Next(defaultAddressInfoList.Count)]);
                            }
                        }

                        if (myCurServer >= 0 && myCurServer < ipAddressInfoList.Count)
                        {
                            myIpAddress = ipAddressInfoList[myCurServer].ipAddress;
                            myPort = ipAddressInfoList[myCurServer].port;
                        }
                        else
                        {
                            // With no server to reach, the plug-in reports itself disabled, as it
                            // does without a config document.
                            myIsEnable = false;
                        }

                        myCommunicationUrl = strHttp + myIpAddress + ":" + myPort + "/" + strCommunicationUrl;
                    #endregion
                
            }
        }

        public bool AgencyLogon(ref string info)//分级分权登录
        {
            // Always reports success without checking any credentials.
            info = "登录成功！";
            return true;
        }

        public bool Logon(ref string info)//登录
        {
            info = "登录成功！";
            return true;
        }

        public bool chgPWD(ChgPWD chgpwd, string newPWD, string oldPWD, ref string info)//修改登录口令
        {
            // Always refuses and returns false with a message for the caller.
            info = "此插件不支持修改密码！";
            return false;
        }

        /// <summary>
        /// Both branches return the same cached form: with isLoad true the method calls itself once
        /// with isLoad false and keeps the result in myLoginedForm as well. A new form is built
        /// only when none exists or the old one is disposed, and new Uri throws UriFormatException
        /// on a malformed CommunicationUrl.
        /// </summary>
        public Form GetForm(bool isLoad, ref string info)
        {
            if (!isLoad)
            {
                if (myPreLoginForm == null || myPreLoginForm.IsDisposed)
                {
                    myPreLoginForm = new BrowseForm(new Uri(myCommunicationUrl));
                }
                return myPreLoginForm;
            }
            else
            {
                myLoginedForm = GetForm(false, ref info);
                return myLoginedForm;
            }
        }
        public void AcceptInfo(PluginCommunicateInfo pluginCommunicateInfo, IPlugin Plugin)//处理            
        {            
        }

        /// <summary>
        /// The two fields often hold the same form, and the IsDisposed check on the second one
        /// skips it when the first Close has already disposed it.
        /// </summary>
        public void Dispose()
        {
            if (myPreLoginForm != null && !myPreLoginForm.IsDisposed)
            {
                myPreLoginForm.Close();
            }

            if (myLoginedForm != null && !myLoginedForm.IsDisposed)
            {

                myLoginedForm.Close();
            }
        }
        //-------------------------------------------
    }

    /// <summary>
    /// One server read from an AllServer child: its ServerName, IPAddress, Port and Type attribute.
    /// </summary>
    public class IPAddressInfo
    {
        public int port;
        public string ipName = String.Empty;
        public string ipAddress = String.Empty;
        public int commPort;
        public int Type;
    }
}
