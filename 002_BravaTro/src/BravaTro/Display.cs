/*
 * Drives a two-chip graphic display, a buzzer and an RGB backlight by writing to Linux sysfs GPIO
 * value files, and draws four text lines with a bitmap font read from a file. Other threads call
 * UpdateData or its wrappers, which only append a DisplayState to messagePull under _lock. Job is
 * the drawing loop: it takes each batch, redraws only the lines and colour that differ from
 * currentState, and beeps for error messages. About once a second it also draws either the IP
 * address and clock or a progress pattern, depending on DisplayTypes. InitDisplay must run first,
 * because every pin write goes through the handles it opens. CloseDisplay releases them once
 * MainClass._continue turns false.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.IO;

namespace BravaTro
{
    public class Display
    {
        /// <summary>
        /// One font glyph. letter is the character it draws and len is its width in columns. data
        /// holds len*8 pixels column by column, so pixel (column j, row p) is data[j*8+p].
        /// </summary>
        struct Alphabet
        {
            public Char letter;
            public int len;
            public bool[] data;
        }

        /// <summary>
        /// Beeps still to sound. UpdateData sets it under _lock and beep() counts it down to zero
        /// on the Job thread.
        /// </summary>
        static int beep_count = 0;
        /// <summary>
        /// Snapshot of the four text lines, the backlight colour name and whether to beep. In a
        /// queued message, a null line or a null or empty Color means leave that part unchanged. In
        /// currentState the fields record what SendStrInDisplayHelp and SetColor last applied.
        /// </summary>
        public struct DisplayState
        {
            public string line1;
            public string line2;
            public string line3;
            public string line4;
            public string Color;
            public bool error;
        }
        /// <summary>
        /// Returns a copy of the struct taken under _lock, so callers see a consistent set of
        /// fields, and changing that copy does not affect the display.
        /// </summary>
        public static DisplayState CurrentState
        {
            get
            {
                lock (_lock)
                {
                    return currentState;
                }
            }
        }
        /// <summary>
        /// Starts with empty lines and BLUE, matching the cleared screen and the blue backlight
        /// that InitDisplay sets.
        /// </summary>
        private static DisplayState currentState = new DisplayState { line1 = "", line2 = "", line3 = "", line4 = "", Color = "BLUE", error = false };
        /// <summary>
        /// Guards messagePull, beep_count when UpdateData sets it, and the reads done through
        /// CurrentState.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Pending display updates. UpdateData appends under _lock, and Job copies and empties the
        /// whole list under the same lock.
        /// </summary>
        private static List<DisplayState> messagePull = new List<DisplayState>();
        /// <summary>
        /// Open handles to each output line's sysfs value file, kept open so that a write only
        /// needs a seek. DB holds the eight data lines DB0..DB7 in order.
        /// </summary>
        struct Pins
        {
            public FileStream A0;
            public FileStream CS1;
            public FileStream CS2;
            public FileStream E;
            public FileStream RW;
            public FileStream[] DB;
            public FileStream RES;
            public FileStream BEEP;
            public FileStream LED_PWR;
            public FileStream RED;
            public FileStream BLUE;
            public FileStream GREEN;
        }
        /// <summary>
        /// Filled by InitDisplay; unusable before it runs and after CloseDisplay.
        /// </summary>
        static Pins DisplayPins;
        /// <summary>
        /// Overwrites the value file from its start with ASCII '1' (49) or '0' (48), then flushes
        /// so the level changes at once rather than when the buffer fills.
        /// </summary>
        static void WriteValuePin(FileStream fs, bool val)
        {
            fs.Seek(0, SeekOrigin.Begin);
            if (val)
                fs.WriteByte(49);
            else
                fs.WriteByte(48);

            fs.Flush();
        }

        static void Strobe()
        {
            FileStream fs;

            // Pulses the enable line: high through the held handle, then low through a freshly
            // opened one. The path must stay equal to NumPins[3] in InitDisplay. The final line
            // reopens DisplayPins.E because it was closed above, and every later Strobe and
            // CloseDisplay writes through it.
            WriteValuePin(DisplayPins.E, true);
            DisplayPins.E.Close();
            fs = new FileStream("/sys/class/gpio/gpio22/value", FileMode.OpenOrCreate);
            WriteValuePin(fs, false);
            fs.Close();
            DisplayPins.E = new FileStream("/sys/class/gpio/gpio22/value", FileMode.OpenOrCreate);
        }

        /// <summary>
        /// Writes one command byte. A0 and both chip selects go low, bit i of Data goes onto DB[i],
        /// then one enable pulse follows. Data needs at least 8 entries.
        /// </summary>
        static void SendCommand(bool[] Data)
        {
            WriteValuePin(DisplayPins.A0, false);
            WriteValuePin(DisplayPins.CS1, false);
            WriteValuePin(DisplayPins.CS2, false);
            for (int i = 0; i < 8; i++)
            {
                if (Data[i])
                    WriteValuePin(DisplayPins.DB[i], true);
                else
                    WriteValuePin(DisplayPins.DB[i], false);
            }
            Strobe();
        }

        /// <summary>
        /// Raises A0 so the strobes that follow write display data; SendCommand lowers it again.
        /// </summary>
        static void Set_A0()
        {
            WriteValuePin(DisplayPins.A0, true);
        }

        /// <summary>
        /// Writes one 8-pixel column; total_count is its index on the 122-column line. At 0 the
        /// first chip is chosen (CS1 high, CS2 low) and at 61 the second (CS1 low, CS2 high), so
        /// columns 0..60 and 61..121 go to different chips. Pixel row i goes to DB[7 - i], the
        /// reverse of SendCommand's order. Pins whose value matches Old_Data are not rewritten.
        /// </summary>
        static void SendData(int total_count, bool[] New_Data, bool[] Old_Data)
        {
            if (total_count == 0)
            {
                WriteValuePin(DisplayPins.CS1, true);
                WriteValuePin(DisplayPins.CS2, false);
            }

            if (total_count == 61)
            {
                WriteValuePin(DisplayPins.CS1, false);
                WriteValuePin(DisplayPins.CS2, true);
            }

            for (int i = 0; i < 8; i++)
            {
                if (total_count == 0 || New_Data[i] != Old_Data[i]) // первый столбец: на пинах ещё адрес команды
                {
                    if (New_Data[i])
                        WriteValuePin(DisplayPins.DB[7 - i], true);
                    else
                        WriteValuePin(DisplayPins.DB[7 - i], false);
                }
            }
            Strobe();
        }

        /// <summary>
        /// Drives all data lines high and strobes the columns the text left unwritten. For a line
        /// with no text columns, both chip selects go low (the state SendCommand uses) and it
        /// strobes 61 times. Otherwise it strobes from total_count up to 121 and switches chips at
        /// 61; for example, after 9 text columns it sends 113 more strobes.
        /// </summary>
        static void FillLineEnd(int total_count)
        {
            for (int i = 0; i < 8; i++)
                WriteValuePin(DisplayPins.DB[i], true);

            if (total_count == 0)
            {
                WriteValuePin(DisplayPins.CS1, false); // 0
                WriteValuePin(DisplayPins.CS2, false); // 0
                for (int i = 0; i < 61; i++)
                    Strobe();
                return;
            }

            for (int i = total_count; i < 122; i++)
            {
                if (i == 61)
                {
                    WriteValuePin(DisplayPins.CS1, false); // 0
                    WriteValuePin(DisplayPins.CS2, true); // 1
                }
                Strobe();
            }
        }

        /// <summary>
        /// Builds the page-select command. The page number sits in the two low bits with bit 0 as
        /// the low bit, so page 2 sets only bit 1, and bits 2..7 are fixed. A Page outside 0..3
        /// leaves both low bits false, the same as page 0.
        /// </summary>
        static void SetPage(int Page)
        {
            bool[] PageBinaryStr = new bool[8];
            if (Page == 0)
            {
                PageBinaryStr[0] = false;
                PageBinaryStr[1] = false;
            }
            else if (Page == 1)
            {
                PageBinaryStr[0] = true;
                PageBinaryStr[1] = false;
            }
            else if (Page == 2)
            {
                PageBinaryStr[0] = false;
                PageBinaryStr[1] = true;
            }
            else if (Page == 3)
            {
                PageBinaryStr[0] = true;
                PageBinaryStr[1] = true;
            }
            PageBinaryStr[2] = false;
            PageBinaryStr[3] = true;
            PageBinaryStr[4] = true;
            PageBinaryStr[5] = true;
            PageBinaryStr[6] = false;
            PageBinaryStr[7] = true;

            SendCommand(PageBinaryStr);
        }

        /// <summary>
        /// Sends Address as a command byte, least significant bit first: 19 is binary 10011, so
        /// AddressBool[0], [1] and [4] are true. Only the lowest 8 bits are used.
        /// </summary>
        static void SetAddress(int Address)
        {
            string BinaryAddress = Convert.ToString(Address, 2);
            bool[] AddressBool = new bool[8];
            for (int i = 0; i < 8; i++)
            {
                AddressBool[i] = false;
                if (i < BinaryAddress.Length)
                {
                    if (BinaryAddress[BinaryAddress.Length - i - 1] == '1')
                        AddressBool[i] = true;
                }
            }
            SendCommand(AddressBool);
        }

        /// <summary>
        /// Sets each backlight line independently; mixed colours come from lighting two or three
        /// lines at once.
        /// </summary>
        static void SetColor_Set(bool red, bool blue, bool green)
        {
            WriteValuePin(DisplayPins.RED, red);
            WriteValuePin(DisplayPins.BLUE, blue);
            WriteValuePin(DisplayPins.GREEN, green);
        }

        /// <summary>
        /// Maps a colour name, matched case-insensitively, to the three backlight lines; an unknown
        /// name lights blue, like BLUE. currentState.Color keeps the name as passed, so Job's
        /// comparison is case-sensitive and "red" arriving after "RED" sets the pins again.
        /// </summary>
        static void SetColor(string color)
        {
            switch (color.ToUpper())
            {
                case "RED":
                    SetColor_Set(true, false, false);
                    break;
                case "BLUE":
                    SetColor_Set(false, true, false);
                    break;
                case "GREEN":
                    SetColor_Set(false, false, true);
                    break;
                case "VIOLET":
                    SetColor_Set(true, true, false);
                    break;
                case "LIGHTGREEN":
                    SetColor_Set(true, false, true);
                    break;
                case "LIGHTBLUE":
                    SetColor_Set(false, true, true);
                    break;
                case "WHITE":
                    SetColor_Set(true, true, true);
                    break;
                default:
                    SetColor_Set(false, true, false);
                    break;
            }
            currentState.Color = color;
        }

        /// <summary>
        /// Sounds beep_count beeps of 150 ms on and 250 ms off, then always waits 2 s, all on the
        /// Job thread; four beeps hold up drawing for about 3.6 s.
        /// </summary>
        static void beep()
        {
            while (beep_count > 0)
            {
                WriteValuePin(DisplayPins.BEEP, true);
                System.Threading.Thread.Sleep(150);
                WriteValuePin(DisplayPins.BEEP, false);
                System.Threading.Thread.Sleep(250);
                beep_count--;
            }
            System.Threading.Thread.Sleep(2000);
        }

        /// <summary>
        /// Loaded by readAlphabet; while it is null, show_letter returns null.
        /// </summary>
        static List<Alphabet> alphabet;
        /// <summary>
        /// Parses the font file. The first line holds pairs of characters: a glyph's letter, then
        /// its width as one decimal digit, so widths run 0..9. The next eight lines are pixel rows
        /// p = 0..7 of tab-separated cells, where "0" is off and anything else is on.
        /// </summary>
        static void readAlphabet()
        {
            alphabet = new List<Alphabet>();
            using (StreamReader sr = new StreamReader("/home/pi/apps/alphabet.txt"))
            {
                string in1_Alphabet_Len = sr.ReadLine();
                string[] in2_Alphabet = new string[8];
                for (int i = 0; i < 8; i++)
                    in2_Alphabet[i] = sr.ReadLine();

                alphabet.Clear();
                int start = 0;
                // Glyphs' columns follow one another across the row lines, and start is the
                // running offset: a header "A5B4" gives A cells 0..4 and B cells 5..8 of every
                // row.
                for (int i = 0; i < in1_Alphabet_Len.Length; i += 2)
                {
                    Alphabet alph = new Alphabet();
                    alph.letter = in1_Alphabet_Len[i];
                    alph.len = Convert.ToInt32(in1_Alphabet_Len[i + 1].ToString());
                    alph.data = new bool[alph.len * 8];

                    for (int j = 0; j < alph.len; j++)
                    {
                        for (int p = 0; p < 8; p++)
                        {
                            if (in2_Alphabet[p].Split('\t')[start + j] == "0")
                                alph.data[j * 8 + p] = false;
                            else
                                alph.data[j * 8 + p] = true;
                        }
                    }
                    start += alph.len;
                    alphabet.Add(alph);
                }
            }
        }

        /// <summary>
        /// Returns the glyph of the first entry whose letter matches, or null when the font is not
        /// loaded or lacks the character.
        /// </summary>
        static bool[] show_letter(Char letter)
        {
            if (alphabet == null)
                return null;
            try
            {
                for (int i = 0; i < alphabet.Count; i++)
                {
                    if (letter == alphabet[i].letter)
                        return alphabet[i].data;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Exports each pin and sets it as an output through a sudo shell, waiting up to 5 s per
        /// command, then opens the handles, resets the display and loads the font. On the first
        /// exception it logs and returns false, and Job then stops without drawing.
        /// </summary>
        static bool InitDisplay()
        {
            try
            {
                string UrlGPiO = "/sys/class/gpio/gpio";
                // GPIO numbers in the order the Pins fields are opened below: A0, CS1, CS2, E, RW,
                // DB0..DB7, RES, BEEP, LED_PWR, RED, BLUE, GREEN. Index 3 must stay equal to the
                // path used in Strobe.
                string[] NumPins = new string[] { "17", "18", "27", "22", "24", "21", "20", "16", "26", "19", "13", "12", "6", "5", "7", "25", "10", "9", "11" };

                string comm;
                string arg;
                for (int i = 0; i < NumPins.Length; i++)
                {
                    comm = "echo " + Convert.ToChar(34) + NumPins[i] + Convert.ToChar(34) + " > /sys/class/gpio/export";
                    arg = string.Format("-c \"sudo {0}\"", comm);
                    Process.Start("sh", arg).WaitForExit(5000);
                    comm = "echo out > /sys/class/gpio/gpio" + NumPins[i] + "/direction";
                    arg = string.Format("-c \"sudo {0}\"", comm);
                    Process.Start("sh", arg).WaitForExit(5000);
                }

                comm = "echo " + Convert.ToChar(34) + "23=0.5" + Convert.ToChar(34) + " > /dev/pi-blaster";
                arg = string.Format("-c \"sudo {0}\"", comm);
                // Unlike the export commands, this shell is started without waiting for it to
                // finish.
                Process.Start("sh", arg);

                DisplayPins = new Pins();
                DisplayPins.A0 = new FileStream(UrlGPiO + NumPins[0] + "/value", FileMode.OpenOrCreate);
                DisplayPins.CS1 = new FileStream(UrlGPiO + NumPins[1] + "/value", FileMode.OpenOrCreate);
                DisplayPins.CS2 = new FileStream(UrlGPiO + NumPins[2] + "/value", FileMode.OpenOrCreate);
                DisplayPins.E = new FileStream(UrlGPiO + NumPins[3] + "/value", FileMode.OpenOrCreate);
                DisplayPins.RW = new FileStream(UrlGPiO + NumPins[4] + "/value", FileMode.OpenOrCreate);
                DisplayPins.DB = new FileStream[8];

                for (int i = 0; i < 8; i++)
                    DisplayPins.DB[i] = new FileStream(UrlGPiO + NumPins[5 + i].ToString() + "/value", FileMode.OpenOrCreate);

                DisplayPins.RES = new FileStream(UrlGPiO + NumPins[13] + "/value", FileMode.OpenOrCreate);
                DisplayPins.BEEP = new FileStream(UrlGPiO + NumPins[14] + "/value", FileMode.OpenOrCreate);
                DisplayPins.LED_PWR = new FileStream(UrlGPiO + NumPins[15] + "/value", FileMode.OpenOrCreate);
                DisplayPins.RED = new FileStream(UrlGPiO + NumPins[16] + "/value", FileMode.OpenOrCreate);
                DisplayPins.BLUE = new FileStream(UrlGPiO + NumPins[17] + "/value", FileMode.OpenOrCreate);
                DisplayPins.GREEN = new FileStream(UrlGPiO + NumPins[18] + "/value", FileMode.OpenOrCreate);

                // Backlight power on, with blue to match currentState's initial BLUE.
                WriteValuePin(DisplayPins.LED_PWR, true);

                WriteValuePin(DisplayPins.RED, false);
                WriteValuePin(DisplayPins.BLUE, true);
                WriteValuePin(DisplayPins.GREEN, false);

                // Reset pulse: RES high, low for 10 ms, then high again. RW is then held low, and
                // nothing else in this class changes it before CloseDisplay.
                WriteValuePin(DisplayPins.RES, true);
                Thread.Sleep(10);
                WriteValuePin(DisplayPins.RES, false);
                Thread.Sleep(10);
                WriteValuePin(DisplayPins.RES, true);
                WriteValuePin(DisplayPins.RW, false);
                bool[] bin_comm = new bool[] { true, false, false, false, false, true, false, true };
                SendCommand(bin_comm);
                bin_comm[0] = true;
                bin_comm[1] = true;
                bin_comm[2] = true;
                bin_comm[3] = true;
                bin_comm[4] = false;
                bin_comm[5] = true;
                bin_comm[6] = false;
                bin_comm[7] = true;
                SendCommand(bin_comm);
                // The font loads last, so failing to read it also makes InitDisplay return false,
                // even though the pins are already configured.
                readAlphabet();
            }
            catch (Exception e)
            {
                Global.logger.AddErrorFormat("Display init error: {0}", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Drives every output low and closes its handle; the pins cannot be written again without
        /// another InitDisplay.
        /// </summary>
        static void CloseDisplay()
        {
            WriteValuePin(DisplayPins.A0, false);
            DisplayPins.A0.Close();
            WriteValuePin(DisplayPins.CS1, false);
            DisplayPins.CS1.Close();
            WriteValuePin(DisplayPins.CS2, false);
            DisplayPins.CS2.Close();
            WriteValuePin(DisplayPins.E, false);
            DisplayPins.E.Close();
            WriteValuePin(DisplayPins.RW, false);
            DisplayPins.RW.Close();

            WriteValuePin(DisplayPins.RES, false);
            DisplayPins.RES.Close();
            WriteValuePin(DisplayPins.BEEP, false);
            DisplayPins.BEEP.Close();
            WriteValuePin(DisplayPins.LED_PWR, false);
            DisplayPins.LED_PWR.Close();

            WriteValuePin(DisplayPins.RED, false);
            DisplayPins.RED.Close();
            WriteValuePin(DisplayPins.BLUE, false);
            DisplayPins.BLUE.Close();
            WriteValuePin(DisplayPins.GREEN, false);
            DisplayPins.GREEN.Close();

            for (int i = 0; i < 8; i++)
            {
                WriteValuePin(DisplayPins.DB[i], false);
                DisplayPins.DB[i].Close();
            }
        }

        static void SendStrInDisplay(int page, string messageIN)
        {
            page = 3 - page;
            string messageUp = messageIN.ToUpper();

            SetPage(page);
            SetAddress(19);

            int total_count = 0;
            // Both buffers start all false; old_data holds the previous column so SendData can
            // skip pins already at the wanted level.
            bool[] new_data = new bool[8];
            bool[] old_data = new bool[8];

            Set_A0();

            for (int s = 0; s < messageUp.Length; s++)
            {
                bool[] show_data = show_letter(messageUp[s]);

                if (show_data == null)
                    show_data = show_letter('.');

                for (int i = 0; i < Convert.ToInt32(show_data.Length / 8); i++)
                {
                    Array.Copy(show_data, i * 8, new_data, 0, 8);
                    SendData(total_count, new_data, old_data);
                    Array.Copy(new_data, old_data, 8);
                    total_count += 1;
                    // The 122-column limit is checked inside and after the column loop, so a glyph
                    // crossing the edge is cut and later characters are not sent.
                    if (total_count == 122)
                        break;
                }
                if (total_count == 122)
                    break;
            }
            FillLineEnd(total_count);
        }

        /// <summary>
        /// Queues a change for Job and returns at once. A positive setbuzzer_count marks the
        /// message as an error and replaces the pending beep count rather than adding to it; 0
        /// queues a silent message.
        /// </summary>
        public static void UpdateData(string setLine1 = null, string setLine2 = null, string setLine3 = null, string setLine4 = null, string setColor = null, int setbuzzer_count = 0)
        {
            DisplayState newState = new DisplayState { line1 = setLine1, line2 = setLine2, line3 = setLine3, line4 = setLine4, Color = setColor, error = false };
            lock (_lock)
            {
                if (setbuzzer_count > 0)
                {
                    newState.error = true;
                    beep_count = setbuzzer_count;
                }
                messagePull.Add(newState);
            }
        }

        /// <summary>
        /// Splits text into two lines by glyph width: a character goes to line2 once the columns so
        /// far plus its own width reach 122. After that, total_count stays at 122, so every later
        /// character also goes to line2 and order is kept. Characters missing from the font are
        /// dropped here rather than shown as '.'. With 5-column glyphs, 24 characters fit (115 + 5
        /// = 120) and the 25th goes to line2 (120 + 5 = 125).
        /// </summary>
        static void TrimStringIn2Line(string valIN, out string line1, out string line2)
        {
            line1 = "";
            line2 = "";
            string valUp = valIN.ToUpper();
            int total_count = 0;
            for (int s = 0; s < valUp.Length; s++)
            {
                bool[] show_data = show_letter(valUp[s]);

                if (show_data == null) continue;
                if (total_count + Convert.ToInt32(show_data.Length / 8) >= 122)
                    line2 += valUp[s].ToString();
                else
                    line1 += valUp[s].ToString();

                for (int i = 0; i < Convert.ToInt32(show_data.Length / 8); i++)
                {
                    total_count += 1;
                    if (total_count == 122)
                        break;
                }
            }
        }

        public static void UpdateDataFromError(string error, bool useBeep)
        {
            string tempLine1;
            string tempLine2;
            TrimStringIn2Line(error, out tempLine1, out tempLine2);
            UpdateData(setLine3: tempLine1, setLine4: tempLine2, setColor: "RED", setbuzzer_count: useBeep ? 4 : 0);
        }

        /// <summary>
        /// Puts the value on the two bottom lines; the empty colour makes Job keep the current
        /// backlight.
        /// </summary>
        public static void UpdateDataFromValueInsert(string val)
        {
            string tempLine3;
            string tempLine4;
            TrimStringIn2Line(val, out tempLine3, out tempLine4);
            UpdateData(setLine3: tempLine3, setLine4: tempLine4, setColor: "");
        }

        /// <summary>
        /// Records the text in currentState before drawing, which lets Job skip lines already
        /// showing the same text, and echoes it to the console.
        /// </summary>
        static void SendStrInDisplayHelp(int strNum, string data)
        {
            switch (strNum)
            {
                case 0:
                    currentState.line1 = data;
                    break;
                case 1:
                    currentState.line2 = data;
                    break;
                case 2:
                    currentState.line3 = data;
                    break;
                case 3:
                    currentState.line4 = data;
                    break;
            }
            SendStrInDisplay(strNum, data);
            Console.WriteLine(strNum + ":" + data);
        }
        string valueInsert = "";


        /// <summary>
        /// Runs the display until MainClass._continue is false. Drawing happens only on this
        /// thread, which uses the pin handles and currentState without locking. It clears all four
        /// lines first and, unless the last screen type is 63, asks DisplayTypes to redraw.
        /// </summary>
        public static void Job()
        {
            if (InitDisplay() == false)
                return;
            SendStrInDisplay(0, "");
            SendStrInDisplay(1, "");
            SendStrInDisplay(2, "");
            SendStrInDisplay(3, "");
            Stopwatch stopWatchPrintTime = new Stopwatch();
            stopWatchPrintTime.Start();
            bool badDotClock = true;
            string lastIpFromShow = "";
            string cmd_echo = "";
            if (DisplayTypes.GetLastType() != 63)
                DisplayTypes.UpdateScreen();

            while (MainClass._continue)
            {
                List<DisplayState> messages;
                lock (_lock)
                {
                    // Copies and empties the queue under the lock, so UpdateData callers never
                    // wait for the slow GPIO drawing below.
                    messages = new List<DisplayState>(messagePull);
                    messagePull.Clear();
                }
                // i never changes: each pass handles messages[0] and then removes it, so the batch
                // drains in queue order. The check i == messages.Count - 1 is true only for the
                // batch's last message.
                for (int i = 0; i < messages.Count; i--, i++)
                {
                    // A line is redrawn only when the message sets it and it differs from
                    // currentState. The IP and clock drawn directly below do not update
                    // currentState, so this check compares against the last queued text.
                    if (messages[i].line1 != null && messages[i].line1 != currentState.line1)
                        SendStrInDisplayHelp(0, messages[i].line1);
                    if (messages[i].line2 != null && messages[i].line2 != currentState.line2)
                        SendStrInDisplayHelp(1, messages[i].line2);
                    if (messages[i].line3 != null && messages[i].line3 != currentState.line3)
                        SendStrInDisplayHelp(2, messages[i].line3);
                    if (messages[i].line4 != null && messages[i].line4 != currentState.line4)
                        SendStrInDisplayHelp(3, messages[i].line4);
                    if (messages[i].Color != null && messages[i].Color != "" && messages[i].Color != currentState.Color)
                        SetColor(messages[i].Color);

                    if (messages[i].error == true)
                        beep();

                    // While a remote command runs, DisplayUpdateEvent is set once the batch's last
                    // message has been drawn.
                    if (Global.ExecutingRemoteCommand && i == messages.Count - 1)
                        BravaTro.Utils.CommandParser.DisplayUpdateEvent.Set();

                    messages.Remove(messages[i]);
                }
                // Ticks about once a second while DisplayTypes reports no error. Reset stops the
                // stopwatch and Start at the end restarts it, so drawing time is not counted in
                // the interval.
                if (stopWatchPrintTime.ElapsedMilliseconds > 1000 && DisplayTypes._error == false)
                {
                    stopWatchPrintTime.Reset();
                    int last_type_show = DisplayTypes.GetLastType();

                    if (last_type_show == 2)   // Если открыт основной экран, то показать IP и Дату
                    {
                        if (lastIpFromShow != DisplayTypes.GetIpFromShow()) // Если полученный IP адрес отличается от прошлого - обновляем экран
                        {
                            lastIpFromShow = DisplayTypes.GetIpFromShow();
                            SendStrInDisplay(2, "IP:" + lastIpFromShow);
                        }

                        int lineForDate = 3;
                        DateTime now = DateTime.Now;
                        SendStrInDisplay(lineForDate, now.ToString("dd.MM.yyyy HH" + (badDotClock ? ":" : ".") + "mm") + " " + Global.Version.Replace("BravaTro ", ""));
                        badDotClock = !badDotClock;
                    }
                    else if (last_type_show == 63)
                    {
                        if (cmd_echo.Length == 0)
                        {
                            cmd_echo = ":";
                        }
                        else
                        {
                            if (cmd_echo[cmd_echo.Length - 1] == ':')
                            {
                                cmd_echo = cmd_echo + ")";
                            }
                            else
                            {
                                cmd_echo = cmd_echo + ":";
                            }
                        }

                        if (cmd_echo.Length <= 40)
                        {
                            SendStrInDisplayHelp(1, cmd_echo);
                        }
                        else if (cmd_echo.Length > 40 && cmd_echo.Length <= 60)
                        {
                            SendStrInDisplayHelp(2, cmd_echo.Remove(1, 40));
                        }
                        else if (cmd_echo.Length > 60 && cmd_echo.Length <= 80)
                        {
                            SendStrInDisplayHelp(3, cmd_echo.Remove(1, 60));
                        }
                        else
                        {
                            cmd_echo = ":";
                            SendStrInDisplayHelp(1, ":");
                            SendStrInDisplayHelp(2, "");
                            SendStrInDisplayHelp(3, "");
                        }
                    }
                    else
                        cmd_echo = "";
                    stopWatchPrintTime.Start();
                }
            }
            // All four lines are cleared before the handles are closed.
            SendStrInDisplay(0, "");
            SendStrInDisplay(1, "");
            SendStrInDisplay(2, "");
            SendStrInDisplay(3, "");
            CloseDisplay();
        }
    }
}
