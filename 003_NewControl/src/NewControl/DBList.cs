/*
 * Static helpers that read and trim record lists held in the `source` of controls on MainForm and
 * DetailsForm. Each record type has a pair of methods. The List method copies the control's source
 * into a new typed list. The Remove method deletes one entry from the source itself, by position.
 * Both walk the same chain of form field, control and source. When any link is null they return an
 * empty list or do nothing, instead of raising a NullReferenceException.
 */
using ValroDor;
using System.Collections.Generic;
using System.Linq;

namespace NewControl
{
    public class DBList
    {
        /// <summary>
        /// The result is always a new List built by ToList, so adding to it or removing from it
        /// does not change the control's source. An empty list comes back both when a link is null
        /// and when source is simply empty.
        /// </summary>
        public static List <Barcode> BarcodeList()
        {
            if (MainForm.dbControl == null) return new List<Barcode>();
            if (MainForm.dbControl.barcodeControl == null) return new List<Barcode>();
            if (MainForm.dbControl.barcodeControl.source == null) return new List<Barcode>();

            // Cast<Barcode>() throws InvalidCastException while ToList enumerates if an element of
            // source cannot be cast to Barcode, so source must hold only this type.
            return MainForm.dbControl.barcodeControl.source.Cast<Barcode>().ToList();               
        }
        /// <summary>
        /// index is a position in source, not a record id, and it is not range-checked here. An
        /// index taken from a copy returned by BarcodeList matches only while source has not
        /// changed since that copy was made.
        /// </summary>
        public static void RemoveBarcode(int index)
        {
            if (MainForm.dbControl  == null) return ;
            if (MainForm.dbControl.barcodeControl == null) return;
            if (MainForm.dbControl.barcodeControl.source  == null) return ; 

            MainForm.dbControl.barcodeControl.source.RemoveAt(index);
        }


        /// <summary>
        /// Same contract as the barcode pair, but reading docControl under MainForm.dbControl.
        /// </summary>
        public static List <Document> DocumentList()
        {
            if (MainForm.dbControl == null) return new List<Document>();
            if (MainForm.dbControl.docControl == null) return new List<Document>();
            if (MainForm.dbControl.docControl.source == null) return new List<Document>();

            return MainForm.dbControl.docControl.source.Cast<Document>().ToList();  
        }
        public static void RemoveDocument(int index)
        {
            if (MainForm.dbControl == null) return ;
            if (MainForm.dbControl.docControl  == null) return ;
            if (MainForm.dbControl.docControl.source  == null) return ;

            MainForm.dbControl.docControl.source.RemoveAt(index); 
        }


        /// <summary>
        /// Item records come from itemControl; the three-step null chain is the same as for
        /// barcodes and documents.
        /// </summary>
        public static List <Item> ItemList()
        {
            if (MainForm.dbControl == null) return new List<Item>();
            if (MainForm.dbControl.itemControl == null) return new List<Item>();
            if (MainForm.dbControl.itemControl.source == null) return new List<Item>();

            return MainForm.dbControl.itemControl.source.Cast<Item>().ToList();
        }
        public static void RemoveItem(int index)
        {
            if (MainForm.dbControl == null) return;
            if (MainForm.dbControl.itemControl == null) return;
            if (MainForm.dbControl.itemControl.source  == null) return;
            MainForm.dbControl.itemControl.source.RemoveAt(index);
        }


        /// <summary>
        /// Templates follow the same pattern through templateControl.
        /// </summary>
        public static List <Template> TemplateList()
        {
            if (MainForm.dbControl == null) return new List<Template>();
            if (MainForm.dbControl.templateControl == null) return new List<Template>();
            if (MainForm.dbControl.templateControl.source == null) return new List<Template>();

            return MainForm.dbControl.templateControl.source.Cast<Template>().ToList(); 
        }
        public static void RemoveTemplate(int index)
        {
            if (MainForm.dbControl == null) return;
            if (MainForm.dbControl.templateControl == null) return;
            if (MainForm.dbControl.templateControl.source == null) return;
            MainForm.dbControl.templateControl.source.RemoveAt(index);
        }


