using System;
using System.Collections.Generic;
using System.Text;

namespace NewControl
{
    /// <summary>
    /// Штрих-код Code 128 для шрифта Barcode.ttf (Libre Barcode 128): значение 0 - Â (194), v от 1 до 94 - символ (v + 32), от 95 - (v + 100);
    /// старт B - Ì (204), старт C - Í (205), переход в C - Ç (199), переход в B - È (200), стоп - Î (206)
    /// </summary>
    public static class Code128
    {
        private const int CodeC = 99;
        private const int CodeB = 100;
        private const int StartB = 104;
        private const int StartC = 105;
        private const int Stop = 106;

        /// <summary>
        /// Строка для печати шрифтом Barcode.ttf: старт, данные (цифровые участки набором C), контрольный символ, стоп
        /// </summary>
        public static string Calculate(string text)
        {
            if (String.IsNullOrEmpty(text))
                return "";
            foreach (var c in text)
            {
                if (c < 32 || c > 126)
                    return "";
            }

            var values = new List<int>();
            var tableB = true;
            var i = 0;
            while (i < text.Length)
            {
                if (tableB)
                {
                    // в набор C переходим, если дальше 4 цифры (в начале и в конце строки) или 6 цифр
                    if (IsDigits(text, i, (i == 0 || i + 4 == text.Length) ? 4 : 6))
                    {
                        values.Add(i == 0 ? StartC : CodeC);
                        tableB = false;
                    }
                    else if (i == 0)
                    {
                        values.Add(StartB);
                    }
                }
                if (!tableB)
                {
                    if (IsDigits(text, i, 2))
                    {
                        values.Add(Convert.ToInt32(text.Substring(i, 2)));
                        i += 2;
                    }
                    else
                    {
                        values.Add(CodeB);
                        tableB = true;
                    }
                }
                if (tableB)
                {
                    values.Add(text[i] - 32);
                    i++;
                }
            }

            // контрольная сумма: значение старта + сумма (позиция * значение) по модулю 103
            var checksum = values[0];
            for (var j = 1; j < values.Count; j++)
                checksum = (checksum + j * values[j]) % 103;
            values.Add(checksum);
            values.Add(Stop);

            var result = new StringBuilder();
            foreach (var value in values)
                result.Append(ValueChar(value));
            return result.ToString();
        }

        /// <summary>
        /// ID документа (GUID) в коротком виде для штрих-кода: base64 без "==", '/' заменен на '_', '+' на '-'
        /// (BravaTro раскодирует его в DocumentTools.DecodeScanBarcode). Не GUID остается как есть.
        /// </summary>
        public static string Encode(string extId)
        {
            Guid guid;
            if (!Guid.TryParse(extId, out guid))
                return extId;
            return Convert.ToBase64String(guid.ToByteArray()).TrimEnd('=').Replace("/", "_").Replace("+", "-");
        }

        private static bool IsDigits(string text, int start, int count)
        {
            if (start + count > text.Length)
                return false;
            for (var k = start; k < start + count; k++)
            {
                if (!Char.IsDigit(text[k]) || text[k] > '9')
                    return false;
            }
            return true;
        }

        // значение 0 - Â (пробел шрифт тоже знает, но при выводе текста он может потеряться)
        private static char ValueChar(int value)
        {
            return (char)(value == 0 ? 194 : value < 95 ? value + 32 : value + 100);
        }
    }
}
