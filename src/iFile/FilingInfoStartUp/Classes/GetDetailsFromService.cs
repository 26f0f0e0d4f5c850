using System;
using System.IO;
using System.Net;
using iFile.FilingInformation_Common;

namespace iFile.FilingInfoStartUp.Classes
{
    public class GetDetailsFromService
    {
        /// <summary>
        /// The address of the version file on the version service.
        /// </summary>
        public static string ServiceUrl = CommonData.Setting("VersionServiceUrl", "http://127.0.0.1:8000/VersionDetails.xml");

        /// <summary>
        /// Downloads the version file into Base_Dir. A failure is logged, not thrown.
        /// </summary>
        public void getdomainDetails()
        {
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolTypeExtensions.Tls12 | SecurityProtocolTypeExtensions.Tls11;
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(ServiceUrl, Path.Combine(CommonData.Base_Dir, CommonData.Versiondetails));
                }
            }
            catch (Exception ex)
            {
                AppLog.AddtoExceptionLog(ex);
            }
        }
    }
}
