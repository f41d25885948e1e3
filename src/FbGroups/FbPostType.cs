/*
 * Post kinds that FbPost.FromData assigns from the "type" field.
 */
namespace FbGroups
{
    public enum FbPostType
    {
        Status = 0,
        Link = 1,
        Photo = 2,
        Video = 3
    }
}
