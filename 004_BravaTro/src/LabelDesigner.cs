/*
 * Opens the native label designer in HexagonLabelPrinterDriver.dll and returns the label layout it
 * produces. ShowDesigner initializes the library once per process and substitutes a blank layout
 * when none is given. It then adds a BravaTro attribute and a set of UserField elements to the
 * Formatting element. The XML and DPI go to OpenDesigner as unmanaged UTF-16 strings, and the
 * result is read back from a preallocated buffer. On failure it fetches the library's last error
 * text and code instead, and it frees the unmanaged blocks it allocated on both paths.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;

namespace ValroDor
{
    public class LabelDesigner
    {
        /// <summary>
        /// Init takes the locale as a pointer to a UTF-16 string plus its length in characters.
        /// </summary>
        [DllImport("HexagonLabelPrinterDriver.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool Init(IntPtr Locale, int LocaleStringLength);

        /// <summary>
        /// The input XML and DPI are passed as UTF-16 pointers with their lengths, and the native
        /// code writes the resulting XML into the OutXml buffer.
        /// </summary>
        [DllImport("HexagonLabelPrinterDriver.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool OpenDesigner(IntPtr Xml, int XmlStringLength, IntPtr ImagesDpi, int ImagesDpiStringLength, IntPtr OutXml, ref Int32 OutXmlStringBufLen);

        [DllImport("HexagonLabelPrinterDriver.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int Get_Last_Error(IntPtr errorString, ref Int32 errorStringBufLen);

        /// <summary>
        /// Shared by every LabelDesigner instance and set only after Init returns true, so a failed
        /// initialization is tried again on the next call.
        /// </summary>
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
                // "ru_RUS" is six characters long, which matches the 6 passed to Init.
                var localePtr = Marshal.StringToHGlobalUni("ru_RUS");
                var initialized = Init(localePtr, 6);
                if (initialized == false)
                {
                    // The locale string is freed whichever way Init returns.
                    Marshal.FreeHGlobal(localePtr);
                    errorString = "Ошибка инициализации библиотеки";
                    outXml = "";
                    return false;
                }
                else
                {
                    Marshal.FreeHGlobal(localePtr);
                    init = true;
                }
            }

            // Both out values are set here, so each later return leaves them assigned; errorString
            // stays "" on success.
            outXml = "";
            errorString = "";

            // Null or empty input becomes a blank 80 by 60 layout with no labels.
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

            // Parse throws XmlException on malformed XML; if there is no Data or Formatting
            // element, Element returns null and the Add below throws NullReferenceException.
            XDocument document = XDocument.Parse(inXml);

            XElement formatting = document.Element("Data").Element("Formatting");

            // If the input's Formatting element already carries a BravaTro attribute, Add throws
            // InvalidOperationException for the duplicate.
            formatting.Add(new XAttribute("BravaTro", "<DRIVER_KEY>"));

            // A null list adds the 80 default fields below, while an empty list adds none.
            if (userFields != null)
            {
                foreach (var item in userFields)
                {
                    if (item.Enable)
                    {
                        string tableName = "DOCUMENT";
                        // Any table value not listed here keeps "DOCUMENT".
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
                // Ten DOCUMENT and ten DOCHISTORY fields numbered 1 to 10, then thirty BARCODE and
                // thirty ITEM fields numbered 1 to 30, each named "Поле " plus its number.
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

            // The native designer writes its result XML into this 100 MB block.
            var outXmlPtr = Marshal.AllocHGlobal(104857600);    //100 Мб
            // The DPI travels as decimal text, so 203 becomes "203" with length 3.
            var dpiPtr = Marshal.StringToHGlobalUni(dpi.ToString());
            // The declaration is prepended because XDocument.ToString leaves it out.
            var xml = @"<?xml version=""1.0"" encoding=""UTF-8"" ?>
" + document.ToString();
            var xmlPtr = Marshal.StringToHGlobalUni(xml);                    
            Int32 outXmlLength = 0;
            var res = OpenDesigner(xmlPtr, xml.Length,
                dpiPtr, dpi.ToString().Length,
                outXmlPtr, ref outXmlLength);
            if (res == true)
            {
                // Reads UTF-16 characters up to the first null character.
                outXml = Marshal.PtrToStringUni(outXmlPtr);

                Marshal.FreeHGlobal(outXmlPtr);
                Marshal.FreeHGlobal(dpiPtr);
                Marshal.FreeHGlobal(xmlPtr);
            }
            else
            {
                var errorPtr = Marshal.AllocHGlobal(1048576);    //1 Мб
                Int32 errorLength = 0;
                var errorCode = Get_Last_Error(errorPtr, ref errorLength);
                var value = Marshal.PtrToStringUni(errorPtr);
                Marshal.FreeHGlobal(errorPtr);

                // Combines the text and the code, for example "text (ErrorCode 5)".
                errorString = value + " (ErrorCode " + errorCode.ToString() + ")";

                Marshal.FreeHGlobal(outXmlPtr);
                Marshal.FreeHGlobal(dpiPtr);
                Marshal.FreeHGlobal(xmlPtr);
                return false;
            }
           
            return true;
        }
    }
}
