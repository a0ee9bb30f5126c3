/*
 * Feeds in-app snackbar messages into one shared queue that shows each for six seconds, and uses a
 * memory cache to drop repeats of the same message within a time window.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Runtime.Caching;


namespace AnalyseToolWpf.Workers
{
    public static class InAppNotifier
    {
        public static readonly SnackbarMessageQueue Queue =
            new SnackbarMessageQueue(TimeSpan.FromSeconds(6));

        private static readonly MemoryCache _cache = new MemoryCache("InAppNotifier");

        /// <summary>
        /// MemoryCache.Add returns false while the key is still present, so a key passes once and
        /// then blocks until its absolute expiry after ttl.
        /// </summary>
        private static bool ShouldEnqueue(string key, TimeSpan ttl)
            => _cache.Add(key, true, DateTimeOffset.Now.Add(ttl));

        public static void Info(string text, TimeSpan? dedupWindow = null)
        {
            if (dedupWindow is { } w && !ShouldEnqueue("info:" + text, w)) return;
            Queue.Enqueue(text);
        }

        public static void ShowUpdate(string version,
                                      Action onUpdateClicked,
                                      TimeSpan? dedupWindow = null)
        {
            // Update notices are always deduplicated per version string, by default for two
            // minutes.
            if (!ShouldEnqueue("update:" + version, dedupWindow ?? TimeSpan.FromMinutes(2))) return;

            Queue.Enqueue(
                $"Új frissítés érhető el: {version}",
                "Frissítés most",
                () => onUpdateClicked?.Invoke()
            );
        }
    }
}
