/*
 * Builds the main window: lays out the caption bar, picks and opens the SQLite archive, creates
 * the three page controls, and switches between them from the side menu. The constructor has a
 * fixed order: it reads settings.xml (window size, common-database flag, designer flag,
 * import/export separator) first, then moves stray .sqlite/.xml files from the program folder into
 * AppDataPath, then opens DB and shows the tab saved in the settings. The static fields DB,
 * dbControl, controlControl, settingControl and labelDesigner are shared with the rest of the
 * program through the class. On close the settings are written back to the same settings.xml and
 * the database is vacuumed. PrintPage draws one page per call from PrintElement groups, using
 * static counters to resume between pages and documents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using NewControl.MainControls;
using NewControl.Forms;
using NewControl.Print;
using ValroDor;

namespace NewControl
{
    /// <summary>
    /// Главная форма
    /// </summary>
    public partial class MainForm : MetroForm
    {
        /// <summary>
        /// Коструктор главной формы
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            // The caption buttons are placed right to left from the form's right edge with a 2 px
            // margin, and the drag area ends just before them; with Width 1024 and a 30 px
            // CloseButton, Close starts at 992 and Maximize at 962.
            CloseButton.Left = Width - 2 - CloseButton.Width;
            MaximizeButton.Left = CloseButton.Left - MaximizeButton.Width;
            MinimizeButton.Left = MaximizeButton.Left - MinimizeButton.Width;
            MovePanel.Width = MinimizeButton.Left - 2;
            mainForm = this;
            var curVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // The caption gets "Major.Minor.Build ValroDor v" plus the library's version appended,
            // e.g. assembly version 1.2.3 adds "1.2.3 ValroDor v…".
            CaptionLabel.Text += curVersion.Major + "." + curVersion.Minor + "." + curVersion.Build + " ValroDor v" + new DatabaseFactory().GetVersion();

            // This is set before InitFormConfig applies the saved size, so a saved width or height
            // below 1024×768 is raised to the minimum.
            MinimumSize = new Size(1024, 768);
            SetStyle(ControlStyles.UserPaint, true);
            AdjustFormScrollbars(true);
            // AppPath keeps a trailing backslash so callers can append a file name directly.
            AppPath = Application.StartupPath + @"\";
            labelDesigner = new LabelDesigner();
            // The barcode font must be loaded before any GetInstalledFont call.
            InstallFont();
            // InitFormConfig must run before the database choice below, because it sets
            // useCommonDB.
            InitFormConfig();
            // Created hidden; ShowControl decides which page becomes visible.
            controlControl = new ControlControl(); // Контрол управления
            controlControl.Parent = panel2;
            controlControl.Height = panel2.Height;
            controlControl.Width = panel2.Width;
            controlControl.Visible = false;

            // While only a file name, this resolves against the current working directory; it
            // becomes a full AppDataPath path only when the resource move succeeds.
            string baseName = "sw_database.sqlite";

            if (MoveApplicationResources())
                baseName = Path.Combine(AppDataPath, baseName);
            else
            {
                // MoveApplicationResources sets errorClose before returning false; MainForm_Load
                // checks the flag again, and FormClosed then skips saving settings.
                if (errorClose)
                    Close();
            }

            if (File.Exists(baseName))
            {
                // The common archive, when present, is opened only to call ClearRemovalTable and
                // is closed again before InitDb opens the archive that will actually be used.
                DB = new DatabaseFactory().OpenFromFile(baseName);
                DB.ClearRemovalTable();
                DB.Close();
            }

            if (!useCommonDB)
            {
                // With a per-device archive, the first status entry's ID names the file and
                // ChangeExtension forces .sqlite (an ID "dev1" gives AppDataPath\dev1.sqlite);
                // with no entries or an empty first ID, empty.sqlite is used.
                if (DBList.StatusList() == null || DBList.StatusList().Count == 0 || string.IsNullOrEmpty(DBList.StatusList()[0].ID))
                {
                    baseName = Path.Combine(AppDataPath, "empty.sqlite");
                }
                else
                {
                    baseName = Path.Combine(AppDataPath, DBList.StatusList()[0].ID);
                    baseName = Path.ChangeExtension(baseName, "sqlite");
                }
            }

                if (!InitDb(baseName))
            {
                // This constructor keeps running after Close; errorClose is what stops
                // MainForm_Load and FormClosed from continuing with a missing database.
                MessageBox.Show("Не удалось инициализировать базу данных. Программа будет закрыта.");
                errorClose = true;
                Close();
            }

            try
            {
                // Both controls fill panel2 and are initialised against the DB opened just above;
                // an exception is only shown, and construction goes on, so either static field can
                // stay null.
                settingControl = new SettingsControl(); // Контрол настроек
                settingControl.Parent = panel2;
                settingControl.Height = panel2.Height;
                settingControl.Width = panel2.Width;
                settingControl.Visible = true;
                settingControl.Init();
                // Hands the separator read from settings.xml to the import/export part of the
                // settings page.
                settingControl._importExport.Separator = separatorFromImportExport;

                dbControl = new DBControl(); // Контрол базы данных
                dbControl.Parent = panel2;
                dbControl.Height = panel2.Height;
                dbControl.Width = panel2.Width;
                dbControl.Visible = true;
                dbControl.Init();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

            // Must come after all three controls exist, since it toggles Visible on each of them.
            ShowControl(); // Отображаемый контрол
        }

        /// <summary>
        /// Static so other forms reach the pages through MainForm; each is assigned once in the
        /// constructor.
        /// </summary>
        public static DBControl dbControl;
        public static ControlControl controlControl;
        public static SettingsControl settingControl;
        public static LabelDesigner labelDesigner;
        /// <summary>
        /// Holds only Barcode.ttf, loaded by InstallFont; GetInstalledFont indexes its Families.
        /// </summary>
        private static readonly System.Drawing.Text.PrivateFontCollection Pfc = new System.Drawing.Text.PrivateFontCollection();
        /// <summary>
        /// P/Invoke binding to GDI's AddFontResourceW, passing the path as a UTF-16 string.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "AddFontResourceW", SetLastError = true)]
        private static extern int AddFontResource([System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string lpFileName);
        /// <summary>
        /// Binding to Pango's font-map refresh, called by GetInstalledFont only on Unix.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libpangoft2-1.0.so.0")]
        private static extern void pango_fc_font_map_config_changed(IntPtr fontMap);

        /// <summary>
        /// One drawable item: X, Y, W and H form its layout rectangle, DrawRect adds a black
        /// outline, and NewPage on the first element of a group ends the page after that group.
        /// </summary>
        public struct PrintElement// Структура для элемнтов печати
        {
            public float X;
            public float Y;
            public float H;
            public float W;
            public Font font;
            public StringFormat SF;
            public bool DrawRect;
            public string text;
            public bool NewPage;
        }

        #region Переключение пунктов главного меню
        /// <summary>
        /// The Control panel and its label both call this handler; the selected tab turns white
        /// with blue text, the others return to blue with white text, and only the matching page
        /// stays visible.
        /// </summary>
        private void ControlPanel_Click(object sender, EventArgs e)// Событие Click для Панели управления и Лэйбла Управление
        {
            ControlLabel.BackColor = System.Drawing.Color.White; // Задаём цвета
            ControlLabel.ForeColor = System.Drawing.Color.DodgerBlue;
            ControlPanel.BackColor = System.Drawing.Color.White;

            DBLabel.BackColor = System.Drawing.Color.DodgerBlue;
            DBLabel.ForeColor = System.Drawing.Color.White;
            DBPanel.BackColor = System.Drawing.Color.DodgerBlue;

            SettingLabel.BackColor = System.Drawing.Color.DodgerBlue;
            SettingLabel.ForeColor = System.Drawing.Color.White;
            SettingPanel.BackColor = System.Drawing.Color.DodgerBlue;

            settingControl.Visible = false; // Делаем видимым или нет какой либо контрол
            dbControl.Visible = false;
            controlControl.Visible = true;
        }

        /// <summary>
        /// Same pattern as the Control tab, selecting the database page.
        /// </summary>
        private void DBPanel_Click(object sender, EventArgs e)// Событие Click для Панели базы данных и Лэйбла База Данных
        {
            DBLabel.BackColor = System.Drawing.Color.White; // Задаём цвета
            DBLabel.ForeColor = System.Drawing.Color.DodgerBlue;
            DBPanel.BackColor = System.Drawing.Color.White;

            ControlLabel.BackColor = System.Drawing.Color.DodgerBlue;
            ControlLabel.ForeColor = System.Drawing.Color.White;
            ControlPanel.BackColor = System.Drawing.Color.DodgerBlue;

            SettingLabel.BackColor = System.Drawing.Color.DodgerBlue;
            SettingLabel.ForeColor = System.Drawing.Color.White;
            SettingPanel.BackColor = System.Drawing.Color.DodgerBlue;

            controlControl.Visible = false; // Делаем видимым или нет какой либо контрол
            settingControl.Visible = false;
            dbControl.Visible = true;
        }

        /// <summary>
        /// In the designer code only SettingLabel, not SettingPanel itself, is wired to this
        /// handler.
        /// </summary>
        private void SettingPanel_Click(object sender, EventArgs e)// Событие Click для Панели настроек и Лэйбла Настройки
        {
            ControlLabel.BackColor = System.Drawing.Color.DodgerBlue; // Задаём цвета
            ControlLabel.ForeColor = System.Drawing.Color.White;
            ControlPanel.BackColor = System.Drawing.Color.DodgerBlue;

            DBLabel.BackColor = System.Drawing.Color.DodgerBlue;
            DBLabel.ForeColor = System.Drawing.Color.White;
            DBPanel.BackColor = System.Drawing.Color.DodgerBlue;

            SettingLabel.BackColor = System.Drawing.Color.White;
            SettingLabel.ForeColor = System.Drawing.Color.DodgerBlue;
            SettingPanel.BackColor = System.Drawing.Color.White;

            controlControl.Visible = false; // Делаем видимым или нет какой либо контрол
            dbControl.Visible = false;
            settingControl.Visible = true;
        }
        #endregion

        /// <summary>
        /// A failed load only shows a message and startup continues; Pfc then holds no family, so
        /// GetInstalledFont has nothing to index.
        /// </summary>
        private static void InstallFont()
        {
            string fontName = Path.Combine(Application.StartupPath, @"Barcode.ttf");
            try
            {
                Pfc.AddFontFile(fontName);
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Не удалось установить шрифт для печати Штрих-кодов. Ошибка: {0}. {1}Печать сервисных штрихкодов будет недоступна. Вы можете попробовать вручную установить шрифт Barcode.ttf из папки с программой и перезапустить приложение.", e.Message, Environment.NewLine));
            }
        }

        /// <summary>
        /// fontIndex indexes Pfc.Families, which is filled only from Barcode.ttf; fontStyle
        /// defaults to Regular.
        /// </summary>
        public static Font GetInstalledFont(int fontIndex, float fontSize, FontStyle fontStyle = FontStyle.Regular)
        {
            // The reflection call depends on the private field name _nativeFontCollection; if
            // GetField finds no such field it returns null and this line throws.
            if (Environment.OSVersion.Platform == PlatformID.Unix) // libgdiplus: Pango запомнил шрифты коллекции при её создании (ни одного) - шрифт не находился, размеры строк случайные; перечитать (карта Pango - третье поле GpFontCollection)
                pango_fc_font_map_config_changed(System.Runtime.InteropServices.Marshal.ReadIntPtr((IntPtr)typeof(System.Drawing.Text.FontCollection).GetField("_nativeFontCollection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Pfc), 2 * IntPtr.Size));
            return new Font(Pfc.Families[fontIndex], fontSize, fontStyle);
        }

        /// <summary>
        /// Инициализация архива штрихкодов
        /// </summary>
        /// <param name="baseName">БД</param>
        /// <returns></returns>
        public static bool InitDb(string baseName)
        {
            if (File.Exists(baseName))
            {
                var dbFactory = new DatabaseFactory();
                DB = dbFactory.OpenFromFile(baseName);
            }
            else
            {
                try
                {
                    var dbFactory = new DatabaseFactory();
                    // A new archive gets every user field description from DBList in one
                    // transaction, is saved to baseName and reopened, so DB always ends up
                    // pointing at the file.
                    DB = dbFactory.CreateDatabase(false);
                    DB.StartTransaction();
                    foreach (UserFieldDescription description in DBList.UserFieldList())
                    {
                        DB.UpdateUserField(description);
                    }
                    DB.CommitTransaction();
                    DB.Close();
                    dbFactory.SaveToFile(DB, baseName);
                    DB = dbFactory.OpenFromFile(baseName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                    return false;
                }
            }
            return true;
        }
    
        /// <summary>
        /// Application.UserAppDataPath ends in a product-version folder; taking its parent keeps
        /// settings and archives in one folder for every version.
        /// </summary>
        public static readonly string AppDataPath = Directory.GetParent(Application.UserAppDataPath).FullName;
        public static readonly string TemplatePreviewsPath = Path.Combine(AppDataPath, @"Templates");
        public static string AppPath;
        /// <summary>
        /// The archive every page reads from; InitDb replaces it and SetCurrentDb switches it at
        /// run time.
        /// </summary>
        public static Database DB;
        /// <summary>
        /// Read from settings.xml by InitFormConfig, defaulting to true when absent.
        /// </summary>
        public static bool useCommonDB;
        public static bool useDesigner;

        /// <summary>
        /// Used when settings.xml is missing or cannot be parsed; separatorFromImportExport is left
        /// at its current value, ";" at startup.
        /// </summary>
        private void DefaultSettings() // Установка начальных настроек
        {
            useCommonDB = true;
            useDesigner = true;
        }

        /// <summary>
        /// Each setting is read in its own try block, so a missing element falls back only for that
        /// setting; a missing Window element leaves the designer size in place.
        /// </summary>
        private void InitFormConfig() //Чтение настроек для последующих запусков
        {
            string path = Path.Combine(AppDataPath, "settings.xml");
            if (File.Exists(path))
            {
                try
                {
                    XDocument document = XDocument.Load(path);
                    try
                    {
                        XElement window = document.Element("Settings").Element("Window");
                        this.Width = Convert.ToInt32(window.Attribute("Width").Value);
                        this.Height = Convert.ToInt32(window.Attribute("Height").Value);
                        // Matches the enum name that FormClosed writes for WindowState.
                        if (window.Attribute("State").Value == "Maximized")
                            WindowState = FormWindowState.Maximized;
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        // Convert.ToBoolean ignores case, so the "true"/"false" that XAttribute
                        // writes on close read back correctly.
                        useCommonDB = Convert.ToBoolean(document.Element("Settings").Element("CommonDB").Attribute("Use").Value);
                    }
                    catch (Exception)
                    {
                        useCommonDB = true;
                    }

                    try
                    {
                        useDesigner = Convert.ToBoolean(document.Element("Settings").Element("Designer").Attribute("Use").Value);
                    }
                    catch (Exception)
                    {
                        useDesigner = true;
                    }
                    try
                    {
                        separatorFromImportExport = document.Element("Settings").Element("ImportExport").Attribute("SeparatorFromTxt").Value;
                    }
                    catch (Exception)
                    {
                        separatorFromImportExport = ";";
                    }
                }
                catch (Exception)
                {
                    DefaultSettings();
                }
            }
            else
            {
                DefaultSettings();
            }
        }

        /// <summary>
        /// Fallback when no saved tab can be read: the Control page, highlighted as selected.
        /// </summary>
        private void DefaultShow()
        {
            controlControl.Visible = true; // Контрол по умолчанию
            ControlLabel.BackColor = System.Drawing.Color.White; // Цвет
            ControlLabel.ForeColor = System.Drawing.Color.DodgerBlue;
            ControlPanel.BackColor = System.Drawing.Color.White;
        }

        /// <summary>
        /// All pages are hidden first, then settings.xml chooses one; the element name read here
        /// must stay identical to the one FormClosed writes.
        /// </summary>
        private void ShowControl()//Отображение панели управления, база данных или настройки
        {
            controlControl.Visible = false; // Делаем видимым или нет какой либо контрол
            dbControl.Visible = false;
            settingControl.Visible = false;

            string path = Path.Combine(AppDataPath, "settings.xml");
            if (File.Exists(path))
            {
                try
                {
                    XDocument document = XDocument.Load(path);
                    try
                    {
                        int selection = Convert.ToInt32(document.Element("Settings").Element("TabConrol").Attribute("Selection").Value);
                        // 1 is Control, 2 is database, 3 is settings; any other number leaves
                        // every page hidden and no tab highlighted.
                        switch (selection)
                        {
                            case 1: // панель управления
                                controlControl.Visible = true;
                                ControlLabel.BackColor = System.Drawing.Color.White;
                                ControlLabel.ForeColor = System.Drawing.Color.DodgerBlue;
                                ControlPanel.BackColor = System.Drawing.Color.White;
                                break;
                            case 2: // база данных
                                dbControl.Visible = true;
                                DBLabel.BackColor = System.Drawing.Color.White;
                                DBLabel.ForeColor = System.Drawing.Color.DodgerBlue;
                                DBPanel.BackColor = System.Drawing.Color.White;
                                break;
                            case 3: // настройки
                                settingControl.Visible = true;
                                SettingLabel.BackColor = System.Drawing.Color.White;
                                SettingLabel.ForeColor = System.Drawing.Color.DodgerBlue;
                                SettingPanel.BackColor = System.Drawing.Color.White;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        DefaultShow();
                    }
                }
                catch (Exception)
                {
                    DefaultShow();
                }
            }
            else
            {
                DefaultShow();
            }
        }

        /// <summary>
        /// Moves top-level .sqlite and .xml files from the program folder into AppDataPath; when
        /// the target already exists it wins and the source is left alone.
        /// </summary>
        private bool MoveApplicationResources()
        {
            // Suffixes are compared ignoring case, so "Data.SQLITE" also matches.
            var search = Directory.GetFileSystemEntries(Application.StartupPath, "*.*", SearchOption.TopDirectoryOnly)
                .Where(s => s.EndsWith(".sqlite", StringComparison.CurrentCultureIgnoreCase) || s.EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase));
            string tmpTarget;
            foreach (string entry in search)
            {
                string fName = Path.GetFileName(entry);
                if (fName != null)
                {
                    tmpTarget = Path.Combine(AppDataPath, fName);
                    if (!File.Exists(tmpTarget))
                    {
                        //из папки с программой надо скопировать файл в папку приложения, если в той не существует текущее значение файла. Также необходимо затереть файл в программной папке.
                        if ((File.Exists(entry) || File.Exists(tmpTarget)))
                        {
                            try
                            {
                                // A failed copy marks startup as failed and stops at once, leaving
                                // later files unmoved.
                                File.Copy(entry, tmpTarget, true);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(
                                    string.Format("Произошла ошибка при копировании ресурса: {0} {1} Попробуйте вручную переместить файл {2} в папку {3} и перезапустите приложение.",
                                                  ex.Message, Environment.NewLine, Path.GetFileName(entry), AppDataPath),
                                    Application.ProductName, MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                                errorClose = true;
                                return false;
                            }

                            try
                            {
                                // The source is deleted only after a successful copy; a failed
                                // delete is just a warning and the loop goes on.
                                File.Delete(entry);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(
                                    string.Format("Произошла ошибка при удалении старой копии файла: {0} {1} Новая копия была успешно создана, но старую придётся удалить вручную.",
                                                  ex.Message, Environment.NewLine),
                                    Application.ProductName, MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Switches DB to another archive and re-initialises every page that reads from it;
        /// InitDb's result is not checked, and all controls must already exist.
        /// </summary>
        public static void SetCurrentDb(string baseName)
        {
            InitDb(baseName);

            settingControl.Init();
            dbControl.itemControl.Init();
            dbControl.templateControl.Init();
            dbControl.barcodeControl.Init();
            dbControl.usersControl.Init();
            dbControl.docControl.Init();
            dbControl.globalField.Init();
        }

        /// <summary>
        /// The form is disabled and panel2 shrunk by 26 px so the progress bar can show while the
        /// blocking Vacuum runs; DoEvents repaints before and after.
        /// </summary>
        private void VacuumCurrentDatabase()
        {
            Enabled = false;
            Application.DoEvents();
            panel2.Height -= 26;
            progressBar1.StartTimer(30, false);
            progressBar1.caption = "Идёт сжатие базы данных, пожалуйста подождите";
            progressBar1.Refresh();
            string vacuumResult;
            // The vacuum result message is not used.
            DB.Vacuum(out vacuumResult);

            progressBar1.Value = progressBar1.Maximum;
            progressBar1.StopTimer();
            Enabled = true;
            panel2.Height += 26;
            Application.DoEvents();
        }

        /// <summary>
        /// Closes right after loading when the constructor flagged a startup failure.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)// Событие загрузки окна
        {
            if (errorClose)
                Close();
        }

        /// <summary>
        /// Stacks the three tabs around the vertical centre with the database tab in the middle;
        /// with Height 768 and 100 px tabs, DB starts at 334, Control at 234 and Settings at 434.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)// Событие изменения размера окна
        {
            ControlPanel.Top = Height / 2 - ControlPanel.Height - DBPanel.Height / 2;
            DBPanel.Top = Height / 2 - DBPanel.Height / 2;
            SettingPanel.Top = Height / 2 + DBPanel.Height / 2;
        }

        private void panel2_Resize(object sender, EventArgs e)// Событие изменения размера средней панели
        {
            // The null checks cover resizes that can arrive before the constructor has created the
            // pages.
            if (dbControl != null)
            {
                dbControl.Height = panel2.Height;
                dbControl.Width = panel2.Width;
            }

            if (controlControl != null)
            {
                controlControl.Height = panel2.Height;
                controlControl.Width = panel2.Width;
            }

            if (settingControl != null)
            {
                settingControl.Height = panel2.Height;
                settingControl.Width = panel2.Width;
            }
        }

        /// <summary>
        /// After a failed start nothing is saved, so a good settings.xml is not overwritten with
        /// defaults.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)// Событие закрытия программы ~Сохранение настроек~
        {
            if (errorClose)
            return ;

            // Сохранение настроек в файл settings.xml
            XDocument document = new XDocument(); // Создание документа
            XElement settings = new XElement("Settings"); // Создание главного элемента
            // Здесь будут списки Proton-ов
            foreach (Status status in DBList.StatusList())
            {
                XElement newElement = new XElement("Proton"); // IP и порт Proton-а
                XAttribute ip = new XAttribute("IP", status.IP); // IP
                XAttribute port = new XAttribute("Port", status.Port); // Порт
                XAttribute name = new XAttribute("Name", status.ProtonName ?? ""); // Имя устройства
                XAttribute id = new XAttribute("ID", status.ID ?? ""); // идентификатор архива в папке программы
                newElement.Add(ip, port, name, id);
                settings.Add(newElement);
            }
            XElement designer = new XElement("Designer", new XAttribute("Use", useDesigner)); // Создание элементов вторго
            XElement comDb = new XElement("CommonDB", new XAttribute("Use", useCommonDB)); // уровня
            // Records the visible page as 1, 2 or 3, the values ShowControl reads back; if neither
            // Control nor database is visible, 3 is written.
            XElement tabCntr = new XElement("TabConrol", new XAttribute("Selection", controlControl.Visible ? "1" : dbControl.Visible ? "2" : "3"));
            XElement size = new XElement("Window", new XAttribute("Width", Size.Width), new XAttribute("Height", Size.Height), new XAttribute("State", WindowState));
            XElement exp = new XElement("ImportExport", new XAttribute("SeparatorFromTxt", separatorFromImportExport));

            settings.Add(designer, comDb, tabCntr, size, exp);
            document.Add(settings);
            string path = Path.Combine(AppDataPath, "settings.xml"); // Получаем путь к файлу
            // The old file is deleted and a new one saved in its place.
            if (File.Exists(path)) // Если файл есть,
            {
                File.Delete(path); // то удаляем его
            }
            document.Save(path); // Создаём новый файл (пишем документ)
            // Vacuum runs only after the settings have been written.
            VacuumCurrentDatabase();
        }

        private void MaximizeButton_Click(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Index of the next PrintElement group to draw; it carries over between PrintPage calls so
        /// each page resumes where the last one stopped.
        /// </summary>
        public static int Elements_count = 0;
        /// <summary>
        /// 1 service barcodes, 2 user barcodes, 3 documents, 4 barcodes from the computer; any
        /// other value prints nothing.
        /// </summary>
        public static int PrintType = 0;// тип печатаемого документа
        /// <summary>
        /// Index into dbControl.docControl.CurrentExtId of the document being printed when
        /// PrintType is 3.
        /// </summary>
        public static int printedDoc = 0;
        /// <summary>
        /// Set to the form in its constructor.
        /// </summary>
        public static MainForm mainForm;

        #region Печать

        /// <summary>
        /// Each call rebuilds the whole element list for PrintType and then draws from
        /// Elements_count, so the list must come out the same on every page.
        /// </summary>
        private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)// Произошло событие печати. 
        {
            List<PrintElement[]> elements = new List<PrintElement[]>(); // Создаём лист в листе.
            if (Environment.OSVersion.Platform == PlatformID.Unix) // libgdiplus ставит текст на принтере в пунктах, мимо единиц страницы: страница в пунктах с масштабом 0,72 - и линии, и текст в сотых дюйма
            {
                e.Graphics.PageUnit = GraphicsUnit.Point;
                e.Graphics.Transform = new System.Drawing.Drawing2D.Matrix(0.72f, 0, 0, 0.72f, 0, 0);
            }

            switch (PrintType) // В зависимости от типа печати
            {
                case 1:
                    // needRequestPrintNumbers is 0 until asked, then 1 for yes or 2 for no; the
                    // answer stays in the static field, so later pages do not ask again.
                    elements = PrintService.Print(e, printDocument1.DefaultPageSettings.HardMarginX, printDocument1.DefaultPageSettings.HardMarginY, needRequestPrintNumbers); // Печатаем сервисные штрих-коды
                    if (needRequestPrintNumbers == 0)
                    {
                        needRequestPrintNumbers = MessageBox.Show("Распечатать Штрих-коды цифр от 0 до 9?", "Сервисные Штрих-коды", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK ? 1 : 2;
                    }
                    if (needRequestPrintNumbers == 1)
                    {
                        elements.AddRange(PrintService.PrintNumbers(e, printDocument1.DefaultPageSettings.HardMarginX, printDocument1.DefaultPageSettings.HardMarginY));
                    }
                    break;
                case 2:
                    elements = PrintUser.Print(e, printDocument1.DefaultPageSettings.HardMarginX, printDocument1.DefaultPageSettings.HardMarginY); // Печатаем пользовательские штрих-коды
                    break;
                case 3:
                    // Looks up the document whose ExtId is at position printedDoc; Find returns
                    // null when none matches.
                    elements = PrintDoc.Print(
                            DBList.DocumentList()
                                  .Find(x => x.ExtId == dbControl.docControl.CurrentExtId[printedDoc]), DB, e, // документ, архив. откуда берется информация, для чего
                            printDocument1.DefaultPageSettings.HardMarginX,
                            printDocument1.DefaultPageSettings.HardMarginY
                        );// Печатаем документ
                    break;
                case 4: // Печатаем с компьютера
                    elements = PrintBarcode.Print(e, printDocument1.DefaultPageSettings.HardMarginX, printDocument1.DefaultPageSettings.HardMarginY);
                    break;
            }

            for (int i = Elements_count; i < elements.Count; i++) // Начинаем печать, начиная с элемента списка под номером Elements_count
            {
                PrintElement[] arr = elements[i]; // Получаем элемент печати
                // Reset for every group so only the group that breaks the page requests another
                // one.
                e.HasMorePages = false; // По умолчанию новой страницы нет
                foreach (PrintElement element in arr.Where(x => x.SF != null)) // Mono (libgdiplus) на принтере отсекает текст в прямоугольнике целиком
                    element.SF.FormatFlags |= StringFormatFlags.NoClip;
                for (int k = 0; k < arr.Count(); k++) // В элементе печати ищем Элемент для печати. Номер k.
                {
                    if (arr[k].DrawRect) // Если нужно рисовать границы,
                        e.Graphics.DrawRectangle(System.Drawing.Pens.Black, arr[k].X, arr[k].Y, arr[k].W, arr[k].H); // Рисуем

                    // count is how many leading elements of a group are drawn as plain text: 4 for
                    // types 3 and 4, 2 for type 2, and 100 otherwise.
                    int count = 100; // Количество выводимых текстов 

                    if (PrintType == 4)
                        count = 4;
                    else if (PrintType == 3)
                        count = 4;
                    else if (PrintType == 2)
                        count = 2;

                    if (k < count) // Если меньше Количества выводимых текстов
                    {
                        RectangleF layoutRectangle = new RectangleF(arr[k].X, arr[k].Y, arr[k].W, arr[k].H); // Создаём область печати
                        e.Graphics.DrawString(arr[k].text, arr[k].font, Brushes.Black, layoutRectangle, arr[k].SF); // Печатаем, что нужно
                    }
                    else // Если больше количества выводимых текстов
                    {
                        // At k == count, the texts of elements count and count+1 go into element
                        // k's rectangle moved down 25 units, the second in Arial 12, and k skips
                        // one extra; for type 2 this draws elements 2 and 3 together. The group
                        // then needs at least count+2 elements.
                        RectangleF layoutRectangle = new RectangleF(arr[k].X, arr[k].Y + 25, arr[k].W, arr[k].H - 25); // Создаём область печати
                        e.Graphics.DrawString(arr[count].text, arr[count].font, Brushes.Black, layoutRectangle, arr[count].SF); // Печатаем, что нужно
                        e.Graphics.DrawString(arr[count + 1].text, new Font("Arial", 12), Brushes.Black, layoutRectangle, arr[count + 1].SF); // Печатаем, что нужно
                        k++;
                    }
                }
                // Only the first element's NewPage flag is checked; the page then breaks after
                // this whole group.
                if (arr[0].NewPage) // Проверяем, нужно ли печатать новую страницу
                {
                    Elements_count = i + 1; // Определяем индекс на следующий элемент печати (на единицу больше)
                    e.HasMorePages = true; // Присваиваем, что нужно печатать новую страницу
                    break; // При любом "раскладе" выключаем данный цикл
                }
            }

            // For documents, once the current one has no more pages, printing moves to the next
            // ExtId from its first group, and another page is requested.
            if (PrintType == 3)
                if (!e.HasMorePages && printedDoc < dbControl.docControl.CurrentExtId.Count - 1) // следующий документ - после последней страницы текущего
                {
                    Elements_count = 0;
                    printedDoc++;
                    e.HasMorePages = true;
                }
        }
        #endregion
    }
}
