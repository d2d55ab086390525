/*
 * Loads the 1C settings from 1CSettings.xml in the service folder, then accepts PSP connections on
 * TCP port 6011 and serves each one on its own thread. The constructor parses the file into
 * SettingsServer and creates a ConnectorTo1c only when parsing succeeds. It then starts RunServer
 * on a listener thread, which hands each accepted client, with the settings and connector, to a
 * new Client that serves one request. Each Client gets a copy of the settings struct, but its
 * lists and the connector object are shared by all client threads. ServerFromPSPClose stops the
 * connector, then the listener, then waits for the listener thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.IO;
using System.Reflection;
using System.Xml;

namespace ZenreNex
{
    /// <summary>
    /// Settings from one Field element: the listed attributes by name, and query holding the
    /// element's inner XML when it has any.
    /// </summary>
    public struct AdditionalField
    {
        public string name;
        public string value;
        public string dataName;
        public string dataTabel;
        public string dataFind;
        public string dataMetchName;
        public string query;
        public string match;
    }

    /// <summary>
    /// Settings for one DocumentSettings element, keyed by docName and pspName. tabelName,
    /// queryFindGoods, fieldName, fieldCountName and value are set only from a FieldsTabel child
    /// that has all five attributes. With several such children the last one wins, and their Field
    /// lists accumulate in additionalFieldsTabel.
    /// </summary>
    public struct Doc1CPSP
    {
        public string nameDoc;
        public string namePSP;
        /// <summary>
        /// spend and createOnOpen stay false unless their attribute is present.
        /// </summary>
        public bool spend;
        public bool createOnOpen;
        public string tabelName;        // для обработки 
        public string queryFindGoods;   // для обработки таб части
        public string fieldName;
        public string fieldCountName;
        public string value;
        public List<AdditionalField> additionalFieldsDoc;
        public List<AdditionalField> additionalFieldsTabel;

    }

    /// <summary>
    /// Connector settings from the single Tabel element, plus one entry for each DocumentSettings
    /// element that has both names.
    /// </summary>
    public struct Settings1C
    {
        public string connectionString;
        public string connectorName;
        public List<Doc1CPSP> doc1CPSPList;
    }

    public struct SettingsServer
    {
        public string appPath;
        public int port;
        //Settings1C
        public Settings1C settings1C;
    }

    public class ServerFromPSP
    {
        Thread listenerThread; //поток для прослушивания входящих подключений
        /// <summary>
        /// Created on the listener thread in RunServer, not in the constructor.
        /// </summary>
        TcpListener listener;
        /// <summary>
        /// Cleared before the listener is stopped, so the accept loop and its catch can tell a
        /// shutdown from a real failure.
        /// </summary>
        bool run;
        SettingsServer settingsServer;
        /// <summary>
        /// Null when the settings file is missing or invalid; clients then answer {sendBarcodeTo1C}
        /// with an error.
        /// </summary>
        public ConnectorTo1c connector1c;

        /// <summary>
        /// Order matters: run is cleared before listener.Stop, so the exception that breaks
        /// AcceptTcpClient is neither logged as a failure nor turned into a process exit. The
        /// listener thread then has 2 seconds to end before Abort. Client threads that are already
        /// running are not waited for.
        /// </summary>
        public void ServerFromPSPClose()
        {
            if (this.connector1c != null)
            {
                this.connector1c.stop();
            }

            run = false;
            listener.Stop();
            listenerThread.Interrupt();

            if (!listenerThread.Join(2000))
            {
                listenerThread.Abort();
            }
        }

        /// <summary>
        /// Builds one AdditionalField from a Field node. Unknown attributes are ignored, and query
        /// stays null when the element is empty. item is a struct copy, but its lists are shared
        /// references, so the Add reaches the caller's item. thisDoc selects the document list or
        /// the table list.
        /// </summary>
        private void ParseParameterFileAddAdditionalField(XmlNode node, Doc1CPSP item, bool thisDoc)
        {
            AdditionalField additionalField = new AdditionalField();

            for (int i2 = 0; i2 < node.Attributes.Count; i2++)
            {
                switch (node.Attributes[i2].Name)
                {
                    case "name":
                        additionalField.name = node.Attributes[i2].Value;
                        break;
                    case "value":
                        additionalField.value = node.Attributes[i2].Value;
                        break;
                    case "dataName":
                        additionalField.dataName = node.Attributes[i2].Value;
                        break;
                    case "dataTabel":
                        additionalField.dataTabel = node.Attributes[i2].Value;
                        break;
                    case "dataFind":
                        additionalField.dataFind = node.Attributes[i2].Value;
                        break;
                    case "dataMetchName":
                        additionalField.dataMetchName = node.Attributes[i2].Value;
                        break;
                    case "match":
                        additionalField.match = node.Attributes[i2].Value;
                        break;
                }
            }
            if (node.InnerXml.Length > 0)
            {
                additionalField.query = node.InnerXml;
            }
            if (thisDoc)
            {
                item.additionalFieldsDoc.Add(additionalField);
            }
            else
            {
                item.additionalFieldsTabel.Add(additionalField);
            }
        }

        /// <summary>
        /// Returns false without logging when the file is absent, and logs the reason for every
        /// other false return. The connector name and connection string are stored before the
        /// document settings are checked, and items are added to doc1CPSPList as they are parsed.
        /// </summary>
        private bool ParseParameterFile(string appPath)
        {
            string fileParameterFile = "1CSettings.xml";

            if (!System.IO.File.Exists(appPath + "\\" + fileParameterFile))
            {
                return false;
            }

            XmlReaderSettings settings = new XmlReaderSettings();
            // Comments are dropped while loading, so they appear neither as child nodes nor in a
            // Field's inner XML query.
            settings.IgnoreComments = true;
            System.Xml.XmlDocument doc = new XmlDocument();
            try
            {
                using (XmlReader reader = XmlReader.Create(appPath + "\\" + fileParameterFile, settings))
                {
                    doc.Load(reader);
                }
            }
            catch (Exception e)
            {
                Logger.AddLog("Ошибка! в разборе файла " + fileParameterFile + ", текст:" + e.ToString(), 1);
                return false;
            }

            // GetElementsByTagName searches the whole document at any depth; exactly one Tabel
            // element is required.
            XmlNodeList element1C = doc.GetElementsByTagName("Tabel");
            if (element1C.Count != 1)
            {
                Logger.AddLog("Ошибка! в разборе файла " + fileParameterFile + ", нет элементов у Tabel", 1);
                return false;
            }

            XmlNode connectorName = element1C[0].Attributes.GetNamedItem("connectorName");
            XmlNode connectionString = element1C[0].Attributes.GetNamedItem("connectionString");

            if (connectionString == null || connectorName == null)
            {
                Logger.AddLog("Ошибка! В файле настроек " + fileParameterFile + " нет настроек строки подключения или имени ком коннектора.", 1);
                return false;
            }

            this.settingsServer.settings1C.connectorName = connectorName.Value;
            this.settingsServer.settings1C.connectionString = connectionString.Value;

            // Every DocumentSettings element anywhere in the file is used, not only those under
            // Tabel.
            XmlNodeList nodeSettings = doc.GetElementsByTagName("DocumentSettings");

            if (nodeSettings.Count == 0)
            {
                Logger.AddLog("Ошибка! В файле настроек " + fileParameterFile + " нет настроек для документов 1С и устройств.", 1);
                return false;
            }
            else
            {
                for (int i = 0; i < nodeSettings.Count; i++)
                {

                    XmlNode docName = nodeSettings[i].Attributes.GetNamedItem("docName");
                    XmlNode pspName = nodeSettings[i].Attributes.GetNamedItem("pspName");
                    XmlNode spend = nodeSettings[i].Attributes.GetNamedItem("spend");
                    XmlNode createOnOpen = nodeSettings[i].Attributes.GetNamedItem("createOnOpen");

                    // Entries lacking pspName or docName are skipped without a log entry.
                    if (pspName != null && docName != null)
                    {
                        Doc1CPSP item = new Doc1CPSP();
                        item.nameDoc = docName.Value;
                        item.namePSP = pspName.Value;

                        if (spend != null)
                        {
                            // Convert.ToBoolean accepts "True" or "False" in any letter case and
                            // throws FormatException for other text, which is not caught in this
                            // method.
                            item.spend = Convert.ToBoolean(spend.Value);
                        }
                        if (createOnOpen != null)
                        {
                            item.createOnOpen = Convert.ToBoolean(createOnOpen.Value);
                        }

                        item.additionalFieldsDoc = new List<AdditionalField>();
                        item.additionalFieldsTabel = new List<AdditionalField>();

                        XmlNodeList nodes = nodeSettings[i].ChildNodes;
                        for (int i2 = 0; i2 < nodes.Count; i2++)
                        {
                            // Field children feed the document-level list, while FieldsTabel
                            // children supply the table settings and their own Field children.
                            if (nodes[i2].Name == "Field")
                            {
                                ParseParameterFileAddAdditionalField(nodes[i2], item, true);
                            }
                            else if (nodes[i2].Name == "FieldsTabel")
                            {
                                XmlNode queryFindGoods = nodes[i2].Attributes.GetNamedItem("queryFindGoods");
                                XmlNode tableName = nodes[i2].Attributes.GetNamedItem("tableName");
                                XmlNode fieldName = nodes[i2].Attributes.GetNamedItem("fieldName");
                                XmlNode fieldCountName = nodes[i2].Attributes.GetNamedItem("fieldCountName");
                                XmlNode value = nodes[i2].Attributes.GetNamedItem("value");

                                // A FieldsTabel missing any of the five attributes is skipped
                                // along with its Field children.
                                if (queryFindGoods != null && tableName != null &&
                                    fieldName != null && fieldCountName != null && value != null)
                                {
                                    item.queryFindGoods = queryFindGoods.Value;
                                    item.tabelName = tableName.Value;
                                    item.fieldName = fieldName.Value;
                                    item.fieldCountName = fieldCountName.Value;
                                    item.value = value.Value;

                                    XmlNodeList tableFieldNodes = nodes[i2].ChildNodes;
                                    for (int i3 = 0; i3 < tableFieldNodes.Count; i3++)
                                    {
                                        if (tableFieldNodes[i3].Name != "Field")
                                        {
                                            continue;
                                        }
                                        ParseParameterFileAddAdditionalField(tableFieldNodes[i3], item, false);
                                    }
                                }
                            }
                        }
                        this.settingsServer.settings1C.doc1CPSPList.Add(item);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The list must exist before ParseParameterFile adds to it, the connector is built only
        /// after parsing, and the listener thread starts last.
        /// </summary>
        public ServerFromPSP()
        {
            this.settingsServer = new SettingsServer();
            //Запомним путь к работе
            settingsServer.appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            //Номер порта
            settingsServer.port = 6011;
            //Settings1C
            settingsServer.settings1C = new Settings1C();
            settingsServer.settings1C.doc1CPSPList = new List<Doc1CPSP>();

            if (ParseParameterFile(settingsServer.appPath))
            {
                connector1c = new ConnectorTo1c(settingsServer);
            }
            //Запустим поток для приема подключений 
            run = true;
            listenerThread = new Thread(new ThreadStart(this.RunServer));
            listenerThread.Start();
        }

        /// <summary>
        /// The Client constructor serves the whole request synchronously on this thread; the object
        /// is not kept.
        /// </summary>
        void ClientThread(Object client)
        {
            new Client((TcpClient)client, this.settingsServer, this.connector1c);
        }

        /// <summary>
        /// Runs on listenerThread. A failure to bind the port is logged with needStopService set,
        /// which exits the process with code 10.
        /// </summary>
        void RunServer() //создание потока для прослушивания подключений
        {
            

            try
            {
                // Устанавливаем для сокета локальную конечную точку
                listener = new TcpListener(IPAddress.Any, settingsServer.port);
                // Start listening for client requests.
                listener.Start();
                Logger.AddLog("Сервер для PSP запущен, порт " + settingsServer.port.ToString() + ", ожидаем подключения.",0);

            }
            catch (Exception e)
            {
                Logger.AddLog("Ошибка при запуске сервера PSP, возможно порт " + settingsServer.port.ToString() + " занят, текст:\r\n" + e.ToString(), 1, true);
                return;
            }

            try
            {
                while (run)                                       //цикл приема подключений
                {                                                  //проверяем наличие подключений:
                    // AcceptTcpClient blocks until a connection arrives; one new thread is started
                    // per connection, with no cap on their number.
                    TcpClient client = listener.AcceptTcpClient();
                    Thread clientThread = new Thread(new ParameterizedThreadStart(ClientThread));
                    clientThread.Start(client);

                }
            }
            catch (Exception e)
            {
                // When run is false, the exception comes from the shutdown in ServerFromPSPClose
                // and is ignored; otherwise it is logged and the process exits.
                if (run)
                {
                    Logger.AddLog("Ошибка при обработке подключений PSP, текст:\r\n" + e.ToString(), 1, true);
                }
            }

        }
    }
}
