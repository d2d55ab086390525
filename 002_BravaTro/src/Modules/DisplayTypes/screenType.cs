namespace BravaTro
{
    /// <summary>
    /// Номера экранов DisplayTypes (SetLastType), по которым печать по стабилизации не выводит один экран повторно
    /// </summary>
    public enum screenType
    {
        scaleIsOff = 61,        // ShowCantGetWeight: "Не удалось получить вес!"
        noPrinter = 62,         // ShowNoPrinter
        noStable = 64,          // ShowWeightNoStable
        mustNull = 65,          // ShowSetZero
        OK = 66,                // ShowSetGoods: "Положите товар"
        changeWeight = 68,      // ShowChangeWeightOrNull
        packageEnd = 71,        // экрана окончания упаковки в этой версии нет
        cantRead1CData = 72     // экрана ошибки данных 1С в этой версии нет
    }
}
