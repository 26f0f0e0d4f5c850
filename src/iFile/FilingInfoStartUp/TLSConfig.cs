/*
 * Exposes chosen TLS members of SecurityProtocolType and SslProtocols as named constants in two
 * static classes; nothing here applies any setting.
 */
using System.Security.Principal;
using System.Windows.Forms;
using System.Net;
using System.Security.Authentication;

namespace iFile.FilingInfoStartUp
{
    public static class SecurityProtocolTypeExtensions
    {
        public const SecurityProtocolType Tls12 = SecurityProtocolType.Tls12;
        public const SecurityProtocolType Tls11 = SecurityProtocolType.Tls11;
        public const SecurityProtocolType SystemDefault = SecurityProtocolType.SystemDefault;
    }

    /// <summary>
    /// Only Tls12 and Tls11 are mirrored for SslProtocols, while the class above also has
    /// SystemDefault.
    /// </summary>
    public static class SslProtocolsExtensions
    {
        public const SslProtocols Tls12 = SslProtocols.Tls12;
        public const SslProtocols Tls11 = SslProtocols.Tls11;
    }


}
