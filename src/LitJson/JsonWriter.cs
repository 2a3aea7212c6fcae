#region Header

/**
 * JsonWriter.cs
 *   Builds compact JSON text one value at a time.
 **/

#endregion


using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    /// <summary>
    /// Keeps its place with Condition: the stack holds InArray or InObject for each open
    /// container, and _condition tells what was written last inside the innermost one.
    /// </summary>
    public class JsonWriter
    {
        private readonly StringBuilder _text = new StringBuilder();
        private readonly Stack<Condition> _context = new Stack<Condition>();
        // NotAProperty: nothing written yet in this container; Property: a property name was
        // just written; Value: a value was written, so the next one needs a comma.
        private Condition _condition = Condition.NotAProperty;

        public void Write(bool value)
        {
            WriteValue(value ? "true" : "false");
        }

        public void Write(int value)
        {
            WriteValue(value.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(long value)
        {
            WriteValue(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Shortest form of the float itself, so 1.1f gives 1.1.
        /// </summary>
        public void Write(float value)
        {
            WriteValue(KeepPoint(value.ToString(CultureInfo.InvariantCulture)));
        }

        public void Write(double value)
        {
            WriteValue(KeepPoint(value.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// A null string is written as null.
        /// </summary>
        public void Write(string value)
        {
            WriteValue(value == null ? "null" : Quote(value));
        }

        public void WriteArrayStart()
        {
            WriteValue("[");
            _context.Push(Condition.InArray);
            _condition = Condition.NotAProperty;
        }

        public void WriteObjectStart()
        {
            WriteValue("{");
            _context.Push(Condition.InObject);
            _condition = Condition.NotAProperty;
        }

        /// <summary>
        /// Closes the innermost array or object.
        /// </summary>
        public void WriteEnd()
        {
            _text.Append(_context.Pop() == Condition.InArray ? ']' : '}');
            _condition = Condition.Value;
        }

        public void WritePropertyName(string name)
        {
            WriteValue(Quote(name) + ":");
            _condition = Condition.Property;
        }

        public override string ToString()
        {
            return _text.ToString();
        }

        private void WriteValue(string text)
        {
            if (_condition == Condition.Value && _context.Count > 0)
                _text.Append(',');

            _text.Append(text);
            _condition = Condition.Value;
        }

        // A whole number keeps ".0", so it reads back as a double.
        private static string KeepPoint(string number)
        {
            return number.IndexOfAny(new[] { '.', 'E' }) == -1 ? number + ".0" : number;
        }

        private static string Quote(string str)
        {
            var builder = new StringBuilder("\"");
            foreach (char c in str)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            builder.Append(c);
                        break;
                }
            }
            return builder.Append('"').ToString();
        }
    }
}
