// Part of the headless stand-in for the Franca engine: the JSON value (JsonValue, JObject) and
// Json.Parse / Json.Stringify, built on System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using Franca.Serialization;

namespace Franca
{
    /// <summary>
    /// A JSON value of one kind: null, bool, number, string, array or object (objects are JObjects).
    /// JSON null is a JsonValue whose IsNull is true, not a C# null.
    /// </summary>
    public class JsonValue
    {
        internal enum Kind
        {
            Null,
            Bool,
            Number,
            String,
            Array,
            Object
        }

        internal Kind kind;
        internal bool boolValue;
        internal double number;
        internal string text;
        internal List<JsonValue> items;
        internal Dictionary<string, JsonValue> fields;

        internal JsonValue(Kind kind)
        {
            this.kind = kind;
        }

        /// <summary>A new empty object every time.</summary>
        public static JsonValue Dict
        {
            get { return new JObject(); }
        }

        public JsonValue this[string key]
        {
            get
            {
                if (fields == null || !fields.TryGetValue(key, out JsonValue value))
                {
                    throw new KeyNotFoundException("JSON key not found: " + key);
                }
                return value;
            }
        }

        public JsonValue this[int index]
        {
            get { return items[index]; }
        }

        public int Count
        {
            get { return kind == Kind.Array ? items.Count : kind == Kind.Object ? fields.Count : 0; }
        }

        public bool IsNull
        {
            get { return kind == Kind.Null; }
        }

        public bool IsString
        {
            get { return kind == Kind.String; }
        }

        public IEnumerable<KeyValuePair<string, JsonValue>> Pairs
        {
            get { return fields ?? Enumerable.Empty<KeyValuePair<string, JsonValue>>(); }
        }

        public bool ContainsKey(string key)
        {
            return fields != null && fields.ContainsKey(key);
        }

        public bool TryGetValue(string key, out JsonValue value)
        {
            value = null;
            return fields != null && fields.TryGetValue(key, out value);
        }

        /// <summary>A missing key gives a JSON null value, never a C# null.</summary>
        public JsonValue Get(string key, bool orNull)
        {
            return TryGetValue(key, out JsonValue value) ? value : new JsonValue(Kind.Null);
        }

        /// <summary>A string gives its raw text; anything else its JSON text.</summary>
        public override string ToString()
        {
            return kind == Kind.String ? text : Json.Stringify(this);
        }

        public static explicit operator int(JsonValue v)
        {
            return (int)v.AsNumber();
        }

        public static explicit operator double(JsonValue v)
        {
            return v.AsNumber();
        }

        public static explicit operator bool(JsonValue v)
        {
            if (v.kind != Kind.Bool)
            {
                throw new InvalidCastException("JSON value is not a bool: " + v);
            }
            return v.boolValue;
        }

        /// <summary>A C# null or a JSON null gives null.</summary>
        public static explicit operator string(JsonValue v)
        {
            if (v is null || v.kind == Kind.Null)
            {
                return null;
            }
            if (v.kind != Kind.String)
            {
                throw new InvalidCastException("JSON value is not a string: " + v);
            }
            return v.text;
        }

        /// <summary>Compares string content; against a null string it is a reference-null test.</summary>
        public static bool operator ==(JsonValue v, string s)
        {
            if (s is null)
            {
                return v is null;
            }
            return !(v is null) && v.kind == Kind.String && v.text == s;
        }

        public static bool operator !=(JsonValue v, string s)
        {
            return !(v == s);
        }

        public static bool operator ==(JsonValue v, bool b)
        {
            return !(v is null) && v.kind == Kind.Bool && v.boolValue == b;
        }

        public static bool operator !=(JsonValue v, bool b)
        {
            return !(v == b);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        double AsNumber()
        {
            if (kind != Kind.Number)
            {
                throw new InvalidCastException("JSON value is not a number: " + this);
            }
            return number;
        }
    }
}

namespace Franca.Serialization
{
    /// <summary>A JSON object whose entries can be set.</summary>
    public class JObject : JsonValue
    {
        public JObject() : base(Kind.Object)
        {
            fields = new Dictionary<string, JsonValue>();
        }

        public new JsonValue this[string key]
        {
            get { return base[key]; }
            set { fields[key] = value; }
        }
    }

    public static class Json
    {
        /// <summary>Throws on invalid input.</summary>
        public static JsonValue Parse(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return Convert(doc.RootElement);
            }
        }

        public static string Stringify(JsonValue value)
        {
            var sb = new StringBuilder();
            Write(sb, value);
            return sb.ToString();
        }

        static JsonValue Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JObject();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj[p.Name] = Convert(p.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    return new JsonValue(JsonValue.Kind.Array) { items = e.EnumerateArray().Select(Convert).ToList() };
                case JsonValueKind.String:
                    return new JsonValue(JsonValue.Kind.String) { text = e.GetString() };
                case JsonValueKind.Number:
                    return new JsonValue(JsonValue.Kind.Number) { number = e.GetDouble() };
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return new JsonValue(JsonValue.Kind.Bool) { boolValue = e.GetBoolean() };
                default:
                    return new JsonValue(JsonValue.Kind.Null);
            }
        }

        static void Write(StringBuilder sb, JsonValue v)
        {
            switch (v?.kind ?? JsonValue.Kind.Null)
            {
                case JsonValue.Kind.Bool:
                    sb.Append(v.boolValue ? "true" : "false");
                    break;
                case JsonValue.Kind.Number:
                    sb.Append(v.number.ToString("R", CultureInfo.InvariantCulture));
                    break;
                case JsonValue.Kind.String:
                    sb.Append(JsonSerializer.Serialize(v.text));
                    break;
                case JsonValue.Kind.Array:
                    sb.Append('[');
                    for (int i = 0; i < v.items.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }
                        Write(sb, v.items[i]);
                    }
                    sb.Append(']');
                    break;
                case JsonValue.Kind.Object:
                    sb.Append('{');
                    bool first = true;
                    foreach (var kv in v.fields)
                    {
                        if (!first)
                        {
                            sb.Append(',');
                        }
                        first = false;
                        sb.Append(JsonSerializer.Serialize(kv.Key)).Append(':');
                        Write(sb, kv.Value);
                    }
                    sb.Append('}');
                    break;
                default:
                    sb.Append("null");
                    break;
            }
        }
    }
}
