// Stand-in for the PlayerIO BigDB client: an in-memory object store with deep copies and versions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PlayerIOClient
{
    public class DatabaseObject
    {
        internal readonly Dictionary<string, object> Props = new Dictionary<string, object>();
        internal int Version;
        internal DatabaseObject Loaded; // as loaded from BigDB, so a save without lock writes only what changed since
        public string Table { get; internal set; }
        public string Key { get; internal set; }

        public int Count { get { return Props.Count; } }
        public IEnumerable<string> Properties { get { return Props.Keys; } }
        public object this[string prop] { get { object v; Props.TryGetValue(prop, out v); return v; } }
        public bool Contains(string prop) { return Props.ContainsKey(prop); }
        public DatabaseObject Set(string prop, object value) { Props[prop] = value; return this; }
        public DatabaseObject Remove(string prop) { Props.Remove(prop); return this; }

        // A missing property gives the type's default (an empty array for bytes).
        public string GetString(string prop) { return Val.Str(this[prop]); }
        public int GetInt(string prop) { object v = this[prop]; return v == null ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture); }
        public bool GetBool(string prop) { object v = this[prop]; return v != null && Convert.ToBoolean(v, CultureInfo.InvariantCulture); }
        public byte[] GetBytes(string prop) { return this[prop] as byte[] ?? new byte[0]; }
        public DatabaseObject GetObject(string prop) { return this[prop] as DatabaseObject; }
        public DatabaseArray GetArray(string prop) { return this[prop] as DatabaseArray; }

        public void Save() { Save(false, null, null); }

        public void Save(bool useOptimisticLocks, Callback successCallback, Callback<PlayerIOError> errorCallback)
        {
            if (Table == null || Key == null) throw new InvalidOperationException("DatabaseObject.Save: object was not loaded from BigDB");
            if (!State.CheckOnline(errorCallback)) return;
            // Saving writes a deep copy into the in-memory State.Tables rather than to a server,
            // so later edits to this instance stay unsaved until the next Save.
            Dictionary<string, DatabaseObject> t = BigDB.TableOf(Table);
            DatabaseObject cur;
            if (useOptimisticLocks && t.TryGetValue(Key, out cur) && cur.Version != Version)
            {
                State.Fail(errorCallback, ErrorCode.StaleVersion, "'" + Table + "/" + Key + "' was changed since it was loaded");
                return;
            }
            int v = t.TryGetValue(Key, out cur) ? cur.Version + 1 : 1;
            DatabaseObject copy = Copy();
            // Without locks, the stored object is patched. Properties this object dropped since
            // loading are removed, and a property is overwritten only if it is new, is a byte
            // array, or its Val.Show text changed. For example, if it was loaded as {a:1, b:2}, is
            // now {a:1, c:3} and is stored as {a:5, b:2}, the result is {a:5, c:3}.
            if (!useOptimisticLocks && Loaded != null && cur != null)
            {
                copy = cur.Copy();
                foreach (string p in Loaded.Props.Keys.Where(p => !Props.ContainsKey(p))) copy.Props.Remove(p);
                foreach (KeyValuePair<string, object> p in Props)
                {
                    object was;
                    if (!Loaded.Props.TryGetValue(p.Key, out was) || p.Value is byte[] || Val.Show(was) != Val.Show(p.Value))
                        copy.Props[p.Key] = Val.Copy(p.Value);
                }
            }
            copy.Version = Version = v;
            t[Key] = copy;
            Loaded = Copy();
            if (successCallback != null) State.Later(() => successCallback());
        }

        internal DatabaseObject Copy()
        {
            DatabaseObject o = new DatabaseObject { Table = Table, Key = Key, Version = Version };
            foreach (KeyValuePair<string, object> p in Props) o.Props[p.Key] = Val.Copy(p.Value);
            return o;
        }

        public override string ToString()
        {
            return "{" + string.Join(", ", Props.Select(p => p.Key + ": " + Val.Show(p.Value))) + "}";
        }
    }

    public class DatabaseArray
    {
        internal readonly List<object> Items = new List<object>();

        public int Count { get { return Items.Count; } }
        public object this[int index] { get { return Contains(index) ? Items[index] : null; } }
        public bool Contains(int index) { return index >= 0 && index < Items.Count && Items[index] != null; }
        public DatabaseArray Add(object value) { Items.Add(value); return this; }
        public void RemoveAt(int index) { Items.RemoveAt(index); }
        public DatabaseObject GetObject(int index) { return this[index] as DatabaseObject; }
        public string GetString(int index) { return Val.Str(this[index]); }

        internal DatabaseArray Copy()
        {
            DatabaseArray a = new DatabaseArray();
            foreach (object v in Items) a.Items.Add(Val.Copy(v));
            return a;
        }

        public override string ToString() { return "[" + string.Join(", ", Items.Select(Val.Show)) + "]"; }
    }

    internal static class Val
    {
        public static object Copy(object v)
        {
            if (v is DatabaseObject) return ((DatabaseObject)v).Copy();
            if (v is DatabaseArray) return ((DatabaseArray)v).Copy();
            if (v is byte[]) return ((byte[])v).Clone();
            return v;
        }

        public static string Str(object v) { return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture); }

        public static string Show(object v)
        {
            if (v is string) return "\"" + v + "\"";
            if (v is bool) return (bool)v ? "true" : "false";
            if (v is byte[]) return "bytes[" + ((byte[])v).Length + "]";
            return v == null ? "null" : Str(v);
        }

        static bool IsNumber(object v) { return v is int || v is long || v is double || v is float || v is uint || v is short || v is byte || v is decimal || v is ulong; }

        public static int Compare(object a, object b)
        {
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            return string.CompareOrdinal(Str(a), Str(b));
        }
    }

    public class BigDB
    {
        internal BigDB() { }

        internal static Dictionary<string, DatabaseObject> TableOf(string table)
        {
            Dictionary<string, DatabaseObject> t;
            if (!State.Tables.TryGetValue(table, out t)) State.Tables[table] = t = new Dictionary<string, DatabaseObject>();
            return t;
        }

        // Host/test-facing: store a deep copy of obj (seeding tables the game only reads), read a copy back.
        public static void Put(string table, string key, DatabaseObject obj)
        {
            DatabaseObject cur;
            Dictionary<string, DatabaseObject> t = TableOf(table);
            DatabaseObject c = obj.Copy();
            c.Table = table; c.Key = key; c.Version = t.TryGetValue(key, out cur) ? cur.Version + 1 : 1;
            t[key] = c;
        }

        public static DatabaseObject Get(string table, string key)
        {
            DatabaseObject o;
            if (!TableOf(table).TryGetValue(key, out o)) return null;
            DatabaseObject c = o.Copy();
            c.Loaded = o.Copy();
            return c;
        }

        public static IEnumerable<string> Keys(string table) { return TableOf(table).Keys.ToList(); }

        // A missing key gives null.
        public void Load(string table, string key, Callback<DatabaseObject> successCallback, Callback<PlayerIOError> errorCallback = null)
        {
            if (!State.CheckOnline(errorCallback)) return;
            State.Ok(successCallback, Get(table, key));
        }

        public void LoadOrCreate(string table, string key, Callback<DatabaseObject> successCallback, Callback<PlayerIOError> errorCallback = null)
        {
            if (!State.CheckOnline(errorCallback)) return;
            if (!TableOf(table).ContainsKey(key)) Put(table, key, new DatabaseObject());
            State.Ok(successCallback, Get(table, key));
        }

        // Index "ByX" or "X" works on property X: objects having X, equal to indexPath[0] when given, within
        // [start, stop] when given, ordered by X (then key), at most limit of them.
        public void LoadRange(string table, string index, object[] indexPath, object start, object stop, int limit,
            Callback<DatabaseObject[]> successCallback, Callback<PlayerIOError> errorCallback = null)
        {
            if (!State.CheckOnline(errorCallback)) return;
            string prop = index.StartsWith("By", StringComparison.Ordinal) && index.Length > 2 ? index.Substring(2) : index;
            IEnumerable<DatabaseObject> q = TableOf(table).Values.Where(o => o.Contains(prop));
            if (indexPath != null && indexPath.Length > 0 && indexPath[0] != null) q = q.Where(o => Val.Compare(o[prop], indexPath[0]) == 0);
            if (start != null) q = q.Where(o => Val.Compare(o[prop], start) >= 0);
            if (stop != null) q = q.Where(o => Val.Compare(o[prop], stop) <= 0);
            // Ordering and both range bounds use Val.Compare, which compares two numbers as
            // doubles and anything else as ordinal strings of their invariant text. So a string
            // "10" sorts before the number 9.
            q = q.OrderBy(o => o[prop], Comparer<object>.Create(Val.Compare)).ThenBy(o => o.Key, StringComparer.Ordinal);
            if (limit > 0) q = q.Take(limit);
            State.Ok(successCallback, q.Select(o => o.Copy()).ToArray());
        }
    }
}
