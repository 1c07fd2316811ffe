// Stand-in for Poiesis.Foundation, which no registry serves: the one cache helper that is called.
using System;
using System.Web.Caching;

namespace Poiesis.Foundation
{
    public static class CacheExtensions
    {
        public static T GetOrStore<T>(this Cache cache, string key, Func<T> generator, double minutes)
        {
            object value = cache[key];
            if (value == null)
            {
                value = generator();
                cache.Insert(key, value, null, DateTime.Now.AddMinutes(minutes), Cache.NoSlidingExpiration);
            }
            return (T)value;
        }
    }
}
