/*
 * Drives the device display: each Show method fills the display lines and color and records which
 * screen is up as an integer in LastType, which UpdateScreen and ClearError read back. Input
 * prompts call InsertOrRaise, so while a remote command runs, its queued arguments take the place
 * of scans, going either into MainClass.scannedString or, for ShowGetField, into valueInsert.
 * Errors go through ShowError, which latches _error until ClearError runs. UpdateScreen picks the
 * screen from Global.state and then shows or clears the pending error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using ValroDor;

namespace BravaTro
{
    public class DisplayTypes
    {
        /// <summary>
        /// Code of the screen last drawn; it is read and written only under _lock, through
        /// GetLastType and SetLastType.
        /// </summary>
        private static int LastType;
        /// <summary>
        /// Set by ShowError and reset by ClearError, so each error is drawn and signalled once
        /// until it is cleared.
        /// </summary>
        public static bool _error = false;

        /// <summary>
        /// ShowGetField waits until this is non-empty; InsertOrRaise fills it from a remote
        /// argument while needValueInsert is true.
        /// </summary>
        public static string valueInsert = "";
        public static bool needValueInsert = false;
        private static readonly object _lock = new object();
        /// <summary>
        /// Set when an error shows during a remote command, while UserInputRequiredEvent is set
        /// when a prompt finds no argument left; both auto-reset, so each Set releases one waiter.
        /// </summary>
        public static AutoResetEvent ErrorEvent = new AutoResetEvent(false);
        public static AutoResetEvent UserInputRequiredEvent = new AutoResetEvent(false);

        public DisplayTypes()
        {
        }

        /// <summary>
        /// Does nothing unless a remote command is running. Otherwise it dequeues one argument per
        /// prompt and routes it by needValueInsert; when the queue is empty it signals that real
        /// input is needed and leaves the prompt waiting.
        /// </summary>
        public static void InsertOrRaise()
        {
            if (!Global.ExecutingRemoteCommand)
                return;

            if (Global.RemoteCmd.Arguments.Any())
            {
                string value = Global.RemoteCmd.Arguments.Dequeue();

                if (needValueInsert)
                {
                    valueInsert = value;
                }
                else
                {
                    MainClass.scannedString = value;
                }
            }
            else
            {
                UserInputRequiredEvent.Set();
            }
        }

        public static void UpdateScreen()
        {
            // Returns without drawing while MainClass.egaisConveyor is set.
            if (MainClass.egaisConveyor != null)
                return;

            if (!Global.state.Document)
            {
                ShowStartScreen();
            }
            else if (GetLastType() != 54)
            {
                if (Global.state.DocDetail || Global.state.Packet)
                    ShowWorkScreen();
                else
                    ShowScanItemID();
            }

            // An error pending in Global.ErrorMessage is drawn after the screen so it appears on
            // top; otherwise a latched error is cleared.
            if (!string.IsNullOrEmpty(Global.ErrorMessage))
                ShowError(Global.ErrorMessage, true);
            else if (_error)
                ClearError();
        }

        public static void ShowError(string error, bool useBeep)
        {
            Global.logger.AddError(error);

            // Until ClearError runs, only the first error is signalled and drawn, and later ones
            // are only logged. Emptying Global.ErrorMessage keeps UpdateScreen from showing the
            // same error again.
            if (!_error)
            {
                if (Global.ExecutingRemoteCommand)
                {
                    ErrorEvent.Set();
                }

                _error = true;
                Console.WriteLine(error);
                Display.UpdateDataFromError(error, useBeep);
                Global.ErrorMessage = "";
            }
        }

        public static void ClearError()
        {
            Global.ErrorMessage = "";

            if (_error)
            {
                _error = false;

                // Redraws the lower lines in blue only for screen codes above 3.
                if (GetLastType() > 3)
                    Display.UpdateData(null, null, "", "", "BLUE");
            }
        }

        public static int GetLastType()
        {
            lock (_lock)
            {
                return LastType;
            }
        }

        public static void SetLastType(int type)
        {
            lock (_lock)
            {
                LastType = type;
            }
        }

        public static void ShowNetConfig()
        {
            NetConfig.Show();
            SetLastType((int)DisplayType.NetworkConfig);
        }

        /// <summary>
        /// Collects the IPv4 addresses of interfaces that have a MAC and returns the first one,
        /// followed by the last two octets of the second in brackets. For example, a first address
        /// "a.b.c.d" and a second "w.x.y.z" give "a.b.c.d(y.z)"; with no address found, the result
        /// is an empty string.
        /// </summary>
        public static string GetIpFromShow()
        {
            List<string> list = new List<string>();

            foreach (System.Net.NetworkInformation.NetworkInterface netInf in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (netInf.GetPhysicalAddress().ToString() != "") //только для адаптера с заполненым мак адресом (не для петель)
                {
                    foreach (System.Net.NetworkInformation.UnicastIPAddressInformation IP in netInf.GetIPProperties().UnicastAddresses)
                    {
                        if (IP.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            list.Add(IP.Address.ToString());
                    }
                }
            }

            string ip = "";

            if (list.Count > 0)
            {
                ip = list[0];
                if (list.Count > 1)
                {
                    string[] ipPart = list[1].Split('.');
                    if (ipPart.Length > 3)
                        ip += "(" + ipPart[2] + "." + ipPart[3] + ")";
                }
            }

            return ip;
        }

        public static void ShowStartScreen()
        {
            string mainString = "Откройте документ!";
            Document[] docArray = DatabaseAccess.Database.SelectDocuments();
            string docCount = "Всего документов:" + docArray.Length;
            string connected = "";
            string bottomText = "";

            // While an error is pending, the IP and clock lines are left empty.
            if (string.IsNullOrEmpty(Global.ErrorMessage))
            {
                connected = "IP:" + GetIpFromShow();
                // The version is shown without its "BravaTro " prefix.
                bottomText = DateTime.Now.ToString("dd.MM.yyyy HH:mm") + " " + Global.Version.Replace("BravaTro ", "");
            }

            Display.UpdateData(mainString, docCount, connected, bottomText, "BLUE");
            SetLastType((int)DisplayType.StartScreen);
        }

        /// <summary>
        /// Loops until an ID passes the database check or the user cancels, in which case it
        /// returns null. findDB forces the check even when FindUseridInBd is off, and a failed
        /// check shows an error and asks again.
        /// </summary>
        public static string ShowScanUserID(bool findDB = false)
        {
            string mainString = "пользователя!";
            if (Global.setting.FindUseridInBd)
                mainString = "пользователя из БД!";
            string userID = "";
            while (true)
            {
                userID = ShowGetField("Введите ИД", mainString);
                if (userID == "Cancel" || userID == "*5")
                {
                    return null;
                }
                if ((Global.setting.FindUseridInBd || findDB) && !DatabaseAccess.Database.UserIDChecker(userID))
                    DisplayTypes.ShowError("Неправильный ID пользователя", true);
                else
                    break;
            }

            return userID;
        }

        /// <summary>
        /// Builds "count/weight/" from the current item's records, excluding packets, rejects and
        /// bad details, then adds "members/packets/" in packet mode, then the plan. For example,
        /// three records weighing 1.5 in all with Plan 10 and Fact 4 give "3/1.5/10" plus a
        /// remaining count of 6; a Plan of 0 ends the line with "--".
        /// </summary>
        private static void ShowWorkScreen()
        {
            SetLastType((int)DisplayType.WorkScreen);

            string left_header = "";
            string backColor = "BLUE";

            // When both items are set, the packet item's name is used.
            if (Global.singleItem != null)
                left_header = Global.singleItem.PrinterName;
            if (Global.packetItem != null)
                left_header = Global.packetItem.PrinterName;
            double w_count = 0;
            StringBuilder sb = new StringBuilder();
            if (Global.docHistoryRecords != null)
            {
                var currentItem = Global.state.Packet ? Global.packetItem : Global.singleItem;

                List<DocHistory> docList = Global.docHistoryRecords.FindAll(x => x.IdItem == currentItem.ExtId && x.ExtId != x.PacketId && !x.Reject && !x.BadDocDetail);
                sb.AppendFormat("{0}/", docList.Count);

                foreach (DocHistory h2 in docList)
                {
                    // Uses net or gross weight according to the ShowNetWeightOnWorkScreen setting.
                    w_count += Global.setting.ShowNetWeightOnWorkScreen ? h2.WeightNetto : h2.WeightBrutto;
                }

                sb.AppendFormat("{0}/", w_count);

                if (Global.state.Packet)
                {
                    backColor = "WHITE";
                    // pcount is the number of records inside the open packet; icount is the number
                    // of packet records for the packet item.
                    int pcount = Global.docHistoryRecords.FindAll(x => x.PacketId == Global.packetDocHistoryRecord.ExtId && x.ExtId != x.PacketId && !x.Reject && !x.BadDocDetail).Count;
                    int icount = Global.docHistoryRecords.FindAll(x => x.PacketId == x.ExtId && x.IdItem == Global.packetItem.ExtId && !x.Reject && !x.BadDocDetail).Count;
                    sb.AppendFormat("{0}/{1}/", pcount, icount);
                }

                DocDetail currentDocDetail = Global.state.Packet ? Global.packetDocDetail : Global.singleDocDetail;
                if (currentDocDetail.Plan != 0)
                {
                    int downCount = currentDocDetail.Plan - currentDocDetail.Fact;
                    // Once Fact has reached Plan, only the plan is shown.
                    if (downCount < 1)
                        sb.Append(currentDocDetail.Plan);
                    else
                        sb.AppendFormat("{0} Еще:{1}", currentDocDetail.Plan, downCount);
                }
                else
                {
                    sb.Append("--");
                }
            }
            else
            {
                sb.Append("0/");
            }

            // Any [NewLine] markers in the name become spaces in the header.
            if (left_header.Contains("[NewLine]"))
                left_header = left_header.Replace("[NewLine]", " ");

            Display.UpdateData(left_header, sb.ToString(), null, null, backColor);
        }

        // 41
        private static void ShowScanItemID()
        {
            string mainString = "Выберите товар!";
            string fieldName = "";
            if (Global.state.Parse)
            {
                mainString = "Выберите взвешенный";
                fieldName = "товар!";
            }

            Display.UpdateData(mainString, fieldName, "", "", "BLUE");
            SetLastType((int)DisplayType.WorkScreen);
        }

        // 51
        public static void ShowScanLabelBarcode()
        {
            Display.UpdateData("Введите штрихкод", "этикетки!", "", "", "BLUE");
            SetLastType(51);
            InsertOrRaise();
        }

        // 52
        public static void ShowScanPacketBarcode()
        {
            Display.UpdateData("Введите штрихкод", "упаковки!", "", "", "BLUE");
            SetLastType(52);
            InsertOrRaise();
        }

        // 53
        public static void ShowGetNetto()
        {
            Display.UpdateData("Подтвердите взвешивание", "или отмените его!", "", "", "BLUE");
            SetLastType(53);
            InsertOrRaise();
        }

        // 54
        public static string ShowGetField(string text, string FieldName)
        {
            // Both inputs are cleared first so that a stale scan or value cannot end the wait at
            // once.
            MainClass.scannedString = "";
            valueInsert = "";
            ClearError();
            // The previous screen code is saved and restored after input, so UpdateScreen stops
            // skipping its redraw.
            int oldLastType = GetLastType();
            SetLastType(54);
            Display.UpdateData(text, FieldName, "", "", "BLUE");
            // Makes InsertOrRaise route a remote argument into valueInsert rather than
            // scannedString.
            needValueInsert = true;
            InsertOrRaise();
            // Spins until valueInsert is non-empty, so an empty string is never returned.
            while (valueInsert == "")
            {
            }
            needValueInsert = false;
            Display.UpdateDataFromValueInsert("");
            MainClass.scannedString = "";
            SetLastType(oldLastType);

            return valueInsert;
        }

        // 61
        public static void ShowCantGetWeight()
        {
            Display.UpdateData(null, null, "Не удалось", "получить вес!", "RED");
            SetLastType((int)screenType.scaleIsOff);
        }

        // 62
        public static void ShowNoPrinter()
        {
            Display.UpdateData(null, null, "Принтер не", "подключен!", "BLUE");
            SetLastType((int)screenType.noPrinter);
        }

        // 63
        public static void ShowDBClear()
        {
            Display.UpdateData("Идет очистка...", "", "", "", "BLUE");
            SetLastType(63);
        }

        // 64
        public static void ShowWeightNoStable()
        {
            Display.UpdateData(null, null, "Вес не стабилен!", "", "RED");
            SetLastType((int)screenType.noStable);
        }

        // 65
        public static void ShowSetZero()
        {
            Display.UpdateData(null, null, "Обнулите весы", "", "RED");
            SetLastType((int)screenType.mustNull);
        }

        // 66
        public static void ShowSetGoods(bool printStable = false)
        {
            // White instead of green marks packet mode, matching the work screen.
            string color = "GREEN";
            if (Global.state.Packet)
                color = "WHITE";

            Display.UpdateData(null, null, "Положите товар", "", color);
            SetLastType((int)screenType.OK);
        }

        // 67
        public static void ShowInputCount(string str0, string str1)
        {
            Display.UpdateData(str0, str1, "", "", "BLUE");
            SetLastType(67);
            InsertOrRaise();
        }

        // 68
        public static void ShowChangeWeightOrNull()
        {
            string color = "GREEN";
            if (Global.state.Packet)
                color = "WHITE";

            Display.UpdateData(null, null, "Измените вес на больше", "Или обнулите весы", color);
            SetLastType((int)screenType.changeWeight);
        }

        // 69
        public static void ShowSendIn1C(string barcode)
        {
            Display.UpdateData("Отправка в 1С...", barcode, "", "", null);
            SetLastType(69);
        }

        public static void ShowPiecesQuantity(int count)
        {
            Display.UpdateData("Количество деталей:", count.ToString(), "", "", null);
            SetLastType(70);
        }

    }
}
