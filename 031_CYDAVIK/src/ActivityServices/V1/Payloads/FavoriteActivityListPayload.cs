/*
 * Plain data holder for a set of activity ids kept as a string array.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class FavoriteActivityListPayload : IFavoriteActivityListPayload
    {
        public string[] ActivityIds { get; set; }
    }
}
