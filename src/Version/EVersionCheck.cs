/*
 * Result of a version check: already the latest, a newer version available, or unknown.
 */
namespace Fenrivel.Version
{
    public enum EVersionCheck
    {
        CURRENT_VERSION_IS_LASTEST,
        NEW_VERSION_IS_AVAILABLE,
        CANNOT_DETERMINE
    }
}
