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
