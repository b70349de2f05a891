using System.Globalization;

namespace VelroRen.Utils
{
    public class LanguageManager
    {
        private CultureInfo culture = CultureInfo.CurrentUICulture;

        public void InitSystemLanguage(string sysLanguage)
        {
            culture = CultureInfo.GetCultureInfo(sysLanguage);
        }

        /// <summary>
        /// The text under the key in the system language, or the key itself when the table lacks it.
        /// </summary>
        public string GetLangString(string key)
        {
            return ResxLanguageConfigHelper.Strings.GetString(key, culture) ?? key;
        }
    }
}
