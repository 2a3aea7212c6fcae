#region Header

/**
 * Lexer.cs
 *   Splits JSON text into tokens with a small state machine.
 **/

#endregion


using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace LitJson
{
    /// <summary>
    /// Each call of NextToken runs state handlers through the FsmContext until one sets Return.
    /// Token is then the char code of a structural char ({ } [ ] , :) or a ParserToken: Number,
    /// True, False, Null, CharSeq (a string, its text in StringValue) or End.
    /// </summary>
    internal class Lexer
    {
        /// <summary>
        /// A handler returns false on invalid input, and NextToken turns that into a
        /// FormatException.
        /// </summary>
        private delegate bool StateHandler(FsmContext ctx);

        // State n is handled by _handlers[n - 1].
        private static readonly StateHandler[] _handlers = { StateStart, StateString, StateEscape, StateNumber, StateWord };

        private readonly TextReader _reader;
        private readonly FsmContext _context;
        private readonly StringBuilder _buffer = new StringBuilder();
        /// <summary>
        /// States: 1 start, 2 string, 3 escape, 4 number, 5 word; every token is emitted with next
        /// state 1, so each NextToken begins between tokens.
        /// </summary>
        private int _state = 1;

        public int Token { get; private set; }
        public string StringValue { get; private set; }

        public Lexer(TextReader reader)
        {
            _reader = reader;
            _context = new FsmContext { L = this };
        }

        public void NextToken()
        {
            _context.Return = false;
            // Handlers chain within one call: for "a\nb" in quotes, start goes to 2, the backslash
            // leads to 3, the escape returns to 2, and the closing quote emits CharSeq holding a,
            // a newline and b.
            while (!_context.Return)
            {
                // The message shows the text gathered for the token so far.
                if (!_handlers[_state - 1](_context))
                    throw new FormatException("Invalid JSON text at: " + _buffer);

                _state = _context.NextState;
            }
        }

        private void Emit(int token, int nextState)
        {
            Token = token;
            // Every token copies the buffer, so structural tokens and End carry an empty
            // StringValue, and numbers and words carry their own text.
            StringValue = _buffer.ToString();
            _context.Return = true;
            _context.NextState = nextState;
        }

        // Skips white space and picks the state for the next token.
        private static bool StateStart(FsmContext ctx)
        {
            Lexer l = ctx.L;
            int c = l._reader.Read();
            while (c != -1 && char.IsWhiteSpace((char)c))
                c = l._reader.Read();

            // Clearing here, before any branch, drops the previous token's text whatever kind
            // follows.
            l._buffer.Clear();
            if (c == -1)
            {
                l.Emit((int)ParserToken.End, 1);
                return true;
            }

            switch (c)
            {
                case '{': case '}': case '[': case ']': case ',': case ':':
                    l.Emit(c, 1);
                    return true;
                case '"':
                    // The opening quote is not stored; StateString collects only the contents.
                    ctx.NextState = 2;
                    return true;
            }

            l._buffer.Append((char)c);
            // A leading '-' or digit starts a number and a letter starts a word; anything else,
            // such as '+', '.' or a single quote, is rejected.
            if (c == '-' || char.IsDigit((char)c))
                ctx.NextState = 4;
            else if (char.IsLetter((char)c))
                ctx.NextState = 5;
            else
                return false;
            return true;
        }

        private static bool StateString(FsmContext ctx)
        {
            Lexer l = ctx.L;
            int c = l._reader.Read();
            while (c != -1 && c != '"' && c != '\\')
            {
                l._buffer.Append((char)c);
                c = l._reader.Read();
            }

            // The end of text inside a string leaves c at -1, which is neither a quote nor a
            // backslash, so the handler returns false and the string is reported as invalid.
            if (c == '"')
            {
                l.Emit((int)ParserToken.CharSeq, 1);
                return true;
            }

            // The escape state comes back to the state kept in StateStack.
            ctx.StateStack = 2;
            ctx.NextState = 3;
            return c == '\\';
        }

        private static bool StateEscape(FsmContext ctx)
        {
            Lexer l = ctx.L;
            int c = l._reader.Read();
            switch (c)
            {
                case '"': case '\\': case '/': l._buffer.Append((char)c); break;
                case 'b': l._buffer.Append('\b'); break;
                case 'f': l._buffer.Append('\f'); break;
                case 'n': l._buffer.Append('\n'); break;
                case 'r': l._buffer.Append('\r'); break;
                case 't': l._buffer.Append('\t'); break;
                case 'u':
                    char[] hex = new char[4];
                    // Exactly four hex characters must follow; fewer, or any non-hex one, fail.
                    // Each escape adds one UTF-16 unit, so a surrogate pair needs two escapes.
                    if (l._reader.ReadBlock(hex, 0, 4) < 4 || !int.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int code))
                        return false;
                    l._buffer.Append((char)code);
                    break;
                default:
                    return false;
            }
            ctx.NextState = ctx.StateStack;
            return true;
        }

        // The characters of a number are gathered here and checked when the number is parsed.
        private static bool StateNumber(FsmContext ctx)
        {
            Lexer l = ctx.L;
            // At end of text Peek gives -1, which as a char is not in the set, so the loop stops
            // there; text such as "1.2.3" or "--1" is still gathered.
            while ("0123456789+-.eE".IndexOf((char)l._reader.Peek()) != -1)
                l._buffer.Append((char)l._reader.Read());

            l.Emit((int)ParserToken.Number, 1);
            return true;
        }

        private static bool StateWord(FsmContext ctx)
        {
            Lexer l = ctx.L;
            // Only letters are taken, so "nulls" is read whole and fails, and "true1" ends the
            // word at the digit.
            while (l._reader.Peek() != -1 && char.IsLetter((char)l._reader.Peek()))
                l._buffer.Append((char)l._reader.Read());

            switch (l._buffer.ToString())
            {
                case "true": l.Emit((int)ParserToken.True, 1); return true;
                case "false": l.Emit((int)ParserToken.False, 1); return true;
                case "null": l.Emit((int)ParserToken.Null, 1); return true;
            }
            // Matching is case-sensitive, so words such as "True" or "NaN" are rejected.
            return false;
        }
    }
}
