namespace Torritix.SupportAssist.Client.ServiceRegistry
{
    public static class PluginsInformation
    {
        /// <summary>
        /// Accepted plugin signing certificate SHA-1 thumbprints. [0] is the development
        /// certificate's; none is issued for this build, so it is twenty zero bytes.
        /// </summary>
        public static readonly byte[][] CertificateHash = { new byte[20] };
    }
}
