// Replacement for the SmartFoxServer 2X client API's data classes (Sfs2X.Entities.Data), written from what the
// Ahorcado scripts call. An SFSObject travels as a JSON object, one per line (Sfs2X.Util.WireLine).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		bool ContainsKey(string key);
		string GetUtfString(string key);
		int GetInt(string key);
		bool GetBool(string key);
		ISFSArray GetSFSArray(string key);
		string ToJson();
	}

	public interface ISFSArray
	{
		int Size();
		ISFSObject GetSFSObject(int index);
	}

	// A missing key, or one of another type, reads as the type's default.
	public class SFSObject : ISFSObject
	{
		readonly Dictionary<string, object> datos = new Dictionary<string, object>();

		public bool ContainsKey(string key) { return datos.ContainsKey(key); }

		T Leer<T>(string key) { return datos.TryGetValue(key, out object v) && v is T t ? t : default(T); }

		public string GetUtfString(string key) { return Leer<string>(key); }
		public int GetInt(string key) { return Leer<int>(key); }
		public bool GetBool(string key) { return Leer<bool>(key); }
		public ISFSArray GetSFSArray(string key) { return Leer<ISFSArray>(key); }
		public ISFSObject GetSFSObject(string key) { return Leer<ISFSObject>(key); }

		public void PutUtfString(string key, string val) { datos[key] = val; }
		public void PutInt(string key, int val) { datos[key] = val; }
		public void PutBool(string key, bool val) { datos[key] = val; }
		public void PutSFSArray(string key, ISFSArray val) { datos[key] = val; }
		public void PutSFSObject(string key, ISFSObject val) { datos[key] = val; }

		public string ToJson() { return ANodo(this).ToJsonString(); }

		public static SFSObject NewFromJsonData(string json) { return (SFSObject)DeNodo(JsonNode.Parse(json)); }

		internal static JsonNode ANodo(object v)
		{
			switch (v)
			{
				case SFSObject o: return new JsonObject(o.datos.Where(d => d.Value != null).Select(d => KeyValuePair.Create(d.Key, ANodo(d.Value))));
				case SFSArray a: return new JsonArray(a.elementos.Select(ANodo).ToArray());
				case string s: return JsonValue.Create(s);
				case int i: return JsonValue.Create(i);
				default: return JsonValue.Create((bool)v);
			}
		}

		static object DeNodo(JsonNode n)
		{
			switch (n.GetValueKind())
			{
				case JsonValueKind.Object:
					SFSObject o = new SFSObject();
					foreach (KeyValuePair<string, JsonNode> d in n.AsObject()) o.datos[d.Key] = DeNodo(d.Value);
					return o;
				case JsonValueKind.Array:
					SFSArray a = new SFSArray();
					foreach (JsonNode e in n.AsArray()) a.elementos.Add(DeNodo(e));
					return a;
				case JsonValueKind.String: return n.GetValue<string>();
				case JsonValueKind.Number: return n.GetValue<int>();
				default: return n.GetValue<bool>();
			}
		}
	}

	public class SFSArray : ISFSArray
	{
		internal readonly List<object> elementos = new List<object>();

		public int Size() { return elementos.Count; }

		public ISFSObject GetSFSObject(int index) { return elementos[index] as ISFSObject; }

		public void AddSFSObject(ISFSObject val) { elementos.Add(val); }
	}
}

namespace Sfs2X.Util
{
	using Sfs2X.Entities.Data;

	// The wire format shared by the client and the server stand-in: one SFSObject as JSON on each line.
	public static class WireLine
	{
		public static void Write(TextWriter writer, ISFSObject message)
		{
			lock (writer) { writer.Write(message.ToJson() + "\n"); writer.Flush(); }
		}

		public static SFSObject Read(TextReader reader)
		{
			string linea = reader.ReadLine();
			return linea == null ? null : SFSObject.NewFromJsonData(linea);
		}
	}
}
