/*
 * Keeps application settings as one JSON document: a "header" object with a schema version and a
 * "data" object. The document is loaded by Initialize and held in memory behind a shared lock.
 * Initialize must run first, because Data, the path helpers and Save_NoLock all dereference _root
 * and _filePath. SetPath, the Set indexer chain (through SetCore) and RemovePath all parse a
 * dotted path such as "a.b[0].c" into segments and walk or build the tree with ResolveParent. They
 * then rewrite the whole file and raise Changed. GetToken reads the same paths without creating
 * anything, and ReplayAllChanged re-announces every leaf value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace AnalyseToolWpf.Services
{
    public static class Settings
    {
        /// <summary>
        /// Guards _root and _filePath; public readers and writers take it, while Save_NoLock and
        /// the path helpers expect the caller to hold it already. Monitor locks are reentrant, so
        /// GetToken called through GetTokenInternal inside the lock does not deadlock.
        /// </summary>
        private static readonly object Lock = new object();

        private static string _filePath;
        private static int _currentVersion;
        private static JObject _root;
        /// <summary>
        /// A missing "data" property yields null, but a non-object value such as an array makes the
        /// cast throw.
        /// </summary>
        private static JObject Data => (JObject)_root["data"];

        /// <summary>
        /// SetPath, SetCore and RemovePath raise this while still holding the lock, so a slow
        /// handler delays every other settings call. NewValue is null for a removal.
        /// </summary>
        public static event EventHandler<SettingsChangedEventArgs> Changed;
        public static event EventHandler<SettingsLoadedEventArgs> Loaded;
        public static bool IsLoaded { get; private set; }

        /// <summary>
        /// PreviousVersion is the version read from an existing file and is null when the file was
        /// newly created.
        /// </summary>
        public sealed class SettingsLoadedEventArgs : EventArgs
        {
            public int Version { get; }
            public int? PreviousVersion { get; }
            public bool WasCreated { get; }

            internal SettingsLoadedEventArgs(int version, int? previousVersion, bool wasCreated)
            {
                Version = version;
                PreviousVersion = previousVersion;
                WasCreated = wasCreated;
            }
        }

        /// <summary>
        /// migrateJson receives the stored version and data and returns the replacement data;
        /// returning null keeps the same object, including any in-place edits. importFromXml is
        /// consulted only when the JSON file does not exist yet.
        /// </summary>
        public static void Initialize(string filePath, int currentVersion,
            Func<JObject> defaultDataFactory = null,
            Func<int, JObject, JObject> migrateJson = null,
            string legacyXmlPath = null,
            Func<XDocument, JObject> importFromXml = null)
        {
            int? prev = null;
            bool created = false;
            EventHandler<SettingsLoadedEventArgs> loadedHandler;

            lock (Lock)
            {
                _filePath = filePath;
                _currentVersion = currentVersion;
                // A file path whose directory part comes back null aborts here before anything is
                // read.
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath) ?? throw new InvalidOperationException());

                if (File.Exists(_filePath))
                {
                    // A corrupt file makes Parse throw out of Initialize, leaving IsLoaded false.
                    _root = JObject.Parse(File.ReadAllText(_filePath));
                    EnsureHeader();

                    // A header without a version counts as 1. For example, a stored version 2 with
                    // currentVersion 4 calls migrateJson(2, data) once, then stores version 4 and
                    // saves.
                    int current = _root["header"]?["version"]?.Value<int?>() ?? 1;
                    prev = current;

                    // A file at or above currentVersion, or one with no migrateJson, is neither
                    // changed nor re-saved, so its stored version stays as read.
                    if (current < _currentVersion && migrateJson != null)
                    {
                        var data = (JObject)(_root["data"] ?? new JObject());
                        var migrate = migrateJson(current, data) ?? data;
                        _root["data"] = migrate;
                        _root["header"]["version"] = _currentVersion;
                        Save_NoLock();
                    }
                }
                else
                {
                    created = true;
                    JObject data = null;
                    if (!string.IsNullOrEmpty(legacyXmlPath) && File.Exists(legacyXmlPath) && importFromXml != null)
                    {
                        // Any failure loading or converting the legacy XML is swallowed and falls
                        // through to the defaults.
                        try
                        {
                            var xml = XDocument.Load(legacyXmlPath);
                            data = importFromXml(xml);
                        }
                        catch { }
                    }
                    // A null result from importFromXml also falls back to the default factory, or
                    // to an empty object.
                    data ??= defaultDataFactory != null ? defaultDataFactory() : new JObject();

                    _root = new JObject
                    {
                        ["header"] = new JObject { ["version"] = _currentVersion },
                        ["data"] = data
                    };
                    // Writing the new file right away means a later Initialize takes the
                    // existing-file branch.
                    Save_NoLock();
                }

                IsLoaded = true;
            }

            // The handler is copied and invoked after the lock is released, so Loaded handlers do
            // not block other threads' settings calls.
            loadedHandler = Loaded;
            loadedHandler?.Invoke(null, new SettingsLoadedEventArgs(_currentVersion, prev, created));
        }

        // ===== 읽기 =====
        public static JToken Get
        {
            // Returns the live data object, not a copy. Edits made through it are not saved and
            // raise no Changed, and using it after the lock is released is unsynchronized.
            get { lock (Lock) { return Data; } }
        }

        // ===== Set: [] 인덱서 =====
        public static JsonSetter Set => new JsonSetter(SetCore, "");
        /// <summary>
        /// Builds a path one indexer at a time: each get returns a new setter with a longer prefix,
        /// and only the final assignment writes. For example, Set["ui"]["cols"][2] = 5 calls
        /// SetCore("ui.cols[2]", 5).
        /// </summary>
        public sealed class JsonSetter
        {
            private readonly Action<string, object> _writer;
            private readonly string _path;

            internal JsonSetter(Action<string, object> writer, string pathPrefix)
            {
                _writer = writer;
                _path = pathPrefix ?? "";
            }

            public JsonSetter this[string key]
            {
                get => new JsonSetter(_writer, Combine(_path, key));
                set => _writer(Combine(_path, key), value);
            }
            public JsonSetter this[int index]
            {
                get => new JsonSetter(_writer, CombineIndex(_path, index));
                set => _writer(CombineIndex(_path, index), value);
            }
            /// <summary>
            /// An empty prefix returns the key alone, so root-level paths have no leading dot.
            /// </summary>
            private static string Combine(string p, string key) => string.IsNullOrEmpty(p) ? key : p + "." + key;
            private static string CombineIndex(string p, int idx) => $"{p}[{idx}]";
        }

        // 공용 Set 함수 (경로로)
        public static void SetPath(string path, object value)
        {
            lock (Lock)
            {
                // Values that are already JTokens pass through; null becomes a JSON null token.
                var tok = JTokenFrom(value);
                SetByPath(Data, path, tok);
                Save_NoLock();
                Changed?.Invoke(null, new SettingsChangedEventArgs(path, tok));
            }
        }

        public static void RemovePath(string path)
        {
            lock (Lock)
            {
                // With createMissing false, a path whose parents do not exist returns here without
                // saving or raising Changed.
                var (parent, seg) = ResolveParent(Data, path, createMissing: false);
                if (parent == null || seg == null) return;

                if (seg.IsIndex && parent is JArray arr)
                {
                    // An array element is overwritten with null rather than removed, so later
                    // indices keep their positions. An out-of-range index still saves and raises
                    // Changed.
                    int i = seg.Index;
                    if (i >= 0 && i < arr.Count)
                        arr[i] = JValue.CreateNull();
                }
                else if (!seg.IsIndex && parent is JObject obj)
                {
                    obj.Remove(seg.Name);
                }
                Save_NoLock();
                Changed?.Invoke(null, new SettingsChangedEventArgs(path, null));
            }
        }

        // ===== 저장 =====
        private static void Save()
        {
            lock (Lock) { Save_NoLock(); }
        }
        /// <summary>
        /// Writes the whole document to a ".tmp" sibling and then swaps it into place, so an
        /// interrupted write leaves the previous file whole. The null backup path means
        /// File.Replace keeps no backup copy.
        /// </summary>
        private static void Save_NoLock()
        {
            var tmp = _filePath + ".tmp";
            File.WriteAllText(tmp, _root.ToString(Formatting.Indented));
            if (File.Exists(_filePath)) File.Replace(tmp, _filePath, null);
            else File.Move(tmp, _filePath);
        }

        // ===== 내부 유틸 =====
        private static void EnsureHeader()
        {
            // Fills in a missing header, version 1 and data, so later code can index
            // _root["header"]["version"] without null checks.
            _root["header"] ??= new JObject();
            if (_root["header"]["version"] == null) _root["header"]["version"] = 1;
            _root["data"] ??= new JObject();
        }

        /// <summary>
        /// This is the writer every JsonSetter calls, and it follows the same steps as SetPath.
        /// </summary>
        private static void SetCore(string fullPath, object value)
        {
            lock (Lock)
            {
                var tok = JTokenFrom(value);
                SetByPath(Data, fullPath, tok);
                Save_NoLock();
                Changed?.Invoke(null, new SettingsChangedEventArgs(fullPath, tok));
            }
        }

        /// <summary>
        /// Returns the live token, or null when a segment is missing, an index is out of range, or
        /// a segment's kind does not match its container. With data {"a":{"b":[1,2]}}, "a.b[1]"
        /// gives 2 and "a.b[5]" gives null.
        /// </summary>
        public static JToken GetToken(string path)
        {
            lock (Lock)
            {
                var (parent, seg) = ResolveParent(Data, path, createMissing: false);
                if (parent == null || seg == null) return null;

                if (seg.IsIndex && parent is JArray arr)
                {
                    int i = seg.Index;
                    return (i >= 0 && i < arr.Count) ? arr[i] : null;
                }
                else if (!seg.IsIndex && parent is JObject obj)
                {
                    return obj[seg.Name];
                }
                return null;
            }
        }

        private static JToken JTokenFrom(object value) =>
            value is JToken t ? t : JToken.FromObject(value ?? JValue.CreateNull());

        /// <summary>
        /// The last segment must match its parent's kind, otherwise InvalidOperationException is
        /// thrown. An index past the end pads with nulls: writing "list[3]" into an empty array
        /// gives [null,null,null,value].
        /// </summary>
        private static void SetByPath(JToken root, string path, JToken value)
        {
            var (parent, seg) = ResolveParent(root, path, createMissing: true);
            if (seg == null || parent == null) return;

            if (seg.IsIndex)
            {
                var arr = parent as JArray ?? throw new InvalidOperationException("Array expected.");
                EnsureArraySize(arr, seg.Index);
                arr[seg.Index] = value;
            }
            else
            {
                var obj = parent as JObject ?? throw new InvalidOperationException("Object expected.");
                obj[seg.Name] = value;
            }
        }

        private static void EnsureArraySize(JArray arr, int index)
        {
            while (arr.Count <= index) arr.Add(JValue.CreateNull());
        }

        // 부모 경로 + 마지막 세그먼트 반환
        private static (JToken parent, Seg last) ResolveParent(JToken root, string path, bool createMissing)
        {
            // An empty path yields no segments, which every caller treats as nothing to do.
            var segs = ParsePath(path);
            if (segs.Count == 0) return (null, null);

            JToken cur = root;
            // The loop stops before the last segment; the container it ends on is returned as the
            // parent.
            for (int i = 0; i < segs.Count - 1; i++)
            {
                var s = segs[i];
                if (s.IsIndex)
                {
                    var arr = cur as JArray;
                    // When writing, a node of the wrong kind is replaced inside its parent. With
                    // data {"a":"x"}, writing "a[0].b" turns a into [{"b":value}].
                    if (arr == null)
                    {
                        if (!createMissing) return (null, null);
                        var newArr = new JArray();
                        ReplaceCurrent(ref cur, newArr);     // ★ 부모에 붙인 뒤, cur를 새 값으로 교체
                        arr = newArr;
                    }
                    // A read or remove stops at a missing slot instead of padding the live data.
                    if (!createMissing && (s.Index >= arr.Count || arr[s.Index].Type == JTokenType.Null)) return (null, null);
                    EnsureArraySize(arr, s.Index);
                    // A null or padded slot gets the container the next segment needs: an array
                    // before an index, an object before a name.
                    if (arr[s.Index].Type == JTokenType.Null)
                        arr[s.Index] = segs[i + 1].IsIndex ? (JToken)new JArray() : new JObject();
                    cur = arr[s.Index];
                }
                else
                {
                    var obj = cur as JObject;
                    if (obj == null)
                    {
                        if (!createMissing) return (null, null);
                        var newObj = new JObject();
                        ReplaceCurrent(ref cur, newObj);     // ★ 동일
                        obj = newObj;
                    }
                    // A property holding JSON null counts as present. The next step then finds a
                    // non-container and either stops or replaces it.
                    if (!createMissing && obj[s.Name] == null) return (null, null);
                    if (obj[s.Name] == null)
                        obj[s.Name] = segs[i + 1].IsIndex ? (JToken)new JArray() : new JObject();
                    cur = obj[s.Name];
                }
            }
            return (cur, segs[segs.Count - 1]);
        }


        /// <summary>
        /// Only JProperty and JArray parents are rewired; for any other parent, only current is
        /// retargeted.
        /// </summary>
        private static void ReplaceCurrent(ref JToken current, JToken replacement)
        {
            var parent = current.Parent;
            switch (parent)
            {
                case JProperty prop:
                    prop.Value = replacement;
                    break;
                case JArray arr:
                    var idx = arr.IndexOf(current);
                    arr[idx] = replacement;
                    break;
            }
            current = replacement;
        }

        private sealed class Seg
        {
            public bool IsIndex;
            public string Name;
            public int Index;
        }

        /// <summary>
        /// Dots separate names and brackets give indices, and leading or repeated dots are skipped.
        /// A non-numeric index makes int.Parse throw, and a missing ']' makes Substring throw.
        /// </summary>
        private static List<Seg> ParsePath(string path)
        {
            // "a.b[0].c" → [a,b,[0],c]
            var list = new List<Seg>();
            int i = 0;
            while (i < path.Length)
            {
                switch (path[i])
                {
                    case '.':
                        i++;
                        break;
                    case '[':
                        {
                            i++;
                            int end = path.IndexOf(']', i);
                            var numStr = path.Substring(i, end - i);
                            list.Add(new Seg { IsIndex = true, Index = int.Parse(numStr) });
                            i = end + 1;
                            break;
                        }
                    default:
                        {
                            int s = i;
                            while (i < path.Length && path[i] != '.' && path[i] != '[') i++;
                            var name = path.Substring(s, i - s);
                            list.Add(new Seg { IsIndex = false, Name = name });
                            break;
                        }
                }
            }
            return list;
        }

        /// <summary>
        /// Re-reads the current value under the lock and raises Changed outside it, without writing
        /// anything.
        /// </summary>
        public static void RaiseChanged(string path)
        {
            JToken tok;
            lock (Lock) { tok = GetTokenInternal(path); }
            Changed?.Invoke(null, new SettingsChangedEventArgs(path, tok));
        }

        // 모든 리프 노드(프로퍼티/배열요소) 경로를 이벤트로 리플레이
        public static void ReplayAllChanged(string prefix = null)
        {
            var paths = new List<KeyValuePair<string, JToken>>();
            lock (Lock)
            {
                JToken node;
                string basePath;
                if (string.IsNullOrEmpty(prefix))
                {
                    node = Data;
                    basePath = "";
                }
                else
                {
                    node = GetTokenInternal(prefix);
                    if (node == null) return;
                    basePath = prefix;
                }
                // With data {"a":1,"b":[true,null]}, this collects "a", "b[0]" and "b[1]" in
                // document order; a prefix of "b" collects only the last two.
                CollectLeaves(node, basePath, paths);
            }

            var handler = Changed;
            if (handler != null)
            {
                foreach (var kv in paths)
                    handler(null, new SettingsChangedEventArgs(kv.Key, kv.Value));
            }
        }


        private static JToken GetTokenInternal(string path)
        {
            return GetToken(path);
        }

        /// <summary>
        /// Builds child paths in the same syntax ParsePath reads. Empty objects and arrays add
        /// nothing, and every non-container token, including JSON null, is a leaf.
        /// </summary>
        private static void CollectLeaves(JToken node, string path, List<KeyValuePair<string, JToken>> output)
        {
            if (node == null)
            {
                output.Add(new KeyValuePair<string, JToken>(path, null));
                return;
            }

            switch (node.Type)
            {
                case JTokenType.Object:
                    foreach (var p in ((JObject)node).Properties())
                    {
                        string childPath = string.IsNullOrEmpty(path) ? p.Name : path + "." + p.Name;
                        CollectLeaves(p.Value, childPath, output);
                    }
                    break;

                case JTokenType.Array:
                    var arr = (JArray)node;
                    for (int i = 0; i < arr.Count; i++)
                    {
                        string childPath = path + "[" + i.ToString() + "]";
                        CollectLeaves(arr[i], childPath, output);
                    }
                    break;

                default:
                    output.Add(new KeyValuePair<string, JToken>(path, node));
                    break;
            }
        }


    }

    /// <summary>
    /// NewValue is the token stored in the tree, or null when the path was removed or is absent.
    /// </summary>
    public sealed class SettingsChangedEventArgs : EventArgs
    {
        public SettingsChangedEventArgs(string path, JToken newValue)
        {
            Path = path;
            NewValue = newValue;
        }
        public string Path { get; }
        public JToken NewValue { get; }
    }
}
