/*
 * Lists profile picture sizes to request, with NONE as zero and so the default.
 */
namespace Fenrivel.Facebook.Request
{
    public enum EFBPictureSize
    {
        NONE,
        SQUARE,
        SMALL,
        NORMAL,
        LARGE
    }
}
