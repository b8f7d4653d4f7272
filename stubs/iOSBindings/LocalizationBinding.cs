// Stand-in for the iOS localization native binding (dranevel.iOS.Localization): the app only imports the namespace
namespace dranevel.iOS.Localization
{
    internal static class LocalizationBinding { }
}
