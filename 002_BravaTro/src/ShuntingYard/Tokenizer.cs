/*
 * Splits a source string into tokens by scanning left to right with one shared cursor. Initialize
 * must be called first: it sets the source and the known symbol characters, resets the position,
 * and returns the same instance so calls can chain. ReadNextToken skips whitespace, then emits a
 * number run, a single known symbol or a run of other characters, and returns null at the end.
 * ReadAllTokens calls it until that null.
 */
namespace ShuntingYard
{
    /// <summary>
    /// Tokenized a string
    /// </summary>
    public interface ITokenizer
    {
        /// <summary>
        /// Initializes the tokenizer
        /// </summary>
        /// <param name="source">The expression to tokenize</param>
        /// <param name="knownSymbols">The known symbols for strong typed symbol check</param>
        ITokenizer Initialize(string source, char[] knownSymbols);

        /// <summary>
        /// Reads the next token
        /// </summary>
        Token ReadNextToken();

        /// <summary>
        /// Reads all tokens as collection
        /// </summary>
        Token[] ReadAllTokens();
    }
}

namespace ShuntingYard
{
    /// <summary>
    /// Splits an expression into numbers, known symbols and strings
    /// </summary>
    public class Tokenizer : ITokenizer
    {
        private string _source = "";
        private char[] _knownSymbols = new char[0];
        private int _position;

        public ITokenizer Initialize(string source, char[] knownSymbols)
        {
            // Null inputs become empty, so a null source yields no tokens instead of throwing.
            _source = source ?? "";
            _knownSymbols = knownSymbols ?? new char[0];
            _position = 0;
            return this;
        }

        public Token ReadNextToken()
        {
            while (_position < _source.Length && char.IsWhiteSpace(_source[_position]))
                _position++;
            if (_position >= _source.Length)
                return null;

            char c = _source[_position];
            int start = _position;
            // A run of digits and dots becomes one number token, and any dot makes it Double, so
            // "1.2.3" is a single Double token and "." alone is a Double too.
            if (char.IsDigit(c) || c == '.')
            {
                bool isDouble = false;
                while (_position < _source.Length && (char.IsDigit(_source[_position]) || _source[_position] == '.'))
                {
                    isDouble |= _source[_position] == '.';
                    _position++;
                }
                return new Token(isDouble ? TokenType.Double : TokenType.Integer, _source.Substring(start, _position - start));
            }
            // Each known symbol is its own one-character token, so "((" gives two Symbol tokens.
            if (System.Array.IndexOf(_knownSymbols, c) != -1)
            {
                _position++;
                return new Token(TokenType.Symbol, c.ToString());
            }
            // Anything else runs until whitespace or a known symbol, and digits do not stop it:
            // with '+' known, "x1+2" gives String "x1", Symbol "+" and Integer "2".
            while (_position < _source.Length && !char.IsWhiteSpace(_source[_position])
                && System.Array.IndexOf(_knownSymbols, _source[_position]) == -1)
                _position++;
            return new Token(TokenType.String, _source.Substring(start, _position - start));
        }

        public Token[] ReadAllTokens()
        {
            var tokens = new System.Collections.Generic.List<Token>();
            Token token;
            // Reading continues from the current position, so after earlier ReadNextToken calls
            // this returns only the remaining tokens.
            while ((token = ReadNextToken()) != null)
                tokens.Add(token);
            return tokens.ToArray();
        }
    }
}
