using System;
using System.Configuration;

namespace iFile.FilingInformation_Common
{
    /// <summary>
    /// The program's settings, read from App.config's appSettings, and the form that the last
    /// version check found valid.
    /// </summary>
    public static class CommonData
    {
        public static string UseWebservice = Setting("UseWebservice", "false");
        public static string Base_Dir = Setting("Base_Dir", AppDomain.CurrentDomain.BaseDirectory);
        public static string Versiondetails = Setting("Versiondetails", "VersionDetails.xml");
        public static string DepartmentId = Setting("DepartmentId", string.Empty);
        public static string FormName;
        public static string FormVersion;

        /// <summary>
        /// A setting that is missing or empty takes the default.
        /// </summary>
        public static string Setting(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
