/*
 * Turns label templates into barcode text and field values for printing. BarcodeValue splits a
 * template on ':' and ',' and picks a builder by the format name: EAN-13 and EAN-13+5, GS1-128 and
 * Expanded, GS1 Omnidirectional, ITF-14, or a plain fallback. Each builder resolves its parts
 * through Value, which reads the passed item, barcode and record, the shared document and record
 * lists in Global, global fields and literals, or asks the user. Expression_Value evaluates typed
 * formulas over the same references and can write results back through saveToDB and SaveWeight.
 * Failures return false with Global.ErrorMessage set, and most failed barcode builds blank the F
 * arrays of the current history records so prompted values are asked for again. Length markers
 * CountStrart( ... CountStopN) pad values with zeros or cut them through TrimOrAddNullInString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ValroDor;

using ShuntingYard;
using BravaTro.Utils.Calculation;
using System.Globalization;

namespace BravaTro
{
    using static BravaTro.DatabaseAccess; //Database - это DatabaseAccess.Database, а не тип ValroDor.Database
    /// <summary>
    /// Keeps no state of its own. Every method works on the Item, Barcode and DocHistory passed in
    /// and on shared program state in Global, and stores changes through Database. Results
    /// therefore depend on which document, records, user and weighter settings are current at the
    /// moment of the call.
    /// </summary>
    public static class Values
    {
        /// <summary>
        /// One operand of a formula split by Expression_Value. var is the operand text as written
        /// and value is its resolved text. action is the operator that followed the operand in the
        /// formula, or "=" for the last operand; that "=" is where both evaluation loops stop.
        /// </summary>
        public struct Expression
        {
            public string var;
            public string action;
            public string value;
        }
        /// <summary>
        /// структура для ЕАН-13  штрих-кода
        /// </summary>
        public struct EAN13
        {
            /// <summary>
            /// All four parts are kept as text, so leading zeros in a prefix, item code or weight
            /// are preserved.
            /// </summary>
            public string Prefix;
            public string Item_code;
            public string Weight;
            public string CheckSum;
        }

        /// <summary>
        /// Computes a mod-10 check digit over a digit string. Digits are read from the right: the
        /// rightmost gets weight 3, the next weight 1, and so on alternately. The result is what
        /// the sum needs to reach the next multiple of ten. Example "123": 3*3 + 2*1 + 1*3 = 14, so
        /// the digit is 10 - 4 = 6. An empty string gives 0, and a non-digit character makes
        /// int.Parse throw.
        /// </summary>
        public static int GetGTINCheckDigit(string code)
        {
            int accumulator = 0;
            for (int i = 0; i < code.Length; i++)
            {
                int shift = i;
                // i counts from the right end, so i = 0 is always the last character whatever the
                // length of code. This keeps the weights aligned for 12- and 13-digit inputs
                // alike.
                int temp = int.Parse(code.Substring(code.Length - 1 - shift, 1));
                accumulator += (i % 2 == 0) ? (temp * 3) : temp;
            }

            // A sum that is already a multiple of ten yields 0 rather than 10, so the result stays
            // a single digit.
            if (accumulator % 10 != 0)
                return 10 - (accumulator % 10);
            else
                return 0;
        }

        /// <summary>
        /// Функция вычисления контрольной цифры для EAN-13
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public static int EAN13_check(string barcode)
        {
            byte[] digits = new byte[barcode.Length];
            for (int i = 0; i < barcode.Length; i++)
                digits[i] = Convert.ToByte(barcode[i].ToString());

            int result1 = 0;
            // Starting at the last index makes the weight-3 positions independent of the string
            // length.
            for (int i = digits.Length - 1; i >= 0; i -= 2)
                result1 += digits[i];

            result1 *= 3;

            int result2 = 0;
            for (int i = digits.Length - 2; i >= 0; i -= 2)
                result2 += digits[i];

            result1 += result2;
            // For the non-negative sums produced here, the Truncate expression is result1 modulo
            // 10. For 92 it gives 92 - 9*10 = 2, so the check digit is 8.
            int control_digit = 10 - (result1 - Convert.ToInt32((Math.Truncate(((double)result1 / (double)10))) * 10));
            // A remainder of 0 would give 10, which is folded back to 0.
            if (control_digit == 10)
                control_digit = 0;

            return control_digit;
        }

        /// <summary>
        /// Функция по вычеслению значения последних пяти симоволов ЕАN13+5
        /// </summary>
        /// <param name="item">Номеклатура </param>
        /// <param name="record">Запись в истории документа(было использовано время срока годности) </param>
        /// <returns></returns>
        public static string CalculateEan5(Item item, DocHistory record, DateTime date)
        {
            string Val = date.DayOfYear.ToString("000") + date.ToString("yy");

            // Unit names are compared case-sensitively here, so only exactly "HOUR" and "DAY"
            // select the hour form.
            if ((item.BestBeforeUnit == "HOUR" && item.BestBefore <= 72) || (item.BestBeforeUnit == "DAY" && item.BestBefore <= 3))
            {
                Val = date.DayOfYear.ToString("000") + date.ToString("HH");
            }

            return Val;
        }

        /// <summary>
        /// Derives one digit from a five-digit price or weight string; the PCD handling in the
        /// EAN-13 and GS1 (01) builders uses it. Digits at positions 1, 3 and 4 are weighted by 5
        /// and positions 2 and 5 by 2. Two-digit products are reduced to one digit and the reduced
        /// digits are summed. The complement of the sum is then looked up among reduced values of
        /// i*5. Example "01234": reduced digits 0, 2, 9, 6, 8 sum to 25, the complement is 5, and i
        /// = 1 produces it, so "1" is returned.
        /// </summary>
        private static string CalculationDigitForEAN13PriceWeight(string value)
        {
            int[] digits = new int[5];

            int sum = 0;

            // Needs at least five characters, all digits; only the first five are read.
            for (int i = 1; i != 6; ++i) // считаем сколько должно быть контрольной цифры у EAN13
            {
                int digit = Int32.Parse(value[i - 1].ToString());
                string temp = "";
                switch (i)
                {
                    case 1:
                    case 3:
                    case 4:
                        temp = Convert.ToString(digit * 5);
                        break;
                    default:
                        temp = Convert.ToString(digit * 2);
                        break;
                }

                digit = Int32.Parse(temp);

                // How a two-digit product such as 35 is reduced. At positions 1 and 4 its digits
                // are added: 3 + 5 = 8. At positions 2, 3 and 5 the result is the last digit of
                // the product minus its first digit: 35 - 3 = 32, giving 2.
                if (temp.Length > 1)
                {
                    if (i == 1 || i == 4)
                    {
                        digit = Int32.Parse(temp[temp.Length - 1].ToString()) + Int32.Parse(temp[0].ToString());
                    }
                    else
                    {
                        string temp1 = Convert.ToString(Int32.Parse(temp) - Int32.Parse(temp[0].ToString()));
                        digit = Int32.Parse(temp1[temp1.Length - 1].ToString());
                    }
                }

                sum += digit;
                digits[i - 1] = digit;
            }

            string temp0 = Convert.ToString(sum);

            // Turns the sum into its distance to the next multiple of ten. Sums below 10 give 10 -
            // sum, sums ending in 0 give 0, and other sums round up by their first digit, so 25
            // gives 30 - 25 = 5. Five reduced digits sum to at most 45, so the sum never has more
            // than two digits. A sum of 0 gives 10.
            if (sum < 10)
                sum = 10 - sum;
            else if (Int32.Parse(temp0[temp0.Length - 1].ToString()) == 0)
                sum = 0;
            else
                sum = (Int32.Parse(temp0[0].ToString()) + 1) * 10 - sum;

            // Candidates i = 0..8 are reduced the same way as position 3 (last digit of i*5 minus
            // its first digit), giving 0, 5, 9, 4, 8, 3, 7, 2, 6. The first i whose reduced value
            // equals the complement is returned. A complement with no match, such as 1 or 10,
            // falls through to "0".
            for (int i = 0; i != 9; ++i) // Поиск первой цифры в EAN13
            {
                string temp = Convert.ToString(i * 5);
                if (temp.Length > 1)
                {
                    string temp1 = Convert.ToString(Int32.Parse(temp) - Int32.Parse(temp[0].ToString()));
                    if (Int32.Parse(temp1[temp1.Length - 1].ToString()) == sum)
                    {
                        return Convert.ToString(i);
                    }
                }
                else
                {
                    if (Int32.Parse(temp) == sum)
                    {
                        return Convert.ToString(i);
                    }
                }
            }

            return "0";
        }

        /// <summary>
        /// Strips the length markers from one template part and reports the requested length.
        /// "CountStrart(" is simply removed; "CountStopN)" is removed after N is read into len.
        /// Example: "CountStrart(Item.F1CountStop6)" returns "Item.F1" with len 6. Without a
        /// CountStop marker len stays 0, which callers treat as no fixed length. A non-numeric N
        /// makes Convert.ToInt32 throw.
        /// </summary>
        public static string BarcodeValue_NeedStrLen(string str, out int len)
        {
            len = 0;

            string new_str = str;

            if (new_str.Contains("CountStrart("))
            {
                new_str = new_str.Replace("CountStrart(", "");
            }

            if (new_str.Contains("CountStop"))
            {
                // The search starts at index 1, and the +9 skips the word "CountStop". So tempS
                // points at the first digit of N and tempE at the closing parenthesis.
                int tempS = new_str.IndexOf("CountStop", 1) + 9;
                int tempE = new_str.IndexOf(")", tempS);
                string temp = new_str.Substring(tempS, tempE - tempS);
                len = Convert.ToInt32(temp);
                temp = "CountStop" + temp + ")";
                new_str = new_str.Replace(temp, "");
            }

            return new_str;
        }

        /// <summary>
        /// Renders a weight as digits with three implied decimals and at least five characters, for
        /// fixed-width barcode fields. "1.5" becomes "1.500", then "1500", then "01500"; "2"
        /// without a dot becomes "2.000" and then "02000". Longer values are not cut: "123.4" gives
        /// "123400". Only '.' counts as the separator, and with more than one dot everything after
        /// the second dot is dropped.
        /// </summary>
        public static string FormatWeightFromBarcode(string val)
        {
            string newValue = val; 

            if (!newValue.Contains("."))
            {
                newValue = "";
                // Builds the "000" fraction for whole numbers so they get the same three implied
                // decimals.
                newValue = newValue.PadRight(3, '0');
                newValue = val + "." + newValue;
            }

            // добиваем нулями кол-во цифр после . до трёх
            string[] parts = newValue.Split('.');
            while (parts[1].Length < 3)
            {
                parts[1] = parts[1] + "0";
            }
            newValue = parts[0] + "." + parts[1];
            newValue = newValue.Replace(".", "");
            while (newValue.Length < 5)
            {
                newValue = "0" + newValue;
            }
            return newValue;
        }

        /// <summary>
        /// Вычисление штрихкода для формата ЕАN13 и EAN13+5
        /// </summary>
        /// <param name="Barcode_parts"></param>
        /// <param name="Var"></param>
        /// <param name="item"></param>
        /// <param name="bar"></param>
        /// <param name="docHistoryRecord"></param>
        /// <param name="printerBarcode"></param>
        /// <param name="scannedbarcode"></param>
        /// <returns></returns>
        public static bool BarcodeValue_EAN13And5(
             string[] Barcode_parts
            ,string Var
            ,Item item
            ,Barcode bar
            ,DocHistory docHistoryRecord
            ,out string printerBarcode
            ,out string scannedbarcode
            ,string xmlFieldName = "")
        {
            // Builds an EAN-13 or EAN-13+5 from the template parts that follow the format name.
            // Each part goes through the length markers and Value, and its text is appended to
            // printerBarcode. After the loop, a 12-character result gets its check digit, and for
            // EAN-13+5 the five add-on characters come from the template or from a computed date.
            // Returns false with Global.ErrorMessage set when a part is rejected or the final
            // length is wrong.
            printerBarcode = "";
            scannedbarcode = "";

            bool isPCD = false;
            // Index of the part whose value is "P" in EAN-13+5 templates. The parts after it form
            // a date expression for the add-on rather than barcode digits. 0 means there is no
            // such part.
            int indexPartEAN135 = 0;

            // Index 0 holds the format name, so resolution starts at 1.
            for (int i = 1; i < Barcode_parts.Length; i++)
            {
                try
                {
                    int len = 0;
                    // Each resolved slot of Barcode_parts is overwritten with its marker-free
                    // text. The array comes from the Split in BarcodeValue, so only that call's
                    // array changes.
                    Barcode_parts[i] = Values.BarcodeValue_NeedStrLen(Barcode_parts[i], out len);
                    
                    string value;
                    if (!Value(Barcode_parts[i], item, bar, docHistoryRecord, out value, xmlFieldName))
                    {
                        // Value signals a user cancel by returning false with the answer still in
                        // value, and in that case no message is set. Other failures get the 'no
                        // value' message. This path returns without clearing the history F arrays.
                        if ((value?.ToLower()) != "cancel" && (value?.ToLower()) != "*5")
                        {
                            Global.ErrorMessage = GetFieldName(Barcode_parts[i]) + " не содержит значения."; 
                        }
                        return false;
                    }

                    // A CountStop length pads this one value with leading zeros, or cuts it,
                    // before any checks. Example: item code "123" with length 5 becomes "00123".
                    if (len != 0)
                    {
                        value = TrimOrAddNullInString(value, len);
                        len = 0;
                    }

                    // && binds tighter than ||, so each limit applies only to its own format: 13
                    // characters for EAN 13 and 18 for EAN 13 + 5.
                    if (Barcode_parts[0] == "EAN 13" && (value.Length) > 13 ||
                        Barcode_parts[0] == "EAN 13 + 5" && (value.Length) > 18)
                    {
                        Global.ErrorMessage = GetFieldName(Barcode_parts[i]) + " содержит слишком длинное значение."; 
                        return false;
                    }

                    // A part whose value is "PCD", in any case, stands for the price-weight digit.
                    // A placeholder "9" is appended now and replaced after the loop, once the five
                    // weight digits that follow are known.
                    if ((value.ToUpper()) == "PCD")
                    {
                        isPCD = true;
                        value = "9";
                    }
                    else if ((value.ToUpper()) == "P" && Barcode_parts[0] == "EAN 13 + 5")
                    {
                        // In EAN-13+5 a "P" value ends the digit parts. The remaining template
                        // parts are handled later as the date expression for the add-on.
                        indexPartEAN135 = i;
                        break;
                    }

                    // Values with a dot, and Weight fields other than PrefixWeight (whose name
                    // also contains Weight), get three implied decimals. Example: a net weight
                    // "1.5" is appended as "01500".
                    if (value.Contains(".") || 
                        Barcode_parts[i].Contains("Weight") && !Barcode_parts[i].Contains("PrefixWeight"))
                    {
                        printerBarcode += Values.FormatWeightFromBarcode(value);
                    }
                    else
                    {
                        printerBarcode += value;
                    }

                    // The running length is checked after every part, so an oversized template
                    // fails at the part that overflows it.
                    if (Barcode_parts[0] == "EAN 13" && printerBarcode.Length > 13)
                    {
                        Global.ErrorMessage = "Вычисленный штрихкод длиннее 13 символов.";
                        
                        BarcodeValue_ClearFForHistory();
                        return false;
                    }
                    else if (Barcode_parts[0] == "EAN 13 + 5" && printerBarcode.Length > 18)
                    {
                        Global.ErrorMessage = "Вычисленный штрихкод длиннее 18 символов.";
                        
                        BarcodeValue_ClearFForHistory();
                        return false;
                    }
                }
                catch(Exception )
                {                    
                    // Exceptions from marker parsing or weight formatting for this part are all
                    // reported as a non-numeric field, and the F arrays are cleared.
                    Global.ErrorMessage = GetFieldName(Barcode_parts[i]) + " не является числовым значением."; 
                    BarcodeValue_ClearFForHistory();
                    return false;
                }
            }
            System.Console.WriteLine(printerBarcode);

            // Replaces the "9" placeholder at index 6 with the digit derived from the five
            // characters at indexes 7 to 11. This requires the parts before PCD to fill exactly
            // six characters. Example: parts "21", "1234", PCD and weight "01500" give
            // "211234901500"; the digit for "01500" is "1", so the text becomes "211234101500". A
            // text shorter than 12 characters makes Substring throw, and BarcodeValue catches
            // that.
            if (isPCD)
            {
                printerBarcode = printerBarcode.Substring(0, 6) + Values.CalculationDigitForEAN13PriceWeight(printerBarcode.Substring(7, 5)) + printerBarcode.Substring(7, 5);
            }

            // A 12-character result is an EAN-13 without its check digit, so EAN13_check completes
            // it: "123456789012" becomes "1234567890128". scannedbarcode is filled only in this
            // branch; it stays empty when the template already produced 13 characters.
            if (printerBarcode.Length == 12)
            {
                printerBarcode = printerBarcode + Values.EAN13_check(printerBarcode).ToString();
                scannedbarcode = printerBarcode;
                if (Barcode_parts[0] == "EAN 13")
                    return true;
            }
            else if (printerBarcode.Length == 13)
            {
                if (Barcode_parts[0] == "EAN 13")
                    return true;
            }

            // Here printerBarcode must have 13 characters, or 18 when the template already
            // supplied the add-on; in that case its last five characters are kept in ean5Str. With
            // 13 characters and no "P" part, ean5Str stays empty and the result is the plain
            // 13-digit code.
            if (Barcode_parts[0] == "EAN 13 + 5")
            {
                string ean5Str = "";

                if (printerBarcode.Length == 18)
                {                    
                    ean5Str = printerBarcode.Substring(13, 5);
                }
                else if (printerBarcode.Length != 13)
                {
                    Global.ErrorMessage = "Первая часть EAN13+5 не равна 13 символам!";
                    BarcodeValue_ClearFForHistory();
                    return false;
                }

                // The add-on date defaults to the record's BestBefore; template parts after "P"
                // replace that default.
                if (indexPartEAN135 > 0)
                {
                    DateTime date_time = docHistoryRecord.BestBefore;
                    indexPartEAN135++;

                    if (Barcode_parts.Length != indexPartEAN135)
                    {
                        // Parts after "P" are joined with '+' under a datetime type and evaluated
                        // by Expression_Value. Example: parts "DocHistory.PrintDateTime" and
                        // "T(3600000)" give "[datetime]DocHistory.PrintDateTime+T(3600000)", the
                        // print time plus 3,600,000 milliseconds. The formula has no '=' target,
                        // so nothing is saved even though saveDB is true.
                        string expression = "[datetime]";

                        int len = indexPartEAN135;
                        for (; len < Barcode_parts.Length; len++)
                        {
                            expression += Barcode_parts[len] + '+';
                        }
                        // Drops the trailing '+' left by the join loop.
                        expression = expression.Substring(0, expression.Length - 1);

                        string dt_temp = null;
                        if (!Values.Expression_Value(expression, item, bar, docHistoryRecord, out dt_temp, "", true))
                        {
                            return false;
                        }

                        // Expression_Value produces its date text with the current culture, and
                        // DateTime.Parse reads it back with the same culture.
                        date_time = DateTime.Parse(dt_temp);

                    }

                    // The add-on text is built from the chosen date: day of year plus year, or
                    // plus hour for short shelf lives.
                    ean5Str = Values.CalculateEan5(item, docHistoryRecord, date_time);

                }

                // Only the first 13 characters are kept before the add-on is attached. So when an
                // 18-character template result also has a "P" part, its own last five characters
                // are replaced by the computed ones.
                printerBarcode = printerBarcode.Substring(0, 13) + ean5Str;

                return true;
            }

            // Reached when the length is accepted by neither branch above, for instance an EAN 13
            // template that yields 11 characters.
            Global.ErrorMessage = String.Format("Неверная длина ({0} симоволов) штрих-кода для типа {1}", printerBarcode.Length, Barcode_parts[0]); 
            BarcodeValue_ClearFForHistory();
            return false;
        }

        //перераспределение field'ов по соответствующим шаблонам (01)(3103) ...
        public static string BarcodeValue_GS1AllAI_ControlAI(string barcode, string AI, List<aiPartsData> aiParts)
        {
            // Normalizes the data of one finished AI group at the end of barcode. AI is the
            // group's AI text, such as "(01)" or "(3103)", and aiParts holds the values appended
            // after it, in order. Every rewrite cuts the last value's length off the end of the
            // string and appends the normalized form, so that value must be the final text in
            // barcode. AIs not handled below return barcode unchanged.
            string result = barcode;
            string restStr = result.Substring(result.IndexOf(AI) + AI.Length, result.Length - (result.IndexOf(AI) + AI.Length));

            if (AI == "(01)")
            {
                // For (01) with more than one part, the last part counts as a weight when it is
                // shorter than five characters or contains a dot. It is then rewritten by
                // FormatWeightFromBarcode, so "1.5" becomes "01500".
                if (aiParts.Count != 1)
                {
                    aiPartsData temp = aiParts[aiParts.Count - 1];
                    if (temp.value.Length < 5 || temp.value.Contains("."))
                    {
                        result = result.Substring(0, result.Length - temp.value.Length);
                        result = result + Values.FormatWeightFromBarcode(temp.value);
                    }
                }

                // Every "(01)" in the whole string is removed, and a single one is put back at the
                // front once the GTIN text is complete.
                string str = result.Replace("(01)", "");

                // A "PCD" marker splits the text into a prefix and a five-character weight, and
                // the price-weight digit is inserted between them. Example: "211234PCD01500"
                // becomes "211234" + "1" + "01500". Any other shape leaves a '|' where the marker
                // was.
                if (str.Contains("PCD"))
                {
                    str = str.Replace("PCD", "|");
                    string[] temp = str.Split(new char[] { '|' });
                    if (temp.Length == 2)
                    {
                        if (temp[1].Length == 5)
                        {
                            str = temp[0] + Values.CalculationDigitForEAN13PriceWeight(temp[1]) + temp[1];
                        }
                    }
                }
                // A 13-character GTIN body gets its check digit from GetGTINCheckDigit, giving the
                // 14 digits of an (01) field. Other lengths are left as they are.
                if (str.Length == 13)
                {
                    str = str + Values.GetGTINCheckDigit(str).ToString();
                }

                result = "(01)" + str;
            }
            else if (AI == "(11)" || AI == "(13)" || AI == "(14)" || AI == "(17)")
            {
                // Date AIs take a single DateTime-typed part, as classified by GetType, and
                // convert it to yyMMdd unless it already has six characters. Convert.ToDateTime
                // reads the value with the current culture.
                if (aiParts.Count == 1 && Values.GetType(aiParts[0].var) == "DateTime")
                {
                    if (aiParts[0].value.Length != 6)
                    {
                        result = result.Substring(0, result.Length - aiParts[0].value.Length);
                        result = result + Convert.ToDateTime(aiParts[0].value).ToString("yyMMdd");
                    }
                }
            }
            else if (AI.Contains("(310") || AI.Contains("(330"))
            {
                // For weight AIs (310x, 330x), a single value that is not six characters long, or
                // that has a dot, is reformatted. It is scaled by 10 to the weighter precision,
                // cut to its integer part and left-padded to six digits. With precision 3, "1.5"
                // gives 1500 and then "001500". The scale comes from Global.weighter.Precision,
                // not from the last digit of the AI.
                if (aiParts.Count == 1)
                {
                    if (aiParts[0].value.Length != 6 || aiParts[0].value.Contains("."))
                    {
                        double temp = Convert.ToDouble(aiParts[0].value);
                        temp = Math.Pow(10, Global.weighter.Precision) * temp;
                        string temp_s = temp.ToString().Split(new char[] { '.' })[0];
                        while (temp_s.Length < 6)
                        {
                            temp_s = 0.ToString() + temp_s;
                        }
                        result = result.Substring(0, result.Length - aiParts[0].value.Length);
                        result = result + temp_s;
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// One value belonging to the current AI group. var is the marker-free template part, and
        /// value is the text appended for it, after any CountStop adjustment of its span.
        /// </summary>
        public struct aiPartsData
        {
            public string var;
            public string value;
        }

        /// <summary>
        /// Вычисление штрихкода для всех форматов GS1
        /// </summary>
        /// <param name="Barcode_parts"></param>
        /// <param name="Var"></param>
        /// <param name="item"></param>
        /// <param name="bar"></param>
        /// <param name="docHistoryRecord"></param>
        /// <param name="printerBarcode"></param>
        /// <param name="scannedbarcode"></param>
        public static bool BarcodeValue_GS1AllAI(string[] Barcode_parts
            ,string Var
            ,Item item
            ,Barcode bar
            ,DocHistory docHistoryRecord
            ,out string printerBarcode
            ,out string scannedbarcode
            ,string xmlFieldName = "")
        {
            // Builds GS1-128 and GS1 Expanded text by appending each resolved part. A part of the
            // form T((nn)) resolves to an AI text such as "(17)" and opens a group. When a
            // different AI follows, the previous group is normalized by
            // BarcodeValue_GS1AllAI_ControlAI; the last group is normalized after the loop. A
            // CountStrart(...CountStopN) span can cover several parts and fixes the length of the
            // whole span. No overall length check is done here.
            printerBarcode = "";
            scannedbarcode = "";
            string AIRestartCount = "";
            List<aiPartsData> aiParts = new List<aiPartsData>();

            // Stack of start offsets in printerBarcode for open CountStrart spans. The innermost
            // open span is closed by the next part that carries a CountStop length.
            List<int> startParts = new List<int>();
            for (int i = 1; i < Barcode_parts.Length; i++)
            {
                if (Barcode_parts[i].Contains("CountStrart("))
                {
                    // Recorded before the part's value is appended, so the span begins at this
                    // part's text.
                    startParts.Add(printerBarcode.Length);                 
                }

                int l = 0;
                Barcode_parts[i] = Values.BarcodeValue_NeedStrLen(Barcode_parts[i], out l);

                string value;
                if (!Value(Barcode_parts[i], item, bar, docHistoryRecord, out value, xmlFieldName))
                {
                    if ((value?.ToLower()) != "cancel" && (value?.ToLower()) != "*5")
                    {
                        Global.ErrorMessage = GetFieldName(Barcode_parts[i]) + " не содержит значения.";
                    }
                    BarcodeValue_ClearFForHistory();
                    return false;
                }

                printerBarcode = printerBarcode + value;
                string StartV = value;
                // Closes the innermost span: everything from its start offset to the end is padded
                // with leading zeros or cut to l characters. Example: a span over values "AB" and
                // "C" with CountStop5 becomes "00ABC". StartV then holds the whole adjusted span,
                // and that is what aiParts records for this part.
                if ((l != 0) && (startParts.Count != 0))
                {
                    StartV = printerBarcode.Substring(startParts[startParts.Count - 1], (printerBarcode.Length - startParts[startParts.Count - 1]));
                    printerBarcode = printerBarcode.Substring(0, startParts[startParts.Count - 1]);
                    StartV = TrimOrAddNullInString(StartV, l);
                    printerBarcode = printerBarcode + StartV;
                    l = 0;
                    startParts.Remove(startParts[startParts.Count - 1]);
                }
                // Parts after an AI marker are collected for ControlAI; the markers themselves are
                // not.
                if (AIRestartCount != "" && !Barcode_parts[i].Contains("T(("))
                {
                    aiPartsData data;
                    data.var = Barcode_parts[i];
                    data.value = StartV;
                    aiParts.Add(data);
                }
                //при (01) 17 13 ... связки, находим новую связку при T((
                if (Barcode_parts[i].Contains("T(("))
                {
                    // A different AI closes the current group. Its text, just appended, is
                    // removed, the preceding text is normalized for the old AI, and the new AI is
                    // appended again. Replace removes every occurrence of that AI text, not only
                    // the last one. When the same AI repeats, the group stays open and keeps
                    // collecting parts.
                    if (AIRestartCount != "")
                    {
                        if (AIRestartCount != value)
                        {
                            printerBarcode = printerBarcode.Replace(value, "");
                            printerBarcode = Values.BarcodeValue_GS1AllAI_ControlAI(printerBarcode, AIRestartCount, aiParts) + value;
                            aiParts.Clear();
                        }
                    }
                    // The first AI marker only opens a group; there is nothing to normalize yet.
                    AIRestartCount = value;
                }
            }
            //перераспределение field'ов по соответствующим шаблонам (01)(3103) ...
            if (AIRestartCount != "")
            {
                // Normalizes the last group, whose values sit at the end of the text as ControlAI
                // requires.
                printerBarcode = Values.BarcodeValue_GS1AllAI_ControlAI(printerBarcode, AIRestartCount, aiParts);

            }

            // For these formats the scanner text is the printed text, AI parentheses included.
            scannedbarcode = printerBarcode;
            System.Console.WriteLine(printerBarcode);
            return true;
        }

        /// <summary>
        /// Вычисление штрихкода для перемешанного формата
        /// </summary>
        /// <param name="Barcode_parts"></param>
        /// <param name="Var"></param>
        /// <param name="item"></param>
        /// <param name="bar"></param>
        /// <param name="docHistoryRecord"></param>
        /// <param name="printerBarcode"></param>
        /// <param name="scannedbarcode"></param>
        public static bool BarcodeValue_More(
             string[] Barcode_parts
            ,string Var
            ,Item item
            ,Barcode bar
            ,DocHistory docHistoryRecord
            ,out string printerBarcode
            ,out string scannedbarcode
            ,string xmlFieldName = "")
        {
            // Fallback for formats BarcodeValue does not recognize. Resolved parts are
            // concatenated with no content or length checks, and scannedbarcode equals the printed
            // text.
            printerBarcode = "";
            scannedbarcode = "";

            for (int i = 1; i < Barcode_parts.Length; i++)
            {
                int l = 0;
                Barcode_parts[i] = Values.BarcodeValue_NeedStrLen(Barcode_parts[i], out l);

                string value;
                if (!Value(Barcode_parts[i], item, bar, docHistoryRecord, out value, xmlFieldName))
                {
                    if ((value?.ToUpper()) != "CANCEL" && (value?.ToUpper()) != "*5")
                    {
                        Global.ErrorMessage = GetFieldName(Barcode_parts[i]) + " не содержит значения."; 
                    }
                    BarcodeValue_ClearFForHistory();
                    return false;
                }

                printerBarcode = printerBarcode + value;

                // Here a CountStop length applies to everything accumulated so far, not to this
                // part alone. "AB" followed by "C" with length 5 gives "00ABC"; with length 2 it
                // gives "AB".
                if (l != 0)
                {
                    printerBarcode = TrimOrAddNullInString(printerBarcode, l);
                    l = 0;
                }
            }

            scannedbarcode = printerBarcode;

            return true;
        }

        /// <summary>
        /// Вычисление штрихкода для формата ITF14
        /// </summary>
        /// <param name="Barcode_parts"></param>
        /// <param name="Var"></param>
        /// <param name="item"></param>
        /// <param name="bar"></param>
        /// <param name="docHistoryRecord"></param>
        /// <param name="printerBarcode"></param>
        /// <param name="scannedbarcode"></param>
        public static bool BarcodeValue_ITF14(string[] Barcode_parts
            ,string Var
            ,Item item
            ,Barcode bar
            ,DocHistory docHistoryRecord
            ,out string printerBarcode
            ,out string scannedbarcode
            ,string xmlFieldName = "")
        {
            // Builds ITF-14 text from numeric parts. Each part may have at most 14 characters
            // before its length marker is applied and must parse as an unsigned 64-bit number. The
            // total must not exceed 14 characters. No check digit is added and no minimum length
            // is enforced.
            printerBarcode = "";
            scannedbarcode = "";

            for (int i = 1; i < Barcode_parts.Length; i++)
            {
                try
                {
                    int len = 0;    
                    Barcode_parts[i] = Values.BarcodeValue_NeedStrLen(Barcode_parts[i], out len);

                    string value;
                    if (!Value(Barcode_parts[i], item, bar, docHistoryRecord, out value, xmlFieldName))
                    {
                        if ((value?.ToLower()) != "cancel" && (value?.ToLower()) != "*5")
                        {
                            Global.ErrorMessage = GetFieldName(Barcode_parts[i]) + " не содержит значения."; 
                        }
                        BarcodeValue_ClearFForHistory();
                        return false;
                    }

                    // This limit is checked before the CountStop adjustment, so a 15-character
                    // value is rejected even when its length marker would cut it.
                    if ((value.Length) > 14)
                    {
                        Global.ErrorMessage = GetFieldName(Barcode_parts[i]) + " содержит слишком длинное значение."; 
                        BarcodeValue_ClearFForHistory();
                        return false;
                    }

                    if (len != 0)
                    {
                        value = TrimOrAddNullInString(value, len);
                        len = 0;
                    }

                    // The parsed number is not kept; the conversion only makes empty, negative or
                    // non-numeric text throw into the catch below. The text itself is what gets
                    // appended, leading zeros included.
                    UInt64 temp = Convert.ToUInt64(value);
                    printerBarcode = printerBarcode + value;
                }
                catch(Exception )
                {                    
                    Global.ErrorMessage = GetFieldName(Barcode_parts[i]) + " не является числовым значением.";
                    BarcodeValue_ClearFForHistory();
                    return false;
                }
            }

            if (printerBarcode.Length > 14)
            {
                Global.ErrorMessage = "Длина вычисленного штрихкода не должна превышать 14 символам.";
                BarcodeValue_ClearFForHistory();
                return false;
            }

            scannedbarcode = printerBarcode;

            return true;
        }

        /// <summary>
        /// Вычисление штрихкода для формата GS1 OMNIDIRECTIONAL
        /// </summary>
        /// <param name="Barcode_parts"></param>
        /// <param name="Var"></param>
        /// <param name="item"></param>
        /// <param name="bar"></param>
        /// <param name="docHistoryRecord"></param>
        /// <param name="printerBarcode"></param>
        /// <param name="scannedbarcode"></param>
        public static bool BarcodeValue_GS1_OMNIDIRECTIONAL(
             string[] Barcode_parts
            ,string Var
            ,Item item
            ,Barcode bar
            ,DocHistory docHistoryRecord
            ,out string printerBarcode
            ,out string scannedbarcode
            ,string xmlFieldName = "")
        {
            // Builds GS1 Omnidirectional text. Each resolved part may have at most 13 characters,
            // and printerBarcode and scannedbarcode grow together. A CountStop length pads or cuts
            // the whole accumulated text of both. Its catch reports a generic invalid-barcode
            // message and leaves the F arrays as they are.
            printerBarcode = "";
            scannedbarcode = "";

            for (int i = 1; i < Barcode_parts.Length; i++)
            {
                try
                {
                    string value;
                    int l = 0;
                    Barcode_parts[i] = Values.BarcodeValue_NeedStrLen(Barcode_parts[i], out l);

                    if (!Value(Barcode_parts[i], item, bar, docHistoryRecord, out value, xmlFieldName))
                    {
                        if ((value?.ToLower()) != "cancel" && (value?.ToLower()) != "*5")
                        {
                            Global.ErrorMessage = GetFieldName(Barcode_parts[i]) + " не содержит значения."; 
                        }
                        BarcodeValue_ClearFForHistory();
                        return false;
                    }

                    if ((value.Length) > 13)
                    {
                        Global.ErrorMessage = GetFieldName(Barcode_parts[i]) + " содержит слишком длинное значение."; 
                        BarcodeValue_ClearFForHistory();
                        return false;
                    }

                    printerBarcode = printerBarcode + value;
                    scannedbarcode = scannedbarcode + value;

                    if (l != 0)
                    {
                        printerBarcode = TrimOrAddNullInString(printerBarcode, l);
                        scannedbarcode = TrimOrAddNullInString(scannedbarcode, l);
                        l = 0;
                    }
                }
                catch
                {                    
                    Global.ErrorMessage = "Неверный штрихкод!";
                    return false;
                }
            }
            System.Console.WriteLine(printerBarcode);

            return true;
        }

        /// <summary>
        /// Вычисление значения штрихкода
        /// </summary>
        /// <param name="Var"></param>
        /// <returns></returns>
        public static bool BarcodeValue(
             string Var
            ,Item item
            ,Barcode bar
            ,DocHistory docHistoryRecord
            ,out string printerBarcode
            ,out string scannedbarcode
            ,string xmlFieldName = "")
        {
            // Entry point for barcode text. A builder is chosen by the format name and fills both
            // outputs. On failure it returns false with Global.ErrorMessage set.
            printerBarcode = "";
            scannedbarcode = "";

            try
            {
                // Splits the template into the format name and its parts: "EAN
                // 13:Item.PrefixWeight,Item.F1" gives ["EAN 13", "Item.PrefixWeight", "Item.F1"].
                // Because ',' splits too, no part can contain a comma. EAN names are compared
                // exactly and the other names case-insensitively. Any name containing both "ITF"
                // and "14" selects ITF-14, and unknown names fall through to BarcodeValue_More.
                // Exceptions that escape a builder end here as a generic calculation error with
                // the F arrays cleared.
                string[] Barcode_parts = Var.Split(new char[] { ':', ',' });

                if (Barcode_parts[0] == "EAN 13" || Barcode_parts[0] == "EAN 13 + 5")
                {
                    return Values.BarcodeValue_EAN13And5(Barcode_parts, Var, item, bar, docHistoryRecord, out printerBarcode, out scannedbarcode, xmlFieldName);
                }
                else if (Barcode_parts[0].ToUpper() == "GS1-128" || Barcode_parts[0].ToUpper() == "EAN 128" || Barcode_parts[0].ToUpper() == "GS1 EXPANDED" || Barcode_parts[0].ToUpper() == "GS1 STACKED EXPANDED")
                {
                    return Values.BarcodeValue_GS1AllAI(Barcode_parts, Var, item, bar, docHistoryRecord, out printerBarcode, out scannedbarcode, xmlFieldName);
                }
                else if (Barcode_parts[0].ToUpper() == "GS1 OMNIDIRECTIONAL" || Barcode_parts[0].ToUpper() == "GS1 STACKED OMNIDIRECTIONAL")
                {
                    return Values.BarcodeValue_GS1_OMNIDIRECTIONAL(Barcode_parts, Var, item, bar, docHistoryRecord, out printerBarcode, out scannedbarcode, xmlFieldName);
                }
                else if (Barcode_parts[0].ToUpper().Contains("ITF") && Barcode_parts[0].ToUpper().Contains("14"))
                {
                    return Values.BarcodeValue_ITF14(Barcode_parts, Var, item, bar, docHistoryRecord, out printerBarcode, out scannedbarcode, xmlFieldName);
                }
                else
                {
                    return Values.BarcodeValue_More(Barcode_parts, Var, item, bar, docHistoryRecord, out printerBarcode, out scannedbarcode, xmlFieldName);                
                }
            }
            catch
            {                
                Global.ErrorMessage = "Ошибка вычисления штрихкода";
                BarcodeValue_ClearFForHistory();
                return false;
            }
        }

        /// <summary>
        /// Blanks the F values of the current single record, and of the packet record when packet
        /// mode is on. Value prompts the user whenever a DocHistory.F value is empty, so after a
        /// failed build the next calculation asks for these values again.
        /// </summary>
        private static void BarcodeValue_ClearFForHistory()
        {
            if (Global.singleDocHistoryRecord != null)
            {
                for (int i = 0; i < Global.singleDocHistoryRecord.F.Length; i++)
                {
                    Global.singleDocHistoryRecord.F[i] = "";
                }
            }
            if (Global.packetDocHistoryRecord != null &&  Global.state.Packet)
            {
                for (int i = 0; i < Global.packetDocHistoryRecord.F.Length; i++)
                {
                    Global.packetDocHistoryRecord.F[i] = "";
                }
            }
        }

        /// <summary>
        /// Returns a copy of expression without element j; the evaluation loops use it to drop an
        /// operand merged into its right neighbour. Example: [A, B, C] with j = 1 gives [A, C].
        /// Requires at least one element and 0 &lt;= j &lt; Length; the input array is not changed.
        /// </summary>
        public static Expression[] DeleteItem(Expression[] expression, int j)
        {
            Expression[] new_expression = new Expression[expression.Length - 1];
            Array.Copy(expression, 0, new_expression, 0, j);
            Array.Copy(expression, j + 1, new_expression, j, new_expression.Length - j);
            return new_expression;
        }

        /// <summary>
        /// Classifies a field reference: the three date fields give "DateTime" and everything else
        /// gives the empty string. ControlAI uses this to decide whether a date AI value needs
        /// reformatting.
        /// </summary>
        public static string GetType(string Var)
        {
            try
            {
                string Type = "";
                if (Var == "Doc.Date" ||
                    Var == "DocHistory.PrintDateTime" ||
                    Var == "DocHistory.BestBefore")
                {
                    Type = "DateTime";
                }

                return Type;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Splits Var on Separator and peels off one piece. With First the leading piece goes to
        /// Part, otherwise the trailing piece, and the remaining pieces are rejoined with the
        /// separator. Example: ("a=b=c", '=', true) gives Part "a" and returns "b=c"; with First
        /// false it gives Part "c" and returns "a=b". Text without the separator comes back
        /// unchanged with Part empty.
        /// </summary>
        private static string GetPart(string Var, char Separator, bool First, out string Part)
        {
            Part = "";
            string[] parts = Var.Split(Separator);

            if (parts.Length == 1)
                return Var;

            Var = "";
            if (First)
            {
                Part = parts[0];
                for (int i = 1; i < parts.Length; i++)
                {
                    Var += parts[i] + Separator;
                }
            }
            else
            {
                Part = parts[parts.Length - 1];
                for (int i = 0; i < parts.Length - 1; i++)
                {
                    Var += parts[i] + Separator;
                }
            }
            // Drops the separator appended after the last rejoined piece.
            return Var.Substring(0, Var.Length - 1);
        }

        /// <summary>
        /// Вычисление формулы
        /// </summary>
        /// <param name="Var"></param>
        /// <returns></returns>
        public static bool Expression_Value(
             string Var
            ,Item item
            ,Barcode bar
            ,DocHistory docHistoryRecord
            ,out string resultValue
            ,string xmlFieldName = ""
            ,bool saveDB = true)
        {
            // Evaluates a formula of the form Target=[type]operands{format}. Without '=' nothing
            // is saved, without ']' the type is empty and the generic path is used, and without
            // '{' no formatting is applied. Operands are references understood by Value, joined by
            // + - * /. int and double formulas go through the ShuntingYard converter and
            // evaluator; other types are folded in two passes. The result goes to resultValue and,
            // when a target is given and saveDB is true, through saveToDB.
            string origin_val = Var;
            string strTypePrintFormula = "";
            resultValue = "";

            try
            {
                //для выделения формата даты
                string StringDateFormat;
                // The format is the last '{' piece with its closing brace dropped. 'h' becomes
                // 'H', so hour specifiers always print in 24-hour form. The same text also serves
                // as the decimal pattern for double results.
                Var = GetPart(Var, '{', false, out StringDateFormat);
                if (!string.IsNullOrEmpty(StringDateFormat))
                {
                    string StringDateFormat_temp = StringDateFormat;
                    StringDateFormat_temp = StringDateFormat_temp.Replace("}", "").Replace('h', 'H');
                    StringDateFormat = StringDateFormat_temp;
                }

                //для выделения пути к полю в базе ("F = " или "отсутственво пути")
                string WhereSave;
                // The target is the text before the first '=', e.g. "Item.F5" in
                // "Item.F5=[double]...". It is only a destination for saveToDB, never an operand.
                Var = GetPart(Var, '=', true, out WhereSave);

                //для выделения формата данных ([stirng],[int],[double],[datetime])
                string sType;
                // The type tag is the text before the first ']', lower-cased, so "[Double]" and
                // "[double]" both give "double".
                Var = GetPart(Var, ']', true, out sType);
                sType = sType.Replace("[", "");
                sType = sType.ToLower();

                string[] str;
                // String formulas that contain ")+T(" are split on '+' only, so their literals may
                // contain the other operator characters: "T(A-1)+T(B)" keeps "T(A-1)" whole. All
                // other formulas are split on all four operators, so their operands must not
                // contain any of them.
                if (sType == "string")
                {
                    if (Var.Contains(")+T("))
                    {
                        str = new List<string>().ToArray();
                        str = Var.Split('+');
                    }
                    else
                    {
                        str = Var.Split('+', '*', '-', '/');
                    }
                }
                else
                {
                    str = Var.Split('+', '*', '-', '/');
                }
                // One slot per operand; the operator that follows each operand is recovered below
                // from the remaining text.
                Expression[] expression = new Expression[str.Length];

                // Walks the text in step with the split: removing an operand leaves its operator
                // at the front. For "A*B+C" the actions become "*", "+" and, for C, "=".
                for (int i = 0; i < expression.Length - 1; i++)
                {
                    expression[i] = new Expression();
                    expression[i].var = str[i];
                    Var = Var.Substring(str[i].Length, Var.Length - str[i].Length);
                    expression[i].action = Var[0].ToString();
                    Var = Var.Substring(1, Var.Length - 1);
                }

                expression[str.Length - 1].var = str[str.Length - 1];
                expression[str.Length - 1].action = "=";

                for (int i = 0; i < expression.Length; i++)
                {
                    string tmp_f = "";
                    string newValTmp = "";
                    // Length markers are taken off so that Value sees a plain field name, and
                    // tmp_f remembers them for re-attachment below.
                    if (expression[i].var.Contains("CountStrart("))
                    {
                        expression[i].var = expression[i].var.Replace("CountStrart(", "");
                        tmp_f = "CountStrart(";
                    }

                    if (expression[i].var.Contains("CountStop"))
                    {
                        int tempS = expression[i].var.IndexOf("CountStop", 1) + 9;
                        int tempE = expression[i].var.IndexOf(")", tempS);
                        tmp_f = "CountStop" + expression[i].var.Substring(tempS, tempE - tempS) + ")";
                        expression[i].var = expression[i].var.Replace(tmp_f, "");
                    }

                    // Leading opening parentheses belong to the arithmetic, not to the field name.
                    // They are cut into newValTmp, the rest is resolved, and they are put back in
                    // front of the value below. Trailing text from the index FindLastOf returns is
                    // handled the same way, except for T( literals, whose own closing parenthesis
                    // must stay.
                    if (expression[i].var.StartsWith("("))
                    {
                        int subIndex = expression[i].var.FindFirstNotOf("(").Value;

                        newValTmp = expression[i].var.Substring(0, subIndex);
                        expression[i].var = expression[i].var.Substring(subIndex);
                    }
                    else if (expression[i].var.EndsWith(")") && !(expression[i].var.StartsWith("T(")))
                    {
                        int subIndex = expression[i].var.FindLastOf(")").Value;

                        newValTmp = (expression[i].var.Substring(subIndex));
                        expression[i].var = expression[i].var.Substring(0, subIndex);
                    }

                    // A failed operand aborts the whole formula. An empty value is logged and
                    // reported; a cancel answer from a prompt returns false without a message.
                    if (!Value(expression[i].var, item, bar, docHistoryRecord, out expression[i].value, xmlFieldName))
                    {
                        if (string.IsNullOrEmpty(expression[i].value))
                        {
                            Global.logger.AddErrorFormat("Empty value for expression[{0}].var ({1})", i, expression[i].var);
                            Global.ErrorMessage = GetFieldName(expression[i].var) + " не содержит значения.";
                        }
                        else
                        {
                            if ((expression[i].value.ToLower()) != "cancel" && (expression[i].value.ToLower()) != "*5")
                            {
                                Global.ErrorMessage = GetFieldName(expression[i].var) + " не содержит значения.";
                            }
                        }
                        return false;
                    }

                    switch (sType)
                    {
                        // datetime operands are normalized to DateTime.ToString text.
                        // Item.BestBefore becomes the shelf life added to DateTime's default
                        // value, in hours, days, months or years according to its unit. Other text
                        // that is not a date must be a whole number, which the + and - steps treat
                        // as milliseconds; anything else fails the formula.
                        case "datetime":
                            DateTime dt = new DateTime();
                            if (expression[i].var.ToLower() == "item.bestbefore")
                            {
                                if (item.BestBeforeUnit.ToUpper() == "HOUR")
                                {
                                    expression[i].value = dt.AddHours(item.BestBefore).ToString();
                                }
                                if (item.BestBeforeUnit.ToUpper() == "DAY")
                                {
                                    expression[i].value = dt.AddDays(item.BestBefore).ToString();
                                }
                                if (item.BestBeforeUnit.ToUpper() == "MONTH")
                                {
                                    expression[i].value = dt.AddMonths(item.BestBefore).ToString();
                                }
                                if (item.BestBeforeUnit.ToUpper() == "YEAR")
                                {
                                    expression[i].value = dt.AddYears(item.BestBefore).ToString();
                                }
                            }
                            else if (DateTime.TryParse(expression[i].value, out dt))
                            {
                                expression[i].value = dt.ToString();
                            }
                            else
                            {
                                long lt;
                                if (!long.TryParse(expression[i].value, out lt))
                                {
                                    Global.ErrorMessage = GetFieldName(expression[i].var) + " неправильный формат даты.";
                                    return false;
                                }
                            }
                            break;
                        // int and double operands are only validated here; their texts go into the
                        // formula unchanged. For double, a comma is turned into a dot before
                        // parsing.
                        case "int":
                            int temp2;
                            if (!int.TryParse(expression[i].value, out temp2))
                            {
                                Global.ErrorMessage = GetFieldName(expression[i].var) + " имеет неправильный формат";
                                return false;
                            }
                            break;
                        case "double":
                            expression[i].value = expression[i].value.Replace(',', '.');
                            double temp1;
                            if (!double.TryParse(expression[i].value, out temp1))
                            {
                                Global.ErrorMessage = GetFieldName(expression[i].var) + " имеет неправильный формат";
                                return false;
                            }
                            break;
                        default:
                            break;
                    }

                    // The markers are put back on var because the CountStop check after evaluation
                    // reads expression[0].var.
                    if (tmp_f != "")
                    {
                        if (tmp_f == "CountStrart(")
                            expression[i].var = tmp_f + expression[i].var;
                        else
                            expression[i].var = expression[i].var + tmp_f;
                    }

                    // Restores the parentheses split off above onto the resolved value.
                    if (!string.IsNullOrEmpty(newValTmp))
                    {
                        if (newValTmp.StartsWith("("))
                            expression[i].value = newValTmp + expression[i].value;
                        else if (newValTmp.StartsWith(")"))
                            expression[i].value = expression[i].value + newValTmp;
                    }
                }

                // объединяем вычисляемую формулу для записи в файл
                StringBuilder sbTypePrintFormula = new StringBuilder();
                // Values and operators joined without spaces, e.g. "1.25*2=". It is kept only for
                // the error log in the catch below.
                foreach (Expression ex in expression)
                {
                    sbTypePrintFormula.AppendFormat("{0}{1}", ex.value, ex.action);
                }
                sbTypePrintFormula.Replace(" ", "");
                strTypePrintFormula = sbTypePrintFormula.ToString();

                // Numeric formulas: values and operators, parentheses included, are joined into
                // infix text without spaces or "=", converted to postfix and evaluated to a
                // decimal. Example: values "1.25" and "2" with "*" give the text "1.25*2".
                if ("int" == sType || "double" == sType)
                {
                    //объединяем формулу для вычислений
                    StringBuilder sbFormula = new StringBuilder();
                    foreach (Expression ex in expression)
                    {
                        sbFormula.AppendFormat("{0}{1}", ex.value, ex.action);
                    }
                    sbFormula.Replace(" ", "").Replace("=", "");
                    Global.logger.AddDebugFormat("Current formula: {0}", sbFormula.ToString());

                    //преобразоваем формулу в RPN формат
                    {
                        var infixToPostfixConverter = new InfixToPostfixConverter(new Tokenizer());
                        var temp = infixToPostfixConverter.Convert(sbFormula.ToString());

                        Global.logger.AddDebugFormat("RPN: {0}", temp);

                        //считаем формулу
                        {
                            var postfixEvaluator = new ShuntingYard.PostfixEvaluator();
                            decimal val = postfixEvaluator.Evaluate(temp);
                            Global.logger.AddDebugFormat("Result: {0}", val);
                            resultValue = val.ToString();
                        }
                    }
                }
                else
                {
                    // Other types are folded in two passes over the operand array: first every '*'
                    // and '/', then every '+' and '-'. Each merge writes the combined value into
                    // the right operand and deletes the left one. The loop only advances past
                    // operators that belong to the other pass and stops at the "=" operand.
                    int cur = 0;
                    while (expression[cur].action != "=")
                    {
                        // For datetime, string and untyped formulas '*' and '/' combine nothing,
                        // so "X*Y" just keeps Y's value.
                        if (expression[cur].action == "*")
                        {
                            switch (sType.ToLower())
                            {
                                case "int":
                                    expression[cur + 1].value = (Convert.ToInt64(expression[cur].value) * Convert.ToInt64(expression[cur + 1].value)).ToString();
                                    break;
                                case "double":
                                    expression[cur + 1].value = (Convert.ToDouble(expression[cur].value) * Convert.ToDouble(expression[cur + 1].value)).ToString();
                                    break;
                                case "datetime":
                                    break;
                                case "string":
                                    break;
                                default:
                                    break;
                            }
                            expression = DeleteItem(expression, cur);
                        }
                        else if (expression[cur].action == "/")
                        {
                            switch (sType.ToLower())
                            {
                                case "int":
                                    expression[cur + 1].value = (Convert.ToInt64(expression[cur].value) / Convert.ToInt64(expression[cur + 1].value)).ToString();
                                    break;
                                case "double":
                                    expression[cur + 1].value = (Convert.ToDouble(expression[cur].value) / Convert.ToDouble(expression[cur + 1].value)).ToString();
                                    break;
                                case "datetime":
                                    break;
                                case "string":
                                    break;
                                default:
                                    break;
                            }
                            expression = DeleteItem(expression, cur);
                        }
                        else
                            cur++;
                    }

                    cur = 0;
                    // In this pass only '+' and '-' remain before "=", so index 0 is merged each
                    // time until one operand is left. For string, '+' concatenates ("AB" and "CD"
                    // give "ABCD") and '-' keeps only the right value. For datetime, '+' and '-'
                    // move the left date by the right value in milliseconds; when the left value
                    // is not a date, the right value stays as it is.
                    while (expression[cur].action != "=")
                    {
                        if (expression[cur].action == "+")
                        {
                            switch (sType.ToLower())
                            {
                                case "int":
                                    expression[cur + 1].value = (Convert.ToInt64(expression[cur].value) + Convert.ToInt64(expression[cur + 1].value)).ToString();
                                    break;
                                case "double":
                                    expression[cur + 1].value = (Convert.ToDouble(expression[cur].value) + Convert.ToDouble(expression[cur + 1].value)).ToString();
                                    break;
                                case "datetime":
                                    {
                                        DateTime val = new DateTime();
                                        if (DateTime.TryParse(expression[cur].value, out val))
                                        {
                                            expression[cur + 1].value = val.AddMilliseconds(Convert.ToInt64(expression[cur + 1].value)).ToString();
                                        }
                                    }
                                    break;
                                case "string":
                                    expression[cur + 1].value = expression[cur].value + expression[cur + 1].value;
                                    break;
                                default:
                                    break;
                            }
                            expression = DeleteItem(expression, cur);
                        }
                        else if (expression[cur].action == "-")
                        {
                            switch (sType.ToLower())
                            {
                                case "int":
                                    expression[cur + 1].value = (Convert.ToInt64(expression[cur].value) - Convert.ToInt64(expression[cur + 1].value)).ToString();
                                    break;
                                case "double":
                                    expression[cur + 1].value = (Convert.ToDouble(expression[cur].value) - Convert.ToDouble(expression[cur + 1].value)).ToString();
                                    break;
                                case "datetime":
                                    {
                                        DateTime val = new DateTime();
                                        if (DateTime.TryParse(expression[cur].value, out val))
                                        {
                                            expression[cur + 1].value = val.AddMilliseconds(-Convert.ToInt64(expression[cur + 1].value)).ToString();
                                        }
                                    }
                                    break;
                                case "string":
                                    break;
                                default:
                                    break;
                            }
                            expression = DeleteItem(expression, cur);
                        }
                        else
                            cur++;
                    }

                    // After both passes only the last operand remains, and it holds the result.
                    resultValue = expression[0].value;
                }

                bool saveWeightDB = false;
                if (!string.IsNullOrEmpty(WhereSave))
                {
                    saveWeightDB = true;
                }

                // Date results are reformatted with the {format} text, e.g. "dd.MM.yy HH:mm", or
                // with the default DateTime.ToString when no format was given.
                if (sType == "datetime")
                {
                    DateTime dt = DateTime.MinValue;
                    if (DateTime.TryParse(resultValue, out dt))
                    {
                        resultValue = (string.IsNullOrEmpty(StringDateFormat) ) ? dt.ToString() : dt.ToString(StringDateFormat);
                    }
                }

                // For double results, a format with a dot sets the number of decimals: "{0.00}"
                // gives F2. A dot with nothing after it, or more than one dot, uses the weighter
                // precision. Text that does not parse becomes 0 in that format.
                if (sType == "double" && !string.IsNullOrEmpty(StringDateFormat) && StringDateFormat.Contains("."))
                {
                    string[] parts = StringDateFormat.Split('.');
                    int additional_precision = ((parts.Length == 2) && (parts[1].Length > 0)) ? parts[1].Length : Global.weighter.Precision;
                    double d = 0;
                    double.TryParse(resultValue, out d);
                    string y = String.Format("F{0}", additional_precision);
                    resultValue = d.ToString(y);                    
                }

                // A CountStop length on the operand now at index 0 fixes the final length. That is
                // the first operand for int and double, and the single remaining operand for other
                // types. Example: result "7" with CountStop3 becomes "007".
                if (expression[0].var.Contains("CountStop"))
                {
                    int tempS = expression[0].var.IndexOf("CountStop", 1) + 9;
                    int tempE = expression[0].var.IndexOf(")", tempS);
                    string temp = expression[0].var.Substring(tempS, tempE - tempS);
                    int len = Convert.ToInt32(temp);
                    resultValue = TrimOrAddNullInString(resultValue, len);
                }

                //если проходим по пути "F = ", то записываем рассчитанное значение в указанное место
                if (saveWeightDB && saveDB)
                {
                    // saveDB lets a caller evaluate a formula that names a target without writing
                    // anything.
                    saveToDB(WhereSave, resultValue, item, bar, docHistoryRecord);
                }
            }
            catch (Exception ex)
            {
                // Any exception, from conversions, parsing, the evaluator or saveToDB, becomes a
                // failure that names the field. The log entry holds both the formula and its
                // substituted form.
                Global.ErrorMessage = "Ошибка вычисления формулы для поля " + xmlFieldName;
                Global.logger.AddErrorFormat("Ошибка вычисления формулы для поля {0}, формула: {1}, c подставленными значениями: {2}", xmlFieldName, origin_val, strTypePrintFormula);
                Global.logger.AddError(ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores a weight on the current packet record when currentRecord is a packet (PacketId
        /// equals ExtId), otherwise on the current single record; the global record object is what
        /// gets written. The text is read with the invariant culture after commas become dots, so
        /// "1,5" and "1.5" both give 1.5. Unparseable text throws, which Expression_Value reports
        /// as a formula failure. Only WeightBrutto and WeightNetto are assigned, but the record is
        /// saved and Global.docHistoryRecords is replaced in every case.
        /// </summary>
        public static void SaveWeight(string where, string value, DocHistory currentRecord)
        {
            Global.logger.AddDebugFormat("Saving value {0} to field {1}", value, where);
            value = value.Replace(",", ".");
            double d = 0;
            if (!Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                Global.logger.AddErrorFormat("Failed to parse gross weight string \"{0}\" to double, cannot save.", value);
                throw new Exception("Failed to save weight, see log.");
            }
            DocHistory record = currentRecord.PacketId == currentRecord.ExtId ? Global.packetDocHistoryRecord : Global.singleDocHistoryRecord;
            if ("WeightBrutto" == where)
            {
                record.WeightBrutto = d;
            }
            else if ("WeightNetto" == where)
            {
                record.WeightNetto = d;
            }
            Global.docHistoryRecords = Database.UpdateDocHistoryRecord(record, Global.docHistoryRecords, Global.setting);
        }

        //сохраняем по пути "F = "
        public static void saveToDB(
            string where
            , string Value
            , Item item
            , Barcode barcode
            , DocHistory docHistoryRecord)
        {
            // Writes a formula result to the field named by where, in the form "Table.Field", e.g.
            // "Item.F5" or "DocHistory.F3". Item and Barcode accept F1 to F30 and Doc accepts F1
            // to F10; an unknown field name changes nothing, but the object is still saved. A
            // where without a dot makes wh[1] throw, and Expression_Value catches that.
            string[] wh = where.Split('.');
            string where1 = wh[0];
            string where2 = wh[1];
            if (where1 == "Item")
            {
                switch (where2)
                {
                    case "F1": item.F1 = Value; break;
                    case "F2": item.F2 = Value; break;
                    case "F3": item.F3 = Value; break;
                    case "F4": item.F4 = Value; break;
                    case "F5": item.F5 = Value; break;
                    case "F6": item.F6 = Value; break;
                    case "F7": item.F7 = Value; break;
                    case "F8": item.F8 = Value; break;
                    case "F9": item.F9 = Value; break;
                    case "F10": item.F10 = Value; break;
                    case "F11": item.F11 = Value; break;
                    case "F12": item.F12 = Value; break;
                    case "F13": item.F13 = Value; break;
                    case "F14": item.F14 = Value; break;
                    case "F15": item.F15 = Value; break;
                    case "F16": item.F16 = Value; break;
                    case "F17": item.F17 = Value; break;
                    case "F18": item.F18 = Value; break;
                    case "F19": item.F19 = Value; break;
                    case "F20": item.F20 = Value; break;
                    case "F21": item.F21 = Value; break;
                    case "F22": item.F22 = Value; break;
                    case "F23": item.F23 = Value; break;
                    case "F24": item.F24 = Value; break;
                    case "F25": item.F25 = Value; break;
                    case "F26": item.F26 = Value; break;
                    case "F27": item.F27 = Value; break;
                    case "F28": item.F28 = Value; break;
                    case "F29": item.F29 = Value; break;
                    case "F30": item.F30 = Value; break;
                }

                Database.UpdateItem(item);
            }
            else if (where1 == "Barcode")
            {
                switch (where2)
                {
                    case "F1": barcode.F1 = Value; break;
                    case "F2": barcode.F2 = Value; break;
                    case "F3": barcode.F3 = Value; break;
                    case "F4": barcode.F4 = Value; break;
                    case "F5": barcode.F5 = Value; break;
                    case "F6": barcode.F6 = Value; break;
                    case "F7": barcode.F7 = Value; break;
                    case "F8": barcode.F8 = Value; break;
                    case "F9": barcode.F9 = Value; break;
                    case "F10": barcode.F10 = Value; break;
                    case "F11": barcode.F11 = Value; break;
                    case "F12": barcode.F12 = Value; break;
                    case "F13": barcode.F13 = Value; break;
                    case "F14": barcode.F14 = Value; break;
                    case "F15": barcode.F15 = Value; break;
                    case "F16": barcode.F16 = Value; break;
                    case "F17": barcode.F17 = Value; break;
                    case "F18": barcode.F18 = Value; break;
                    case "F19": barcode.F19 = Value; break;
                    case "F20": barcode.F20 = Value; break;
                    case "F21": barcode.F21 = Value; break;
                    case "F22": barcode.F22 = Value; break;
                    case "F23": barcode.F23 = Value; break;
                    case "F24": barcode.F24 = Value; break;
                    case "F25": barcode.F25 = Value; break;
                    case "F26": barcode.F26 = Value; break;
                    case "F27": barcode.F27 = Value; break;
                    case "F28": barcode.F28 = Value; break;
                    case "F29": barcode.F29 = Value; break;
                    case "F30": barcode.F30 = Value; break;
                }
                Database.UpdateBarcode(barcode);
            }
            else if (where1 == "Doc")
            {
                switch (where2)
                {
                    case "F1": Global.document.F1 = Value; break;
                    case "F2": Global.document.F2 = Value; break;
                    case "F3": Global.document.F3 = Value; break;
                    case "F4": Global.document.F4 = Value; break;
                    case "F5": Global.document.F5 = Value; break;
                    case "F6": Global.document.F6 = Value; break;
                    case "F7": Global.document.F7 = Value; break;
                    case "F8": Global.document.F8 = Value; break;
                    case "F9": Global.document.F9 = Value; break;
                    case "F10": Global.document.F10 = Value; break;
                }

                Database.UpdateDocument(Global.document);
            }
            else if (where1 == "DocHistory")
            {
                // DocHistory weights go through SaveWeight for parsing. Other names are read as F
                // followed by a 1-based number, so "F3" writes index 2 of the packet or single
                // record, chosen the same way as in SaveWeight.
                if (where2.StartsWith("Weight"))
                {
                    Values.SaveWeight(where2, Value, docHistoryRecord);
                }
                else
                {
                    int fieldIndex = Convert.ToInt32(where2.Split('F')[1]) - 1;

                    DocHistory docHistory = docHistoryRecord.PacketId == docHistoryRecord.ExtId ?
                        Global.packetDocHistoryRecord : Global.singleDocHistoryRecord;

                    docHistory.F[fieldIndex] = Value;
                    Global.docHistoryRecords = Database.UpdateDocHistoryRecord(docHistory, Global.docHistoryRecords, Global.setting);
                }
            }
            else if (where1 == "GlobalField")
            {
                // Global fields are found by external id; an unknown id leaves everything
                // unchanged.
                GlobalField globalField = Database.SelectGlobalFieldByExtId(where2);
                if (globalField != null)
                {
                    globalField.Value = Value;
                    Database.UpdateGlobalField(globalField);
                }
            }
        }

        /// <summary>
        /// Получить имя поля
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        private static string GetFieldName(string fieldName)
        {
            // Turns a field reference into a readable name for error messages. A GlobalField
            // reference gives that field's Name, or the reference itself when the field is not
            // found. Other text with an upper-case F is treated as a user field: the table comes
            // from the prefix (Item, Doc or Barcode, with any other prefix keeping Document). The
            // number comes from the text after the first 'F', so "Item.F12" looks up item field
            // 12. Text without an F comes back unchanged.
            if (fieldName.Contains("GlobalField"))
            {
                return Database.SelectGlobalFieldByExtId(fieldName.Split('.')[1])?.Name ?? fieldName;
            }
            else
            {
                if (fieldName.Contains("F"))
                {
                    UserFieldDescription.Table tableId = UserFieldDescription.Table.Document;

                    if (fieldName.Split('.')[0] == "Item") tableId = UserFieldDescription.Table.Item;
                    else if (fieldName.Split('.')[0] == "Doc") tableId = UserFieldDescription.Table.Document;
                    else if (fieldName.Split('.')[0] == "Barcode") tableId = UserFieldDescription.Table.Barcode;

                    // Convert.ToInt32 throws when the text after the first 'F' is not a number, so
                    // any reference containing F must have the form Prefix.Fn.
                    int fNum = Convert.ToInt32(fieldName.Split('F')[1]);

                    return Database.SelectUserFieldByTableAndNumber(tableId, fNum).Name;
                }
                else
                {
                    return fieldName;
                }
            }
        }

        /// <summary>
        /// Forces str to exactly len characters: shorter text gets leading zeros and longer text
        /// keeps its first len characters. "42" with 5 gives "00042"; "123456" with 4 gives "1234".
        /// </summary>
        public static string TrimOrAddNullInString(string str, int len)
        {
            string new_str = str;
            if (new_str.Length < len)
            {
                new_str = new_str.PadLeft(len, '0');
            }
            else if (new_str.Length > len)
            {
                new_str = new_str.Substring(0, len);
            }

            return new_str;
        }

        /// <summary>
        /// метод получения значений из истории документа
        /// </summary>
        /// <returns></returns>
        public static bool Value(
           string Var
           , Item item
           , Barcode barcode
           , DocHistory docHistoryRecord
           , out string resultValue
           , string fieldXmlName = "")
        {
            // Resolves one field reference to text. Returns false with Global.ErrorMessage set
            // when the result is empty or an error occurs. A cancelled prompt also returns false,
            // with the cancel answer left in resultValue so callers can stay silent. Accepted
            // forms are S(...) and T(...) literals, INSERT for a prompted value, GlobalField.<id>,
            // named item, barcode, document and record fields, document totals, and Random.N. A
            // {format} suffix sets decimals or a date format.
            int len = 0;

            // The builders and Expression_Value strip length markers before calling, so len is set
            // only for references passed in with the markers still attached.
            if (Var.Contains("CountStrart("))
            {
                Var = Var.Replace("CountStrart(", "");
                if (Var.Contains("CountStop"))
                {
                    int tempS = Var.IndexOf("CountStop", 1) + 9;
                    int tempE = Var.IndexOf(")", tempS);
                    len = Convert.ToInt32(Var.Substring(tempS, tempE - tempS));
                    Var = Var.Replace("CountStop" + Var.Substring(tempS, tempE - tempS) + ")", "");
                }
            }

            resultValue = null;
            // Text after '{' is the format, kept in masInt[1] with the brace removed. For numeric
            // fields its length minus 2 is the number of decimals ("{0.00}" gives 2), and a single
            // character means rounding down to a whole number ("{0}"). Date fields use it as a
            // format string.
            string[] masInt = Var.Split('{');
            Var = masInt[0];

            try
            {
                if (masInt.Length == 2) masInt[1] = masInt[1].Replace("}", "");

                // A literal returns the text between its first two characters and its last one, so
                // "T(123)" gives "123".
                if (Var.Contains("S("))
                {
                    resultValue = Var.Substring(2, Var.Length - 3);
                }
                else if (Var.Contains("T("))
                {
                    resultValue = Var.Substring(2, Var.Length - 3);

                    // T(PSPName) is replaced by Global.setting.ProtonName.
                    if (resultValue == "PSPName")
                    {
                        resultValue = Global.setting.ProtonName;
                    }
                }
                else if (Var.ToUpper() == "INSERT")
                {
                    // Request user to enter value
                    resultValue = DisplayTypes.ShowGetField("Заполните поле", fieldXmlName);

                    // The prompt's answer is the value. "Cancel" and "*5" count as cancel and
                    // return false, with the answer kept in resultValue.
                    if (resultValue == "Cancel" || resultValue == "*5")
                    {
                        return false;
                    }
                }
                else if (Var.Contains("GlobalField."))
                {
                    string[] strings = Var.Split('.');

                    // Exactly one dot is allowed: "GlobalField.Code" looks up the external id
                    // "Code".
                    if (strings.Length != 2) { return false; }

                    GlobalField gField = Database.SelectGlobalFieldByExtId(strings[1]);

                    if (gField == null)
                    {
                        Global.ErrorMessage = "Не найдено общее поле по ид " + strings[1].ToString();
                        return false;
                    }

                    resultValue = gField.Value;
                }
                else
                {
                    switch (Var)
                    {
                        // Only the shelf-life number; its unit is read through
                        // Item.BestBeforeUnit.
                        case "Item.BestBefore": resultValue = item.BestBefore.ToString(); break;
                        // The four known units are shown as Russian words; any other unit text
                        // passes through unchanged.
                        case "Item.BestBeforeUnit":
                            resultValue = item.BestBeforeUnit;
                            switch (resultValue)
                            {
                                case "MONTH": resultValue = "Месяц"; break;
                                case "DAY": resultValue = "День"; break;
                                case "YEAR": resultValue = "Год"; break;
                                case "HOUR": resultValue = "Час"; break;
                            }
                            break;
                        case "Item.F1": resultValue = item.F1; break;
                        case "Item.F2": resultValue = item.F2; break;
                        case "Item.F3": resultValue = item.F3; break;
                        case "Item.F4": resultValue = item.F4; break;
                        case "Item.F5": resultValue = item.F5; break;
                        case "Item.F6": resultValue = item.F6; break;
                        case "Item.F7": resultValue = item.F7; break;
                        case "Item.F8": resultValue = item.F8; break;
                        case "Item.F9": resultValue = item.F9; break;
                        case "Item.F10": resultValue = item.F10; break;
                        case "Item.F11": resultValue = item.F11; break;
                        case "Item.F12": resultValue = item.F12; break;
                        case "Item.F13": resultValue = item.F13; break;
                        case "Item.F14": resultValue = item.F14; break;
                        case "Item.F15": resultValue = item.F15; break;
                        case "Item.F16": resultValue = item.F16; break;
                        case "Item.F17": resultValue = item.F17; break;
                        case "Item.F18": resultValue = item.F18; break;
                        case "Item.F19": resultValue = item.F19; break;
                        case "Item.F20": resultValue = item.F20; break;
                        case "Item.F21": resultValue = item.F21; break;
                        case "Item.F22": resultValue = item.F22; break;
                        case "Item.F23": resultValue = item.F23; break;
                        case "Item.F24": resultValue = item.F24; break;
                        case "Item.F25": resultValue = item.F25; break;
                        case "Item.F26": resultValue = item.F26; break;
                        case "Item.F27": resultValue = item.F27; break;
                        case "Item.F28": resultValue = item.F28; break;
                        case "Item.F29": resultValue = item.F29; break;
                        case "Item.F30": resultValue = item.F30; break;
                        // Item.Price{0.00} rounds to 2 decimals (format length 4 minus 2) and
                        // Item.Price{0} rounds down to a whole number. Without exactly one '{' the
                        // default ToString is used.
                        case "Item.Price":
                            if (masInt.Length != 2) resultValue = item.Price.ToString();
                            else
                            {
                                if (masInt[1].Length != 1) resultValue = Math.Round(item.Price, masInt[1].Length - 2).ToString();
                                else resultValue = Math.Floor(item.Price).ToString();
                            }
                            break;
                        case "Item.PrinterName": resultValue = item.PrinterName; break;
                        // Always at least two digits: 2 gives "02" and 21 gives "21".
                        case "Item.PrefixWeight": 
                            if (item.PrefixWeight >= 10) resultValue = item.PrefixWeight.ToString();
                            else resultValue = "0" + item.PrefixWeight.ToString();
                            break;
                        case "Item.ExtId": resultValue = item.ExtId; break;
                        case "Barcode.F1": resultValue = barcode.F1; break;
                        case "Barcode.F2": resultValue = barcode.F2; break;
                        case "Barcode.F3": resultValue = barcode.F3; break;
                        case "Barcode.F4": resultValue = barcode.F4; break;
                        case "Barcode.F5": resultValue = barcode.F5; break;
                        case "Barcode.F6": resultValue = barcode.F6; break;
                        case "Barcode.F7": resultValue = barcode.F7; break;
                        case "Barcode.F8": resultValue = barcode.F8; break;
                        case "Barcode.F9": resultValue = barcode.F9; break;
                        case "Barcode.F10": resultValue = barcode.F10; break;
                        case "Barcode.F11": resultValue = barcode.F11; break;
                        case "Barcode.F12": resultValue = barcode.F12; break;
                        case "Barcode.F13": resultValue = barcode.F13; break;
                        case "Barcode.F14": resultValue = barcode.F14; break;
                        case "Barcode.F15": resultValue = barcode.F15; break;
                        case "Barcode.F16": resultValue = barcode.F16; break;
                        case "Barcode.F17": resultValue = barcode.F17; break;
                        case "Barcode.F18": resultValue = barcode.F18; break;
                        case "Barcode.F19": resultValue = barcode.F19; break;
                        case "Barcode.F20": resultValue = barcode.F20; break;
                        case "Barcode.F21": resultValue = barcode.F21; break;
                        case "Barcode.F22": resultValue = barcode.F22; break;
                        case "Barcode.F23": resultValue = barcode.F23; break;
                        case "Barcode.F24": resultValue = barcode.F24; break;
                        case "Barcode.F25": resultValue = barcode.F25; break;
                        case "Barcode.F26": resultValue = barcode.F26; break;
                        case "Barcode.F27": resultValue = barcode.F27; break;
                        case "Barcode.F28": resultValue = barcode.F28; break;
                        case "Barcode.F29": resultValue = barcode.F29; break;
                        case "Barcode.F30": resultValue = barcode.F30; break;
                        case "Doc.Date":
                            // 'h' is swapped for 'H', so hour specifiers print in 24-hour form.
                            if (masInt.Length != 1) resultValue = Global.document.Date.ToString(masInt[1].Replace('h', 'H'));
                            else resultValue = Global.document.Date.ToString();
                            break;
                        case "Doc.Number": resultValue = Global.document.Number; break;
                        // Without an active user the operator is asked to scan an id. An empty
                        // scan leaves the value null, which fails below with the 'not set'
                        // message.
                        case "Doc.UserName":
                            if (Global.activeUser != null)
                            {
                                resultValue = Global.activeUser.Name;
                            }
                            else
                            {
                                string userId = DisplayTypes.ShowScanUserID(true);
                                if (string.IsNullOrEmpty(userId))
                                {
                                    resultValue = null;
                                    break;
                                }
                                resultValue = Database.SelectUsersByUserId(userId).Name;
                            }
                            break;
                        // Falls back to a scan prompt when the document has no user id.
                        case "Doc.UserID":
                            if (!string.IsNullOrEmpty(Global.document.UserID))
                            {
                                resultValue = Global.document.UserID;
                            }
                            else
                            {
                                resultValue = DisplayTypes.ShowScanUserID(false);
                            }
                            break;
                        case "Doc.F1": resultValue = Global.document.F1; break;
                        case "Doc.F2": resultValue = Global.document.F2; break;
                        case "Doc.F3": resultValue = Global.document.F3; break;
                        case "Doc.F4": resultValue = Global.document.F4; break;
                        case "Doc.F5": resultValue = Global.document.F5; break;
                        case "Doc.F6": resultValue = Global.document.F6; break;
                        case "Doc.F7": resultValue = Global.document.F7; break;
                        case "Doc.F8": resultValue = Global.document.F8; break;
                        case "Doc.F9": resultValue = Global.document.F9; break;
                        case "Doc.F10": resultValue = Global.document.F10; break;
                        case "DocHistory.PrintDateTime":
                            if (masInt.Length != 1) resultValue = docHistoryRecord.PrintDateTime.ToString(masInt[1].Replace('h', 'H'));
                            else resultValue = docHistoryRecord.PrintDateTime.ToString();
                            break;
                        // After optional rounding, a fraction is padded with zeros to the weighter
                        // precision, and a whole number gets that many zero decimals. With
                        // precision 3, "1.5" gives "1.500" and "2" gives "2.000"; with precision 0
                        // only the integer part is kept. PadRight never shortens, so "1.2345"
                        // stays as it is.
                        case "DocHistory.WeightBrutto":
                            if (masInt.Length != 2) resultValue = docHistoryRecord.WeightBrutto.ToString();
                            else
                            {
                                if (masInt[1].Length != 1) resultValue = Math.Round(docHistoryRecord.WeightBrutto, masInt[1].Length - 2).ToString();
                                else resultValue = Math.Floor(docHistoryRecord.WeightBrutto).ToString();
                            }				
					if (resultValue.Contains("."))
					{
						string[] para = resultValue.Split('.');
						if (para.Length == 2)
						{
							resultValue = para[0] + "." + para[1].PadRight(Global.weighter.Precision, '0');
							if (Global.weighter.Precision == 0)
							{
								resultValue = para[0];
							}
						}
					}
					else if (Global.weighter.Precision > 0)
					{
						resultValue = resultValue + "." + "0".PadRight(Global.weighter.Precision, '0');
					}
                            break;
                        // Formatted exactly like DocHistory.WeightBrutto, but from the net weight.
                        case "DocHistory.WeightNetto":
                            if (masInt.Length != 2) resultValue = docHistoryRecord.WeightNetto.ToString();
                            else
                            {
                                if (masInt[1].Length != 1) resultValue = Math.Round(docHistoryRecord.WeightNetto, masInt[1].Length - 2).ToString();
                                else resultValue = Math.Floor(docHistoryRecord.WeightNetto).ToString();
                            }					
					if (resultValue.Contains("."))
					{
						string[] para = resultValue.Split('.');
						if (para.Length == 2)
						{
							resultValue = para[0] + "." + para[1].PadRight(Global.weighter.Precision, '0');
							if (Global.weighter.Precision == 0)
							{
								resultValue = para[0];
							}
						}
					}
					else if (Global.weighter.Precision > 0)
					{
						resultValue = resultValue + "." + "0".PadRight(Global.weighter.Precision, '0');
					}
                            break;
                        case "DocHistory.BestBefore":
                            // Unlike the other date fields, the format is used as written, without
                            // the 'h' to 'H' swap.
                            if (masInt.Length != 1) resultValue = docHistoryRecord.BestBefore.ToString(masInt[1]);
                            else resultValue = docHistoryRecord.BestBefore.ToString();
                            break;
                        // Rounding follows the same {format} rule as Item.Price.
                        case "DocHistory.Price":
                            if (masInt.Length != 2) resultValue = docHistoryRecord.Price.ToString();
                            else
                            {
                                if (masInt[1].Length != 1) resultValue = Math.Round(docHistoryRecord.Price, masInt[1].Length - 2).ToString();
                                else resultValue = Math.Floor(docHistoryRecord.Price).ToString();
                            }
                            break;
                        case "DocHistory.ItemBarcode": resultValue = docHistoryRecord.ItemBarcode; break;
                        case "DocHistory.PrintBarcode": resultValue = docHistoryRecord.PrinterBarcode; break;
                        case "DocHistory.ExtId": resultValue = docHistoryRecord.ExtId; break;
                        // Takes the main barcode of the packet item for packet records (PacketId
                        // set and equal to ExtId), otherwise of the single item. When no barcode
                        // is marked main, the value stays null and fails below.
                        case "DocHistory.MainBarcode":
                            List<Barcode> bars = new List<Barcode>();
                            if (!string.IsNullOrEmpty(docHistoryRecord.PacketId) && docHistoryRecord.ExtId == docHistoryRecord.PacketId)
                            {
                                bars = Database.SelectBarcodesForItem(Global.packetItem);
                            }
                            else
                            {
                                bars = Database.SelectBarcodesForItem(Global.singleItem);
                            }
                            
                            Barcode mainBarcode = bars.Find(x => x.MainBarcode == true);

                            if (mainBarcode != null)
                            {
                                resultValue = mainBarcode.Code;
                            }

                            break;
                        case "DocHistory.F1":
                        case "DocHistory.F2":
                        case "DocHistory.F3":
                        case "DocHistory.F4":
                        case "DocHistory.F5":
                        case "DocHistory.F6":
                        case "DocHistory.F7":
                        case "DocHistory.F8":
                        case "DocHistory.F9":
                        case "DocHistory.F10":
                            {
                                // F1 to F10 map to indexes 0 to 9. A shorter F array leaves the
                                // value null instead of throwing, which leads to the prompt.
                                int fNum = Convert.ToInt32(Var.Split('F')[1]) - 1;
                                try
                                {
                                    resultValue = docHistoryRecord.F[fNum];
                                }
                                catch { }

                                // An empty record field is asked from the user, labelled with the
                                // DocHistory user field name. The answer is stored in the record,
                                // PrinterBarcode is set to "temp" when missing, the record is
                                // saved, and Global.MainBarcodeRequest is raised.
                                if (string.IsNullOrEmpty(resultValue))
                                {
                                    string fieldName = Database.SelectUserFieldByTableAndNumber(UserFieldDescription.Table.DocHistory, fNum + 1).Name;
                                    // Request user to enter value
                                    resultValue = DisplayTypes.ShowGetField("Заполните поле", fieldName);
                                    if (resultValue == "Cancel" || resultValue == "*5")
                                    {
                                        return false;
                                    }

                                    docHistoryRecord.F[fNum] = resultValue;
                                    docHistoryRecord.PrinterBarcode = docHistoryRecord.PrinterBarcode == null ? "temp" : docHistoryRecord.PrinterBarcode;

                                    Database.UpdateDocHistoryRecord(docHistoryRecord, Global.docHistoryRecords, Global.setting);

                                    Global.MainBarcodeRequest = true;
                                }
                            }
                            break;
                        // In document mode the count is given only for a packet record (PacketId
                        // equals ExtId) that is neither rejected nor bad. A bad record is still
                        // allowed while the current command is "*3" or "PrintPacketState"; in
                        // every other case the value is null and the field fails. Outside document
                        // mode it counts good, non-rejected records whose ItemBarcode matches the
                        // current single barcode.
                        case "TotalCount":
                            if (Global.state.Document)
                            {
                                if ((docHistoryRecord.PacketId != docHistoryRecord.ExtId) ||
                                    (docHistoryRecord.BadDocDetail && Global.currentCommand != "*3" && Global.currentCommand != "PrintPacketState") || docHistoryRecord.Reject)
                                {
                                    resultValue = null;
                                }
                                else
                                {
                                    resultValue = Global.TotalCount.ToString();
                                }
                            }
                            else
                            {
                                if (Global.docHistoryRecords != null && Global.singleBarcode != null)
                                {
                                    resultValue = Global.docHistoryRecords.FindAll(x =>
                                                                                x.BadDocDetail == false &&
                                                                                x.Reject == false &&
                                                                                x.ItemBarcode == Global.singleBarcode.Code).Count.ToString();
                                }
                            }
                            break;
                        // Unit records are those whose ExtId differs from PacketId. This count
                        // skips bad records but includes rejected ones.
                        case "TotalCountUnit":
                            resultValue = Global.docHistoryRecords.FindAll(x => x.ExtId != x.PacketId && x.BadDocDetail == false).Count.ToString();
                            break;
                        // Sum of unit gross weights, rounded by {format} and padded like
                        // DocHistory.WeightBrutto.
                        case "TotalWeightUnit":
                            {
                                double d = 0;
                                foreach (DocHistory dch in Global.docHistoryRecords.FindAll(x => x.ExtId != x.PacketId && x.BadDocDetail == false))
                                {
                                    d += dch.WeightBrutto;
                                }

                                if (masInt.Length != 2) resultValue = d.ToString();
                                else
                                {
                                    if (masInt[1].Length != 1) resultValue = Math.Round(d, masInt[1].Length - 2).ToString();
                                    else resultValue = Math.Floor(d).ToString();
                                }
					if (resultValue.Contains("."))
					{
						string[] para = resultValue.Split('.');
						if (para.Length == 2)
						{
							resultValue = para[0] + "." + para[1].PadRight(Global.weighter.Precision, '0');
							if (Global.weighter.Precision == 0)
							{
								resultValue = para[0];
							}
						}
					}
					else if (Global.weighter.Precision > 0)
					{
						resultValue = resultValue + "." + "0".PadRight(Global.weighter.Precision, '0');
					}

                                break;
                            }
                        // Net sum of units with a fixed number of decimals. {0.00} gives F2, while
                        // no format or a one-character format uses the weighter precision, so 1.5
                        // with precision 3 gives "1.500".
                        case "TotalNetWeightOfUnits":
                            {
                                double d = 0;
                                foreach (DocHistory dch in Global.docHistoryRecords.FindAll(x => x.ExtId != x.PacketId && x.BadDocDetail == false))
                                {
                                    d += dch.WeightNetto;
                                }

                                int precision = masInt.Length != 2 || masInt[1].Length == 1
                                    ? Global.weighter.Precision
                                    : masInt[1].Length - 2;

                                string format = string.Format("F{0}", precision);

                                resultValue = d.ToString(format);
                                break;
                            }
                        // Box records are the packet records, those whose ExtId equals PacketId.
                        case "TotalCountBox":
                            resultValue = Global.docHistoryRecords.FindAll(x => x.ExtId == x.PacketId && x.BadDocDetail == false).Count.ToString();
                            break;
                        case "TotalWeightBox":
                            {
                                double d = 0;
                                foreach (DocHistory dch in Global.docHistoryRecords.FindAll(x => x.ExtId == x.PacketId && x.BadDocDetail == false))
                                {
                                    d += dch.WeightBrutto;
                                }

                                if (masInt.Length != 2) resultValue = d.ToString();
                                else
                                {
                                    if (masInt[1].Length != 1) resultValue = Math.Round(d, masInt[1].Length - 2).ToString();
                                    else resultValue = Math.Floor(d).ToString();
                                }
					if (resultValue.Contains("."))
					{
						string[] para = resultValue.Split('.');
						if (para.Length == 2)
						{
							resultValue = para[0] + "." + para[1].PadRight(Global.weighter.Precision, '0');
							if (Global.weighter.Precision == 0)
							{
								resultValue = para[0];
							}
						}
					}
					else if (Global.weighter.Precision > 0)
					{
						resultValue = resultValue + "." + "0".PadRight(Global.weighter.Precision, '0');
					}
					

                                break;
                            }
                        case "TotalNetWeightOfBoxes":
                            {
                                double d = 0;
                                foreach (DocHistory dch in Global.docHistoryRecords.FindAll(x => x.ExtId == x.PacketId && x.BadDocDetail == false))
                                {
                                    d += dch.WeightNetto;
                                }

                                int precision = masInt.Length != 2 || masInt[1].Length == 1
                                    ? Global.weighter.Precision
                                    : masInt[1].Length - 2;

                                string format = string.Format("F{0}", precision);

                                resultValue = d.ToString(format);
                                break;
                            }
                        // In document mode this is the current packet record's gross weight, under
                        // the same conditions as TotalCount. Outside it, the sum over good,
                        // non-rejected unit records. Here only an existing fraction is padded to
                        // the weighter precision; whole numbers get no decimals.
                        case "TotalWeight":
                            if (Global.state.Document)
                            {
                                if ((docHistoryRecord.PacketId != docHistoryRecord.ExtId) ||
                                    (docHistoryRecord.BadDocDetail && Global.currentCommand != "*3" && Global.currentCommand != "PrintPacketState") || docHistoryRecord.Reject)
                                {
                                    resultValue = null;
                                }
                                else
                                {
                                    if (masInt.Length != 2) resultValue = docHistoryRecord.WeightBrutto.ToString();
                                    else
                                    {
                                        if (masInt[1].Length != 1) resultValue = Math.Round(docHistoryRecord.WeightBrutto, masInt[1].Length - 2).ToString();
                                        else resultValue = Math.Floor(docHistoryRecord.WeightBrutto).ToString();
                                    }
                                }
                            }
                            else
                            {
                                double d = 0;
                                foreach (DocHistory dch in Global.docHistoryRecords.FindAll(x => !x.BadDocDetail && !x.Reject && x.ExtId != x.PacketId))
                                {
                                    d += dch.WeightBrutto;
                                }

                                if (masInt.Length != 2) resultValue = d.ToString();
                                else
                                {
                                    if (masInt[1].Length != 1) resultValue = Math.Round(d, masInt[1].Length - 2).ToString();
                                    else resultValue = Math.Floor(d).ToString();
                                }
                            }
                            if (resultValue.Contains("."))
                            {
                                string[] para = resultValue.Split('.');
                                if (para.Length == 2)
                                {
                                    resultValue = para[0] + "." + para[1].PadRight(Global.weighter.Precision, '0');
                                }
                            }
                            break;
                        // Same conditions and sums as TotalWeight, but on net weights, with a
                        // fixed decimal count chosen as in TotalNetWeightOfUnits.
                        case "TotalNetWeight":
                            if (Global.state.Document)
                            {
                                resultValue = null;
                                if ((docHistoryRecord.PacketId != docHistoryRecord.ExtId) ||
                                    (docHistoryRecord.BadDocDetail && Global.currentCommand != "*3" && Global.currentCommand != "PrintPacketState") || docHistoryRecord.Reject)
                                {
                                    break;
                                }

                                int precision = masInt.Length != 2 || masInt[1].Length == 1
                                    ? Global.weighter.Precision
                                    : masInt[1].Length - 2;

                                string format = string.Format("F{0}", precision);

                                resultValue = docHistoryRecord.WeightNetto.ToString(format);
                                resultValue = resultValue.PadRight(Global.weighter.Precision, '0');
                                Global.logger.AddDebugFormat("Total net weight for the current packet {0}", resultValue);
                            }
                            else
                            {
                                var records = Global.docHistoryRecords.FindAll(x => !x.BadDocDetail && !x.Reject && x.ExtId != x.PacketId);
                                double d = 0;
                                foreach (DocHistory dch in records)
                                {
                                    d += dch.WeightNetto;
                                }

                                int precision = masInt.Length != 2 || masInt[1].Length == 1
                                    ? Global.weighter.Precision
                                    : masInt[1].Length - 2;

                                string format = string.Format("F{0}", precision);

                                resultValue = d.ToString(format);
                                resultValue = resultValue.PadRight(Global.weighter.Precision, '0');
                            }
                            break;
                        // Same conditions as TotalWeight, using record prices, rounded per
                        // {format} and not padded.
                        case "TotalPrice":
                            if (Global.state.Document)
                            {
                                if ((docHistoryRecord.PacketId != docHistoryRecord.ExtId) ||
                                    (docHistoryRecord.BadDocDetail && Global.currentCommand != "*3" && Global.currentCommand != "PrintPacketState") || docHistoryRecord.Reject)
                                {
                                    resultValue = null;
                                }
                                else
                                {
                                    if (masInt.Length != 2) resultValue = docHistoryRecord.Price.ToString();
                                    else
                                    {
                                        if (masInt[1].Length != 1) resultValue = Math.Round(docHistoryRecord.Price, masInt[1].Length - 2).ToString();
                                        else resultValue = Math.Floor(docHistoryRecord.Price).ToString();
                                    }
                                }
                            }
                            else
                            {
                                double d = 0;
                                foreach (DocHistory dch in Global.docHistoryRecords.FindAll(x => !x.BadDocDetail && !x.Reject && x.ExtId != x.PacketId))
                                {
                                    d += dch.Price;
                                }

                                if (masInt.Length != 2) resultValue = d.ToString();
                                else
                                {
                                    if (masInt[1].Length != 1) resultValue = Math.Round(d, masInt[1].Length - 2).ToString();
                                    else resultValue = Math.Floor(d).ToString();
                                }
                            }
                            break;
                        default:
                            // Random.N yields N random decimal digits from Global.rand, so
                            // "Random.4" could give "0719". N = 0 leaves the value null and fails.
                            // Any other unknown reference sets a 'no such field' message.
                            if (Var.Contains("Random"))
                            {
                                int count = Convert.ToInt32(Var.Split('.')[1]);
                                for (int i = 0; i < count; i++)
                                {
                                    resultValue = resultValue + Global.rand.Next(0, 10).ToString();
                                }
                            }
                            else
                            {
                                Global.ErrorMessage = "Нет поля " + GetFieldName(Var);
                            }
                            break;
                    }
                }
            }
            catch(Exception e)
            {                
                // Exceptions from lookups, conversions or prompts are logged and turned into a
                // failure that names the field.
                Global.logger.AddError("Value error: " + e.ToString());
                Global.ErrorMessage = "Не удалось вычислить " + GetFieldName(Var);
                return false;
            }

            // Empty results always fail. An ErrorMessage that is already present, from this call
            // or an earlier one, is kept, so a more specific message is not overwritten.
            if (string.IsNullOrEmpty(resultValue))
            {
                if (string.IsNullOrEmpty(Global.ErrorMessage))
                {
                    Global.ErrorMessage = "Поле " + GetFieldName(Var) + " не задано";
                }
                return false;
            }

            // Applies the CountStop length read at the top, so "7" with length 3 becomes "007".
            if (len > 0)
            {
                resultValue = Values.TrimOrAddNullInString(resultValue, len);
            }

            return true;
        }

        /// <summary>
        /// Joins F[numF] of every unit record (PacketId differs from ExtId), with numF as a
        /// zero-based index; outside packet mode the result is empty. Values "a", "b", "c" give
        /// "a;b;c" and "a", "", "c" give "a;;c". Empty leading values add no delimiter, so ""
        /// followed by "b" gives "b".
        /// </summary>
        public static string GetAllDataHistoryInString(int numF)
        {
            if (!Global.state.Packet)
                return "";

            string delimiter = ";";

            // The delimiter comes from the first global field named "delimiter"; without one, ";"
            // is used.
            foreach (GlobalField global in Database.SelectGlobalField())
            {
                if (global.Name == "delimiter")
                {
                    delimiter = global.Value;
                    break;
                }
            }

            string res = "";
            foreach (DocHistory dch in Global.docHistoryRecords.FindAll(x => x.PacketId != x.ExtId))
            {
                if (string.IsNullOrEmpty(res))
                {
                    res = dch.F[numF];
                }
                else
                {
                    res += delimiter + dch.F[numF];
                }
            }

            return res;
        }
    }
}
