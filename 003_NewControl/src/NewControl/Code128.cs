using System;
using System.Text;

namespace NewControl
{
    /// <summary>
    /// Штрих-код Code 128 для шрифта Barcode.ttf: символ значения v пишется как (v + 32) при v &lt; 95, иначе (v + 100);
    /// старт B - Ì (204), старт C - Í (205), переход в C - Ç (199), переход в B - È (200), стоп - Î (206)
    /// </summary>
    public static class Code128
    {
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

            var result = new StringBuilder();
            var tableB = true;
            var i = 0;
            while (i < text.Length)
            {
                if (tableB)
                {
                    // в набор C переходим, если дальше 4 цифры (в начале и в конце строки) или 6 цифр
                    if (IsDigits(text, i, (i == 0 || i + 4 == text.Length) ? 4 : 6))
                    {
                        result.Append(i == 0 ? (char)205 : (char)199);
                        tableB = false;
                    }
                    else if (i == 0)
                    {
                        result.Append((char)204);
                    }
                }
                if (!tableB)
                {
                    if (IsDigits(text, i, 2))
                    {
                        result.Append(ValueChar(Convert.ToInt32(text.Substring(i, 2))));
                        i += 2;
                    }
                    else
                    {
                        result.Append((char)200);
                        tableB = true;
                    }
                }
                if (tableB)
                {
                    result.Append(text[i]);
                    i++;
                }
            }

            // контрольная сумма: значение старта + сумма (позиция * значение) по модулю 103
            var checksum = 0;
            for (var j = 0; j < result.Length; j++)
            {
                var value = result[j] < 127 ? result[j] - 32 : result[j] - 100;
                checksum = j == 0 ? value : (checksum + j * value) % 103;
            }
            result.Append(ValueChar(checksum));
            result.Append((char)206);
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

        private static char ValueChar(int value)
        {
            return (char)(value < 95 ? value + 32 : value + 100);
        }
    }
}
