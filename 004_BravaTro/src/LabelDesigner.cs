using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;

namespace ValroDor
{
    public class LabelDesigner
    {
        [DllImport("HexagonLabelPrinterDriver.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool Init(IntPtr Locale, int LocaleStringLength);

        [DllImport("HexagonLabelPrinterDriver.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool OpenDesigner(IntPtr Xml, int XmlStringLength, IntPtr ImagesDpi, int ImagesDpiStringLength, IntPtr OutXml, ref Int32 OutXmlStringBufLen);

        [DllImport("HexagonLabelPrinterDriver.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int Get_Last_Error(IntPtr errorString, ref Int32 errorStringBufLen);

        static bool init = false;

        public bool ShowDesigner( 
            string inXml,
            int dpi,
            out string outXml,
            out string errorString,
            List<UserFieldDescription> userFields
            )
        {
            if (init == false)
            {
                var s1 = Marshal.StringToHGlobalUni("ru_RUS");
                var r = Init(s1, 6);
                if (r == false)
                {
                    Marshal.FreeHGlobal(s1);
                    errorString = "Ошибка инициализации библиотеки";
                    outXml = "";
                    return false;
                }
                else
                {
                    Marshal.FreeHGlobal(s1);
                    init = true;
                }
            }

            outXml = "";
            errorString = "";

            if (string.IsNullOrEmpty(inXml))
            {
                inXml =
@"<?xml version=""1.0"" encoding=""UTF-8"" ?>
<Data>
<Formatting Height=""80"" Width=""60"">
</Formatting>
<Labels />
</Data>
";
            }

            XDocument document = XDocument.Parse(inXml);

            XElement formatting = document.Element("Data").Element("Formatting");

            formatting.Add(new XAttribute("BravaTro", "<DRIVER_KEY>"));

            if (userFields != null)
            {
                foreach (var item in userFields)
                {
                    if (item.Enable)
                    {
                        string tableName = "DOCUMENT";
                        switch (item.CurrentTable)
                        {
                            case UserFieldDescription.Table.Barcode: tableName = "BARCODE"; break;
                            case UserFieldDescription.Table.DocHistory: tableName = "DOCHISTORY"; break;
                            case UserFieldDescription.Table.Item: tableName = "ITEM"; break;
                            case UserFieldDescription.Table.GlobalField: tableName = "GLOBALFIELD"; break;
                        }
                        formatting.Add(new XElement("UserField",
                            new XAttribute("Table", tableName),
                            new XAttribute("Number", item.Number.ToString()),
                            new XAttribute("Name", item.Name))
                            );
                    }
                }
            }
            else
            {
                for (int i = 1; i <11; i++)
                {
                    formatting.Add(new XElement("UserField",
                        new XAttribute("Table", "DOCUMENT"),
                        new XAttribute("Number", i.ToString()),
                        new XAttribute("Name", "Поле " + i.ToString()))
                        );
                    formatting.Add(new XElement("UserField",
                        new XAttribute("Table", "DOCHISTORY"),
                        new XAttribute("Number", i.ToString()),
                        new XAttribute("Name", "Поле " + i.ToString()))
                        );
                }
                for (int i = 1; i <31; i++)
                {
                    formatting.Add(new XElement("UserField", 
                        new XAttribute("Table", "BARCODE"),
                        new XAttribute("Number", i.ToString()),
                        new XAttribute("Name", "Поле " + i.ToString()))
                        );
                    formatting.Add(new XElement("UserField",
                        new XAttribute("Table", "ITEM"),
                        new XAttribute("Number", i.ToString()),
                        new XAttribute("Name", "Поле " + i.ToString()))
                        );
                }
            }

            var out_c = Marshal.AllocHGlobal(104857600);    //100 Мб
            var s1_c = Marshal.StringToHGlobalUni(dpi.ToString());
            var n = @"<?xml version=""1.0"" encoding=""UTF-8"" ?>
" + document.ToString();
            var s2_c = Marshal.StringToHGlobalUni(n);                    
            Int32 c = 0;
            var res = OpenDesigner(s2_c, n.Length,
                s1_c, dpi.ToString().Length,
                out_c, ref c);
            if (res == true)
            {
                outXml = Marshal.PtrToStringUni(out_c);

                Marshal.FreeHGlobal(out_c);
                Marshal.FreeHGlobal(s1_c);
                Marshal.FreeHGlobal(s2_c);
            }
            else
            {
                var e = Marshal.AllocHGlobal(1048576);    //1 Мб
                Int32 L = 0;
                var er = Get_Last_Error(e, ref L);
                var value = Marshal.PtrToStringUni(e);
                Marshal.FreeHGlobal(e);

                errorString = value + " (ErrorCode " + er.ToString() + ")";

                Marshal.FreeHGlobal(out_c);
                Marshal.FreeHGlobal(s1_c);
                Marshal.FreeHGlobal(s2_c);
                return false;
            }
           
            return true;
        }
    }
}
