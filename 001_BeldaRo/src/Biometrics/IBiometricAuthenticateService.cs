/*
 * Biometric hook that reports the authentication type and fingerprint state, and authenticates
 * asynchronously.
 */
using System.Threading.Tasks;

namespace BeldaRo.Biometrics
{
    public interface IBiometricAuthenticateService
    {
        string GetAuthenticationType();
        Task<bool> AuthenticateUserIDWithTouchID();
        bool fingerprintEnabled();
    }
}
