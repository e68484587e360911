// Stand-in for the CAKE engine's Singleton<T> (assembly Cake.Engine): one lazily made instance of
// T per process, as ProxyManager's (011) value converters take theirs.
using System;

namespace Cake.Engine
{
    public static class Singleton<T> where T : new()
    {
        private static readonly Lazy<T> INSTANCE = new Lazy<T>(() => new T());

        public static T Instance => INSTANCE.Value;
    }
}
