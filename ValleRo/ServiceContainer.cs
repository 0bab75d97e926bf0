/*
 * Keeps one factory per registered type and creates a single cached instance per type on its first
 * Resolve. A type must be registered before its first Resolve, and one lock guards both
 * dictionaries.
 */
using System;
using System.Collections.Generic;

namespace ValleRo
{
    /// <summary>
    /// One shared instance per registered type. Instances are created on the first Resolve, since
    /// constructors resolve types registered after them.
    /// </summary>
    public static class ServiceContainer
    {
        static readonly object sync = new object();
        static readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : new()
        {
            lock (sync)
            {
                // Registering a type again replaces its factory, but an instance that was already
                // resolved stays cached and is still returned.
                factories[typeof(T)] = () => new T();
            }
        }

        public static T Resolve<T>()
        {
            lock (sync)
            {
                object instance;
                if (instances.TryGetValue(typeof(T), out instance))
                    return (T)instance;
                Func<object> factory;
                if (!factories.TryGetValue(typeof(T), out factory))
                    throw new InvalidOperationException(typeof(T).Name + " is not registered; ServiceRegistrar.Startup() must run first.");
                // The factory runs inside the lock. The lock is re-entrant on the same thread, so
                // a constructor that resolves other types does not deadlock. If the factory
                // throws, nothing is cached and the next Resolve tries again.
                instance = factory();
                instances[typeof(T)] = instance;
                return (T)instance;
            }
        }
    }
}
