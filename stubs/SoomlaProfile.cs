// Stand-in for the Soomla Profile SDK: only the namespace, which GUIMainScreen names in a using directive.
namespace Soomla.Profile
{
    internal static class SoomlaProfile
    {
    }
}
