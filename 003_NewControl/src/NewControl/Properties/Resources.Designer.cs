using System.Drawing;
using System.Globalization;
using System.Resources;

namespace NewControl.Properties
{
    /// <summary>
    /// Рисунки кнопок из Resources.resx (исходных рисунков нет: в resx пустые заготовки под те же имена)
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("NewControl.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        private static Bitmap GetBitmap(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, Culture);
        }

        internal static Bitmap Accept { get { return GetBitmap("Accept"); } }
        internal static Bitmap AcceptGray { get { return GetBitmap("AcceptGray"); } }
        internal static Bitmap AcceptInvert { get { return GetBitmap("AcceptInvert"); } }
        internal static Bitmap Add { get { return GetBitmap("Add"); } }
        internal static Bitmap AddGray { get { return GetBitmap("AddGray"); } }
        internal static Bitmap AddInvert { get { return GetBitmap("AddInvert"); } }
        internal static Bitmap Cancel { get { return GetBitmap("Cancel"); } }
        internal static Bitmap CancelInvert { get { return GetBitmap("CancelInvert"); } }
        internal static Bitmap Clear { get { return GetBitmap("Clear"); } }
        internal static Bitmap Copy { get { return GetBitmap("Copy"); } }
        internal static Bitmap CopyGray { get { return GetBitmap("CopyGray"); } }
        internal static Bitmap CopyInvert { get { return GetBitmap("CopyInvert"); } }
        internal static Bitmap Delete { get { return GetBitmap("Delete"); } }
        internal static Bitmap DeleteInvert { get { return GetBitmap("DeleteInvert"); } }
        internal static Bitmap Detail { get { return GetBitmap("Detail"); } }
        internal static Bitmap DetailGray { get { return GetBitmap("DetailGray"); } }
        internal static Bitmap DetailInvert { get { return GetBitmap("DetailInvert"); } }
        internal static Bitmap DrawTemplate { get { return GetBitmap("DrawTemplate"); } }
        internal static Bitmap DrawTemplateGray { get { return GetBitmap("DrawTemplateGray"); } }
        internal static Bitmap DrawTemplateInvert { get { return GetBitmap("DrawTemplateInvert"); } }
        internal static Bitmap Excel { get { return GetBitmap("Excel"); } }
        internal static Bitmap ExcelGray { get { return GetBitmap("ExcelGray"); } }
        internal static Bitmap ExcelInvert { get { return GetBitmap("ExcelInvert"); } }
        internal static Bitmap LoadItem { get { return GetBitmap("LoadItem"); } }
        internal static Bitmap Print { get { return GetBitmap("Print"); } }
        internal static Bitmap PrintGray { get { return GetBitmap("PrintGray"); } }
        internal static Bitmap PrintInvert { get { return GetBitmap("PrintInvert"); } }
        internal static Bitmap Save { get { return GetBitmap("Save"); } }
        internal static Bitmap SwitchLeft { get { return GetBitmap("SwitchLeft"); } }
        internal static Bitmap SwitchRight { get { return GetBitmap("SwitchRight"); } }
    }
}
