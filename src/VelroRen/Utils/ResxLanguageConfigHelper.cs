using System.Globalization;
using System.Resources;
using System.Threading;

namespace VelroRen.Utils
{
    /// <summary>
    /// Holds the program's one string table (Resources/Lang.resx) and sets the culture it is read in.
    /// </summary>
    public static class ResxLanguageConfigHelper
    {
        public static readonly ResourceManager Strings = new ResourceManager("VelroRen.Resources.Lang", typeof(ResxLanguageConfigHelper).Assembly);

        public static void Init(string culture)
        {
            CultureInfo cultureInfo = CultureInfo.GetCultureInfo(culture);
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }
    }
}
