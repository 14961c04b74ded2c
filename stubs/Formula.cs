// Stand-in for the host's formula interface: function records, their registry base class and the
// value type that formula functions take and return.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Elsys.FormulaInterface
{
    public enum TDataType
    {
        STRVAR
    }

    /// <summary>
    /// The evaluation context the host hands to a formula function.
    /// </summary>
    public interface IIpContext
    {
    }

    public delegate IpValue TMathFunction(IIpContext ctx, string assignmentVar, IpValue[] args);

    /// <summary>
    /// One formula function: its name, its argument signature (one letter per argument, S string,
    /// N number) and the delegate the host calls.
    /// </summary>
    public class TFuncRec
    {
        public TFuncRec(string name, string signature, TDataType resultType, TMathFunction function, string syntax,
            string template, string category, string description, string edition, string help)
        {
            Name = name;
            Signature = signature;
            Function = function;
        }

        public string Name { get; }
        public string Signature { get; }
        public TMathFunction Function { get; }
    }

    /// <summary>
    /// Base of the classes through which an add-in registers formula functions.
    /// </summary>
    public abstract class AbstractMathFunction
    {
        public List<TFuncRec> Functions { get; } = new List<TFuncRec>();
        public List<TFuncRec> LightEditionFunctions { get; } = new List<TFuncRec>();
    }

    /// <summary>
    /// A number, text, date, list or map passed to and returned by formula functions.
    /// </summary>
    public class IpValue
    {
        private readonly object _value;

        private IpValue(object value)
        {
            _value = value;
        }

        public string StringValue => ToString();
        public int IntValue => Convert.ToInt32(_value, CultureInfo.InvariantCulture);

        public static implicit operator IpValue(double value) => new IpValue(value);
        public static implicit operator IpValue(int value) => new IpValue(value);
        public static implicit operator IpValue(DateTime value) => new IpValue(value);
        public static implicit operator IpValue(string value) => new IpValue(value);
        public static implicit operator IpValue(List<object> value) => new IpValue(value);
        public static implicit operator IpValue(Dictionary<object, IpValue> value) => new IpValue(value);

        public override string ToString()
        {
            return Show(_value);
        }

        static string Show(object value)
        {
            switch (value)
            {
                case Dictionary<object, IpValue> map:
                    return "{" + string.Join(", ", map.Select(p => Show(p.Key) + ": " + p.Value)) + "}";
                case List<object> list:
                    return "[" + string.Join(", ", list.Select(Show)) + "]";
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }
}
