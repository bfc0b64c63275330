// Stand-in for the job runtime's variant types, written from what src/MyJob.cs calls: text, numbers
// and lists of variants. It is not the runtime itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace WinAutomation.Shared.Runtime.Variants
{
    public abstract class Variant
    {
        public static Variant CreateVariant(object value) =>
            value as Variant ?? new TextVariant(Convert.ToString(value, CultureInfo.InvariantCulture));

        public virtual Variant GetProperty(string name) => throw new ArgumentException($"{GetType().Name} has no property {name}");

        public virtual Variant this[Variant index] => throw NotAList();

        public virtual IEnumerator GetEnumerator() => throw NotAList();

        public virtual void Add(Variant item) => throw NotAList();

        public decimal ToDecimal() => decimal.Parse(ToString(), NumberStyles.Number, CultureInfo.InvariantCulture);

        public static Variant operator +(Variant left, Variant right) => new TextVariant(left.ToString() + right.ToString());

        public static Variant operator -(Variant left, Variant right) => new NumericVariant(left.ToDecimal() - right.ToDecimal());

        InvalidOperationException NotAList() => new InvalidOperationException($"{GetType().Name} is not a list");
    }

    public class TextVariant : Variant
    {
        readonly string text;

        public TextVariant() : this(string.Empty) { }

        public TextVariant(string text)
        {
            this.text = text;
        }

        public override string ToString() => text;
    }

    public class NumericVariant : Variant
    {
        readonly decimal number;

        public NumericVariant(decimal number)
        {
            this.number = number;
        }

        public override string ToString() => number.ToString(CultureInfo.InvariantCulture);
    }

    public class ListVariant<T> : Variant where T : Variant
    {
        readonly List<T> items;

        public ListVariant() : this(Array.Empty<T>()) { }

        public ListVariant(IEnumerable<T> items)
        {
            this.items = new List<T>(items);
        }

        public override Variant GetProperty(string name) => name == "Count" ? new NumericVariant(items.Count) : base.GetProperty(name);

        public override Variant this[Variant index] => items[(int)index.ToDecimal()];

        public override IEnumerator GetEnumerator() => items.GetEnumerator();

        public override void Add(Variant item) => items.Add((T)item);
    }
}
