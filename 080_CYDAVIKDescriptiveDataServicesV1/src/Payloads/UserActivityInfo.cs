/*
 * Stores user-side activity data with value equality over its three properties, keeping Equals and
 * GetHashCode consistent so equal objects can serve as dictionary keys or set members.
 */
using System.Collections.Generic;

namespace CYDAVIK.DescriptiveDataServices.V1.Payloads
{
    public class UserActivityInfo : IUserActivityInfo
    {
        public int Plays { get; set; }
        public bool IsFavorite { get; set; }
        public int BuildId { get; set; }

        public override bool Equals(object obj)
        {
            // Null and objects that are not IUserActivityInfo fail this test, so the typed
            // overload gets a non-null argument here.
            if (!(obj is IUserActivityInfo))
            {
                return false;
            }

            return Equals((IUserActivityInfo)obj);
        }

        public bool Equals(IUserActivityInfo other)
        {
            return Plays == other.Plays 
                && IsFavorite == other.IsFavorite
                && BuildId == other.BuildId;
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running value and adds the next property's hash, so
            // swapping two properties' values usually changes the result.
            var hashCode = 17;
            hashCode = hashCode * -1521134295 + EqualityComparer<int>.Default.GetHashCode(Plays);
            hashCode = hashCode * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(IsFavorite);
            hashCode = hashCode * -1521134295 + EqualityComparer<int>.Default.GetHashCode(BuildId);
            return hashCode;
        }
    }
}
