using System;
using System.IO;
using iFile.FilingInformation_Common;

namespace iFile.FilingInfoStartUp.Classes
{
    public static class CommonVar
    {
        /// <summary>
        /// The folder of the XML reference files.
        /// </summary>
        public static string folderPath = CommonData.Setting("XmlFolder", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XmlFiles"));
    }
}
