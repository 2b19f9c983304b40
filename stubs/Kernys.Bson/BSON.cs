// Stand-in for the Kernys.Bson library: BSON documents as BSONObject/BSONArray/BSONValue trees, read through MongoDB.Bson.
using System;
using System.Collections.Generic;
using System.Globalization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace Kernys.Bson
{
	// A scalar (string, number, bool, null), or the base of BSONObject and BSONArray.
	public class BSONValue
	{
		public enum ValueType { Double, String, Array, Object, Boolean, Int32, Int64, None }

		object m_Value;
		ValueType m_Type;

		protected BSONValue(ValueType type) { m_Type = type; }
		internal BSONValue() { m_Type = ValueType.None; }
		internal BSONValue(string v) { m_Value = v; m_Type = v == null ? ValueType.None : ValueType.String; }
		internal BSONValue(int v) { m_Value = v; m_Type = ValueType.Int32; }
		internal BSONValue(long v) { m_Value = v; m_Type = ValueType.Int64; }
		internal BSONValue(double v) { m_Value = v; m_Type = ValueType.Double; }
		internal BSONValue(bool v) { m_Value = v; m_Type = ValueType.Boolean; }

		public ValueType valueType { get { return m_Type; } }

		public virtual BSONValue this[string key]
		{
			get { throw new InvalidOperationException("BSON " + m_Type + " value has no key '" + key + "'"); }
			set { throw new InvalidOperationException("BSON " + m_Type + " value has no keys"); }
		}

		public virtual BSONValue this[int index]
		{
			get { throw new InvalidOperationException("BSON " + m_Type + " value has no index " + index); }
			set { throw new InvalidOperationException("BSON " + m_Type + " value has no indices"); }
		}

		public virtual int Count { get { return 0; } }
		public virtual bool ContainsKey(string key) { return false; }

		// Numbers convert between int32, int64 and double (a double is truncated to an int);
		// a string holding a number converts too.
		public int int32Value
		{
			get
			{
				switch (m_Value)
				{
					case int i: return i;
					case long l: return (int)l;
					case double d: return (int)d;
					case bool b: return b ? 1 : 0;
					case string s: return (int)double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
				}
				throw new InvalidCastException("BSON " + m_Type + " value is not a number");
			}
		}

		public double doubleValue
		{
			get
			{
				switch (m_Value)
				{
					case int i: return i;
					case long l: return l;
					case double d: return d;
					case bool b: return b ? 1 : 0;
					case string s: return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
				}
				throw new InvalidCastException("BSON " + m_Type + " value is not a number");
			}
		}

		// A number or bool gives its text; null gives null.
		public string stringValue
		{
			get
			{
				if (m_Type == ValueType.Object || m_Type == ValueType.Array)
					throw new InvalidCastException("BSON " + m_Type + " value is not a string");
				if (m_Value is bool)
					return (bool)m_Value ? "true" : "false";
				return m_Value == null ? null : Convert.ToString(m_Value, CultureInfo.InvariantCulture);
			}
		}

		public override string ToString()
		{
			return m_Type == ValueType.Object || m_Type == ValueType.Array ? "BSON " + m_Type + " (" + Count + ")" : stringValue;
		}

		public static explicit operator int(BSONValue v) { return v.int32Value; }
		public static explicit operator string(BSONValue v) { return v.stringValue; }

		public static implicit operator BSONValue(string v) { return new BSONValue(v); }
		public static implicit operator BSONValue(int v) { return new BSONValue(v); }
		public static implicit operator BSONValue(long v) { return new BSONValue(v); }
		public static implicit operator BSONValue(double v) { return new BSONValue(v); }
		public static implicit operator BSONValue(bool v) { return new BSONValue(v); }

	}

	// A document: keys keep their order. Reading an absent key throws KeyNotFoundException (test ContainsKey first).
	public class BSONObject : BSONValue
	{
		OrderedDictionary<string, BSONValue> m_Map = new OrderedDictionary<string, BSONValue>();

		public BSONObject() : base(ValueType.Object) { }

		public override BSONValue this[string key]
		{
			get
			{
				BSONValue v;
				if (!m_Map.TryGetValue(key, out v))
					throw new KeyNotFoundException("BSON key not found: " + key);
				return v;
			}
			set { m_Map[key] = value; }
		}

		public override int Count { get { return m_Map.Count; } }
		public override bool ContainsKey(string key) { return m_Map.ContainsKey(key); }
		public ICollection<string> Keys { get { return m_Map.Keys; } }
		public void Add(string key, BSONValue value) { m_Map.Add(key, value); }
	}

	public class BSONArray : BSONValue
	{
		List<BSONValue> m_List = new List<BSONValue>();

		public BSONArray() : base(ValueType.Array) { }

		public override BSONValue this[int index] { get { return m_List[index]; } set { m_List[index] = value; } }
		public override int Count { get { return m_List.Count; } }
		public void Add(BSONValue value) { m_List.Add(value); }
	}

	public static class SimpleBSON
	{
		public static BSONObject Load(byte[] buf)
		{
			return (BSONObject)FromBson(BsonSerializer.Deserialize<BsonDocument>(buf));
		}

		static BSONValue FromBson(BsonValue v)
		{
			switch (v.BsonType)
			{
				case BsonType.Document:
					BSONObject obj = new BSONObject();
					foreach (BsonElement e in v.AsBsonDocument)
						obj.Add(e.Name, FromBson(e.Value));
					return obj;
				case BsonType.Array:
					BSONArray arr = new BSONArray();
					foreach (BsonValue e in v.AsBsonArray)
						arr.Add(FromBson(e));
					return arr;
				case BsonType.String: return new BSONValue(v.AsString);
				case BsonType.Int32: return new BSONValue(v.AsInt32);
				case BsonType.Int64: return new BSONValue(v.AsInt64);
				case BsonType.Double: return new BSONValue(v.AsDouble);
				case BsonType.Boolean: return new BSONValue(v.AsBoolean);
				case BsonType.Null: return new BSONValue();
			}
			// This stub reads only documents, arrays, strings, 32- and 64-bit integers, doubles,
			// booleans and null, and throws on any other BSON type. The Kernys library also reads
			// binary data and UTC date-times.
			throw new NotSupportedException("BSON type " + v.BsonType + " is not read");
		}
	}
}
