using System;
using System.Collections.Generic;

namespace ShuntingYard
{
    /// <summary>
    /// Converts an infix expression into postfix notation (RPN) by the shunting-yard algorithm
    /// </summary>
    public class InfixToPostfixConverter
    {
        public static readonly char[] Operators = { '+', '-', '*', '/', '(', ')' };

        private readonly ITokenizer _tokenizer;

        public InfixToPostfixConverter(ITokenizer tokenizer)
        {
            _tokenizer = tokenizer;
        }

        private static int Priority(string op)
        {
            return op == "*" || op == "/" ? 2 : op == "+" || op == "-" ? 1 : 0;
        }

        /// <summary>
        /// Returns the tokens of the expression in postfix order, separated by spaces
        /// </summary>
        public string Convert(string infix)
        {
            var output = new List<string>();
            var stack = new Stack<string>();

            foreach (Token token in _tokenizer.Initialize(infix, Operators).ReadAllTokens())
            {
                if (token.Type != TokenType.Symbol)
                    output.Add(token.Value);
                else if (token.Value == "(")
                    stack.Push(token.Value);
                else if (token.Value == ")")
                {
                    while (stack.Count > 0 && stack.Peek() != "(")
                        output.Add(stack.Pop());
                    if (stack.Count == 0)
                        throw new FormatException("Mismatched parentheses in " + infix);
                    stack.Pop();
                }
                else
                {
                    while (stack.Count > 0 && Priority(stack.Peek()) >= Priority(token.Value))
                        output.Add(stack.Pop());
                    stack.Push(token.Value);
                }
            }

            while (stack.Count > 0)
            {
                if (stack.Peek() == "(")
                    throw new FormatException("Mismatched parentheses in " + infix);
                output.Add(stack.Pop());
            }

            return string.Join(" ", output);
        }
    }
}
