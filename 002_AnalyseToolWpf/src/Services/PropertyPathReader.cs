/*
 * Reads a value by following a dotted chain of public instance properties. The resolved
 * PropertyInfo chain is cached for each pair of runtime type and path, so later calls with the
 * same pair skip reflection lookup.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace AnalyseToolWpf.Services
{
    public static class PropertyPathReader
    {
        // Кеш для быстрого доступа к PropertyInfo
        private static readonly ConcurrentDictionary<(Type type, string path), PropertyInfo[]> _cache = new();

        // Основной метод. Accept "A.B.C" and "." to return all instance.
        public static object GetValue(object instance, string path)
        {
            if (instance == null) return null;
            if (string.IsNullOrWhiteSpace(path)) return null;
            if (path == ".") return instance;
            var type = instance.GetType();

            var props = _cache.GetOrAdd((type, path), key =>
            {
                // Empty segments are dropped, so a path such as ".." yields no parts, the loop
                // below builds an empty chain, and GetValue returns the instance itself.
                var parts = key.path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                var currentType = key.type;
                var chain = new PropertyInfo[parts.Length];

                for (int i = 0; i < parts.Length; i++)
                {
                    var pi = currentType.GetProperty(parts[i], BindingFlags.Public | BindingFlags.Instance);
                    // A missing segment leaves a null slot, and the next segment is then looked up
                    // on the same type. GetValue turns any null slot into a null result.
                    if (pi == null)
                        continue; // свойство не найдено
                    chain[i] = pi;
                    currentType = pi.PropertyType;
                }

                return chain;
            });

            object current = instance;

            // Types are resolved from the declared PropertyType, but values are read from the
            // actual objects, and a null anywhere along the chain ends the walk with null.
            foreach (var pi in props)
            {
                if (current == null) return null;
                if (pi == null) return null; // свойства не было при построении или кеше

                current = pi.GetValue(current);
            }

            return current;
        }

    }
}
