using System;
using System.Globalization;
using System.Text;

namespace NewControl.Utils
{
    /// <summary>
    /// Очистка вводимых значений от недопустимых символов
    /// </summary>
    public static class TestValue
    {
        /// <summary>
        /// Только цифры
        /// </summary>
        public static string TestInt(string text)
        {
            var result = new StringBuilder();
            foreach (var c in text ?? "")
            {
                if (c >= '0' && c <= '9')
                    result.Append(c);
            }
            return result.ToString();
        }

        /// <summary>
        /// Дробное число: цифры и один десятичный разделитель (точка и запятая заменяются разделителем системы),
        /// без лишних нулей в начале; пустое значение - "0"
        /// </summary>
        public static string TestDouble(string text)
        {
            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var result = new StringBuilder();
            var hasSeparator = false;
            foreach (var c in text ?? "")
            {
                if (c >= '0' && c <= '9')
                {
                    result.Append(c);
                }
                else if ((c == '.' || c == ',') && !hasSeparator)
                {
                    if (result.Length == 0)
                        result.Append('0');
                    result.Append(separator);
                    hasSeparator = true;
                }
            }
            while (result.Length > 1 && result[0] == '0' && Char.IsDigit(result[1]))
                result.Remove(0, 1);
            return result.Length == 0 ? "0" : result.ToString();
        }

        /// <summary>
        /// Штрих-код: печатные символы ASCII без пробелов
        /// </summary>
        public static string TestBarcode(string text)
        {
            var result = new StringBuilder();
            foreach (var c in text ?? "")
            {
                if (c > ' ' && c <= '~')
                    result.Append(c);
            }
            return result.ToString();
        }
    }
}
