/*
 * Prints unit and packet labels for a weighing and labelling station and keeps the shared Global
 * state in step with what was printed. PrintDetail reads and checks a weight with TestWeight,
 * prices the unit, prints its label through PrintLabel and stores the history record. While a
 * packet is open, PrintDetailPacket then adds the unit to the packet and, if CanPrintPacket
 * agrees, prints the packet label with PrintPacket. PrintLabel fills template fields through
 * Values and sends the result either to a USB printer via the native Render call, to a network
 * printer, or, for non-XML templates, straight to a device as code-page 1251 bytes. Failures are
 * mostly reported by setting Global.ErrorMessage and returning false rather than by throwing.
 */
using BravaTro;
using BravaTro.Utils.Benchmarking;
using BravaTro.Utils.Logging;
using ValroDor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

namespace BravaTro
{
	using static BravaTro.DatabaseAccess; //Database - это DatabaseAccess.Database, а не тип ValroDor.Database
	/// <summary>
	/// Every member is static and works on Global fields such as singleItem, packetBarcode,
	/// docHistoryRecords and TotalCount, so the order in which callers invoke these methods
	/// matters.
	/// </summary>
	public static class Print
	{
		/// <summary>
		/// Native renderer entry point. Each caller first writes the label XML as UTF-16 to xml.txt
		/// and passes that byte count as Count. A return of 0 is treated as failure, with the
		/// message read from error.txt. Otherwise the callers here use the output in temp.txt.
		/// </summary>
		[DllImport("/home/pi/apps/libHexagonLabelPrinterDriver.so.3.3.1")]
		private static extern int Render(int Count, bool useSeparator, bool useKnife, int dpi, int VID, int useThermalTransferPrinting, int printSpeed, int density, int xOffset, int yOffset, bool disableForwardWait);

