using System;

namespace CYDAVIK.CacheServices.V1.Exceptions
{
    /// <summary>
    /// A download does not fit in the cache; callers then load it straight from its URL instead.
    /// </summary>
    public class CacheSizeLimitMetException : Exception
    {
        public CacheSizeLimitMetException(string message)
            : base(message)
        {
        }
    }
}
