using System;
using System.IO;
using iFile.FilingInformation_Common;

namespace iFile.FilingInfoStartUp.Classes
{
    public static class AppLog
    {
        /// <summary>
        /// Appends the time, message and stack trace to ExceptionLog.txt in Base_Dir.
        /// </summary>
        public static void AddtoExceptionLog(Exception ex)
        {
            File.AppendAllText(Path.Combine(CommonData.Base_Dir, "ExceptionLog.txt"),
                DateTime.Now + " " + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
        }
    }
}