		/// <summary>
		/// Returns true when the weight may be printed, checking the unit's own limits first and
		/// then, while a packet is open, the packet's totals. Most rejections set ErrorMessage, but
		/// a missing unit or packet barcode returns false silently.
		/// </summary>
		public static bool TestWeight(double weight)
		{
			// With scales disabled, every weight passes, including zero.
			if (!Global.setting.UseScales)
			{
				return true;
			}
			if (weight == 0.0)
			{
				Global.ErrorMessage = "На весах нет товара!";
				return false;
			}
			// A missing current unit barcode rejects the weight without setting any message.
			if (Global.singleBarcode == null)
			{
				return false;
			}
			// Each limit is chosen on its own, so the minimum can come from the common settings
			// while the maximum comes from the barcode, or the other way round.
			double minWeight = (!Global.setting.UseCommonMinWeight) ? Global.singleBarcode.MinWeight : Global.setting.MinWeight;
			double maxWeight = (!Global.setting.UseCommonMaxWeight) ? Global.singleBarcode.MaxWeight : Global.setting.MaxWeight;
			// When either common flag is set, the rule is Rule if max >= min and Control if max <
			// min; when neither is set, the barcode's own WeightRule is used. For example, a
			// common min of 0.5 with a max of 0 gives Control, so 0.3 is rejected but 12.0 is
			// accepted.
			Barcode.ValueRule valueRule = Barcode.ValueRule.Ignore;
			if (Global.setting.UseCommonMaxWeight || Global.setting.UseCommonMinWeight)
			{
				if (maxWeight >= minWeight)
				{
					valueRule = Barcode.ValueRule.Rule;
				}
			}
			if (Global.setting.UseCommonMaxWeight || Global.setting.UseCommonMinWeight)
			{
				if (maxWeight < minWeight)
				{
					valueRule = Barcode.ValueRule.Control;
				}
			}
			if (!Global.setting.UseCommonMinWeight && !Global.setting.UseCommonMaxWeight)
			{
				valueRule = Global.singleBarcode.WeightRule;
			}
			// Control enforces only the minimum, while Rule enforces both bounds.
			if (valueRule != Barcode.ValueRule.Ignore)
			{
				if (weight < minWeight)
				{
					Global.ErrorMessage = "Вес меньше минимального!";
					return false;
				}
				if (weight > maxWeight && valueRule == Barcode.ValueRule.Rule)
				{
					Global.ErrorMessage = "Вес больше максимального!";
					return false;
				}
			}
			// The packet checks add this weight to the packet record's accumulated WeightBrutto,
			// using TotalCount + 1 as the unit count after this unit.
			if (Global.state.Packet)
			{
				if (Global.packetBarcode == null)
				{
					return false;
				}
				if (Global.packetBarcode.WeightRule == Barcode.ValueRule.Ignore)
				{
					return true;
				}
				Barcode.ValueRule weightRule = Global.packetBarcode.WeightRule;
				// For example, a packet max of 10 with 9.2 already packed and a weight of 1.0
				// gives 10.2, which is rejected.
				if (weightRule == Barcode.ValueRule.Rule && weight + Global.packetDocHistoryRecord.WeightBrutto > Global.packetBarcode.MaxWeight)
				{
					Global.ErrorMessage = "Вес слишком велик для упаковки!";
					return false;
				}
				if (weightRule == Barcode.ValueRule.Rule && Global.packetBarcode.CountRule != Barcode.ValueRule.Ignore && valueRule != Barcode.ValueRule.Ignore)
				{
					// Reserves room for the units still needed to reach MinPacketCount, each at
					// least minWeight. For example, with min count 5, TotalCount 2, minWeight 1,
					// weight 1.5 and 3 already packed: (5-3)*1 + 1.5 + 3 = 6.5, which is rejected
					// against a max of 6. Once the count passes the minimum, the first term
					// becomes negative.
					if ((Global.packetBarcode.MinPacketCount - (Global.TotalCount + 1)) * minWeight + weight + Global.packetDocHistoryRecord.WeightBrutto > Global.packetBarcode.MaxWeight)
					{
						Global.ErrorMessage = "В упаковке останется слишком мало места!";
						return false;
					}
				}
				if (Global.packetBarcode.CountRule == Barcode.ValueRule.Rule)
				{
					if (Global.TotalCount >= Global.packetBarcode.MaxPacketCount)
					{
						Global.ErrorMessage = "Упаковка уже заполнена!";
						return false;
					}
					// This is the opposite check: even if every remaining slot took
					// singleBarcode.MaxWeight, could the packet still reach its MinWeight? For
					// example, with max count 4, TotalCount 1, unit max 2, weight 1.5 and 1
					// packed: (4-2)*2 + 1.5 + 1 = 6.5, which is below a min of 7 and so rejected.
					if (valueRule == Barcode.ValueRule.Rule && (Global.packetBarcode.MaxPacketCount - (Global.TotalCount + 1)) * Global.singleBarcode.MaxWeight + weight + Global.packetDocHistoryRecord.WeightBrutto < Global.packetBarcode.MinWeight)
					{
						Global.ErrorMessage = "Упаковку не удастся заполнить до конца!";
						return false;
					}
					// Applies when this unit would be the last one allowed and the packet would
					// still end below its minimum weight.
					if (Global.packetBarcode.MaxPacketCount == Global.TotalCount + 1 && weight + Global.packetDocHistoryRecord.WeightBrutto < Global.packetBarcode.MinWeight)
					{
						Global.ErrorMessage = "Недостаточный вес для упаковки!";
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Asks the operator to scan a user ID. An empty scan gives "" and false. Otherwise it
		/// returns true, and when FindUseridInBd is set it replaces Global.activeUser with the
		/// database lookup result even if that lookup finds nothing.
		/// </summary>
		private static bool GetUserID(out string userID)
		{
			userID = DisplayTypes.ShowScanUserID(false);
			if (string.IsNullOrEmpty(userID))
			{
				userID = "";
				return false;
			}
			if (!Global.setting.FindUseridInBd)
			{
				return true;
			}
			Global.activeUser = Database.SelectUsersByUserId(userID);
			return true;
		}

		/// <summary>
		/// Adds the current unit's count, price and both weights to the open packet record and
		/// persists it. It may then print the packet label. If that print fails, all four additions
		/// are undone and persisted again, and NeedRePrintPacket is set so that the next
		/// PrintDetail call skips the unit stage and retries only the packet. printPacket reports
		/// whether a packet label was printed.
		/// </summary>
		public static bool PrintDetailPacket(out bool printPacket, bool noPrintIfControlAndNoRule = false)
		{
			printPacket = false;
			Global.TotalCount++;
			Global.packetDocHistoryRecord.Price += Global.singleDocHistoryRecord.Price;
			Global.packetDocHistoryRecord.WeightBrutto += Global.singleDocHistoryRecord.WeightBrutto;
			Global.packetDocHistoryRecord.WeightNetto += Global.singleDocHistoryRecord.WeightNetto;
			Global.docHistoryRecords = Database.UpdateDocHistoryRecord(Global.packetDocHistoryRecord, Global.docHistoryRecords, Global.setting);
			// The packet's own code is passed as scanner_string, so CanPrintPacket's code
			// comparison always matches here.
			if (Global.setting.PrintPacketControl && CanPrintPacket(Global.packetBarcode.Code, noPrintIfControlAndNoRule))
			{
				if (!PrintPacket(Global.setting.PrintOnStable))
				{
					Global.TotalCount--;
					Global.packetDocHistoryRecord.Price -= Global.singleDocHistoryRecord.Price;
					Global.packetDocHistoryRecord.WeightBrutto -= Global.singleDocHistoryRecord.WeightBrutto;
					Global.packetDocHistoryRecord.WeightNetto -= Global.singleDocHistoryRecord.WeightNetto;
					Global.docHistoryRecords = Database.UpdateDocHistoryRecord(Global.packetDocHistoryRecord, Global.docHistoryRecords, Global.setting);
					Global.NeedRePrintPacket = true;
					return false;
				}
				Global.NeedRePrintPacket = false;
				printPacket = true;
			}
			else
			{
				// Discards any message CanPrintPacket left, so a packet that is not yet ready
				// shows no error after a successful unit.
				Global.ErrorMessage = "";
			}
			return true;
		}

		/// <summary>
		/// A weight of -1 means "read it from the scales". Other values are used as given without
		/// TestWeight. copyCount 1 is replaced by the barcode's PrintCount further down.
		/// </summary>
		public static void PrintDetail(int copyCount, double weight = -1.0)
		{
			Global.logger.AddDebug(string.Format("Printing detail, current weight: {0}", weight));
			Console.WriteLine("PrintDetail Start = " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
			// When ProtonName contains NO_PRINT, the printer checks are skipped entirely.
			if (!Global.setting.ProtonName.ToUpper().Contains("NO_PRINT"))
			{
				if (Global.printers.Count == 0 && !PrinterCheck.StartPrinterChecking())
				{
					Global.ErrorMessage = "Не могу определить принтер";
					return;
				}
				// A template USB port of 0 accepts any printer; a nonzero port must appear in
				// Global.printers.
				if (Global.printers.FindIndex((Global.PrinterInfo x) => x.USBPort == Global.singleTemplate.USBPort) == -1 && Global.singleTemplate.USBPort != 0)
				{
					Global.ErrorMessage = "К USB-порту " + Global.singleTemplate.USBPort.ToString() + " не подключен принтер!";
					return;
				}
			}
			try
			{
				// In retry mode the unit was already printed and stored, so only the packet stage
				// and the Fact counting below run.
				if (!Global.NeedRePrintPacket)
				{
					Global.singleDocHistoryRecord.PrintDateTime = DateTime.Now;
					Global.singleDocHistoryRecord.BestBefore = BestBefore.Compute(Global.singleItem.BestBefore, Global.singleItem.BestBeforeUnit);
					// Both weights are cleared before measuring, so an early return leaves no
					// stale weight on the record.
					Global.singleDocHistoryRecord.WeightBrutto = 0.0;
					Global.singleDocHistoryRecord.WeightNetto = 0.0;
					if (weight == -1.0)
					{
						try
						{
							weight = 0.0;
							int status = -1;
							if (!WeightTools.GetWeight(out weight, out status))
							{
								return;
							}
							if (!TestWeight(weight))
							{
								return;
							}
						}
						catch (Exception ex)
						{
							Global.logger.AddRecord("Weighter error: " + ex.ToString(), Severity.Error);
							Global.ErrorMessage = "Ошибка в работе с весами!";
							return;
						}
					}
					Global.singleDocHistoryRecord.WeightBrutto = weight;
					// MainBarcodeRequest stays false during the netto prompt and is set back to
					// true on every exit from it.
					Global.MainBarcodeRequest = false;
					// A netto step runs when the template contains the bracketed WeightNetto form,
					// or any WeightNetto use when PrintOnStable is off. The first reading is kept
					// as WeightNetto, and after confirmation a second reading replaces
					// WeightBrutto.
					if (Global.singleTemplate.Xml.Contains("DocHistory.WeightNetto=[") || (!Global.setting.PrintOnStable && Global.singleTemplate.Xml.Contains("DocHistory.WeightNetto")))
					{
						Global.singleDocHistoryRecord.WeightNetto = Global.singleDocHistoryRecord.WeightBrutto;
						DisplayTypes.ShowGetNetto();
						string command = "";
						// Loops without pause until some scanned or typed string arrives.
						while (string.IsNullOrEmpty(command))
						{
							command = MainClass.scannedString;
						}
						// The string is cleared only if it still equals what was read, so a newer
						// string that arrived in between is kept for the next read.
						System.Threading.Interlocked.CompareExchange(ref MainClass.scannedString, "", command); //очищаем, если ещё не пришла новая строка
						// Only Print or + confirms, and only Cancel or *5 aborts. Any other input
						// is dropped and the prompt is redrawn unless screen type 53 is already
						// shown.
						while (command != "Print" && command != "+" && command != "Cancel" && command != "*5")
						{
							if (DisplayTypes.GetLastType() != 53)
							{
								DisplayTypes.ShowGetNetto();
							}
							command = "";
							while (string.IsNullOrEmpty(command))
							{
								command = MainClass.scannedString;
							}
							System.Threading.Interlocked.CompareExchange(ref MainClass.scannedString, "", command); //очищаем, если ещё не пришла новая строка
						}
						if (command == "Print" || command == "+")
						{
							try
							{
								weight = 0.0;
								int status = -1;
								if (!WeightTools.GetWeight(out weight, out status))
								{
									Global.MainBarcodeRequest = true;
									return;
								}
								if (!TestWeight(weight))
								{
									Global.MainBarcodeRequest = true;
									return;
								}
								Global.singleDocHistoryRecord.WeightBrutto = weight;
							}
							catch (Exception ex)
							{
								Global.logger.AddRecord("Print error: " + ex.ToString(), Severity.Error);
								Global.ErrorMessage = "Ошибка в работе с весами!";
								Global.MainBarcodeRequest = true;
								return;
							}
						}
						else
						{
							Global.MainBarcodeRequest = true;
							return;
						}
					}
					// The weight sent here is the one read before the netto prompt, since the
					// second reading only updated the record.
					if (Global.setting.SendWeightTo1C && weight != 0.0)
						Global.WeightSender.Send(weight);
					Global.MainBarcodeRequest = true;
					// Price uses netto when it is set and brutto otherwise, rounded to 2 decimals.
					// For example, 0.735 × 420 gives 308.7.
					if (Global.singleDocHistoryRecord.WeightNetto != 0.0)
					{
						Global.singleDocHistoryRecord.Price = Math.Round(Global.singleDocHistoryRecord.WeightNetto * Global.singleItem.Price, 2);
					}
					else
					{
						Global.singleDocHistoryRecord.Price = Math.Round(Global.singleDocHistoryRecord.WeightBrutto * Global.singleItem.Price, 2);
					}
					if (Global.state.Stable)
					{
						Display.UpdateData(null, null, null, null, "BLUE", 0);
					}
					Global.singleDocHistoryRecord.PrinterBarcode = "";
					string printerBarcode = "";
					string printerLabel = "";
					// A request for exactly one copy is taken to mean the barcode's configured
					// PrintCount.
					if (copyCount == 1)
					{
						copyCount = Global.singleBarcode.PrintCount;
					}
					// With zero copies, PrintLabel still builds the label and returns true without
					// printing, so the record is still stored.
					if (Global.setting.ProtonName.ToUpper().Contains("NO_PRINT"))
					{
						copyCount = 0;
					}
					if (!PrintLabel(Global.singleDocHistoryRecord, Global.singleTemplate, Global.singleItem, Global.singleBarcode, out printerBarcode, out printerLabel, copyCount, true))
					{
						return;
					}
					Global.singleDocHistoryRecord.PrinterBarcode = printerBarcode;
					Global.singleDocHistoryRecord.PrinterLabel = printerLabel;
					// Each unit gets a new GUID. PacketId links it to the open packet record's
					// ExtId, or is empty when no packet is open.
					Global.singleDocHistoryRecord.ExtId = Guid.NewGuid().ToString();
					Global.logger.AddDebug($"New record id {Global.singleDocHistoryRecord.ExtId}");
					if (Global.state.Packet)
					{
						Global.singleDocHistoryRecord.PacketId = Global.packetDocHistoryRecord.ExtId;
					}
					else
					{
						Global.singleDocHistoryRecord.PacketId = "";
					}
					Global.docHistoryRecords = Database.AddDocHistoryRecordToDocument(Global.document, Global.singleDocHistoryRecord, Global.docHistoryRecords, Global.setting);
					// Registering the barcode with the external control connection is only
					// reported through ErrorMessage; the stored record stays either way.
					if (Global.setting.UseConnectionToControl && Global.setting.UseConnectionTo1C)
					{
						string documentExtId = Global.document.ExtId;
						if (!Global.connectorToControl.addBarcodeIn1C(Global.singleDocHistoryRecord.ItemBarcode, ref documentExtId, Global.singleDocHistoryRecord))
						{
							Global.ErrorMessage = Global.connectorToControl.lastError;
						}
						DisplayTypes.UpdateScreen();
					}
				}
				bool printPacket = false;
				// A failed packet print returns before Fact is incremented, so the retry call
				// counts the unit once.
				if (Global.state.Packet && !PrintDetailPacket(out printPacket, true))
				{
					return;
				}
				Global.singleDocDetail.Fact++;
				Database.UpdateDocDetail(Global.singleDocDetail);
				// The whole selection, and any open packet, is cleared when the plan is met and
				// overproduction is not allowed. It is also cleared after every unit when
				// OneBarcode is off.
				if ((Global.singleDocDetail.Fact >= Global.singleDocDetail.Plan && !Global.setting.AllowToMakeMore && Global.singleDocDetail.Plan > 0) || !Global.setting.OneBarcode)
				{
					Global.state.DocDetail = false;
					Global.singleItem = null;
					Global.singleBarcode = null;
					Global.singleTemplate = null;
					Global.singleDocDetail = null;
					Global.singleDocHistoryRecord = null;
					if (Global.state.Packet)
					{
						Global.packetBarcode = null;
						Global.packetItem = null;
						Global.packetDocDetail = null;
						Global.state.Packet = false;
						Global.TotalCount = 0;
						Global.packetDocHistoryRecord = null;
					}
					DisplayTypes.UpdateScreen();
				}
				if (printPacket)
				{
					// When the selection was just cleared above, the pallet check is skipped.
					if (Global.singleItem == null)
					{
						return;
					}
					// Looks for the item's packet barcodes whose code contains PALLET, then tries
					// the narrower PALLET plus packet code form.
					List<Barcode> palletBarcodes = Database.SelectBarcodesForItem(Global.singleItem).FindAll((Barcode x) => x.Code.ToUpper().Contains("PALLET") && x.Packet);
					if (palletBarcodes.Count == 0)
					{
						if (Global.packetBarcode != null)
						{
							palletBarcodes = Database.SelectBarcodesForItem(Global.singleItem).FindAll((Barcode x) => x.Code.ToUpper().Contains("PALLET" + Global.packetBarcode.Code) && x.Packet);
						}
						if (palletBarcodes.Count == 0)
						{
							return;
						}
					}
					// Counts records whose PacketId equals their own ExtId, which PrintPacket
					// assigns to packet records, minus one. For example, 4 such records give 3.
					// When the first pallet barcode's count rule is Rule with min and max both
					// equal to that number, the document is closed and a new one is created.
					int packetCount = Global.docHistoryRecords.FindAll((DocHistory x) => x.ExtId == x.PacketId).Count - 1;
					if (palletBarcodes[0].CountRule == Barcode.ValueRule.Rule && palletBarcodes[0].MinPacketCount == packetCount && palletBarcodes[0].MaxPacketCount == packetCount)
					{
						DocumentTools.CloseDocument();
						DocumentTools.CreateDocument("*1");
					}
				}
			}
			catch (Exception ex)
			{
				Global.logger.AddRecord("Printing packet error: " + ex.ToString(), Severity.Error);
				Global.ErrorMessage = "Ошибка печати этикетки товара";
			}
			Console.WriteLine("PrintDetail And = " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
		}

		/// <summary>
		/// Decides whether the current packet label may be printed now. Printer, empty,
		/// code-mismatch and count failures set a message, while weight failures return false
		/// silently. needPrint only matters when scales are off.
		/// </summary>
		public static bool CanPrintPacket(string scanner_string, bool noPrintIfControlAndNoRule = false, bool needPrint = false)
		{
			if (Global.printers.Count == 0 && !PrinterCheck.StartPrinterChecking())
			{
				Global.ErrorMessage = "Не могу определить принтер!";
				return false;
			}
			// The packet template is looked up by the packet barcode code to check its USB port
			// against the detected printers.
			Template packetTemplate = Database.SelectTemplateByBarcode(Global.packetBarcode.Code);
			if (Global.printers.FindIndex((Global.PrinterInfo x) => x.USBPort == packetTemplate.USBPort) == -1 && packetTemplate.USBPort != 0)
			{
				Global.ErrorMessage = "К USB-порту " + packetTemplate.USBPort.ToString() + " не подключен принтер!";
				return false;
			}
			if (Global.TotalCount == 0)
			{
				Global.ErrorMessage = "Пустая упаковка!";
				return false;
			}
			if (Global.packetBarcode.Code != scanner_string)
			{
				Global.ErrorMessage = "Введенная упаковка отличается от текущей!";
				return false;
			}
			// A Control count rule enforces only the minimum count, while Rule also enforces the
			// maximum.
			if (Global.packetBarcode.CountRule != Barcode.ValueRule.Ignore)
			{
				if (Global.TotalCount < Global.packetBarcode.MinPacketCount)
				{
					Global.ErrorMessage = "Упаковка еще не заполнена!";
					return false;
				}
				if (Global.TotalCount > Global.packetBarcode.MaxPacketCount && Global.packetBarcode.CountRule == Barcode.ValueRule.Rule)
				{
					Global.ErrorMessage = "Упаковка переполнена!";
					return false;
				}
			}
			// Without scales, a packet with no count rule is printable only when needPrint is set.
			// For example, with CountRule Ignore and needPrint false, the result is false.
			if (!Global.setting.UseScales)
			{
				bool result = Global.packetBarcode.CountRule != Barcode.ValueRule.Ignore;
				if (!result && needPrint)
				{
					result = true;
				}
				return result;
			}
			// With no weight or count rule, the automatic check after each unit never prints,
			// while calls that leave noPrintIfControlAndNoRule false still can.
			if (Global.packetBarcode.WeightRule == Barcode.ValueRule.Ignore && Global.packetBarcode.CountRule == Barcode.ValueRule.Ignore && Global.setting.PrintPacketControl && noPrintIfControlAndNoRule)
			{
				return false;
			}
			if (Global.packetBarcode.WeightRule != Barcode.ValueRule.Ignore)
			{
				// Control blocks only packets below MinWeight, so overweight packets still print.
				if (Barcode.ValueRule.Control == Global.packetBarcode.WeightRule && Global.packetDocHistoryRecord.WeightBrutto < Global.packetBarcode.MinWeight)
				{
					return false;
				}
				if (Barcode.ValueRule.Rule == Global.packetBarcode.WeightRule)
				{
					if (Global.packetBarcode.MinWeight == 0.0 && Global.packetBarcode.MaxWeight > 0.0 && Global.packetDocHistoryRecord.WeightBrutto > Global.packetBarcode.MaxWeight)
					{
						return false;
					}
					// Equal limits require the accumulated weight to equal them exactly, so 4.999
					// against a 5.0 limit is blocked.
					if (Global.packetBarcode.MinWeight == Global.packetBarcode.MaxWeight && Global.packetDocHistoryRecord.WeightBrutto != Global.packetBarcode.MaxWeight)
					{
						return false;
					}
					if (Global.packetDocHistoryRecord.WeightBrutto < Global.packetBarcode.MinWeight || Global.packetDocHistoryRecord.WeightBrutto > Global.packetBarcode.MaxWeight)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Prints the open packet's label again from the current packet record. It does not save
		/// (saveDB false), does not prompt for a user, and does not change Fact or packet state.
		/// </summary>
		public static bool PrintPacketState()
		{
			if (!Global.state.Packet)
			{
				Global.logger.AddRecord("Printing packet error: state not open", Severity.Error);
				Global.ErrorMessage = "Упаковка не открыта!";
				return false;
			}
			try
			{
				Global.ErrorMessage = "";
				string printerBarcode = "";
				string printerLabel = "";
				int printCount = Global.packetBarcode.PrintCount;
				// A PrintCount of 0 is raised to 1 so the reprint always produces a label.
				if (printCount == 0)
				{
					printCount = 1;
				}
				if (!PrintLabel(Global.packetDocHistoryRecord, Global.packetTemplate, Global.packetItem, Global.packetBarcode, out printerBarcode, out printerLabel, printCount, false))
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				Global.logger.AddRecord("Printing packet error: " + ex.ToString(), Severity.Error);
				Global.ErrorMessage = "Ошибка печати этикетки упаковки";
				return false;
			}
			return true;
		}

		/// <summary>
		/// Prints the packet label, stores the packet record and counts it against the packet plan.
		/// It then either closes the packet or opens the next one for the same packet barcode.
		/// useOneBarcodeSetting lets the OneBarcode setting close the packet.
		/// </summary>
		public static bool PrintPacket(bool useOneBarcodeSetting)
		{
			try
			{
				Global.ErrorMessage = "";
				bool resetUser = false;
				bool resetUserId = false;
				Global.MainBarcodeRequest = false;
				// The template fields are matched in lower case. A user is asked for only when the
				// template prints a user ID that the document lacks, or a user name with no active
				// user.
				if ((Global.packetTemplate.Xml.ToLower().Contains("doc.userid") && string.IsNullOrEmpty(Global.document.UserID)) || (Global.packetTemplate.Xml.ToLower().Contains("doc.username") && Global.activeUser == null))
				{
					if (GetUserID(out string userID))
					{
						Global.document.UserID = userID;
						resetUserId = true;
						// Only what GetUserID filled in is undone after printing, so an ID or user
						// set earlier stays.
						resetUser = (Global.activeUser != null);
					}
					else
					{
						return false;
					}
				}
				Global.MainBarcodeRequest = true;
				Global.packetDocHistoryRecord.PrintDateTime = DateTime.Now;
				Global.packetDocHistoryRecord.BestBefore = BestBefore.Compute(Global.packetItem.BestBefore, Global.packetItem.BestBeforeUnit);
				Global.packetDocHistoryRecord.BadDocDetail = false;
				string printerBarcode = "";
				string printerLabel = "";
				// PrintCount is used as is, so 0 here means PrintLabel succeeds without printing,
				// unlike PrintPacketState.
				int copyCount = Global.packetBarcode.PrintCount;
				bool printed = PrintLabel(Global.packetDocHistoryRecord, Global.packetTemplate, Global.packetItem, Global.packetBarcode, out printerBarcode, out printerLabel, copyCount, true);
				if (resetUser)
				{
					Global.activeUser = null;
				}
				if (resetUserId)
				{
					Global.document.UserID = null;
				}
				if (!printed)
				{
					return false;
				}
				Global.packetDocHistoryRecord.PrinterBarcode = printerBarcode;
				Global.packetDocHistoryRecord.PrinterLabel = printerLabel;
				Global.packetDocHistoryRecord.BadDocDetail = false;
				// F is copied from the stored record before the update, so the update keeps the
				// stored F rather than the in-memory one.
				Global.packetDocHistoryRecord.F = Database.SelectDocHistoryRecordByExtId(Global.packetDocHistoryRecord.ExtId, Global.docHistoryRecords, Global.setting).F;
				Global.docHistoryRecords = Database.UpdateDocHistoryRecord(Global.packetDocHistoryRecord, Global.docHistoryRecords, Global.setting);
				Global.packetDocDetail.Fact++;
				Database.UpdateDocDetail(Global.packetDocDetail);
				// Meeting the packet plan closes the packet and also the unit state, but
				// packetBarcode is kept.
				if ((Global.packetDocDetail.Fact >= Global.packetDocDetail.Plan && !Global.setting.AllowToMakeMore && Global.packetDocDetail.Plan > 0))
				{
					Global.TotalCount = 0;
					Global.packetDocHistoryRecord = null;
					Global.state.Packet = false;
					Global.packetItem = null;
					Global.packetDocDetail = null;
					Global.singleDocHistoryRecord = null;
					Global.state.DocDetail = false;
				}
				// When OneBarcode is off and the caller asks for it, the packet closes. Otherwise
				// a still-open packet is refilled for the same barcode with TotalCount reset to 0.
				if (!Global.setting.OneBarcode && useOneBarcodeSetting)
				{
					Global.TotalCount = 0;
					Global.packetDocHistoryRecord = null;
					Global.state.Packet = false;
					Global.packetItem = null;
					Global.packetDocDetail = null;
				}
				else if (Global.state.Packet)
				{
					Global.TotalCount = 0;
					DocDetailTools.FillPacket(Global.packetBarcode.Code);
					// The new packet record is marked as a packet by pointing PacketId at its own
					// ExtId. This is the mark that PrintDetail counts.
					Global.packetDocHistoryRecord.PacketId = Global.packetDocHistoryRecord.ExtId;
					// F is taken from the latest record with this packet barcode that belongs to a
					// different packet, which is the packet just printed.
					DocHistory docHistory = Global.docHistoryRecords.FindLast((DocHistory x) => x.ItemBarcode == Global.packetBarcode.Code && x.PacketId != Global.packetDocHistoryRecord.PacketId);
					Global.packetDocHistoryRecord.F = docHistory.F;
				}
				return true;
			}
			catch (Exception ex)
			{
				Global.logger.AddRecord("Printing packet error:" + ex.ToString(), Severity.Error);
				Global.ErrorMessage = "Ошибка печати этикетки упаковки";
				return false;
			}
		}

		/// <summary>
		/// Builds the printable label for one record and prints copyCount copies, returning the
		/// chosen barcode and the final label text through the out parameters. Templates whose Xml
		/// contains "xml version" go through the XML renderer; all others use
		/// &lt;&lt;&lt;...&gt;&gt;&gt; substitution.
		/// </summary>
		public static bool PrintLabel(DocHistory docHistoryRecord, Template template, Item item, Barcode bar, out string scannedBarcode, out string printerXML, int copyCount, bool saveDB = true)
		{
			byte[] labelBytes = new byte[0];
			scannedBarcode = "";
			printerXML = "";
			string templateText = template.Xml;
			// Placeholder replacement runs on a copy, while the XML test below looks at the
			// untouched template.Xml.
			if (templateText.Contains("[BARCODEREPLACE]"))
			{
				templateText = templateText.Replace("[BARCODEREPLACE]", Global.currentCommand);
			}
			if (templateText.Contains("[HISTORYF1]"))
			{
				templateText = templateText.Replace("[HISTORYF1]", Values.GetAllDataHistoryInString(0));
			}
			if (templateText.Contains("[HISTORYF2]"))
			{
				templateText = templateText.Replace("[HISTORYF2]", Values.GetAllDataHistoryInString(1));
			}
			// txtRow starts with the current time and collects each field value separated by
			// commas, for example "time,value1,value2". It is sent only after a successful USB
			// print.
			string txtRow = DateTime.Now.ToString();

			if (template.Xml.Contains("xml version"))
			{
				XDocument xDocument = XDocument.Parse(templateText);
				foreach (XElement textElement in xDocument.Element("Data").Element("Formatting").Elements("text"))
				{
					// Only elements marked static="false" are filled. Each one is then marked
					// static="true", so the result reads as a fixed label.
					if (textElement.Attribute("static").Value == "false")
					{
						string value = textElement.Attribute("value").Value;
						string fieldName = textElement.Attribute("fieldname").Value;
						if (string.IsNullOrEmpty(value))
						{
							Global.ErrorMessage = textElement.Attribute("fieldname").Value + " не содержит значения!";
							return false;
						}
						string fieldValue = "";
						// A value containing "]" is evaluated as an expression, and anything else
						// as a plain field.
						if (value.Contains("]"))
						{
							if (!Values.Expression_Value(value, item, bar, docHistoryRecord, out fieldValue, fieldName, saveDB))
							{
								return false;
							}
						}
						else if (!Values.Value(value, item, bar, docHistoryRecord, out fieldValue, fieldName))
						{
							return false;
						}
						textElement.Attribute("value").Value = fieldValue;
						textElement.Attribute("static").Value = "true";
						if (Global.setting.UseConnectionToControl && Global.setting.ProtonName.Contains("_TXT"))
						{
							txtRow = txtRow + "," + fieldValue;
						}
					}
				}
				foreach (XElement barcodeElement in xDocument.Element("Data").Element("Formatting").Elements("barcode"))
				{
					// Each dynamic barcode sets scannedBarcode, so the last one filled is the one
					// returned.
					if (barcodeElement.Attribute("static").Value == "false")
					{
						string value = barcodeElement.Attribute("value").Value;
						string fieldName = barcodeElement.Attribute("fieldname").Value;
						string barcodeValue = "";
						if (!Values.BarcodeValue(value, item, bar, docHistoryRecord, out barcodeValue, out scannedBarcode, fieldName))
						{
							return false;
						}
						// With UniqControl, a RANDOM barcode is regenerated until no stored record
						// has it as PrinterBarcode, giving up after 30000 ms, or 30 seconds.
						if (value.ToUpper().Contains("RANDOM.") && Global.setting.UniqControl)
						{
							string barcode = scannedBarcode;
							Stopwatch stopwatch = new Stopwatch();
							stopwatch.Start();
							while (Global.docHistoryRecords.FindIndex((DocHistory x) => x.PrinterBarcode == barcode) != -1)
							{
								if (!Values.BarcodeValue(value, item, bar, docHistoryRecord, out barcodeValue, out scannedBarcode))
								{
									return false;
								}
								barcode = scannedBarcode;
								if (stopwatch.ElapsedMilliseconds > 30000)
								{
									Global.ErrorMessage = "Ошибка при поиске уникальности, больше 30 сек...";
									return false;
								}
							}
						}
						barcodeElement.Attribute("value").Value = barcodeValue;
						barcodeElement.Attribute("static").Value = "true";
						if (Global.setting.UseConnectionToControl && Global.setting.ProtonName.Contains("_TXT"))
						{
							txtRow = txtRow + "," + barcodeValue;
						}
					}
				}
				// The copy count is written as a Label Quantity element under Data/Labels before
				// the NO_PRINT check below.
				xDocument.Element("Data").Element("Labels").Add(new XElement("Label", new XAttribute("Quantity", copyCount.ToString())));
				// When no barcode element produced a value, the record's ItemBarcode is reported
				// instead.
				if (string.IsNullOrEmpty(scannedBarcode))
				{
					scannedBarcode = docHistoryRecord.ItemBarcode;
				}
				printerXML = xDocument.ToString();
				if (printerXML.Contains("[NewLine]"))
				{
					printerXML = printerXML.Replace("[NewLine]", Environment.NewLine);
				}
				if (Global.setting.ProtonName.ToUpper().Contains("NO_PRINT"))
				{
					copyCount = 0;
				}
				// A ProtonName that selects the network printer hands the finished XML to that
				// path, which returns before txtRow is sent.
				if (Global.setting.ProtonName.ToUpper().Contains("SAVEMA"))
				{
					return PrintFromSavema(printerXML, template.Name);
				}
				if (copyCount == 0)
				{
					return true;
				}
				int returnCode = 0;
				Global.PrinterInfo printerInfo = default(Global.PrinterInfo);
				// A fixed port needs a printer on that port whose device file exists. Port 0 takes
				// the first detected printer whose device file exists.
				if (template.USBPort != 0)
				{
					printerInfo = Global.printers.Find((Global.PrinterInfo x) => x.USBPort == template.USBPort && File.Exists("/dev/usb/" + x.FileName));
				}
				else
				{
					for (int i = 0; i < Global.printers.Count; i++)
					{
						if (File.Exists("/dev/usb/" + Global.printers[i].FileName))
						{
							printerInfo = Global.printers[i];
							break;
						}
					}
				}
				// PrinterInfo is a struct, so an empty FileName means no printer matched.
				if (string.IsNullOrEmpty(printerInfo.FileName))
				{
					Global.logger.AddRecord("No printer on USB" + template.USBPort, Severity.Warning);
					Global.ErrorMessage = ((template.USBPort == 0) ? "Нет доступных принтеров" : ("К USB-порту " + template.USBPort + " не подключен принтер!"));
					return false;
				}
				try
				{
					using (FileStream fileStream = new FileStream("/home/pi/xml.txt", FileMode.Create))
					{
						// Length * 2 is the UTF-16 byte count, so 1000 characters give 2000 bytes,
						// which is also the Count passed to Render.
						fileStream.Write(Encoding.Unicode.GetBytes(printerXML), 0, printerXML.Length * 2);
					}
					// Forward wait is disabled only for one specific Manufacturers value with its
					// DisableForwardWait flag set. The knife argument is always false.
					bool disableForwardWait = printerInfo.setting.Manufacturer == Setting.Manufacturers.Godex && printerInfo.setting.DisableForwardWait;
					returnCode = Render(printerXML.Length * 2, printerInfo.setting.UseSeparator, false, printerInfo.setting.DPI, printerInfo.VID, printerInfo.setting.PrintingType, printerInfo.setting.Speed, printerInfo.setting.Density, printerInfo.setting.XOffset, printerInfo.setting.YOffset, disableForwardWait);
				}
				catch (Exception ex)
				{
					Global.logger.AddRecord("Render error: " + ex.ToString(), Severity.Error);
					Global.ErrorMessage = "Ошибка рендера этикетки, печать отменена.";
					return false;
				}
				if (returnCode == 0)
				{
					// The renderer's error text is read as UTF-16 and shown to the operator.
					byte[] bytes = File.ReadAllBytes("/home/pi/error.txt");
					Global.ErrorMessage = Encoding.Unicode.GetString(bytes);
					Console.WriteLine(Global.ErrorMessage);
					return false;
				}
				Console.WriteLine("Send task in printer");
				// Quotes are stripped from the device name so it stays inside the quoted argument.
				// sudo cp runs with up to 5 seconds of waiting, after which the label counts as
				// printed.
				string copyArguments = $"cp /home/pi/temp.txt \"/dev/usb/{printerInfo.FileName.Replace("\"", "")}\"";
				Process.Start("sudo", copyArguments).WaitForExit(5000);
				Console.WriteLine("Task is print");
				if (Global.setting.UseConnectionToControl && Global.setting.ProtonName.Contains("_TXT"))
				{
					Global.connectorToControl.addRowInTxtData(txtRow);
				}
				return true;
			}
			try
			{
				// Splits the text on <<<expression>>>, copying the literal text before each
				// marker. For example, "A<<<X>>>B" gives "A" + value + "B". The expression type is
				// chosen by content: arithmetic signs mean an expression, a colon means a barcode,
				// and anything else is a plain field.
				while (templateText.IndexOf("<<<") != -1)
				{
					printerXML += templateText.Substring(0, templateText.IndexOf("<<<"));
					// The lengths are what remains after the three-character marker.
					templateText = templateText.Substring(templateText.IndexOf("<<<") + 3, templateText.Length - 3 - templateText.IndexOf("<<<"));
					string expression = templateText.Substring(0, templateText.IndexOf(">>>"));
					templateText = templateText.Substring(templateText.IndexOf(">>>") + 3, templateText.Length - 3 - templateText.IndexOf(">>>"));
					if (expression.Contains("+") || expression.Contains("*") || expression.Contains("/") || expression.Contains("-"))
					{
						string fieldValue = "";
						if (!Values.Expression_Value(expression, item, bar, docHistoryRecord, out fieldValue, "", true))
						{
							return false;
						}
						printerXML += fieldValue;
					}
					else if (expression.Contains(":"))
					{
						string barcodeValue = "";
						if (!Values.BarcodeValue(expression, item, bar, docHistoryRecord, out barcodeValue, out scannedBarcode))
						{
							return false;
						}
						// For barcode expressions the scanned form, not barcodeValue, goes into
						// the label text.
						printerXML += scannedBarcode;
					}
					else
					{
						string fieldValue = "";
						if (!Values.Value(expression, item, bar, docHistoryRecord, out fieldValue, ""))
						{
							// A plain field with no value only sets the message; the label
							// continues with an empty value.
							Global.ErrorMessage = expression + " не содержит значения!";
						}
						printerXML += fieldValue;
					}
				}
				printerXML += templateText;
				if (string.IsNullOrEmpty(scannedBarcode))
				{
					scannedBarcode = docHistoryRecord.ItemBarcode;
				}
				// Code page 1251 is the Windows Cyrillic encoding.
				labelBytes = Encoding.GetEncoding(1251).GetBytes(printerXML);
			}
			catch (Exception ex)
			{
				Global.logger.AddRecord("Printing label error:" + ex.ToString(), Severity.Error);
				Global.ErrorMessage = "Ошибка при печати этикетки!";
				return false;
			}
			// Empty output fails without a message.
			if (labelBytes.Length == 0)
			{
				return false;
			}
			// This path always writes to lp0, whatever the template's USB port.
			using (FileStream usbStream = new FileStream("/dev/usb/lp0", FileMode.Open))
			{
				usbStream.Write(labelBytes, 0, labelBytes.Length);
			}
			return true;
		}

		/// <summary>
		/// Печать на принтере Savema
		/// </summary>
		public static bool PrintFromSavema(string printerXML, string templateName)
		{
			// Renders with fixed arguments (300 dpi, vid 0x821, every other setting zero) and then
			// sends the rendered text to a network printer over TCP port 9100. It succeeds only
			// when the printer's reply lacks FAIL.
			try
			{
				using (new Benchmark("label rendering"))
				{
					// NO_PRINT forces zero copies in PrintLabel, and this path's ProtonName ends
					// in NO_PRINT, so a Quantity of 0 is raised to 1 here.
					if (printerXML.Contains("Quantity=\"0\""))
					{
						printerXML = printerXML.Replace("Quantity=\"0\"", "Quantity=\"1\"");
					}
					using (FileStream fileStream = new FileStream("/home/pi/xml.txt", FileMode.Create))
					{
						fileStream.Write(Encoding.Unicode.GetBytes(printerXML), 0, printerXML.Length * 2);
					}
					ushort vid = 0x821;
					if (Render(printerXML.Length * 2, useSeparator: false, useKnife: false, 300, vid, 0, 0, 0, 0, 0, disableForwardWait: false) == 0)
					{
						byte[] bytes = File.ReadAllBytes("/home/pi/error.txt");
						Global.ErrorMessage = Encoding.Unicode.GetString(bytes);
						Console.WriteLine(Global.ErrorMessage);
						return false;
					}
				}
			}
			catch (Exception ex)
			{
				Global.logger.AddRecord("Render error: " + ex.ToString(), Severity.Error);
				Global.ErrorMessage = "Ошибка рендера этикетки, печать отменена.";
				return false;
			}

			// Upper-cases ProtonName and removes the opening marker with its parenthesis and the
			// ")_NO_PRINT" suffix, leaving the host written between them.
			string savemaIp = Global.setting.ProtonName.ToUpper().Replace("SAVEMA(", "").Replace(")_NO_PRINT", "");
			try
			{
				//Считываем отрендеренный шаблон с данными
				string savemaXML = File.ReadAllText("/home/pi/temp.txt");

				//Подставляем имя шаблона, с которым будет печататься
				if (savemaXML.Contains("psp_mType"))
				{
					// The psp_mType token in the rendered output is replaced with the template's
					// name.
					savemaXML = savemaXML.Replace("psp_mType", templateName);
				}

				//Иницализируем TCP/IP клиента
				TcpClient client = new TcpClient();
				// Waits up to 20 seconds for the connection. On timeout it only logs, then reaches
				// the final return false.
				if (!client.BeginConnect(savemaIp, 9100, null, null).AsyncWaitHandle.WaitOne(20000, true) || !client.Connected)
				{
					Global.logger.AddRecord("Error connect to printer ip " + savemaIp, Severity.Error);
					Global.ErrorMessage = "Не удалось подключиться к принтеру";
				}
				else
				{
					//Передаем шаблон, сконвертированный в байты
					byte[] savemaXMLBytes = Encoding.GetEncoding(1251).GetBytes(savemaXML);
					NetworkStream stream = client.GetStream();
					stream.Write(savemaXMLBytes, 0, savemaXMLBytes.Length);

					//Проверка статуса печати, считываем ответ из сетевого потока
					StringBuilder sb = new StringBuilder();
					byte[] buffer = new byte[256];
					// At least one Read is done, which waits for the reply. Reading stops once no
					// more bytes are buffered.
					do
					{
						//Считываем ответ от принтера, конвертируя байты в  String
						int read = stream.Read(buffer, 0, buffer.Length);
						sb.Append(Encoding.UTF8.GetString(buffer, 0, read));
					}
					while (stream.DataAvailable);

					if (sb.ToString().Contains("FAIL"))
					{
						Global.logger.AddRecord("Error send template in printer Savema, response contains Fail", Severity.Error);
						Global.ErrorMessage = "Ошибка отправки задания.";
					}
					//После очередной печати сетевой поток закрывается, что бы каждый раз наново инициализировать
					stream.Close();
					//Соединение закрывается
					client.Close();
					// The reply is checked only for the text FAIL; any other reply counts as
					// success.
					return !sb.ToString().Contains("FAIL");
				}
			}
			catch (ArgumentNullException e)
			{
				Global.logger.AddRecord("Error connect to printer ip " + savemaIp + " eror" + e, Severity.Error);
				Global.ErrorMessage = "Не удалось подключиться к принтеру";
			}
			catch (SocketException e2)
			{
				Global.logger.AddRecord("Error connect to printer ip " + savemaIp + " eror" + e2, Severity.Error);
				Global.ErrorMessage = "Не удалось подключиться к принтеру";
			}
			catch (Exception e3)
			{
				Global.logger.AddRecord("Error connect to printer ip " + savemaIp + " eror" + e3, Severity.Error);
				Global.ErrorMessage = "Не удалось подключиться к принтеру";
			}
			return false;
		}

		/// <summary>
		/// Prints ready-made label XML on the first detected printer whose device file exists. It
		/// uses the same write, Render and sudo cp steps as PrintLabel.
		/// </summary>
		public static bool PrintXml(string xml)
		{
			Global.PrinterInfo printerInfo = default(Global.PrinterInfo);
			if (Global.printers.Count == 0)
			{
				// The probe result is ignored; an empty list simply leads to the no-printer
				// message below.
				PrinterCheck.StartPrinterChecking();
			}
			for (int i = 0; i < Global.printers.Count; i++)
			{
				if (File.Exists("/dev/usb/" + Global.printers[i].FileName))
				{
					printerInfo = Global.printers[i];
					break;
				}
			}
			if (string.IsNullOrEmpty(printerInfo.FileName))
			{
				Global.logger.AddErrorFormat("No printer connected to USB{0}", printerInfo.USBPort);
				Global.ErrorMessage = ((Global.printers.Count == 0) ? "Нет доступных принтеров" : $"К USB порту {printerInfo.USBPort} не подключен принтер!");
				return false;
			}
			int returnCode;
			try
			{
				using (FileStream fileStream = new FileStream("/home/pi/xml.txt", FileMode.Create))
				{
					fileStream.Write(Encoding.Unicode.GetBytes(xml), 0, xml.Length * 2);
				}
				bool disableForwardWait = printerInfo.setting.Manufacturer == Setting.Manufacturers.Godex && printerInfo.setting.DisableForwardWait;
				returnCode = Render(xml.Length * 2, printerInfo.setting.UseSeparator, false, printerInfo.setting.DPI, printerInfo.VID, printerInfo.setting.PrintingType, printerInfo.setting.Speed, printerInfo.setting.Density, printerInfo.setting.XOffset, printerInfo.setting.YOffset, disableForwardWait);
			}
			catch (Exception ex)
			{
				Global.logger.AddErrorFormat("Render error: {0}", ex);
				Global.ErrorMessage = "Ошибка рендера этикетки, печать отменена.";
				return false;
			}
			if (returnCode == 0)
			{
				byte[] bytes = File.ReadAllBytes("/home/pi/error.txt");
				Global.ErrorMessage = Encoding.Unicode.GetString(bytes);
				Console.WriteLine(Global.ErrorMessage);
				return false;
			}
			Console.WriteLine("Send task in printer");
			string copyArguments = $"cp /home/pi/temp.txt \"/dev/usb/{printerInfo.FileName.Replace("\"", "")}\"";
			Process.Start("sudo", copyArguments).WaitForExit(5000);
			Console.WriteLine("Task is print");
			return true;
		}

		/// <summary>
		/// Prints one copy of the single template named PALLET, using the document's last history
		/// record with its item and barcode. It fails when the template is missing or duplicated,
		/// the document is empty, or the item is not found.
		/// </summary>
		public static bool PrintPalletTemplate()
		{
			if (Global.printers.Count == 0)
			{
				PrinterCheck.StartPrinterChecking();
			}
			List<Template> templates = Database.SelectTemplateByName("PALLET");
			if (templates.Count != 1)
			{
				Global.logger.AddRecord((templates.Count == 0) ? "No found template PALLET" : "Found more 1 template PALLET", Severity.Warning);
				Global.ErrorMessage = ((templates.Count == 0) ? "Не найден шаблон PALLET" : "Найдено более 1 шаблона PALLET");
				return false;
			}
			if (Global.docHistoryRecords.Count == 0)
			{
				Global.logger.AddRecord("No docHistoryRecords", Severity.Warning);
				Global.ErrorMessage = "Нет товаров в документе!";
				return false;
			}
			Template template = templates[0];
			string printerBarcode = "";
			string printerLabel = "";
			// The last record in docHistoryRecords supplies all values for the pallet label.
			DocHistory docHistory = Global.docHistoryRecords[Global.docHistoryRecords.Count - 1];
			Item item = Database.SelectItemByExtId(docHistory.IdItem);
			if (item == null)
			{
				Global.logger.AddRecord("Not found item", Severity.Warning);
				Global.ErrorMessage = "Товар не найден!";
				return false;
			}
			Barcode barcode = Database.SelectBarcodeByBarcode(docHistory.ItemBarcode);
			// saveDB keeps its default of true, so expressions evaluated for this label may be
			// saved.
			return PrintLabel(docHistory, template, item, barcode, out printerBarcode, out printerLabel, 1);
		}
	}
}
