/*
 * Biometric hook with a register-or-authenticate entry point and an SDK version check.
 */
namespace BeldaRo.Biometrics
{
    public interface IBiometricPieAuthenticate
    {
        void RegisterOrAuthenticate();
        bool CheckSDKGreater29();
    }
}
