namespace NewControl
{
    /// <summary>
    /// Отметка удаленных объектов: коды таблиц в DELETED_OBJECTS (obj_type), те же, что у BravaTro в Upload_download
    /// </summary>
    public static class ObjectRemoval
    {
        public static class Table
        {
            public const int UserField = 0;
            public const int Template = 3;
            public const int Item = 4;
            public const int Document = 5;
            public const int DocHistory = 6;
            public const int Barcode = 7;
            public const int User = 8;
            public const int DocDetail = 9;
            public const int Weighter = 10;
            public const int Setting = 11;
            public const int NetworkConfig = 12;
            public const int GlobalField = 13;
        }
    }
}
