// Stand-in for Math.NET Symbolics (MathNet.Symbolics), which no registry serves. Only what the callers
// use: Infix.ParseOrThrow reads a formula such as "0.5*x^2+3" (numbers, symbols, + - * / ^,
// parentheses) into an Expression, and Evaluate.Evaluate computes it for given symbol values.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MathNet.Symbolics
{
    /// <summary>A parsed formula.</summary>
    public abstract class Expression
    {
        internal abstract double Compute(IDictionary<string, FloatingPoint> symbols);

        internal sealed class Number : Expression
        {
            public double Value;
            internal override double Compute(IDictionary<string, FloatingPoint> symbols) { return Value; }
        }

        internal sealed class Identifier : Expression
        {
            public string Name;
            internal override double Compute(IDictionary<string, FloatingPoint> symbols)
            {
                FloatingPoint value;
                if (symbols == null || !symbols.TryGetValue(Name, out value))
                    throw new KeyNotFoundException("Failed to find symbol " + Name);
                return value.RealValue;
            }
        }

        internal sealed class Negate : Expression
        {
            public Expression Operand;
            internal override double Compute(IDictionary<string, FloatingPoint> symbols) { return -Operand.Compute(symbols); }
        }

        internal sealed class Binary : Expression
        {
            public char Operator;
            public Expression Left, Right;
            internal override double Compute(IDictionary<string, FloatingPoint> symbols)
            {
                double left = Left.Compute(symbols), right = Right.Compute(symbols);
                switch (Operator)
                {
                    case '+': return left + right;
                    case '-': return left - right;
                    case '*': return left * right;
                    case '/': return left / right;
                    default: return Math.Pow(left, right);
                }
            }
        }
    }

    /// <summary>A real value given for a symbol or returned by an evaluation.</summary>
    public class FloatingPoint
    {
        public FloatingPoint(double value) { RealValue = value; }

        public double RealValue { get; private set; }

        public static implicit operator FloatingPoint(double value) { return new FloatingPoint(value); }
    }

    /// <summary>Infix notation: the usual written form of a formula.</summary>
    public static class Infix
    {
        /// <summary>Parses the whole text, or throws FormatException.</summary>
        public static Expression ParseOrThrow(string text)
        {
            Parser parser = new Parser(text);
            Expression expression = parser.Sum();
            parser.SkipSpaces();
            if (parser.Position != text.Length)
                throw new FormatException("Unexpected '" + text[parser.Position] + "' at " + parser.Position + " in \"" + text + "\"");
            return expression;
        }

        private class Parser
        {
            private readonly string _text;
            public int Position;

            public Parser(string text) { _text = text ?? string.Empty; }

            public void SkipSpaces()
            {
                while (Position < _text.Length && char.IsWhiteSpace(_text[Position]))
                    Position++;
            }

            private bool Take(char c)
            {
                SkipSpaces();
                if (Position < _text.Length && _text[Position] == c)
                {
                    Position++;
                    return true;
                }
                return false;
            }

            // sum := product (('+' | '-') product)*
            public Expression Sum()
            {
                Expression left = Product();
                while (true)
                {
                    if (Take('+')) left = new Expression.Binary { Operator = '+', Left = left, Right = Product() };
                    else if (Take('-')) left = new Expression.Binary { Operator = '-', Left = left, Right = Product() };
                    else return left;
                }
            }

            // product := unary (('*' | '/') unary)*
            private Expression Product()
            {
                Expression left = Unary();
                while (true)
                {
                    if (Take('*')) left = new Expression.Binary { Operator = '*', Left = left, Right = Unary() };
                    else if (Take('/')) left = new Expression.Binary { Operator = '/', Left = left, Right = Unary() };
                    else return left;
                }
            }

            // unary := ('-' | '+') unary | power
            private Expression Unary()
            {
                if (Take('-')) return new Expression.Negate { Operand = Unary() };
                if (Take('+')) return Unary();
                return Power();
            }

            // power := atom ('^' unary)?   (right associative)
            private Expression Power()
            {
                Expression atom = Atom();
                if (Take('^')) return new Expression.Binary { Operator = '^', Left = atom, Right = Unary() };
                return atom;
            }

            private Expression Atom()
            {
                SkipSpaces();
                if (Take('('))
                {
                    Expression inner = Sum();
                    if (!Take(')'))
                        throw new FormatException("Missing ')' in \"" + _text + "\"");
                    return inner;
                }

                int start = Position;
                if (Position < _text.Length && (char.IsDigit(_text[Position]) || _text[Position] == '.'))
                {
                    while (Position < _text.Length && (char.IsDigit(_text[Position]) || _text[Position] == '.'))
                        Position++;
                    if (Position < _text.Length && (_text[Position] == 'e' || _text[Position] == 'E'))
                    {
                        int mark = Position++;
                        if (Position < _text.Length && (_text[Position] == '+' || _text[Position] == '-'))
                            Position++;
                        if (Position < _text.Length && char.IsDigit(_text[Position]))
                            while (Position < _text.Length && char.IsDigit(_text[Position]))
                                Position++;
                        else
                            Position = mark;
                    }
                    return new Expression.Number { Value = double.Parse(_text.Substring(start, Position - start), NumberStyles.Float, CultureInfo.InvariantCulture) };
                }

                if (Position < _text.Length && (char.IsLetter(_text[Position]) || _text[Position] == '_'))
                {
                    while (Position < _text.Length && (char.IsLetterOrDigit(_text[Position]) || _text[Position] == '_'))
                        Position++;
                    return new Expression.Identifier { Name = _text.Substring(start, Position - start) };
                }

                throw new FormatException(Position < _text.Length
                    ? "Unexpected '" + _text[Position] + "' at " + Position + " in \"" + _text + "\""
                    : "Unexpected end of \"" + _text + "\"");
            }
        }
    }

    /// <summary>
    /// Holds Evaluate for the class Evaluate: callers write Evaluate.Evaluate(symbols, expression), and
    /// C# lets a class reach a static method of that name only through its base class.
    /// </summary>
    public class EvaluateBase
    {
        /// <summary>Computes the expression with the given symbol values; a symbol without a value throws.</summary>
        public static FloatingPoint Evaluate(IDictionary<string, FloatingPoint> symbols, Expression expression)
        {
            return new FloatingPoint(expression.Compute(symbols));
        }
    }

    public class Evaluate : EvaluateBase
    {
        private Evaluate()
        {
        }
    }
}
