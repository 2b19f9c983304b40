// Stand-in for the SimpleJSON library: a JSON tree (JSONClass, JSONArray, JSONData leaves) with a parser and a writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode : IEnumerable
	{
		// A plain node has no children: reading a key or an index gives a missing-key node.
		public virtual JSONNode this[string key] { get { return new JSONMissing(); } set { } }
		public virtual JSONNode this[int index] { get { return new JSONMissing(); } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<string> Keys { get { return new string[0]; } }
		public virtual IEnumerable<JSONNode> Children { get { return new JSONNode[0]; } }

		public virtual void Add(string key, JSONNode item) { }
		public virtual void Add(JSONNode item) { Add(null, item); }
		public virtual JSONNode Remove(string key) { return null; }

		public int AsInt
		{
			get
			{
				int i;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
					return i;
				double d = AsDouble;
				return d >= int.MinValue && d <= int.MaxValue ? (int)d : 0;
			}
		}

		public double AsDouble
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
			}
		}

		public float AsFloat { get { return (float)AsDouble; } }

		// "true"/"false" in any case; a number is true when it is not 0; anything else is false.
		public bool AsBool
		{
			get
			{
				bool b;
				if (bool.TryParse(Value, out b))
					return b;
				return AsDouble != 0;
			}
		}

		public JSONArray AsArray { get { return this as JSONArray; } }

		public IEnumerator GetEnumerator() { return Children.GetEnumerator(); }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal virtual void Write(StringBuilder sb) { sb.Append("null"); }

		public static JSONNode Parse(string json) { return new JSONParser(json).ParseRoot(); }

		public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s); }
		public static implicit operator string(JSONNode n) { return n == null ? null : n.Value; }

		// A missing-key node counts as null, as the library's placeholder does.
		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = a is null || a is JSONMissing;
			bool bNull = b is null || b is JSONMissing;
			if (aNull || bNull)
				return aNull && bNull;
			if (b is string)
				return a.Value == (string)b;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}

	// An object: keys keep the order in which they were added.
	// Enumerating a JSONClass gives KeyValuePair<string, JSONNode>; enumerating it as a JSONNode gives the values.
	public class JSONClass : JSONNode
	{
		OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode n;
				// A missing key gives a JSONMissing that is not linked to this object, and its
				// setters do nothing. So node["a"]["b"] = x, when "a" is absent, is dropped in
				// this stub. In SimpleJSON, the placeholder for a missing key adds "a" to the
				// parent when it is written to.
				return key != null && m_Dict.TryGetValue(key, out n) ? n : new JSONMissing();
			}
			set { m_Dict[key] = value; }
		}

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < m_Dict.Count ? m_Dict.GetAt(index).Value : new JSONMissing(); }
			set
			{
				if (index >= 0 && index < m_Dict.Count)
					m_Dict.SetAt(index, value);
				else
					Add(value);
			}
		}

		public override int Count { get { return m_Dict.Count; } }
		public override IEnumerable<string> Keys { get { return m_Dict.Keys; } }
		public override IEnumerable<JSONNode> Children { get { return m_Dict.Values; } }

		// Add without a key names the item by its position.
		public override void Add(string key, JSONNode item)
		{
			m_Dict[key ?? m_Dict.Count.ToString(CultureInfo.InvariantCulture)] = item;
		}

		public override JSONNode Remove(string key)
		{
			JSONNode n;
			return m_Dict.Remove(key, out n) ? n : null;
		}

		public new IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { return m_Dict.GetEnumerator(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> kv in m_Dict)
			{
				if (!first)
					sb.Append(',');
				first = false;
				WriteString(sb, kv.Key);
				sb.Append(':');
				WriteNode(sb, kv.Value);
			}
			sb.Append('}');
		}

		internal static void WriteNode(StringBuilder sb, JSONNode n)
		{
			if (n is null)
				sb.Append("null");
			else
				n.Write(sb);
		}
	}

	public class JSONArray : JSONNode
	{
		List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < m_List.Count ? m_List[index] : new JSONMissing(); }
			set
			{
				if (index >= 0 && index < m_List.Count)
					m_List[index] = value;
				else
					m_List.Add(value);
			}
		}

		// A string key on an array is ignored: reading gives a missing-key node, writing appends.
		public override JSONNode this[string key] { get { return new JSONMissing(); } set { m_List.Add(value); } }

		public override int Count { get { return m_List.Count; } }
		public override IEnumerable<JSONNode> Children { get { return m_List; } }
		public override void Add(string key, JSONNode item) { m_List.Add(item); }


		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				JSONClass.WriteNode(sb, m_List[i]);
			}
			sb.Append(']');
		}
	}

	// A scalar: its text, and whether it was a string, a number, true/false or null in the JSON text.
	public class JSONData : JSONNode
	{
		internal enum Kind { String, Number, Bool, Null }

		string m_Value;
		Kind m_Kind;

		public JSONData(string value) { m_Value = value ?? ""; m_Kind = Kind.String; }
		internal JSONData(string value, Kind kind) { m_Value = value; m_Kind = kind; }

		public override string Value { get { return m_Value; } set { m_Value = value ?? ""; m_Kind = Kind.String; } }

		internal override void Write(StringBuilder sb)
		{
			if (m_Kind == Kind.String)
				WriteString(sb, m_Value);
			else if (m_Kind == Kind.Null)
				sb.Append("null");
			else
				sb.Append(m_Value);
		}
	}

	// What reading an absent key or index gives: Value "", AsInt 0, no children, equal to null.
	public class JSONMissing : JSONNode
	{
		public override string ToString() { return ""; }
	}

	public static class JSON
	{
		public static JSONNode Parse(string json) { return JSONNode.Parse(json); }
	}

	class JSONParser
	{
		string m_Text;
		int m_Pos;

		public JSONParser(string text) { m_Text = text ?? ""; }

		// Empty text gives null; text that is not JSON throws a FormatException.
		public JSONNode ParseRoot()
		{
			SkipSpace();
			if (m_Pos >= m_Text.Length)
				return null;
			JSONNode n = ParseValue();
			SkipSpace();
			if (m_Pos < m_Text.Length)
				Fail("unexpected text after the value");
			return n;
		}

		void Fail(string what) { throw new FormatException("JSON: " + what + " at " + m_Pos); }

		void SkipSpace()
		{
			while (m_Pos < m_Text.Length && (char.IsWhiteSpace(m_Text[m_Pos]) || m_Text[m_Pos] == '\uFEFF'))
				m_Pos++;
		}

		char Peek()
		{
			if (m_Pos >= m_Text.Length)
				Fail("unexpected end");
			return m_Text[m_Pos];
		}

		void Expect(char c)
		{
			SkipSpace();
			if (Peek() != c)
				Fail("expected '" + c + "'");
			m_Pos++;
		}

		JSONNode ParseValue()
		{
			SkipSpace();
			char c = Peek();
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				m_Pos++;
				SkipSpace();
				if (Peek() == '}') { m_Pos++; return obj; }
				while (true)
				{
					SkipSpace();
					if (Peek() != '"')
						Fail("expected a key");
					string key = ParseString();
					Expect(':');
					obj[key] = ParseValue();
					SkipSpace();
					if (Peek() == ',') { m_Pos++; continue; }
					Expect('}');
					return obj;
				}
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				m_Pos++;
				SkipSpace();
				if (Peek() == ']') { m_Pos++; return arr; }
				while (true)
				{
					arr.Add(ParseValue());
					SkipSpace();
					if (Peek() == ',') { m_Pos++; continue; }
					Expect(']');
					return arr;
				}
			}
			if (c == '"')
				return new JSONData(ParseString(), JSONData.Kind.String);
			if (Word("true"))
				return new JSONData("true", JSONData.Kind.Bool);
			if (Word("false"))
				return new JSONData("false", JSONData.Kind.Bool);
			if (Word("null"))
				return new JSONData("", JSONData.Kind.Null);
			int start = m_Pos;
			while (m_Pos < m_Text.Length && "+-0123456789.eE".IndexOf(m_Text[m_Pos]) >= 0)
				m_Pos++;
			string num = m_Text.Substring(start, m_Pos - start);
			double d;
			if (num.Length == 0 || !double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				Fail("unexpected character '" + c + "'");
			return new JSONData(num, JSONData.Kind.Number);
		}

		bool Word(string w)
		{
			if (string.CompareOrdinal(m_Text, m_Pos, w, 0, w.Length) != 0)
				return false;
			m_Pos += w.Length;
			return true;
		}

		string ParseString()
		{
			m_Pos++;
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				char c = Peek();
				m_Pos++;
				if (c == '"')
					return sb.ToString();
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				char e = Peek();
				m_Pos++;
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (m_Pos + 4 > m_Text.Length)
							Fail("bad \\u escape");
						sb.Append((char)int.Parse(m_Text.Substring(m_Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						m_Pos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
		}
	}
}
