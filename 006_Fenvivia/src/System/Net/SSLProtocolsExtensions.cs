/*
 * Exposes the TLS 1.1 and 1.2 members of SecurityProtocolType and SslProtocols, plus
 * SecurityProtocolType.SystemDefault, as constants on static classes inside the System.Net and
 * System.Security.Authentication namespaces. Each constant equals the framework member of the same
 * name.
 */
using System.Runtime.CompilerServices;

namespace System.Net
{
    public static class SecurityProtocolTypeExtensions
    {
#pragma warning disable IDE1006 // Naming Styles
        public const SecurityProtocolType Tls12 = SecurityProtocolType.Tls12;
        public const SecurityProtocolType Tls11 = SecurityProtocolType.Tls11;
#pragma warning restore IDE1006 // Naming Styles

        public const SecurityProtocolType SystemDefault = SecurityProtocolType.SystemDefault;
    }
}

namespace System.Security.Authentication
{
    public static class SslProtocolsExtensions
    {
#pragma warning disable IDE1006 // Naming Styles
        public const SslProtocols Tls12 = SslProtocols.Tls12;
        public const SslProtocols Tls11 = SslProtocols.Tls11;
#pragma warning restore IDE1006 // Naming Styles
    }
}
