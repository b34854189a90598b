// Stand-in for LitJson's JsonData (as shipped with the SmartFox client): handed on to System.Text.Json.
using System.Text.Json.Nodes;

namespace SFSLitJson
{
    public class JsonData
    {
        private JsonNode mNode;

        public JsonData()
        {
        }

        private JsonData(JsonNode node)
        {
            mNode = node;
        }

        public JsonData this[string prop_name]
        {
            set
            {
                // An array or scalar here is replaced by an empty object and its content is lost.
                // LitJson instead throws InvalidOperationException when the instance is already
                // something other than an object.
                if (!(mNode is JsonObject))
                {
                    mNode = new JsonObject();
                }
                mNode[prop_name] = value?.mNode?.DeepClone();
            }
        }

        public int Add(object value)
        {
            if (!(mNode is JsonArray))
            {
                mNode = new JsonArray();
            }
            var array = (JsonArray)mNode;
            array.Add(value is JsonData data ? data.mNode?.DeepClone() ?? new JsonObject() : JsonValue.Create(value));
            return array.Count - 1;
        }

        public string ToJson()
        {
            return mNode == null ? "{}" : mNode.ToJsonString();
        }

        public static implicit operator JsonData(string data)
        {
            return new JsonData(JsonValue.Create(data));
        }

        public static implicit operator JsonData(int data)
        {
            return new JsonData(JsonValue.Create(data));
        }

        public static implicit operator JsonData(long data)
        {
            return new JsonData(JsonValue.Create(data));
        }
    }
}
