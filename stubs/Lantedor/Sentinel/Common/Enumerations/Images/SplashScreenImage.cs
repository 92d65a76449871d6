// Stand-in for the framework's enumeration (the framework assembly is not here): SplashScreenImage, members as the code names them.

namespace Lantedor.Sentinel.Common.Enumerations.Images
{
    public enum SplashScreenImage
    {
        BackgroundSecurityCenter,
        LogoLantedor,
        LogoSecurityCenter
    }
}
