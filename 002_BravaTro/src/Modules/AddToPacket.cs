using System;
using ValroDor;

namespace BravaTro
{
	public class AddToPacket
	{
		public static void Add()
		{
			DisplayTypes.ShowScanLabelBarcode();
			string barcode = "";
			while (string.IsNullOrEmpty(barcode))
				barcode = MainClass.scannedString;

			MainClass.scannedString = "";
			barcode = barcode.Replace(
				System.Convert.ToChar(0).ToString(), "");
			try
			{
				if (barcode == "CloseDocument" || barcode == "*2")
				{
					DocumentTools.CloseDocument();
					return;
				}
				if (barcode == "Cancel" || barcode == "*5")
				{
					return;
				}

				DocHistory node_book = Global.docHistoryRecords.Find(x => x.PrinterBarcode == barcode);

				if (node_book == null)
				{
					Global.ErrorMessage = "Не удалось найти такой штрихкод!";
					return;
				}
				if (node_book.PacketId == node_book.ExtId)
				{
					Global.ErrorMessage = "Нельзя добавить упаковку!";
					return;
				}

				DisplayTypes.ShowScanPacketBarcode();
				barcode = "";
				while (string.IsNullOrEmpty(barcode))
					barcode = MainClass.scannedString;

				MainClass.scannedString = "";
				barcode = barcode.Replace(
					System.Convert.ToChar(0).ToString(), "");
				if (barcode == "CloseDocument" || barcode == "*2")
				{
					DocumentTools.CloseDocument();
					return;
				}
				if (barcode == "Cancel" || barcode == "*5")
				{
					return;
				}
				
				if (barcode == "NoPacket" || barcode == "*00")
				{
					DocHistory docHistory = Global.docHistoryRecords.Find(x => x.ExtId == node_book.PacketId);
	
					if (docHistory == null)
					{
						Global.ErrorMessage = "Пакет не найден!";
						return;
					}
					
					docHistory.WeightBrutto -= node_book.WeightBrutto;
					docHistory.Price -= node_book.Price;
					Global.docHistoryRecords = DatabaseAccess.Database.UpdateDocHistoryRecord(docHistory, Global.docHistoryRecords, Global.setting);
					node_book.PacketId = "";
					Global.docHistoryRecords = DatabaseAccess.Database.UpdateDocHistoryRecord(node_book, Global.docHistoryRecords, Global.setting);
					return;
				}

				if (barcode == "CurrentPacket" || barcode == "000")
				{
					if (!Global.state.Packet)
					{
						Global.ErrorMessage = "Нет открытой упаковки";
						return;
					}
				}

				DocHistory packetForAdd =
					barcode == "CurrentPacket" || barcode == "000" ? Global.packetDocHistoryRecord
						: Global.docHistoryRecords.Find(x => x.PrinterBarcode == barcode);

				if (packetForAdd == null)
				{
					Global.ErrorMessage = "Не удалось найти пакет!";
					return;
				}

				Barcode packNode = DatabaseAccess.Database.SelectBarcodeByBarcode(packetForAdd.ItemBarcode);
				if (packNode == null)
				{
					Global.ErrorMessage = "Не удалось найти упаковочный штрихкод!";
					return;
				}
				if (Global.docHistoryRecords
					.FindAll(x => x.PacketId == packetForAdd.ExtId && x.ExtId != x.PacketId).Count >= packNode.MaxPacketCount &&
				    packNode.CountRule == Barcode.ValueRule.More)
				{
					Global.ErrorMessage = "Упаковка уже заполнена!";
					return;
				}
				double MinWeight = Global.setting.UseCommonMinWeight ? Global.setting.MinWeight : packNode.MinWeight;
				double MaxWeight = Global.setting.UseCommonMaxWeight ? Global.setting.MaxWeight : packNode.MaxWeight;
				var rule = Barcode.ValueRule.Exactly;
				if (Global.setting.UseCommonMaxWeight || Global.setting.UseCommonMinWeight)
				{
					if (MaxWeight >= MinWeight)
						rule = Barcode.ValueRule.More;
				}

				if (Global.setting.UseCommonMaxWeight || Global.setting.UseCommonMinWeight)
				{
					if (MaxWeight < MinWeight)
						rule = Barcode.ValueRule.Less;
				}

				if (!Global.setting.UseCommonMinWeight && !Global.setting.UseCommonMaxWeight)
				{
					rule = packNode.WeightRule;
				}

				if (rule == Barcode.ValueRule.More && packetForAdd.WeightBrutto + node_book.WeightBrutto >
				    MaxWeight)
				{
					Global.ErrorMessage = "Упаковка уже заполнена!";
					return;
				}

				if (Global.setting.PacketContentControl && node_book.IdItem != packetForAdd.IdItem)
				{
					Global.ErrorMessage = "Данный товар не может быть помещен в выбранную упаковку!";
					return;
				}

				DocHistory docHistory1 =
					Global.docHistoryRecords.Find(x => x.ExtId == node_book.PacketId);

				if (docHistory1 != null)
				{
					docHistory1.WeightBrutto -= node_book.WeightBrutto;
					docHistory1.Price -= node_book.Price;
					Global.docHistoryRecords = DatabaseAccess.Database.UpdateDocHistoryRecord(docHistory1,
						Global.docHistoryRecords, Global.setting);
				}

				packetForAdd.WeightBrutto += node_book.WeightBrutto;
				packetForAdd.Price += node_book.Price;
				node_book.PacketId = packetForAdd.ExtId;
				Global.docHistoryRecords =
					DatabaseAccess.Database.UpdateDocHistoryRecord(packetForAdd, Global.docHistoryRecords,
						Global.setting);
				Global.docHistoryRecords =
					DatabaseAccess.Database.UpdateDocHistoryRecord(node_book, Global.docHistoryRecords, Global.setting);
			}
			catch (Exception ex)
			{
				Global.logger.AddErrorFormat("AddToPacket error: {0}", new object[]
				{
					ex
				});
				Global.ErrorMessage = "Ошибка при добавлении в пакет!";
			}
		}
	}
}
