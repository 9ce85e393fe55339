// Stand-in for ExitGames.Client.Photon.Hashtable: PUN's property table, a Dictionary whose indexer gives null for a missing key.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon {
	public class Hashtable : Dictionary<object, object> {
		public new object this[object key] {
			get { TryGetValue(key, out var v); return v; }
			set => base[key] = value;
		}
		public override string ToString() => Text(this, true);

		// "{(String)key=(Int32)3, ...}" with types, "{key=3, ...}" without.
		internal static string Text(IDictionary d, bool types) {
			if (d == null) return "null";
			var sb = new StringBuilder("{");
			foreach (DictionaryEntry e in d) {
				if (sb.Length > 1) sb.Append(", ");
				string v = e.Value is IDictionary inner ? Text(inner, types) : e.Value?.ToString() ?? "null";
				if (types) sb.Append('(').Append(e.Key.GetType().Name).Append(')').Append(e.Key).Append("=(").Append(e.Value?.GetType().Name ?? "Object").Append(')').Append(v);
				else sb.Append(e.Key).Append('=').Append(v);
			}
			return sb.Append('}').ToString();
		}

		// PUN's rule for setting properties: only string keys count, a null value removes the key. Gives what changed.
		internal static Hashtable Merge(Hashtable into, Hashtable set) {
			var changed = new Hashtable();
			if (set != null) foreach (var kv in set) if (kv.Key is string) changed[kv.Key] = kv.Value;
			foreach (var kv in changed) if (kv.Value == null) into.Remove(kv.Key); else into[kv.Key] = kv.Value;
			return changed;
		}
	}
}
