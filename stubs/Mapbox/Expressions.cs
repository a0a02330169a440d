// Stands in for the Mapbox Android SDK's style expressions (Com.Mapbox.Mapboxsdk.Style.Expressions):
// an expression keeps its operator and arguments and prints as Mapbox's JSON form.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Com.Mapbox.Geojson;
using Newtonsoft.Json;

namespace Com.Mapbox.Mapboxsdk.Style.Expressions
{
    public class Expression
    {
        readonly string op;
        readonly object[] arguments;

        Expression(string op, params object[] arguments)
        {
            this.op = op;
            this.arguments = arguments;
        }

        public static Expression Get(string key) => new Expression("get", key);

        /// <summary>
        /// Only the overload that compares an expression with a string exists here. The SDK's Eq
        /// also takes an expression, a number or a boolean as its second operand.
        /// </summary>
        public static Expression Eq(Expression compareOne, string compareTwo) => new Expression("==", compareOne, compareTwo);

        public static Expression Literal(object value) => new Expression("literal", value);

        public static Expression Color(int color) =>
            new Expression("rgba", (color >> 16) & 0xFF, (color >> 8) & 0xFF, color & 0xFF, ((color >> 24) & 0xFF) / 255f);

        public static Expression Zoom() => new Expression("zoom");

        public static Expression ToNumber(Expression input) => new Expression("to-number", input);

        public static Interpolator Linear() => new Interpolator("linear");

        public static Interpolator Exponential(float interpolationBase) => new Interpolator("exponential", interpolationBase);

        public static Expression Interpolate(Interpolator interpolation, Expression number, params Stop[] stops) =>
            new Expression("interpolate", new object[] { interpolation, number }.Concat(Flatten(stops)).ToArray());

        public static Expression Match(Expression input, Expression defaultOutput, params Stop[] stops) =>
            new Expression("match", new object[] { input }.Concat(Flatten(stops)).Append(defaultOutput).ToArray());

        public static Stop CreateStop(object input, object output) => new Stop(input, output);

        static object[] Flatten(Stop[] stops) => stops.SelectMany(s => new[] { s.Input, s.Output }).ToArray();

        /// <summary>
        /// The value for one feature; only the operators the layers' filters use are evaluated
        /// (get, literal, ==), any other gives null.
        /// </summary>
        internal object Evaluate(Feature feature)
        {
            switch (op)
            {
                case "get":
                    return feature.GetProperty((string)arguments[0]);
                case "literal":
                    return arguments[0];
                case "==":
                    return Equals(Evaluate(arguments[0], feature), Evaluate(arguments[1], feature));
                default:
                    return null;
            }
        }

        static object Evaluate(object argument, Feature feature) => argument is Expression e ? e.Evaluate(feature) : argument;

        public override string ToString() => Format(new object[] { op }.Concat(arguments));

        internal static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string s:
                    return JsonConvert.ToString(s);
                case bool b:
                    return b ? "true" : "false";
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                case IEnumerable list:
                    return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
                default:
                    return value.ToString();
            }
        }

        public class Stop
        {
            public Stop(object input, object output)
            {
                Input = input;
                Output = output;
            }

            internal object Input { get; }
            internal object Output { get; }
        }

        public class Interpolator : Expression
        {
            internal Interpolator(string op, params object[] arguments) : base(op, arguments)
            {
            }
        }
    }
}
