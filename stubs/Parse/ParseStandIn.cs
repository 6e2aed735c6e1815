// Stand-in for the Parse SDK: it plays the game's server from a local JSON file named by the
// PARSE_DATA environment variable, shaped {"config": {...}, "classes": {"ClassName": [rows]}}.
// Without the variable, or without the file, every call returns a faulted task (offline).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseObject
	{
		private readonly string className;
		private readonly Dictionary<string, object> fields;

		public ParseObject(string className) : this(className, new Dictionary<string, object>())
		{
		}

		internal ParseObject(string className, Dictionary<string, object> fields)
		{
			this.className = className;
			this.fields = fields;
		}

		public object this[string key]
		{
			get { return fields[key]; }
			set { fields[key] = value; }
		}

		public void Add(string key, object value)
		{
			fields.Add(key, value);
		}

		public T Get<T>(string key)
		{
			return ParseStore.Get<T>(fields, key);
		}

		public bool TryGetValue<T>(string key, out T value)
		{
			return ParseStore.TryGetValue(fields, key, out value);
		}

		// Adds a row with a new objectId, or updates the row that has this object's objectId.
		public Task SaveAsync()
		{
			return ParseStore.Attempt(() => ParseStore.Use(root =>
			{
				JsonArray table = ParseStore.Table(root, className);
				JsonNode row = table.FirstOrDefault(r => ParseStore.HasId(r, fields));
				if (row == null)
				{
					fields.TryAdd("objectId", Guid.NewGuid().ToString("N").Substring(0, 10));
					table.Add(row = new JsonObject());
				}
				foreach (KeyValuePair<string, object> pair in fields)
				{
					row[pair.Key] = JsonSerializer.SerializeToNode(pair.Value);
				}
				return true;
			}, true));
		}

		public Task DeleteAsync()
		{
			return ParseStore.Attempt(() => ParseStore.Use(root =>
			{
				JsonArray table = ParseStore.Table(root, className);
				return table.Remove(table.FirstOrDefault(r => ParseStore.HasId(r, fields)));
			}, true));
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className);
		}
	}

	public class ParseQuery<T> where T : ParseObject
	{
		private readonly string className;
		private readonly List<KeyValuePair<string, object>> conditions = new List<KeyValuePair<string, object>>();
		private int limit = -1;
		private string orderKey;

		internal ParseQuery(string className)
		{
			this.className = className;
		}

		/// <summary>
		/// Each call adds to and returns this same query, unlike the Parse SDK, where queries are
		/// immutable and each call returns a new one. Here a query that is kept and reused keeps
		/// every earlier condition.
		/// </summary>
		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			conditions.Add(new KeyValuePair<string, object>(key, value));
			return this;
		}

		public ParseQuery<T> Limit(int n)
		{
			limit = n;
			return this;
		}

		public ParseQuery<T> OrderByDescending(string key)
		{
			orderKey = key;
			return this;
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			return ParseStore.Attempt<IEnumerable<T>>(Find);
		}

		// Faults when no row matches.
		public Task<T> FirstAsync()
		{
			// Faults with InvalidOperationException, whereas the Parse SDK faults with a
			// ParseException whose code is ObjectNotFound.
			return ParseStore.Attempt(() => Find().FirstOrDefault() ?? throw new InvalidOperationException("No " + className + " row matches the query."));
		}

		private List<T> Find()
		{
			List<Dictionary<string, object>> rows = ParseStore.Use(root => ParseStore.Table(root, className).Select(r => (Dictionary<string, object>)ParseStore.FromNode(r)).ToList(), false);
			IEnumerable<Dictionary<string, object>> found = rows.Where(r => conditions.All(c => ParseStore.Same(r.GetValueOrDefault(c.Key), c.Value)));
			if (orderKey != null)
			{
				found = found.OrderBy(r => r.GetValueOrDefault(orderKey), Comparer<object>.Create((a, b) => ParseStore.Compare(a, b, true)));
			}
			return found.Take(limit >= 0 ? limit : int.MaxValue).Select(r => (T)new ParseObject(className, r)).ToList();
		}
	}

	public class ParseConfig
	{
		private readonly Dictionary<string, object> values;

		private ParseConfig(Dictionary<string, object> values)
		{
			this.values = values;
		}

		public static Task<ParseConfig> GetAsync()
		{
			return ParseStore.Attempt(() => new ParseConfig(ParseStore.Use(root => ParseStore.FromNode(root["config"]) as Dictionary<string, object> ?? new Dictionary<string, object>(), false)));
		}

		public T Get<T>(string key)
		{
			return ParseStore.Get<T>(values, key);
		}

		public bool TryGetValue<T>(string key, out T value)
		{
			return ParseStore.TryGetValue(values, key, out value);
		}
	}

	internal static class ParseStore
	{
		private static readonly object FileLock = new object();
		private static readonly Type[] NumericTypes = { typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) };
		private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Runs the work now; its result or exception becomes an already completed task.
		internal static Task<T> Attempt<T>(Func<T> work)
		{
			// The work, file access included, runs on the calling thread before the task is
			// returned, unlike the Parse SDK, whose calls go to the server and complete later.
			try
			{
				return Task.FromResult(work());
			}
			catch (Exception e)
			{
				return Task.FromException<T>(e);
			}
		}

		// Under the lock: reads the file, lets the action use it, and writes it back if asked.
		internal static T Use<T>(Func<JsonObject, T> action, bool write)
		{
			lock (FileLock)
			{
				string path = Environment.GetEnvironmentVariable("PARSE_DATA");
				if (string.IsNullOrEmpty(path) || !File.Exists(path))
				{
					throw new IOException("Parse server unreachable: no data file (PARSE_DATA).");
				}
				JsonObject root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
				T result = action(root);
				if (write)
				{
					File.WriteAllText(path, root.ToJsonString(WriteOptions));
				}
				return result;
			}
		}

		internal static JsonArray Table(JsonObject root, string className)
		{
			JsonNode classes = root["classes"] ??= new JsonObject();
			return (JsonArray)(classes[className] ??= new JsonArray());
		}

		internal static bool HasId(JsonNode row, Dictionary<string, object> fields)
		{
			return fields.GetValueOrDefault("objectId") is string id && FromNode(row?["objectId"]) as string == id;
		}

		// JSON to .NET: int (else long) for whole numbers, double, string, bool, null, Dictionary, List.
		internal static object FromNode(JsonNode node)
		{
			if (node is JsonObject obj)
			{
				return obj.ToDictionary(p => p.Key, p => FromNode(p.Value));
			}
			if (node is JsonArray array)
			{
				return array.Select(FromNode).ToList();
			}
			JsonValueKind kind = node == null ? JsonValueKind.Null : node.GetValueKind();
			if (kind != JsonValueKind.Number)
			{
				return kind == JsonValueKind.String ? node.GetValue<string>() : kind == JsonValueKind.True ? true : kind == JsonValueKind.False ? false : null;
			}
			string text = node.ToJsonString();
			if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long whole))
			{
				return whole >= int.MinValue && whole <= int.MaxValue ? (object)(int)whole : whole;
			}
			return ulong.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out ulong big) ? big : double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		internal static T Get<T>(Dictionary<string, object> values, string key)
		{
			if (!values.TryGetValue(key, out object value))
			{
				throw new KeyNotFoundException("No value for key '" + key + "'.");
			}
			if (!Convert(value, out T result))
			{
				throw new InvalidCastException("Value for key '" + key + "' is not a " + typeof(T).Name + ".");
			}
			return result;
		}

		internal static bool TryGetValue<T>(Dictionary<string, object> values, string key, out T result)
		{
			result = default(T);
			return values.TryGetValue(key, out object value) && Convert(value, out result);
		}

		private static bool Convert<T>(object value, out T result)
		{
			result = default(T);
			if (value is T || (value == null && !typeof(T).IsValueType))
			{
				result = (T)value;
				return true;
			}
			if (IsNumber(value) && NumericTypes.Contains(typeof(T)))
			{
				try
				{
					result = (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
					return true;
				}
				catch (OverflowException)
				{
					return false;
				}
			}
			if (typeof(T) == typeof(Dictionary<string, string>) && value is Dictionary<string, object> map && map.Values.All(v => v is string))
			{
				result = (T)(object)map.ToDictionary(p => p.Key, p => (string)p.Value);
				return true;
			}
			return false;
		}

		private static bool IsNumber(object value)
		{
			return value != null && NumericTypes.Contains(value.GetType());
		}

		// Kind order: numbers, strings, bools, others, then null or missing (last even when descending).
		private static int Rank(object value)
		{
			return value == null ? 4 : IsNumber(value) ? 0 : value is string ? 1 : value is bool ? 2 : 3;
		}

		internal static int Compare(object a, object b, bool descending)
		{
			if (Rank(a) != Rank(b) || Rank(a) > 2)
			{
				return Rank(a).CompareTo(Rank(b));
			}
			int order = IsNumber(a) ? System.Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(System.Convert.ToDouble(b, CultureInfo.InvariantCulture))
				: a is string ? string.CompareOrdinal((string)a, (string)b) : ((bool)a).CompareTo((bool)b);
			return descending ? -order : order;
		}

		internal static bool Same(object a, object b)
		{
			return Rank(a) == 3 ? Equals(a, b) : Compare(a, b, false) == 0;
		}
	}
}
