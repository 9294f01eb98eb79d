// Stand-in for Plugin.Fingerprint: no biometrics unless a test sets CrossFingerprint.Available.
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    /// <summary>
    /// Entry point of the plugin.
    /// </summary>
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new Fingerprint();

        /// <summary>
        /// Whether the device reports biometrics; false unless a test sets it.
        /// </summary>
        public static bool Available { get; set; }

        /// <summary>
        /// The kind reported while Available is true.
        /// </summary>
        public static AuthenticationType Type { get; set; } = AuthenticationType.Fingerprint;
    }

    internal class Fingerprint : IFingerprint
    {
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
        {
            return Task.FromResult(CrossFingerprint.Available);
        }

        public Task<AuthenticationType> GetAuthenticationTypeAsync()
        {
            return Task.FromResult(CrossFingerprint.Available ? CrossFingerprint.Type : AuthenticationType.None);
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        Task<AuthenticationType> GetAuthenticationTypeAsync();
    }

    public enum AuthenticationType
    {
        None,
        Fingerprint,
        Face
    }
}
