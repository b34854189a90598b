/*
 * Wraps a System.Text.Json node behind a lenient reader. Indexers and GetField wrap child nodes
 * and give null for a JSON null or a missing key. The ValueAs methods convert between numbers,
 * strings and booleans by the node's kind rather than throwing.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SC.Basic.Json
{
	// A parsed JSON value. Numbers and numeric strings read alike through ValueAs*.
	public class JSONObject
	{
		private readonly JsonNode mNode;

		private JSONObject(JsonNode node)
		{
			mNode = node;
		}

		public static JSONObject Create(string str, int maxDepth, bool storeExcessLevels, bool strict)
		{
			// Invalid JSON makes JsonNode.Parse throw; the text null gives a wrapper over no node,
			// which reads as "null".
			return new JSONObject(JsonNode.Parse(str));
		}

		public JSONObject this[int index]
		{
			// A node that is not an array throws InvalidCastException.
			get { return wrap(((JsonArray)mNode)[index]); }
		}

		public JSONObject this[string key]
		{
			get { return GetField(key); }
		}

		public int Count
		{
			get
			{
				if (mNode is JsonArray array)
				{
					return array.Count;
				}
				return mNode is JsonObject obj ? obj.Count : 0;
			}
		}

		public bool IsArray { get { return mNode is JsonArray; } }
		public bool IsString { get { return kind == JsonValueKind.String; } }
		public bool IsNumber { get { return kind == JsonValueKind.Number; } }

		public List<JSONObject> list
		{
			get { return mNode is JsonArray array ? array.Select(wrap).ToList() : new List<JSONObject>(); }
		}

		public JSONObject GetField(string name)
		{
			return mNode is JsonObject obj && obj.TryGetPropertyValue(name, out var value) ? wrap(value) : null;
		}

		public bool HasField(string name)
		{
			return mNode is JsonObject obj && obj.ContainsKey(name);
		}

		public bool ValueAsBool()
		{
			switch (kind)
			{
				case JsonValueKind.True:
					return true;
				case JsonValueKind.Number:
					return ValueAsFloat() != 0f;
				case JsonValueKind.String:
					var text = ValueAsString();
					// Only the exact text "true" or a nonzero numeric string counts; "True" gives
					// false.
					return text == "true" || (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) && number != 0);
				default:
					return false;
			}
		}

		public string ValueAsString()
		{
			// Other kinds give their JSON text, e.g. the number 12 as "12".
			return kind == JsonValueKind.String ? mNode.GetValue<string>() : ToString();
		}

		public float ValueAsFloat()
		{
			return (float)valueAsDouble();
		}

		public long ValueAsLong()
		{
			// Goes through double, so 2.9 gives 2 and integers past 2^53 lose precision.
			return (long)valueAsDouble();
		}

		public override string ToString()
		{
			return mNode == null ? "null" : mNode.ToJsonString();
		}

		private JsonValueKind kind
		{
			get { return mNode == null ? JsonValueKind.Null : mNode.GetValueKind(); }
		}

		private double valueAsDouble()
		{
			switch (kind)
			{
				case JsonValueKind.Number:
					return mNode.GetValue<double>();
				case JsonValueKind.String:
					// An unparsable string leaves number at 0.
					double.TryParse(mNode.GetValue<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number);
					return number;
				case JsonValueKind.True:
					return 1;
				// False, null, arrays and objects read as 0.
				default:
					return 0;
			}
		}

		private static JSONObject wrap(JsonNode node)
		{
			return node == null ? null : new JSONObject(node);
		}
	}
}
