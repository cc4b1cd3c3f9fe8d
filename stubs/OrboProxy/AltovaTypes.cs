// Stand-in for the value types of the fraud service's client library (Altova.Types), written from
// their uses in VelsaZa: each holds one value, and its text is that value's.
using System;
using System.Globalization;

namespace Altova.Types
{
    public class SchemaString
    {
        public string Value;
        public SchemaString(string value) { Value = value; }
        public override string ToString() { return Value; }
    }

    public class SchemaLong
    {
        public long Value;
        public SchemaLong(long value) { Value = value; }
        public override string ToString() { return Value.ToString(CultureInfo.InvariantCulture); }
    }

    public class SchemaDouble
    {
        public double Value;
        /// <summary>Reads the text as an invariant-culture number; text that is none throws.</summary>
        public SchemaDouble(string value) { Value = double.Parse(value, CultureInfo.InvariantCulture); }
        public SchemaDouble(double value) { Value = value; }
        public override string ToString() { return Value.ToString(CultureInfo.InvariantCulture); }
    }

    public class SchemaBoolean
    {
        public bool Value;
        public SchemaBoolean(bool value) { Value = value; }
        public override string ToString() { return Value ? "true" : "false"; }
    }

    public class SchemaDuration
    {
        public TimeSpan Value;
        public SchemaDuration(TimeSpan value) { Value = value; }
        public override string ToString() { return Value.ToString(); }
    }

    public class SchemaBase64Binary
    {
        public byte[] Value;
        public SchemaBase64Binary(byte[] value) { Value = value; }
        public override string ToString() { return Value == null ? "" : Convert.ToBase64String(Value); }
    }
}
