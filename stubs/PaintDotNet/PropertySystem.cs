// A stand-in for the host program's plugin API: the properties that effects declare and that a
// config token carries. The real host is not rebuilt; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PaintDotNet.PropertySystem
{
    /// <summary>
    /// A named value of one type. Setting a value of another type throws; subclasses may clamp it.
    /// </summary>
    public class Property
    {
        private object value;

        protected Property(string name, Type valueType, object defaultValue)
        {
            Name = name;
            ValueType = valueType;
            DefaultValue = defaultValue;
            value = defaultValue;
        }

        public string Name { get; private set; }
        public Type ValueType { get; private set; }
        public object DefaultValue { get; private set; }

        public object Value
        {
            get { return value; }
            set { this.value = OnCoerceValue(value); }
        }

        protected virtual object OnCoerceValue(object newValue)
        {
            if (!ValueType.IsInstanceOfType(newValue))
                throw new ArgumentException(Name + " takes a value of type " + ValueType.Name);
            return newValue;
        }

        public Property Clone()
        {
            return (Property)MemberwiseClone();
        }

        public static Property Create(Type valueType, string name)
        {
            return Create(valueType, name, valueType.IsValueType ? Activator.CreateInstance(valueType) : null);
        }

        public static Property Create(Type valueType, string name, object defaultValue)
        {
            return new Property(name, valueType, defaultValue);
        }
    }

    public class Property<T> : Property
    {
        protected Property(string name, T defaultValue)
            : base(name, typeof(T), defaultValue)
        {
        }

        public new T Value
        {
            get { return (T)base.Value; }
            set { base.Value = value; }
        }
    }

    /// <summary>
    /// A number kept within [minValue, maxValue]; a value outside is clamped to the nearer end.
    /// </summary>
    public class ScalarProperty<T> : Property<T> where T : IComparable<T>
    {
        private readonly T minValue;
        private readonly T maxValue;

        protected ScalarProperty(string name, T defaultValue, T minValue, T maxValue)
            : base(name, defaultValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        protected override object OnCoerceValue(object newValue)
        {
            var value = (T)base.OnCoerceValue(newValue);
            if (value.CompareTo(minValue) < 0)
                return minValue;
            return value.CompareTo(maxValue) > 0 ? maxValue : value;
        }
    }

    public sealed class Int32Property : ScalarProperty<int>
    {
        public Int32Property(string name, int defaultValue, int minValue, int maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }
    }

    public sealed class DoubleProperty : ScalarProperty<double>
    {
        public DoubleProperty(string name, double defaultValue, double minValue, double maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }
    }

    public sealed class BooleanProperty : Property<bool>
    {
        public BooleanProperty(string name, bool defaultValue)
            : base(name, defaultValue)
        {
        }
    }

    public sealed class StringProperty : Property<string>
    {
        public StringProperty(string name, string defaultValue)
            : base(name, defaultValue)
        {
        }
    }

    public sealed class DoubleVectorProperty : Property<Tuple<double, double>>
    {
        public DoubleVectorProperty(string name, Tuple<double, double> defaultValue)
            : base(name, defaultValue)
        {
        }
    }

    public sealed class DoubleVector3Property : Property<Tuple<double, double, double>>
    {
        public DoubleVector3Property(string name, Tuple<double, double, double> defaultValue)
            : base(name, defaultValue)
        {
        }
    }

    /// <summary>
    /// One of a fixed list of choices; the value is the chosen object itself.
    /// </summary>
    public sealed class StaticListChoiceProperty : Property<object>
    {
        public StaticListChoiceProperty(string name, object[] valueChoices, int defaultChoiceIndex)
            : base(name, valueChoices[defaultChoiceIndex])
        {
            ValueChoices = valueChoices;
        }

        public object[] ValueChoices { get; private set; }

        protected override object OnCoerceValue(object newValue)
        {
            if (!ValueChoices.Contains(newValue))
                throw new ArgumentException(newValue + " is not a choice of " + Name);
            return newValue;
        }
    }

    /// <summary>
    /// An ordered set of properties, found by name.
    /// </summary>
    public class PropertyCollection : IEnumerable<Property>
    {
        private readonly List<Property> properties;

        public PropertyCollection(IEnumerable<Property> properties)
        {
            this.properties = new List<Property>(properties);
        }

        public int Count { get { return properties.Count; } }

        public Property this[string name]
        {
            get { return properties.First(p => p.Name == name); }
        }

        /// <summary>
        /// A copy whose values can be set without touching this collection's.
        /// </summary>
        public PropertyCollection Clone()
        {
            return new PropertyCollection(properties.Select(p => p.Clone()));
        }

        public IEnumerator<Property> GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace PaintDotNet.IndirectUI
{
    using PaintDotNet.PropertySystem;

    /// <summary>
    /// Describes the controls of an effect's dialog; this stand-in shows no controls for it.
    /// </summary>
    public class ControlInfo
    {
        public static ControlInfo CreateDefaultConfigUI(PropertyCollection properties)
        {
            return new ControlInfo();
        }
    }
}
