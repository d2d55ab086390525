/*
 * Wraps one open SqliteConnection in a Database facade: most record types (items, templates,
 * documents, document details and history, barcodes, settings, weighters, users, network configs,
 * global fields) get add, update, delete and select methods that pass the shared Connection to
 * that type's own members. Bulk resets drop a table and rebuild it from the type's Fields list
 * inside one transaction, and they report failure through an out string instead of throwing.
 * Document history can live in the database or only in a list the caller holds;
 * Setting.SaveDocDetails chooses per call. Maintenance helpers vacuum the file, switch the journal
 * mode and trim a table to a set number of rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace ValroDor
{
    /// <summary>
    /// Holds the connection and a closed flag; every data method reaches the database through
    /// Connection, so the connection must stay usable until Close.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Set once by Close and checked through ThrowIfClosed, so calling Close a second time
        /// throws DatabaseClosedException.
        /// </summary>
        bool m_closed;

        /// <summary>
        /// ComVisible(false) hides this property from COM clients; it has a public setter, so the
        /// connection can be swapped after construction.
        /// </summary>
        [ComVisible(false)]
        public SqliteConnection Connection { get; set; }
        
        
        /// <summary>
        /// Internal, so only code in the same assembly builds a Database; the constructor stores
        /// the connection as given and does not open it.
        /// </summary>
        internal Database(SqliteConnection connection)
        {
            this.Connection = connection;
            
        }
        
        private void ThrowIfClosed()
        {
            if (m_closed)
                throw new DatabaseClosedException();
        }
        /// <summary>
        /// Explicit transaction shared by StartTransaction, CommitTransaction and
        /// RollBackTransaction; it stays null until StartTransaction runs, so commit or rollback
        /// must come after a start.
        /// </summary>
        public SqliteTransaction transaction;
        public void StartTransaction()
        {
           // Each call replaces the stored transaction with a new one from BeginTransaction.
           transaction = Connection.BeginTransaction();
        }
        public void CommitTransaction()
        {
           transaction.Commit();
        }
        public void RollBackTransaction()
        {
             transaction.Rollback();
        }
        public void Close()
        {
            ThrowIfClosed();
            // The flag is set before the connection is closed, so it stays set even if
            // Connection.Close throws.
            m_closed = true;
            Connection.Close();
        }

        /// <summary>
        /// Records the removal of an object with this external id and type number as one
        /// DELETED_OBJECTS row; the values go in as parameters, so extId is never spliced into the
        /// SQL text.
        /// </summary>
        public void MarkObjectRemoval(string extId, int type)
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                sqliteCommand.CommandText = "INSERT INTO DELETED_OBJECTS (ext_id, obj_type) VALUES(@ext_id, @obj_type)";

                sqliteCommand.Parameters.Add(new SqliteParameter("@ext_id", extId));
                sqliteCommand.Parameters.Add(new SqliteParameter("@obj_type", type));

                sqliteCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every DELETED_OBJECTS row that matches both ext_id and obj_type, so duplicate
        /// marks from repeated MarkObjectRemoval calls all go at once; no match is not an error.
        /// </summary>
        public void UnmarkObjectRemoval(string extId, int type)
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                sqliteCommand.CommandText = "DELETE FROM DELETED_OBJECTS WHERE ext_id = @ext_id AND obj_type = @obj_type";

                sqliteCommand.Parameters.Add(new SqliteParameter("@ext_id", extId));
                sqliteCommand.Parameters.Add(new SqliteParameter("@obj_type", type));

                sqliteCommand.ExecuteNonQuery();
            }
        }

        public void ClearRemovalTable()
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                // Empties DELETED_OBJECTS with a plain DELETE, without a transaction or table
                // rebuild, unlike the DeleteAll methods.
                sqliteCommand.CommandText = "DELETE FROM DELETED_OBJECTS";

                sqliteCommand.ExecuteNonQuery();
            }
        }

        public Item CreateItem(string extId)
        {
            // Builds an in-memory Item with only ExtId set; nothing reaches the database until
            // AddItem.
            return new Item { ExtId = extId };
        }

        //Методы для работы с объектом "проект"
        public void AddItem(Item item)
        {
            // Item, Template, Document and the other record types carry their own SQL; these
            // wrappers only hand them the shared connection.
            item.Add(Connection);
        }
        
        public void UpdateItem(Item item)
        {
            item.Update(Connection);
        }
        
        public void DeleteItem(Item item)
        {
             item.Delete(Connection);
        }
        
        public Item[] SelectItems()
        {
            return Item.Select(Connection);
        }
        
        public Item SelectItemByExtId(string extId){
            return Item.SelectByExtId(Connection, extId);
        }
        
        public  List<Barcode> SelectBarcodesForItem(Item item)
        {
            // Looks barcodes up by the item's ExtId, so item must not be null.
            return Barcode.SelectBarcodesForItemId(item.ExtId,Connection);
        }
        
        /// <summary>
        /// Empties ITEMS by dropping it and recreating it from Item.Fields, both inside one
        /// transaction. Returns true with an empty error, or false with the exception text after
        /// rollback.
        /// </summary>
        public bool DeleteAllItems(out string error)
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                using (SqliteTransaction transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        sqliteCommand.CommandText = "DROP TABLE ITEMS";
                        sqliteCommand.ExecuteNonQuery();
                        // RequestBuilder builds the CREATE TABLE text from the field list; two
                        // line breaks are appended before it runs.
                        sqliteCommand.CommandText = RequestBuilder.TableCreateRequest("ITEMS", Item.Fields) + "\r\n\r\n";
                        sqliteCommand.ExecuteNonQuery();

                        transaction.Commit();

                        error = "";
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Because DROP and CREATE ran in the same transaction, rolling back brings
                        // the dropped table back.
                        transaction.Rollback();
                        error = ex.ToString();
                        return false;
                    }
                    
                   
                }
            }
        }
        
      

        //Методы для работы с объектом "шаблон"
        public Template CreateTemplate(string extId)
        {
            return new Template { ExtId = extId };
        }

        public void AddTemplate(Template template)
        {
            template.Add(Connection);
        }

        public void UpdateTemplate(Template template)
        {
            template.Update(Connection);
        }

        public void DeleteTemplate(Template template)
        {
            template.Delete(Connection);
        }
        
        public Template[] SelectTemplates()
        {
            return Template.SelectTemplates(Connection);
        }

        public Template SelectTemplateByExtId(string extId){
            return Template.SelectByExtId(Connection, extId);
        }

        /// <summary>
        /// Returns a list, so several templates with the same name can all come back.
        /// </summary>
        public List<Template> SelectTemplateByName(string name){
            return Template.SelectByName(Connection, name);
        }

        public Barcode[] SelectBarcodesForTemplate(Template template)
        {
            return Barcode.SelectBarcodesForTemplate(template.ExtId,Connection);
        }
        
        /// <summary>
        /// Same drop-and-recreate reset as DeleteAllItems, applied to TEMPLATES with
        /// Template.Fields.
        /// </summary>
        public bool DeleteAllTemplates(out string error)
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                using (SqliteTransaction transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        sqliteCommand.CommandText = "DROP TABLE TEMPLATES";
                        sqliteCommand.ExecuteNonQuery();
                        sqliteCommand.CommandText = RequestBuilder.TableCreateRequest("TEMPLATES", Template.Fields) + "\r\n\r\n";
                        sqliteCommand.ExecuteNonQuery();

                        transaction.Commit();

                        error = "";
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        error = ex.ToString();
                        return false;
                    }
                    
                }
            }
        }
        
        
        //Методы для работы с объектом "документ"
        public Document CreateDocument(string extId)
        {
            return new Document { ExtId = extId };
        }
        
        public void AddDocument(Document doc)
        {
            doc.Add(Connection);
        }

        public void DeleteDocument(Document doc)
        {
            doc.Delete(Connection);
        }

        public void UpdateDocument(Document doc)
        {
            doc.Update(Connection);
        }
        
        public Document SelectDocumentByExtId(string extId)
        {
            return Document.SelectByExtId(Connection, extId);
        }

        public Document[] SelectDocuments()
        {
            return Document.Select(Connection);
        }
    
        /// <summary>
        /// Resets DOC_HISTORY, then DOC_DETAILS, then DOCS, stopping at the first failure and
        /// passing its error out. Each step commits its own transaction, so when a later step
        /// fails, the earlier tables are already emptied.
        /// </summary>
        public bool DeleteAllDocs(out string error)
        {
            string err;
            if(!DeleteAllDocHistoryRecords(out err)) { error = err; return false;}

            else if (!DeleteAllDocDetails(out err)){ error = err; return false;}
            
            else
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                using (SqliteTransaction transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        sqliteCommand.CommandText = "DROP TABLE DOCS";
                        sqliteCommand.ExecuteNonQuery();
                        sqliteCommand.CommandText = RequestBuilder.TableCreateRequest("DOCS", Document.Fields) + "\r\n\r\n";
                        sqliteCommand.ExecuteNonQuery();

                        transaction.Commit();
                        error = "";
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        // This reset and the DOC_HISTORY one prefix the error with the table name;
                        // the other resets return the bare exception text.
                        error = string.Format("Failed to drop DOCS table, error: {0}", ex.ToString());
                        return false;
                    }
                    
                }
            }
        }
        
        //Методы для работы с объектом "история документа"
        
        public DocHistory CreateDocHistoryRecord(string extId)
        {
            return new DocHistory { ExtId = extId };
        }
        
        /// <summary>
        /// Links the record to doc by copying doc.ExtId into IdDoc. It writes the record to the
        /// database only when SaveDocDetails is on, and in both cases appends a
        /// property-by-property copy to the caller's list. Because the list holds a copy, later
        /// edits to docHistoryRecord do not reach it until UpdateDocHistoryRecord swaps the entry.
        /// The same list instance is returned.
        /// </summary>
        public List<DocHistory> AddDocHistoryRecordToDocument(Document doc, DocHistory docHistoryRecord,List<DocHistory> docHistoryRecords, Setting settings)
        {
            docHistoryRecord.IdDoc = doc.ExtId;
            if(settings.SaveDocDetails)
                docHistoryRecord.Add(Connection);
            // Only the properties named here are carried over to the list copy.
            DocHistory dh = new DocHistory()
            {
                ExtId = docHistoryRecord.ExtId,
                IdDoc = docHistoryRecord.IdDoc,
                IdDocDetail = docHistoryRecord.IdDocDetail,
                WeightBrutto = docHistoryRecord.WeightBrutto,
                WeightNetto = docHistoryRecord.WeightNetto,
                Price = docHistoryRecord.Price,
                BestBefore = docHistoryRecord.BestBefore,
                PrintDateTime = docHistoryRecord.PrintDateTime,
                IdItem = docHistoryRecord.IdItem,
                ItemBarcode = docHistoryRecord.ItemBarcode,
                PrinterBarcode = docHistoryRecord.PrinterBarcode,
                PacketId = docHistoryRecord.PacketId,
                BadDocDetail = docHistoryRecord.BadDocDetail,
                Reject = docHistoryRecord.Reject,
                PrinterLabel = docHistoryRecord.PrinterLabel,
                Number = docHistoryRecord.Number,
                F = docHistoryRecord.F
            };
            docHistoryRecords.Add(dh);
            return docHistoryRecords; 
        }

        /// <summary>
        /// Writes the record when SaveDocDetails is on, then replaces the list entry with the same
        /// ExtId. Example: list [A, B, C] with an updated B becomes [A, C, B], since the old entry
        /// is removed and the new one appended. A record whose ExtId is not in the list is not
        /// added.
        /// </summary>
        public List<DocHistory> UpdateDocHistoryRecord(DocHistory docHistoryRecord,List<DocHistory> docHistoryrecords, Setting settings)
        {
           
            if (settings.SaveDocDetails) 
            {
             // A null PrinterBarcode becomes an empty string before the database update; the
             // in-memory path keeps null.
             if(docHistoryRecord.PrinterBarcode == null)
                    docHistoryRecord.PrinterBarcode = "";
             docHistoryRecord.Update(Connection);
            }

            int i = docHistoryrecords.FindIndex(x => x.ExtId == docHistoryRecord.ExtId);
            if(i>=0)
            {
                docHistoryrecords.RemoveAt(i);
                // The passed object itself goes into the list, not a copy, so the caller's later
                // edits show through.
                docHistoryrecords.Add(docHistoryRecord);
            }
            return docHistoryrecords;
        }

        /// <summary>
        /// Deletes from the database whatever SaveDocDetails says, then removes the first list
        /// entry with the same ExtId if one exists.
        /// </summary>
        public List<DocHistory> DeleteDocHistoryRecord(DocHistory docHistoryRecord,List<DocHistory> docHistoryRecords)
        {
            docHistoryRecord.Delete(Connection);
            int i = docHistoryRecords.FindIndex(x => x.ExtId == docHistoryRecord.ExtId);
            if (i >= 0)
            {
                docHistoryRecords.RemoveAt(i);
            }
            return docHistoryRecords;
        }

        /// <summary>
        /// The selectors below read from the database when SaveDocDetails is on and otherwise
        /// search the caller's list; this one returns the first list match by ExtId, or null.
        /// </summary>
        public DocHistory SelectDocHistoryRecordByExtId(string ExtID, List<DocHistory> docHistoryRecords, Setting settings)
        {
            if(settings.SaveDocDetails)
                return DocHistory.SelectDocHistoryByExtId(Connection, ExtID);
            else
                return docHistoryRecords.Find(x => x.ExtId == ExtID);
        }
        
        /// <summary>
        /// In memory, FindLast returns the most recently appended record with this printer barcode,
        /// or null when none matches.
        /// </summary>
        public DocHistory SelectDocHistoryRecordByPrinterBarcode(string printerBarcode, List<DocHistory> docHistoryRecords, Setting settings)
        {
            if(settings.SaveDocDetails)
                return DocHistory.SelectDocHistoryRecordByPrinterBarcode(Connection, printerBarcode);
            else
                return docHistoryRecords.FindLast(x=> x.PrinterBarcode == printerBarcode);
        }

        /// <summary>
        /// FindAll returns an empty list, not null, when no record carries this packet id.
        /// </summary>
        public List<DocHistory> SelectDocHistoryRecordsByPacketId(string packetID, List<DocHistory> docHistoryRecords, Setting settings)
        {
            if (settings.SaveDocDetails)
                return DocHistory.SelectDocHistoryRecordsByPacketId(Connection, packetID);
            else
                return docHistoryRecords.FindAll(x => x.PacketId == packetID);
        }
        /// <summary>
        /// Matches IdDoc against doc.ExtId, so doc must not be null.
        /// </summary>
        public List<DocHistory> SelectDocHistoryRecordsByDocId(Document doc, List<DocHistory> docHistoryRecords, Setting settings)
        {
            if (settings.SaveDocDetails)
                return DocHistory.SelectDocHistoryRecordsByDocId(Connection, doc.ExtId);
            else
                return docHistoryRecords.FindAll(x => x.IdDoc == doc.ExtId);
        }
        
        /// <summary>
        /// Matches IdDocDetail against docDetail.ExtId, so docDetail must not be null.
        /// </summary>
        public List<DocHistory> SelectDocHistoryRecordsByDocDetailId(DocDetail docDetail, List<DocHistory> docHistoryRecords, Setting settings)
        {
            if (settings.SaveDocDetails)
                return DocHistory.SelectDocHistoryRecordsByDocDetailId(Connection, docDetail.ExtId);
            else
                return docHistoryRecords.FindAll(x => x.IdDocDetail == docDetail.ExtId);
        }

        //Выборка из базы без списка в памяти (NewControl)
        public List<DocHistory> SelectDocHistoryRecordsByDocId(Document doc)
        {
            // These overloads always query the database and ignore any in-memory list or setting.
            return DocHistory.SelectDocHistoryRecordsByDocId(Connection, doc.ExtId);
        }

        public List<DocHistory> SelectDocHistoryRecordsByDocDetailId(DocDetail docDetail)
        {
            return DocHistory.SelectDocHistoryRecordsByDocDetailId(Connection, docDetail.ExtId);
        }

        public void DeleteDocumentDetail(DocHistory docHistoryRecord)
        {
            // Removes the given history record from the database only; any in-memory list is left
            // as it is.
            docHistoryRecord.Delete(Connection);
        }
        
        /// <summary>
        /// Resets DOC_HISTORY with the same drop-and-recreate transaction; DeleteAllDocs calls it
        /// first.
        /// </summary>
        public bool DeleteAllDocHistoryRecords(out string error)
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                using (SqliteTransaction transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        sqliteCommand.CommandText = "DROP TABLE DOC_HISTORY";
                        sqliteCommand.ExecuteNonQuery();
                        sqliteCommand.CommandText = RequestBuilder.TableCreateRequest("DOC_HISTORY", DocHistory.Fields) + "\r\n\r\n";
                        sqliteCommand.ExecuteNonQuery();

                        transaction.Commit();
                        error = "";
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        error = string.Format("Failed to drop DOC_HISTORY table, error: {0}", ex.ToString());
                        return false;
                    }

                }
            }
        }
        
        //Методы для работы с объектом "баркод для итемов"
        public Barcode CreateBarcode(string Code)
        {
            Barcode b = new Barcode();
            // Unlike the other Create methods, ExtId is a fresh GUID string and not a caller
            // value; only Code comes from the caller.
            b.ExtId = Guid.NewGuid().ToString();
            b.Code = Code;
            return b;
        }
        
        public void AddBarcode(Barcode barcode)
        {
            barcode.Add(Connection);
        }
        
        public void DeleteBarcode(Barcode barcode)
        {
            barcode.Delete(Connection);
        }
        public void DeleteBarcodeByCode(Barcode barcode)
        {
            // Deletes through Barcode.DeleteByCode using only the Code, whereas DeleteBarcode
            // calls the instance Delete.
            Barcode.DeleteByCode(Connection,barcode.Code);
        }
        
        public void UpdateBarcode(Barcode barcode)
        {
            barcode.Update(Connection);
        }

        public void UpdateBarcodeList(List<Barcode> barcodes)
        {
          // Passes the whole list to Barcode.UpdateList in one call.
          Barcode.UpdateList(Connection,barcodes);
        }
        
        public Barcode[] SelectBarcodes()
        {
            return Barcode.SelectBarcodes(Connection);
        }
        
        public Barcode SelectBarcodeByBarcode(string Code)
        {
            return Barcode.SelectBarcodeByBarcode(Connection, Code);
        }
        
        public Barcode SelectBarcodeByExtId(string ExtId)
        {
            return Barcode.SelectBarcodeByExtId(Connection, ExtId);
        }

        public Item SelectItemByBarcode(string barcode)
        {
            // Resolves the item through the Barcode class, not through Item.
            return Barcode.SelectItemByBarcode(Connection, barcode);
        }

        public Template SelectTemplateByBarcode(string barcode)
        {
            return Barcode.SelectTemplateByBarcode(Connection, barcode);
        }
        
        
        /// <summary>
        /// Same drop-and-recreate reset for ITEM_BARCODES with Barcode.Fields.
        /// </summary>
        public bool DeleteAllBarcodes(out string error)
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                using (SqliteTransaction transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        sqliteCommand.CommandText = "DROP TABLE ITEM_BARCODES";
                        sqliteCommand.ExecuteNonQuery();
                        sqliteCommand.CommandText = RequestBuilder.TableCreateRequest("ITEM_BARCODES", Barcode.Fields) + "\r\n\r\n";
                        sqliteCommand.ExecuteNonQuery();
                        transaction.Commit();

                        error = "";
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        error = ex.ToString();
                        return false;
                    }
                    
                }
            }
        }

        //Методы для работы с объектом "настройки"
        public Setting GetSettings()
        {
            // Gives the same result as SelectActiveSettings, which it calls.
            return SelectActiveSettings();
        }

        public void AddSettings(Setting settings)
        {
            settings.Add(Connection);
        }

        public void DeleteSettings(Setting settings)
        {
            settings.Delete(Connection);
        }
        /// <summary>
        /// SetSettings and UpdateSettings both call Update on the given settings.
        /// </summary>
        public void SetSettings(Setting settings)
        {
            settings.Update(Connection);
        }

        public void UpdateSettings(Setting settings)
        {
           settings.Update(Connection);
        }

        public Setting SelectActiveSettings()
        {
            return Setting.SelectActiveSettings(Connection);
        }

        public Setting[] SelectSettings()
        {
            return Setting.SelectSettings(Connection);
        }

        //Методы для работы с весовым индикаторами

        public void AddWeighter(Weighters weighter)
        {
            weighter.Add(Connection);
        }
        public void DeleteWeighter(Weighters weighter)
        {
            weighter.Delete(Connection);
        }
        public void UpdateWeighter(Weighters weighter)
        {
            weighter.Update(Connection);
        }

        public Weighters[] SelectWeighters()
        {
            return Weighters.SelectWeighters(Connection);
        }
        public Weighters SelectWeightersByExtId(string ExtId)
        {
            return Weighters.SelectWeighterByExtId(Connection, ExtId);
        }

        //Методы для работы с User_Id

        public User CreateUser(string ext_id)
        {
            User user = new User();
            user.ExtId = ext_id;
            return user;
        }
        public void AddUserID(User User_ID)
        {
            User_ID.Add(Connection);
        }
        public void DeleteUserID(User User_ID)
        {
            User_ID.Delete(Connection);
        }
        public void UpdateUserID(User User_ID)
        {
            User_ID.Update(Connection);
        }

        public bool UserIDChecker(string User_Id)
        {
            // Returns whatever User.UserIDChecker reports for this user id string.
            return User.UserIDChecker(Connection, User_Id);
        }


        public User[] SelectUsers()
        {
            return User.Select(Connection);
        }
        public User SelectUsersByExtId(string Ext_Id)
        {
            return User.SelectByExtId(Connection, Ext_Id);
        }
        public User SelectUsersByUserId(string User_Id)
        {
            return User.SelectByUserId(Connection, User_Id);
        }


        /// <summary>
        /// Resets USERS_ID from User.Fields; returns false with the exception text if the drop or
        /// create fails.
        /// </summary>
        public bool DeleteAllUsers(out string error)
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                using (SqliteTransaction transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        sqliteCommand.CommandText = "DROP TABLE USERS_ID";
                        sqliteCommand.ExecuteNonQuery();
                        sqliteCommand.CommandText = RequestBuilder.TableCreateRequest("USERS_ID", User.Fields) + "\r\n\r\n";
                        sqliteCommand.ExecuteNonQuery();

                        transaction.Commit();

                        error = "";
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        error = ex.ToString();
                        return false;
                    }


                }
            }
        }

        //Методы для работы с объектом "детали документа"
        public DocDetail CreateDocDetail(string extId)
        {
            return new DocDetail { ExtId = extId };
        }
        public void AddDocDetail(DocDetail docDetail)
        {
            docDetail.Add(Connection);
        }

        public void UpdateDocDetail(DocDetail docDetail)
        {
            docDetail.Update(Connection);
        }

        public void DeleteDocDetail(DocDetail docDetail)
        {
            docDetail.Delete(Connection);
        }

        public DocDetail SelectDocDetailByExtId(string extId)
        {
            return DocDetail.SelectByExtId(Connection, extId);
        }
        public List<DocDetail> SelectDocDetailsByDocId(string DocId)
        {
            // Matches details on the document's external id passed as a string.
            return DocDetail.SelectByExtDocId(Connection, DocId);
        }
        public List<DocDetail> SelectDocDetails()
        {
            return DocDetail.Select(Connection);
        }
        /// <summary>
        /// Resets DOC_DETAILS; DeleteAllDocs runs it second, after DOC_HISTORY.
        /// </summary>
        public bool DeleteAllDocDetails(out string error)
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                using (SqliteTransaction transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        sqliteCommand.CommandText = "DROP TABLE DOC_DETAILS";
                        sqliteCommand.ExecuteNonQuery();
                        sqliteCommand.CommandText = RequestBuilder.TableCreateRequest("DOC_DETAILS", DocDetail.Fields) + "\r\n\r\n";
                        sqliteCommand.ExecuteNonQuery();

                        transaction.Commit();

                        error = "";
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        error = ex.ToString();
                        return false;
                    }

                }
            }
        }

        //Методы для работы с объектом "сетевые настройки"
        public NetworkConfig CreateNetworkConfig(string extId)
        {
            return new NetworkConfig { ExtId = extId };
        }
        public void AddNetworkConfig(NetworkConfig networkConfig)
        {
            networkConfig.Add(Connection);
        }

        public void UpdateNetworkConfig(NetworkConfig networkConfig)
        {
            networkConfig.Update(Connection);
        }

        public void DeleteNetworkConfig(NetworkConfig networkConfig)
        {
            networkConfig.Delete(Connection);
        }
       
        public NetworkConfig[] SelectNetworkConfigs()
        {
            return NetworkConfig.SelectNetworkConfigs(Connection);
        }

        public void UpdateUserField(UserFieldDescription userField)
        {
            // User field descriptions only get update and select here; ClearUserFields removes
            // them in bulk.
            userField.Update(Connection);
        }

        //Очистка описаний пользовательских полей (в базе для выгрузки на устройство только настроек)
        public void ClearUserFields()
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                // Plain DELETE with no transaction; the table structure stays in place.
                sqliteCommand.CommandText = "DELETE FROM USER_FIELD";
                sqliteCommand.ExecuteNonQuery();
            }
        }

        public UserFieldDescription[] SelectUserFields()
        {
            return UserFieldDescription.Select(Connection);
        }

        public UserFieldDescription[] SelectUserFieldsByTable(UserFieldDescription.Table table)
        {
            return UserFieldDescription.SelectByTable(Connection, table);
        }

        public UserFieldDescription SelectUserFieldByTableAndNumber(UserFieldDescription.Table table, int number)
        {
            return UserFieldDescription.SelectByTableAndNumber(Connection, table, number);
        }

        public GlobalField CreateGlobalField(string ext_id)
        {
            GlobalField gl = new GlobalField();
            gl.ExtId = ext_id;
            return gl;
        }
        public void AddGlobalField(GlobalField Global_Field)
        {
            Global_Field.Add(Connection);
        }
        public void DeleteGlobalField(GlobalField Global_Field)
        {
            Global_Field.Delete(Connection);

        }
        public void UpdateGlobalField(GlobalField Global_Field)
        {
           Global_Field.Update(Connection);
        }

        public GlobalField[] SelectGlobalField()
        {
            return GlobalField.Select(Connection);
        }
        public GlobalField SelectGlobalFieldByExtId(string Ext_Id)
        {
            return GlobalField.SelectByExtId(Connection, Ext_Id);
        }

        public GlobalField SelectGlobalFieldByKeyInput(string Key_Input)
        {
            return GlobalField.SelectByKeyInput(Connection,Key_Input);
        }

        /// <summary>
        /// Resets GLOBAL_FIELD from GlobalField.Fields in one transaction.
        /// </summary>
        public bool DeleteAllGlobalField(out string error)
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                using (SqliteTransaction transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        sqliteCommand.CommandText = "DROP TABLE GLOBAL_FIELD";
                        sqliteCommand.ExecuteNonQuery();
                        sqliteCommand.CommandText = RequestBuilder.TableCreateRequest("GLOBAL_FIELD", GlobalField.Fields) + "\r\n\r\n";
                        sqliteCommand.ExecuteNonQuery();

                        transaction.Commit();

                        error = "";
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        error = ex.ToString();
                        return false;
                    }


                }
            }
        }

        /// <summary>
        /// Runs VACUUM to rebuild the database file and reclaim space left by deleted rows; failure
        /// comes back through error and false instead of an exception.
        /// </summary>
        public bool Vacuum(out string error)
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                try
                {
                    sqliteCommand.CommandText = "VACUUM";
                    sqliteCommand.ExecuteNonQuery();
                    error = "";

                }
                catch (Exception ex)
                {
                    error = string.Format("Failed to VACUUM database, error: {0}", ex.ToString());
                    return false;
                }
            }

            return (true);
        }

        /// <summary>
        /// Turns off SQLite's rollback journal on this connection, so a write that stops partway
        /// cannot be rolled back from a journal.
        /// </summary>
        public void disableJournal_mode()
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                sqliteCommand.CommandText = "PRAGMA journal_mode=OFF";
                sqliteCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Restores DELETE journal mode, where the rollback journal file is deleted at the end of
        /// each transaction.
        /// </summary>
        public void enableJournal_mode()
        {
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
                sqliteCommand.CommandText = "PRAGMA journal_mode=DELETE";
                sqliteCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Keeps only leaveCount rows of tableName by copying the kept rows into a temporary table,
        /// dropping the original, renaming the copy and vacuuming. Journaling is off for the run
        /// and is switched back on before the success return and on the transaction and VACUUM
        /// error paths.
        /// </summary>
        public bool LeaveNumberOfLinesInTheTable(string tableName, int leaveCount, out string error)
        {
            // The name is spliced into SQL text, so it must be a plain identifier: a letter or
            // underscore followed by letters, digits or underscores.
            if (string.IsNullOrEmpty(tableName) || !Regex.IsMatch(tableName, "^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                error = $"LeaveNumberOfLinesInTheTable: Недопустимое имя таблицы {tableName}";
                return false;
            }
            disableJournal_mode();
            error = "";
            using (SqliteCommand sqliteCommand = Connection.CreateCommand())
            {
            

                sqliteCommand.CommandText = $"SELECT COUNT(*) FROM {tableName}";
                SqliteDataReader curReader = sqliteCommand.ExecuteReader();
                // COUNT(*) yields one row, so this branch is taken only if the reader reports no
                // rows.
                if (!curReader.HasRows)
                {
                    error =
                        $"LeaveNumberOfLinesInTheTable: Ошибка получения количества записей в таблице {tableName}";
                    return false;
                }
                else
                {
                    curReader.Read();
                    int count = curReader.GetInt32(0);
                    // The reader is closed before the same command is reused for the rebuild.
                    curReader.Close();
                    // Nothing is deleted when the table already has leaveCount rows or fewer, and
                    // the method still returns true.
                    if (count > leaveCount)
                    {
                        // Example: 1200 rows with leaveCount 1000 gives deleteCount 200.
                        int deleteCount = count - leaveCount;

                        using (SqliteTransaction transaction = Connection.BeginTransaction())
                        {
                            try
                            {
                                // The CREATE statement is built from DocHistory.Fields under
                                // tableName; Replace then turns every occurrence of tableName in
                                // that text into tableName_TMP.
                                sqliteCommand.CommandText = RequestBuilder.TableCreateRequest(tableName, DocHistory.Fields);
                                sqliteCommand.CommandText = sqliteCommand.CommandText.Replace(tableName, tableName + "_TMP");
                                // With 1200 rows and 200 to delete, OFFSET 200 skips the first 200
                                // rows the SELECT yields and LIMIT 1200 copies the remaining 1000;
                                // with no ORDER BY, SQLite's scan order decides which rows come
                                // first.
                                sqliteCommand.CommandText += $"insert into {tableName}_TMP select * from {tableName} LIMIT {count} OFFSET {deleteCount};";

                                sqliteCommand.CommandText += $"DROP TABLE {tableName};";
                                sqliteCommand.CommandText += $"ALTER TABLE {tableName}_TMP RENAME TO {tableName};";

                                // All statements sit in one command text and run as a single call
                                // inside the transaction.
                                sqliteCommand.ExecuteNonQuery();
                                transaction.Commit();

                            }
                            catch (Exception ex)
                            {
                                enableJournal_mode();
                                transaction.Rollback();
                                error = string.Format("Failed to truncate table {0}, error: {1}", tableName, ex.ToString());
                                return false;
                            }

                            // VACUUM runs after the commit, to shrink the file once the old table
                            // is gone.
                            try
                            {
                                sqliteCommand.CommandText = "VACUUM";
                                sqliteCommand.ExecuteNonQuery();

                            }
                            catch (Exception ex)
                            {
                                enableJournal_mode();
                                error = string.Format("Failed to VACUUM database, error: {0}", ex.ToString());
                                // Unlike the other failures this rethrows, so the caller gets the
                                // exception and the error string does not reach it.
                                throw;
                            }
                        }
                    }

                }
               
                enableJournal_mode();
                return (true);
            }
        }

    }

    /// <summary>
    /// Thrown by ThrowIfClosed when Close is called on a Database that is already closed.
    /// </summary>
    internal class DatabaseClosedException : Exception
    {
        public DatabaseClosedException() { }
    }

    /// <summary>
    /// Plain holder that pairs a Database with an ipAddress string and a Port number; every member
    /// is a public field and there is no logic.
    /// </summary>
    public class Data
    {
        public Database database;
        public string ipAddress;
        public int Port;
        
        public Data()
        {
        }
    }

    /// <summary>
    /// Plain holder of an ipAddress, a Port and a Parameters array of flags; it has no logic of its
    /// own.
    /// </summary>
    public class ClearParametrs
    {
        public string ipAddress;
        public int Port;
        public bool[] Parameters;

        public ClearParametrs()
        {
        }
        
    }
}
