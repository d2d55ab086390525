using System;
using System.Collections.Generic;
using System.Globalization;

namespace ShuntingYard
{
    /// <summary>
    /// Evaluates a postfix expression (tokens separated by spaces)
    /// </summary>
    public class PostfixEvaluator
    {
        public decimal Evaluate(string postfix)
        {
            var stack = new Stack<decimal>();

            foreach (string token in postfix.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (token.Length == 1 && "+-*/".IndexOf(token[0]) != -1)
                {
                    if (stack.Count < 2)
                        throw new FormatException("Missing operand in " + postfix);
                    decimal right = stack.Pop();
                    decimal left = stack.Pop();
                    switch (token[0])
                    {
                        case '+': stack.Push(left + right); break;
                        case '-': stack.Push(left - right); break;
                        case '*': stack.Push(left * right); break;
                        default: stack.Push(left / right); break;
                    }
                }
                else
                    stack.Push(decimal.Parse(token, NumberStyles.Float, CultureInfo.InvariantCulture));
            }

            if (stack.Count != 1)
                throw new FormatException("Wrong expression " + postfix);
            return stack.Pop();
        }
    }
}
