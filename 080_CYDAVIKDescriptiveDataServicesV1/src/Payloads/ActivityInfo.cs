/*
 * Holds the descriptive fields of one activity and gives it value equality: two objects match when
 * all five properties match, and the hash mixes those same five values so equal objects hash
 * alike.
 */
using System;
using System.Collections.Generic;

namespace CYDAVIK.DescriptiveDataServices.V1.Payloads
{
    public class ActivityInfo : IActivityInfo
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public int BuildId { get; set; }

        public override bool Equals(object obj)
        {
            // The type test also rejects null, so on this path the typed overload always receives
            // a non-null argument.
            if (!(obj is IActivityInfo))
            {
                return false;
            }

            return Equals((IActivityInfo)obj);
        }

        public bool Equals(IActivityInfo other)
        {
            // Matches any IActivityInfo implementation, not just ActivityInfo; the string ==
            // comparison is ordinal, which agrees with the default string comparer used in
            // GetHashCode.
            return Id == other.Id && Type == other.Type && Label == other.Label && Name == other.Name && BuildId == other.BuildId;
        }

        public override int GetHashCode()
        {
            var hashCode = -16691694;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Id);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Type);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Label);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<int>.Default.GetHashCode(BuildId);
            return hashCode;
        }
    }
}
