/*
 * Token kinds the tokenizer emits, and an immutable token that pairs a kind with its source text;
 * ToString returns only that text.
 */
namespace ShuntingYard
{
    public enum TokenType
    {
        None,
        Integer,
        Double,
        Symbol,
        String
    }
}

namespace ShuntingYard
{
    /// <summary>
    /// A token of an expression
    /// </summary>
    public class Token
    {
        public TokenType Type { get; private set; }
        public string Value { get; private set; }

        /// <summary>
        /// Value keeps the raw substring, so numeric tokens stay unparsed text.
        /// </summary>
        public Token(TokenType type, string value)
        {
            Type = type;
            Value = value;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