        /// <summary>
        /// Users are read from usersControl, again three links deep under MainForm.dbControl.
        /// </summary>
        public static List <User> UserList()
        {
            if (MainForm.dbControl == null )  return new List<User>();
            if (MainForm.dbControl.usersControl == null) return new List<User>();
            if (MainForm.dbControl.usersControl.source == null) return new List<User>();

            return MainForm.dbControl.usersControl.source.Cast<User>().ToList(); 
        }
        public static void RemoveUser(int index)
        {
            if (MainForm.dbControl == null) return;
            if (MainForm.dbControl.usersControl == null) return;
            if (MainForm.dbControl.usersControl.source == null ) return;
            MainForm.dbControl.usersControl.source.RemoveAt(index);
        }


        /// <summary>
        /// The type is written in full as ValroDor.GlobalField, and the control is reached through
        /// the dbControl member named globalField.
        /// </summary>
        public static List <ValroDor.GlobalField> GlobalFieldList()
        {
            if (MainForm.dbControl == null )     return new List<ValroDor.GlobalField>();
            if (MainForm.dbControl.globalField == null) return new List<ValroDor.GlobalField>();
            if (MainForm.dbControl.globalField.source == null) return new List<ValroDor.GlobalField>();

            return MainForm.dbControl.globalField.source.Cast<ValroDor.GlobalField>().ToList();
        }
        public static void RemoveGlobalField(int index)
        {
            if (MainForm.dbControl == null) return;
            if (MainForm.dbControl.globalField == null) return;
            if (MainForm.dbControl.globalField.source == null ) return;
            MainForm.dbControl.globalField.source.RemoveAt(index);
        }


        /// <summary>
        /// User field descriptions sit one level higher, directly under MainForm.settingControl, so
        /// only two links are checked before reading source.
        /// </summary>
        public static List <UserFieldDescription> UserFieldList()
        {
            if (MainForm.settingControl == null ) return new List<UserFieldDescription>();
            if (MainForm.settingControl.source == null) return new List<UserFieldDescription>();

            return MainForm.settingControl.source.Cast<UserFieldDescription>().ToList(); 
        }
        public static void RemoveUserField(int index)
        {
            if (MainForm.settingControl == null) return;
            if (MainForm.settingControl.source == null) return; 
            MainForm.settingControl.source.RemoveAt(index);
        }


        /// <summary>
        /// Detail and history lists come from static controls on DetailsForm rather than MainForm.
        /// They therefore depend only on that form's docDetailControl and docHistoryControl being
        /// set.
        /// </summary>
        public static List <DocDetail> DocDetailList()
        {          
            if (DetailsForm.docDetailControl == null) return new List<DocDetail>();
            if (DetailsForm.docDetailControl.source  == null ) return new List<DocDetail>();

            return DetailsForm.docDetailControl.source.Cast<DocDetail>().ToList(); 
        }   
        public static void RemoveDocDetail(int index)
        {
            if (DetailsForm.docDetailControl == null) return;
            if (DetailsForm.docDetailControl.source == null) return;
            DetailsForm.docDetailControl.source.RemoveAt(index);
        }


        /// <summary>
        /// History records are read from docHistoryControl with the same two null checks as the
        /// detail list.
        /// </summary>
        public static List <DocHistory> DocHistoryList()
        {
            if (DetailsForm.docHistoryControl == null) return new List<DocHistory>();
            if (DetailsForm.docHistoryControl.source == null) return new List<DocHistory>();

            return DetailsForm.docHistoryControl.source.Cast<DocHistory>().ToList();
        }
        public static void RemoveDocHistory(int index)
        {
            if (DetailsForm.docHistoryControl == null) return;
            if (DetailsForm.docHistoryControl.source == null) return;
            DetailsForm.docHistoryControl.source.RemoveAt(index);
        }


        /// <summary>
        /// Status records are read from MainForm.controlControl, checked two links deep like the
        /// user field list.
        /// </summary>
        public static List<Status> StatusList()
        {
            if (MainForm.controlControl == null) return new List<Status>();
            if (MainForm.controlControl.source == null) return new List<Status>();

            return MainForm.controlControl.source.Cast<Status>().ToList();
        }
        public static void RemoveStatus(int index)
        {
            if (MainForm.controlControl == null) return;
            if (MainForm.controlControl.source == null) return;
            MainForm.controlControl.source.RemoveAt(index);
        }
    }
}
