/*
 * Asks the user for the values of global fields, checks them against integer bounds written in the
 * field's KeyInput when it has any, and saves the result to the database.
 */
using System;
using ValroDor;

namespace BravaTro
{
    public static class GlobalFieldTool
    {
        /// <summary>
        /// Repeats the prompt until the value passes; "Cancel" or "*5" returns without saving.
        /// Without '&lt;' or '&gt;' in KeyInput, any text is accepted. Otherwise the value must be
        /// an integer: text before '&lt;' is the minimum and text after '&gt;' the maximum, both
        /// inclusive. So "1&lt;x&gt;10" accepts 1..10 and "5&lt;" accepts 5 and above.
        /// </summary>
        public static void ShowInputField(GlobalField GlobalField)
        {
            string val;
            while (true)
            {
                val = DisplayTypes.ShowGetField("Заполните поле", GlobalField.Name);
                if (val == "Cancel" || val == "*5")
                    return;
                if (!GlobalField.KeyInput.Contains("<") && !GlobalField.KeyInput.Contains(">"))
                    break;
                int valInt = 0;
                try
                {
                    valInt = Convert.ToInt32(val);
                }
                catch (Exception)
                {
                    DisplayTypes.ShowError("Неверное значение!", true);
                    continue;
                }
                // -666 marks a bound as absent, so a bound written as -666 is ignored. Bounds that
                // do not parse show a settings error and the user is prompted again.
                int min = -666;
                int max = -666;
                try
                {
                    if (GlobalField.KeyInput.Contains("<"))
                    {
                        string[] temp = GlobalField.KeyInput.Split('<');
                        if (temp.Length > 1)
                            min = Convert.ToInt32(temp[0]);
                    }
                    if (GlobalField.KeyInput.Contains(">"))
                    {
                        string[] temp = GlobalField.KeyInput.Split('>');
                        if (temp.Length > 1)
                            max = Convert.ToInt32(temp[1]);
                    }
                }
                catch (Exception)
                {
                    DisplayTypes.ShowError("Неверные настройки!", true);
                    continue;
                }
                bool wrong = false;
                if (min != -666 && max == -666 && valInt < min)
                    wrong = true;
                else if (min == -666 && max != -666 && valInt > max)
                    wrong = true;
                else if (min != -666 && max != -666)
                {
                    if (valInt < min || valInt > max)
                        wrong = true;
                }
                if (!wrong)
                    break;
                DisplayTypes.ShowError("Неверное значение!", true);
            }
            GlobalField.Value = val;
            DatabaseAccess.Database.UpdateGlobalField(GlobalField);
        }

        /// <summary>
        /// Prompts, in the order the database returns them, for each field flagged to be filled
        /// when a document is opened.
        /// </summary>
        public static void ShowInputField_OnCreateDocument()
        {
            GlobalField[] gfList = DatabaseAccess.Database.SelectGlobalField();
            for (int i = 0; i < gfList.Length; i++)
            {
                if (gfList[i].InputDocOpen)
                    ShowInputField(gfList[i]);
            }
        }

        /// <summary>
        /// Same as above, for fields flagged to be filled when an item is selected.
        /// </summary>
        public static void ShowInputField_OnItemSelect()
        {
            GlobalField[] gfList = DatabaseAccess.Database.SelectGlobalField();
            for (int i = 0; i < gfList.Length; i++)
            {
                if (gfList[i].InputItemSet)
                    ShowInputField(gfList[i]);
            }
        }
    }
}
