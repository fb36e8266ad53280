// Stand-in for the "JSON Object" asset's global JSONObject: a JSON tree the game builds, reads and
// writes as text. Parsing goes through Newtonsoft.Json's reader; ToString writes compact JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	// Values of an ARRAY or OBJECT; for an OBJECT, keys[i] names list[i].
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public string str;
	public bool b;
	double m_number;

	public float n
	{
		get { return (float)m_number; }
		set { m_number = value; }
	}

	public JSONObject() { }

	public JSONObject(Type t) { type = t; }

	JSONObject(double number) { type = Type.NUMBER; m_number = number; }

	/// <summary>Parses JSON text; text that is not JSON gives a NULL object.</summary>
	public JSONObject(string json)
	{
		if (string.IsNullOrWhiteSpace(json)) return;
		try
		{
			using (var reader = new JsonTextReader(new StringReader(json)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				if (!reader.Read()) return;
				var parsed = Read(reader);
				type = parsed.type; list = parsed.list; keys = parsed.keys;
				str = parsed.str; b = parsed.b; m_number = parsed.m_number;
			}
		}
		catch (JsonException) { type = Type.NULL; list = new List<JSONObject>(); keys = new List<string>(); }
	}

	static JSONObject Read(JsonTextReader p_reader)
	{
		switch (p_reader.TokenType)
		{
			case JsonToken.StartObject:
				var obj = new JSONObject(Type.OBJECT);
				while (p_reader.Read() && p_reader.TokenType != JsonToken.EndObject)
				{
					string name = (string)p_reader.Value;
					p_reader.Read();
					obj.AddField(name, Read(p_reader));
				}
				return obj;
			case JsonToken.StartArray:
				var array = new JSONObject(Type.ARRAY);
				while (p_reader.Read() && p_reader.TokenType != JsonToken.EndArray)
					array.Add(Read(p_reader));
				return array;
			case JsonToken.String:
				return new JSONObject(Type.STRING) { str = (string)p_reader.Value };
			case JsonToken.Integer:
			case JsonToken.Float:
				return new JSONObject(Convert.ToDouble(p_reader.Value, CultureInfo.InvariantCulture));
			case JsonToken.Boolean:
				return new JSONObject(Type.BOOL) { b = (bool)p_reader.Value };
			case JsonToken.Null:
			case JsonToken.Undefined:
				return new JSONObject();
			default:
				throw new JsonReaderException("Unexpected " + p_reader.TokenType);
		}
	}

	public int Count { get { return list.Count; } }

	public bool IsNumber { get { return type == Type.NUMBER; } }

	public void Add(int val) { Add(new JSONObject(val)); }

	/// <summary>Appends to an array; anything else becomes an array first.</summary>
	public void Add(JSONObject obj)
	{
		if (type != Type.ARRAY)
		{
			if (type != Type.OBJECT) list.Clear();
			type = Type.ARRAY;
			keys.Clear();
		}
		list.Add(obj ?? new JSONObject());
	}

	public void AddField(string name, float val) { AddField(name, new JSONObject(val)); }
	public void AddField(string name, int val) { AddField(name, new JSONObject(val)); }
	public void AddField(string name, bool val) { AddField(name, new JSONObject(Type.BOOL) { b = val }); }
	public void AddField(string name, string val)
	{
		AddField(name, val == null ? new JSONObject() : new JSONObject(Type.STRING) { str = val });
	}

	/// <summary>Appends a field to an object; anything else becomes an object first (array items
	/// are named by their index).</summary>
	public void AddField(string name, JSONObject obj)
	{
		if (type != Type.OBJECT)
		{
			keys.Clear();
			if (type == Type.ARRAY)
				for (int i = 0; i < list.Count; i++) keys.Add(i.ToString(CultureInfo.InvariantCulture));
			else
				list.Clear();
			type = Type.OBJECT;
		}
		keys.Add(name);
		list.Add(obj ?? new JSONObject());
	}

	public void SetField(string name, bool val) { SetField(name, new JSONObject(Type.BOOL) { b = val }); }
	public void SetField(string name, int val) { SetField(name, new JSONObject(val)); }
	public void SetField(string name, string val)
	{
		SetField(name, val == null ? new JSONObject() : new JSONObject(Type.STRING) { str = val });
	}

	/// <summary>Replaces the named field, or adds it when absent.</summary>
	public void SetField(string name, JSONObject obj)
	{
		int index = type == Type.OBJECT ? keys.IndexOf(name) : -1;
		if (index >= 0) list[index] = obj ?? new JSONObject();
		else AddField(name, obj);
	}

	/// <summary>The first field of that name, or null when absent.</summary>
	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT) return null;
		int index = keys.IndexOf(name);
		return index >= 0 ? list[index] : null;
	}

	public bool HasField(string name) { return GetField(name) != null; }

	public JSONObject this[string index] { get { return GetField(index); } }

	public override string ToString()
	{
		var sb = new StringBuilder();
		Write(sb);
		return sb.ToString();
	}

	void Write(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: sb.Append(JsonConvert.ToString(str)); break;
			case Type.NUMBER: sb.Append(FormatNumber(m_number)); break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.ARRAY:
				sb.Append('[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) sb.Append(',');
					list[i].Write(sb);
				}
				sb.Append(']');
				break;
			case Type.OBJECT:
				sb.Append('{');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) sb.Append(',');
					sb.Append(JsonConvert.ToString(keys[i])).Append(':');
					list[i].Write(sb);
				}
				sb.Append('}');
				break;
			default: sb.Append("null"); break;
		}
	}

	// Whole numbers without a fraction; others at float precision, as n holds them.
	static string FormatNumber(double d)
	{
		if (double.IsNaN(d) || double.IsInfinity(d)) return "null";
		if (d == Math.Floor(d) && Math.Abs(d) < 1e15) return ((long)d).ToString(CultureInfo.InvariantCulture);
		return ((float)d).ToString("R", CultureInfo.InvariantCulture);
	}
}
