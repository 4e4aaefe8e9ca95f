// Stand-in for the host framework's parameters manager: models loaded from XML model files (types,
// configurations, parameters, typed attributes with ranges and change events, groups), the port that
// finds elements by path, the parameters manager brick and the parameters services of the host's grid.
// Only the members that the project and the example call are here. See shared/DESIGN.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataObjects;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.Models;
using ParametersManager.Substructures.Configurations;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Valorizations
{
    /// <summary>
    /// An element of a model: model, configuration, parameter, group or attribute.
    /// </summary>
    public interface IElement
    {
        /// <summary>
        /// Local id of the element.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The element that holds this one, null for a model.
        /// </summary>
        IElement Parent { get; }
    }
}

namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// Raised when the value of an attribute really changes.
    /// </summary>
    public delegate void IAttributeValueChangedHandler(object sender, IAttribute attribute);

    /// <summary>
    /// A typed value.
    /// </summary>
    public interface IAttribute : IElement
    {
        /// <summary>
        /// Raised when the value really changes.
        /// </summary>
        event IAttributeValueChangedHandler ValueChanged;

        /// <summary>
        /// The value as invariant text; an enum gives its label.
        /// </summary>
        string AsString();

        /// <summary>
        /// The number in hex, upper case, no padding.
        /// </summary>
        string AsHexString();

        /// <summary>
        /// The value of a boolean attribute.
        /// </summary>
        bool AsBoolean();

        /// <summary>
        /// The value itself.
        /// </summary>
        object AsObject();

        /// <summary>
        /// The value as shown to a user.
        /// </summary>
        string AsDisplayedValue();

        /// <summary>
        /// Changes the value; a number is converted to the attribute's type. False when it does not fit.
        /// </summary>
        bool ChangeFrom(object sender, object value);

        /// <summary>
        /// Changes the value from its text. False, value unchanged, when the text does not fit the type or its range.
        /// </summary>
        bool ChangeFromString(object sender, string text);

        /// <summary>
        /// Changes the value from the number's hex text.
        /// </summary>
        bool ChangeFromHexString(object sender, string hexText);
    }

    /// <summary>
    /// An attribute with properties.
    /// </summary>
    public interface IExtendedAttribute : IAttribute
    {
        /// <summary>
        /// The boolean property ReadOnly or ModifiedFS, null for another name.
        /// </summary>
        IAttribute GetProperty(string name);
    }

    /// <summary>
    /// An attribute whose values have labels.
    /// </summary>
    public interface IEnumerableAttribute : IAttribute
    {
        /// <summary>
        /// The labels of the possible values.
        /// </summary>
        IEnumerable<string> GetPossibleDisplayedValues();
    }

    /// <summary>
    /// Value, change event and properties common to all attributes.
    /// </summary>
    public abstract class AbstractAttribute : IExtendedAttribute
    {
        /// <summary>
        /// The current value.
        /// </summary>
        protected object value;

        private Dictionary<string, IAttribute> properties;

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractAttribute"/> class.
        /// </summary>
        protected AbstractAttribute(string id, object value)
        {
            Id = id;
            this.value = value;
        }

        /// <inheritdoc/>
        public event IAttributeValueChangedHandler ValueChanged;

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public IElement Parent { get; set; }

        /// <inheritdoc/>
        public object AsObject()
        {
            return value;
        }

        /// <inheritdoc/>
        public virtual string AsString()
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <inheritdoc/>
        public string AsDisplayedValue()
        {
            return AsString();
        }

        /// <inheritdoc/>
        public string AsHexString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:X}", value);
        }

        /// <inheritdoc/>
        public bool AsBoolean()
        {
            return value is bool && (bool)value;
        }

        /// <inheritdoc/>
        public bool ChangeFrom(object sender, object newValue)
        {
            if (newValue is string)
            {
                return ChangeFromString(sender, (string)newValue);
            }
            object converted;
            return TryConvert(newValue, out converted) && Change(sender, converted);
        }

        /// <inheritdoc/>
        public bool ChangeFromString(object sender, string text)
        {
            object parsed;
            return text != null && TryParse(text, out parsed) && Change(sender, parsed);
        }

        /// <inheritdoc/>
        public bool ChangeFromHexString(object sender, string hexText)
        {
            long number;
            return long.TryParse(hexText, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out number) && ChangeFrom(sender, number);
        }

        /// <inheritdoc/>
        public IAttribute GetProperty(string name)
        {
            if (properties == null)
            {
                properties = new Dictionary<string, IAttribute>
                {
                    { "ReadOnly", new BooleanAttribute("ReadOnly", false) { Parent = this } },
                    { "ModifiedFS", new BooleanAttribute("ModifiedFS", false) { Parent = this } }
                };
            }
            IAttribute property;
            properties.TryGetValue(name, out property);
            return property;
        }

        /// <summary>
        /// Parses the text into a value of the type, false when it does not fit.
        /// </summary>
        protected abstract bool TryParse(string text, out object result);

        /// <summary>
        /// Converts a value of another type, false when it does not fit.
        /// </summary>
        protected abstract bool TryConvert(object newValue, out object result);

        private bool Change(object sender, object newValue)
        {
            if (!Equals(value, newValue))
            {
                value = newValue;
                ValueChanged?.Invoke(sender, this);
                IElement root = this;
                while (root.Parent != null)
                {
                    root = root.Parent;
                }
                (root as ParameterModel)?.OnAttributeValueChanged(sender, this);
            }
            return true;
        }
    }

    /// <summary>
    /// A text.
    /// </summary>
    public class StringAttribute : AbstractAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StringAttribute"/> class.
        /// </summary>
        public StringAttribute(string id, string value)
            : base(id, value)
        {
        }

        /// <inheritdoc/>
        protected override bool TryParse(string text, out object result)
        {
            result = text;
            return true;
        }

        /// <inheritdoc/>
        protected override bool TryConvert(object newValue, out object result)
        {
            result = Convert.ToString(newValue, CultureInfo.InvariantCulture);
            return result != null;
        }
    }

    /// <summary>
    /// True or false.
    /// </summary>
    public class BooleanAttribute : AbstractAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanAttribute"/> class.
        /// </summary>
        public BooleanAttribute(string id, bool value)
            : base(id, value)
        {
        }

        /// <inheritdoc/>
        protected override bool TryParse(string text, out object result)
        {
            bool parsed;
            result = bool.TryParse(text, out parsed) ? (object)parsed : null;
            return result != null;
        }

        /// <inheritdoc/>
        protected override bool TryConvert(object newValue, out object result)
        {
            result = newValue as bool?;
            return result != null;
        }
    }

    /// <summary>
    /// An integer kept within a range.
    /// </summary>
    public abstract class IntegerAttribute : AbstractAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntegerAttribute"/> class.
        /// </summary>
        protected IntegerAttribute(string id, object value, long minimum, long maximum)
            : base(id, value)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>
        /// Smallest value allowed.
        /// </summary>
        public long Minimum { get; protected set; }

        /// <summary>
        /// Largest value allowed.
        /// </summary>
        public long Maximum { get; protected set; }

        /// <summary>
        /// The number in the attribute's type.
        /// </summary>
        protected abstract object Box(long number);

        /// <inheritdoc/>
        protected override bool TryParse(string text, out object result)
        {
            long number;
            result = null;
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) && Fits(number, out result);
        }

        /// <inheritdoc/>
        protected override bool TryConvert(object newValue, out object result)
        {
            result = null;
            if (newValue is bool || !(newValue is IConvertible))
            {
                return false;
            }
            try
            {
                return Fits((long)Math.Round(Convert.ToDecimal(newValue, CultureInfo.InvariantCulture)), out result);
            }
            catch (Exception e) when (e is OverflowException || e is FormatException || e is InvalidCastException)
            {
                return false;
            }
        }

        private bool Fits(long number, out object result)
        {
            result = number >= Minimum && number <= Maximum ? Box(number) : null;
            return result != null;
        }
    }

    /// <summary>
    /// An unsigned 16-bit number.
    /// </summary>
    public class UInt16Attribute : IntegerAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UInt16Attribute"/> class.
        /// </summary>
        public UInt16Attribute(string id, ushort value)
            : base(id, value, ushort.MinValue, ushort.MaxValue)
        {
        }

        /// <summary>
        /// Sets the range that the values must fit.
        /// </summary>
        public void UpdateRange(UInt16Range range)
        {
            Minimum = range.Minimum;
            Maximum = range.Maximum;
        }

        /// <inheritdoc/>
        protected override object Box(long number)
        {
            return (ushort)number;
        }
    }

    /// <summary>
    /// A signed 16-bit number.
    /// </summary>
    public class Int16Attribute : IntegerAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Int16Attribute"/> class.
        /// </summary>
        public Int16Attribute(string id, short value, long minimum, long maximum)
            : base(id, value, minimum, maximum)
        {
        }

        /// <summary>
        /// The number.
        /// </summary>
        public short Value
        {
            get { return (short)value; }
        }

        /// <inheritdoc/>
        protected override object Box(long number)
        {
            return (short)number;
        }
    }
}

namespace ParametersManager.Valorizations.Attributes.Enum
{
    /// <summary>
    /// An unsigned 16-bit value among labelled values: its text is the label, its hex the value.
    /// </summary>
    public class UInt16EnumAttribute : AbstractAttribute, IEnumerableAttribute
    {
        private readonly IList<KeyValuePair<ushort, string>> items;

        /// <summary>
        /// Initializes a new instance of the <see cref="UInt16EnumAttribute"/> class.
        /// </summary>
        public UInt16EnumAttribute(string id, IList<KeyValuePair<ushort, string>> items, ushort value)
            : base(id, value)
        {
            this.items = items;
        }

        /// <inheritdoc/>
        public IEnumerable<string> GetPossibleDisplayedValues()
        {
            return items.Select(item => item.Value);
        }

        /// <inheritdoc/>
        public override string AsString()
        {
            return items.Where(item => item.Key.Equals(value)).Select(item => item.Value).DefaultIfEmpty(base.AsString()).First();
        }

        /// <inheritdoc/>
        protected override bool TryParse(string text, out object result)
        {
            result = items.Where(item => item.Value == text).Select(item => (object)item.Key).FirstOrDefault();
            return result != null;
        }

        /// <inheritdoc/>
        protected override bool TryConvert(object newValue, out object result)
        {
            result = null;
            if (newValue is bool || !(newValue is IConvertible))
            {
                return false;
            }
            decimal number = Convert.ToDecimal(newValue, CultureInfo.InvariantCulture);
            result = items.Where(item => item.Key == number).Select(item => (object)item.Key).FirstOrDefault();
            return result != null;
        }
    }
}

namespace ParametersManager.Valorizations.Attributes.Mixed
{
    /// <summary>
    /// A value that is either one of labelled values or a number.
    /// </summary>
    public abstract class AbstractMixedAttribute : UInt16EnumAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractMixedAttribute"/> class.
        /// </summary>
        protected AbstractMixedAttribute(string id, IList<KeyValuePair<ushort, string>> items, ushort value)
            : base(id, items, value)
        {
        }
    }
}

namespace ParametersManager.Valorizations.Parameters
{
    /// <summary>
    /// A parameter: a set of attributes.
    /// </summary>
    public interface IParameter : IElement
    {
        /// <summary>
        /// The attribute of this id, or null.
        /// </summary>
        IExtendedAttribute GetAttribute(string id);
    }

    /// <summary>
    /// A parameter of a configuration.
    /// </summary>
    public class Parameter : IParameter
    {
        private readonly Dictionary<string, IExtendedAttribute> attributes = new Dictionary<string, IExtendedAttribute>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Parameter"/> class.
        /// </summary>
        public Parameter(string id, IElement parent)
        {
            Id = id;
            Parent = parent;
        }

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public IElement Parent { get; }

        /// <summary>
        /// The attributes of the parameter.
        /// </summary>
        public IEnumerable<IExtendedAttribute> Attributes
        {
            get { return attributes.Values; }
        }

        /// <inheritdoc/>
        public IExtendedAttribute GetAttribute(string id)
        {
            IExtendedAttribute attribute;
            attributes.TryGetValue(id, out attribute);
            return attribute;
        }

        /// <summary>
        /// Adds an attribute.
        /// </summary>
        public void Add(AbstractAttribute attribute)
        {
            attribute.Parent = this;
            attributes[attribute.Id] = attribute;
        }
    }
}

namespace ParametersManager.Valorizations.Configurations
{
    /// <summary>
    /// A configuration: parameters, attributes and sub-configurations.
    /// </summary>
    public interface IConfiguration : IElement
    {
        /// <summary>
        /// The parameter of this id, or null.
        /// </summary>
        IParameter GetParameter(string id);

        /// <summary>
        /// The attribute of this id that sits on the configuration, or null.
        /// </summary>
        IAttribute GetAttribute(string id);

        /// <summary>
        /// The sub-configuration of this id, or null.
        /// </summary>
        IConfiguration GetSubConfiguration(string id);
    }
}

namespace ParametersManager.Substructures.Configurations
{
    /// <summary>
    /// A configuration of a model.
    /// </summary>
    public class Configuration : IConfiguration
    {
        private readonly List<IElement> children = new List<IElement>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Configuration"/> class.
        /// </summary>
        public Configuration(string id, IElement parent)
        {
            Id = id;
            Parent = parent;
        }

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public IElement Parent { get; }

        /// <summary>
        /// Parameters of this configuration and of its sub-configurations.
        /// </summary>
        public IEnumerable<IParameter> AllParameters
        {
            get { return children.OfType<IParameter>().Concat(children.OfType<Configuration>().SelectMany(sub => sub.AllParameters)); }
        }

        /// <inheritdoc/>
        public IParameter GetParameter(string id)
        {
            return children.OfType<IParameter>().FirstOrDefault(child => child.Id == id);
        }

        /// <inheritdoc/>
        public IAttribute GetAttribute(string id)
        {
            return children.OfType<IAttribute>().FirstOrDefault(child => child.Id == id);
        }

        /// <inheritdoc/>
        public IConfiguration GetSubConfiguration(string id)
        {
            return children.OfType<IConfiguration>().FirstOrDefault(child => child.Id == id);
        }

        /// <summary>
        /// Adds a parameter, an attribute or a sub-configuration.
        /// </summary>
        public void Add(IElement element)
        {
            children.Add(element);
        }
    }
}

namespace ParametersManager.Valorizations.Groups
{
    /// <summary>
    /// A group of parameters, with subgroups.
    /// </summary>
    public interface IGroup : IElement
    {
        /// <summary>
        /// The parameters of the group.
        /// </summary>
        IList<IParameter> GetParameters();

        /// <summary>
        /// The parameters of the group by their id.
        /// </summary>
        IDictionary<string, IParameter> GetParametersByLocalId();

        /// <summary>
        /// The subgroups.
        /// </summary>
        IList<IGroup> GetSubgroups();
    }

    /// <summary>
    /// A group of parameters of a model.
    /// </summary>
    public class ParameterGroup : IGroup
    {
        private readonly List<IParameter> parameters = new List<IParameter>();
        private readonly List<IGroup> subgroups = new List<IGroup>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterGroup"/> class.
        /// </summary>
        public ParameterGroup(string id, IElement parent)
        {
            Id = id;
            Parent = parent;
        }

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public IElement Parent { get; }

        /// <inheritdoc/>
        public IList<IParameter> GetParameters()
        {
            return parameters;
        }

        /// <inheritdoc/>
        public IDictionary<string, IParameter> GetParametersByLocalId()
        {
            return parameters.ToDictionary(parameter => parameter.Id);
        }

        /// <inheritdoc/>
        public IList<IGroup> GetSubgroups()
        {
            return subgroups;
        }
    }
}

namespace ParametersManager.Valorizations.Model
{
    /// <summary>
    /// A model: configurations and groups.
    /// </summary>
    public interface IModel : IElement
    {
        /// <summary>
        /// The configuration of this id, or null.
        /// </summary>
        IConfiguration GetConfiguration(string id);

        /// <summary>
        /// The group of this id, at any depth, or null.
        /// </summary>
        IGroup GetGroup(string id);
    }

    /// <summary>
    /// A model loaded from a model file.
    /// </summary>
    public class ParameterModel : IModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterModel"/> class.
        /// </summary>
        public ParameterModel(string id)
        {
            Id = id;
        }

        /// <summary>
        /// Raised after each value change of an attribute of the model.
        /// </summary>
        public event IAttributeValueChangedHandler AttributeValueChanged;

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public IElement Parent
        {
            get { return null; }
        }

        /// <summary>
        /// Top configurations of the model.
        /// </summary>
        public List<Configuration> Configurations { get; } = new List<Configuration>();

        /// <summary>
        /// Top groups of the model.
        /// </summary>
        public List<IGroup> Groups { get; } = new List<IGroup>();

        /// <inheritdoc/>
        public IConfiguration GetConfiguration(string id)
        {
            return Configurations.FirstOrDefault(configuration => configuration.Id == id);
        }

        /// <inheritdoc/>
        public IGroup GetGroup(string id)
        {
            Stack<IGroup> toVisit = new Stack<IGroup>(Groups);
            while (toVisit.Count != 0)
            {
                IGroup group = toVisit.Pop();
                if (group.Id == id)
                {
                    return group;
                }
                foreach (IGroup subgroup in group.GetSubgroups())
                {
                    toVisit.Push(subgroup);
                }
            }
            return null;
        }

        /// <summary>
        /// Raises AttributeValueChanged.
        /// </summary>
        public void OnAttributeValueChanged(object sender, IAttribute attribute)
        {
            AttributeValueChanged?.Invoke(sender, attribute);
        }
    }
}

namespace ParametersManager.Descriptors.DataObjects
{
    /// <summary>
    /// A data type of a model, which makes attributes.
    /// </summary>
    public interface IDataType
    {
        /// <summary>
        /// Makes an attribute of this type holding the default value's text.
        /// </summary>
        IAttribute InstantiateAttribute(string id, bool readOnly, string defaultValue);
    }
}

namespace ParametersManager.Descriptors.DataTypes
{
    /// <summary>
    /// A range of unsigned 16-bit numbers.
    /// </summary>
    public class UInt16Range
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UInt16Range"/> class.
        /// </summary>
        public UInt16Range(ushort minimum, ushort maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>
        /// Smallest value.
        /// </summary>
        public ushort Minimum { get; }

        /// <summary>
        /// Largest value.
        /// </summary>
        public ushort Maximum { get; }
    }

    /// <summary>
    /// Makes attributes from a type declared in a model file.
    /// </summary>
    public abstract class DataType : IDataType
    {
        /// <inheritdoc/>
        public IAttribute InstantiateAttribute(string id, bool readOnly, string defaultValue)
        {
            AbstractAttribute attribute = Create(id);
            if (defaultValue != null && !attribute.ChangeFromString(null, defaultValue))
            {
                throw new InvalidDataException("'" + defaultValue + "' does not fit the type of " + id);
            }
            attribute.GetProperty("ReadOnly").ChangeFrom(null, readOnly);
            return attribute;
        }

        /// <summary>
        /// Makes an attribute with the type's default value.
        /// </summary>
        protected abstract AbstractAttribute Create(string id);
    }

    /// <summary>
    /// Text.
    /// </summary>
    public class StringType : DataType
    {
        /// <inheritdoc/>
        protected override AbstractAttribute Create(string id)
        {
            return new StringAttribute(id, string.Empty);
        }
    }

    /// <summary>
    /// True or false.
    /// </summary>
    public class BooleanType : DataType
    {
        /// <inheritdoc/>
        protected override AbstractAttribute Create(string id)
        {
            return new BooleanAttribute(id, false);
        }
    }

    /// <summary>
    /// Unsigned 16-bit numbers within a range.
    /// </summary>
    public class UInt16Type : DataType
    {
        private readonly UInt16Range range;

        /// <summary>
        /// Initializes a new instance of the <see cref="UInt16Type"/> class.
        /// </summary>
        public UInt16Type(UInt16Range range)
        {
            this.range = range;
        }

        /// <summary>
        /// The range of the type.
        /// </summary>
        public UInt16Range GetRange()
        {
            return range;
        }

        /// <inheritdoc/>
        protected override AbstractAttribute Create(string id)
        {
            UInt16Attribute attribute = new UInt16Attribute(id, range.Minimum);
            attribute.UpdateRange(range);
            return attribute;
        }
    }

    /// <summary>
    /// Signed 16-bit numbers.
    /// </summary>
    public class Int16Type : DataType
    {
        /// <inheritdoc/>
        protected override AbstractAttribute Create(string id)
        {
            return new Int16Attribute(id, 0, short.MinValue, short.MaxValue);
        }
    }

    /// <summary>
    /// Labelled unsigned 16-bit values.
    /// </summary>
    public class UInt16EnumType : DataType
    {
        private readonly IList<KeyValuePair<ushort, string>> items;

        /// <summary>
        /// Initializes a new instance of the <see cref="UInt16EnumType"/> class.
        /// </summary>
        public UInt16EnumType(IList<KeyValuePair<ushort, string>> items)
        {
            this.items = items;
        }

        /// <inheritdoc/>
        protected override AbstractAttribute Create(string id)
        {
            return new UInt16EnumAttribute(id, items, items[0].Key);
        }
    }
}

namespace ParametersManager.Descriptors.Models
{
    /// <summary>
    /// The data types of a model.
    /// </summary>
    public interface IModelDescriptor
    {
        /// <summary>
        /// The data type of this name, or null.
        /// </summary>
        IDataType GetDataType(string name);
    }

    /// <summary>
    /// The data types of a model: the built-in String, Boolean, UInt16 and Int16, and those of its file.
    /// </summary>
    public class ModelDescriptor : IModelDescriptor
    {
        /// <summary>
        /// Data types by name.
        /// </summary>
        public Dictionary<string, IDataType> DataTypes { get; } = new Dictionary<string, IDataType>
        {
            { "String", new StringType() },
            { "Boolean", new BooleanType() },
            { "UInt16", new UInt16Type(new UInt16Range(ushort.MinValue, ushort.MaxValue)) },
            { "Int16", new Int16Type() }
        };

        /// <inheritdoc/>
        public IDataType GetDataType(string name)
        {
            IDataType dataType;
            DataTypes.TryGetValue(name, out dataType);
            return dataType;
        }
    }
}

namespace ParametersManager.Architecture
{
    /// <summary>
    /// Access to the models of a parameters manager.
    /// </summary>
    public interface IParametersManagerPort
    {
        /// <summary>
        /// Raised after each value change of an attribute of the port's models.
        /// </summary>
        event IAttributeValueChangedHandler AttributeValueChanged;

        /// <summary>
        /// The model of this id, or null.
        /// </summary>
        IModel GetModel(string id);

        /// <summary>
        /// The descriptor of the model of this id, or null.
        /// </summary>
        IModelDescriptor GetModelDescriptor(string id);

        /// <summary>
        /// The element at a path such as MDL#m|CFG#c|CFG#sub|PRM#p|ATB#a, or null.
        /// </summary>
        IElement GetElement(string path);

        /// <summary>
        /// The attribute at a path, or null.
        /// </summary>
        IAttribute GetAttribute(string path);
    }

    /// <summary>
    /// A parameters manager registered in the kernel.
    /// </summary>
    public class ParametersManagerBrick
    {
        /// <summary>
        /// The port of its models.
        /// </summary>
        public IParametersManagerPort parameterManagerPort;

        /// <summary>
        /// The running kernel.
        /// </summary>
        protected IKernel kernel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParametersManagerBrick"/> class, without models.
        /// </summary>
        public ParametersManagerBrick()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParametersManagerBrick"/> class on a port.
        /// </summary>
        public ParametersManagerBrick(IParametersManagerPort port)
        {
            parameterManagerPort = port;
            kernel = ApplicationKernel.Current;
        }
    }
}

namespace ParametersManager
{
    /// <summary>
    /// A port on the models of one model file.
    /// </summary>
    public class ParametersManagerPort : IParametersManagerPort
    {
        private readonly Dictionary<string, ParameterModel> models = new Dictionary<string, ParameterModel>();
        private readonly Dictionary<string, ModelDescriptor> descriptors = new Dictionary<string, ModelDescriptor>();

        /// <summary>
        /// Loads the models of a model file.
        /// </summary>
        public ParametersManagerPort(string modelFile)
        {
            foreach (XElement modelElement in XDocument.Load(modelFile).Root.Elements("Model"))
            {
                LoadModel(modelElement);
            }
        }

        /// <inheritdoc/>
        public event IAttributeValueChangedHandler AttributeValueChanged
        {
            add
            {
                foreach (ParameterModel model in models.Values)
                {
                    model.AttributeValueChanged += value;
                }
            }
            remove
            {
                foreach (ParameterModel model in models.Values)
                {
                    model.AttributeValueChanged -= value;
                }
            }
        }

        /// <inheritdoc/>
        public IModel GetModel(string id)
        {
            ParameterModel model;
            models.TryGetValue(id, out model);
            return model;
        }

        /// <inheritdoc/>
        public IModelDescriptor GetModelDescriptor(string id)
        {
            ModelDescriptor descriptor;
            descriptors.TryGetValue(id, out descriptor);
            return descriptor;
        }

        /// <inheritdoc/>
        public IAttribute GetAttribute(string path)
        {
            return GetElement(path) as IAttribute;
        }

        /// <inheritdoc/>
        public IElement GetElement(string path)
        {
            IElement element = null;
            foreach (string segment in path.Split('|'))
            {
                string[] kindAndId = segment.Split(new[] { '#' }, 2);
                if (kindAndId.Length != 2 || (element == null) != (kindAndId[0] == "MDL"))
                {
                    return null;
                }
                string id = kindAndId[1];
                switch (kindAndId[0])
                {
                    case "MDL":
                        element = GetModel(id);
                        break;
                    case "CFG":
                        element = element is IModel ? ((IModel)element).GetConfiguration(id) : (element as IConfiguration)?.GetSubConfiguration(id);
                        break;
                    case "PRM":
                        element = (element as IConfiguration)?.GetParameter(id);
                        break;
                    case "ATB":
                        element = element is IParameter ? ((IParameter)element).GetAttribute(id) : (element as IConfiguration)?.GetAttribute(id);
                        break;
                    default:
                        return null;
                }
                if (element == null)
                {
                    return null;
                }
            }
            return element;
        }

        private void LoadModel(XElement modelElement)
        {
            ParameterModel model = new ParameterModel((string)modelElement.Attribute("Id"));
            ModelDescriptor descriptor = new ModelDescriptor();
            foreach (XElement typeElement in modelElement.Elements("Type"))
            {
                descriptor.DataTypes[(string)typeElement.Attribute("Id")] = LoadType(typeElement);
            }
            Dictionary<string, string> attributeTypes = modelElement.Elements("AttributeType").ToDictionary(e => (string)e.Attribute("Id"), e => (string)e.Attribute("Type"));
            foreach (XElement configurationElement in modelElement.Elements("Configuration"))
            {
                model.Configurations.Add(LoadConfiguration(configurationElement, model, descriptor, attributeTypes));
            }
            Dictionary<string, IParameter> parameters = model.Configurations.SelectMany(configuration => configuration.AllParameters).GroupBy(parameter => parameter.Id).ToDictionary(same => same.Key, same => same.First());
            foreach (XElement groupElement in modelElement.Elements("Group"))
            {
                model.Groups.Add(LoadGroup(groupElement, model, parameters));
            }
            models[model.Id] = model;
            descriptors[model.Id] = descriptor;
        }

        /// <summary>
        /// A Type element of a model file: labelled values, its Item elements.
        /// </summary>
        private static IDataType LoadType(XElement typeElement)
        {
            return new UInt16EnumType(typeElement.Elements("Item").Select(item => new KeyValuePair<ushort, string>((ushort)(int)item.Attribute("Value"), (string)item.Attribute("Label"))).ToList());
        }

        private static Configuration LoadConfiguration(XElement configurationElement, IElement parent, ModelDescriptor descriptor, Dictionary<string, string> attributeTypes)
        {
            Configuration configuration = new Configuration((string)configurationElement.Attribute("Id"), parent);
            foreach (XElement child in configurationElement.Elements())
            {
                if (child.Name == "Configuration")
                {
                    configuration.Add(LoadConfiguration(child, configuration, descriptor, attributeTypes));
                }
                else if (child.Name == "Parameter")
                {
                    configuration.Add(LoadParameter(child, configuration, descriptor, attributeTypes));
                }
                else
                {
                    AbstractAttribute attribute = LoadAttribute(child, descriptor);
                    attribute.Parent = configuration;
                    configuration.Add(attribute);
                }
            }
            return configuration;
        }

        /// <summary>
        /// A parameter's attributes are its Attribute elements and the XML attributes other than Id and Type:
        /// each of those has the type that the model's AttributeType gives its name, else the parameter's Type.
        /// </summary>
        private static Parameter LoadParameter(XElement parameterElement, IElement parent, ModelDescriptor descriptor, Dictionary<string, string> attributeTypes)
        {
            Parameter parameter = new Parameter((string)parameterElement.Attribute("Id"), parent);
            string parameterType = (string)parameterElement.Attribute("Type") ?? "UInt16";
            foreach (XAttribute xmlAttribute in parameterElement.Attributes().Where(a => a.Name != "Id" && a.Name != "Type"))
            {
                string name = xmlAttribute.Name.LocalName;
                string type;
                if (!attributeTypes.TryGetValue(name, out type))
                {
                    type = parameterType;
                }
                parameter.Add(Instantiate(descriptor, type, name, xmlAttribute.Value));
            }
            foreach (XElement attributeElement in parameterElement.Elements("Attribute"))
            {
                parameter.Add(LoadAttribute(attributeElement, descriptor));
            }
            return parameter;
        }

        private static AbstractAttribute LoadAttribute(XElement attributeElement, ModelDescriptor descriptor)
        {
            return Instantiate(descriptor, (string)attributeElement.Attribute("Type") ?? "String", (string)attributeElement.Attribute("Id"), (string)attributeElement.Attribute("Value"));
        }

        private static AbstractAttribute Instantiate(ModelDescriptor descriptor, string type, string id, string value)
        {
            IDataType dataType = descriptor.GetDataType(type);
            if (dataType == null)
            {
                throw new InvalidDataException("Unknown type " + type + " of " + id);
            }
            return (AbstractAttribute)dataType.InstantiateAttribute(id, false, value);
        }

        private static ParameterGroup LoadGroup(XElement groupElement, IElement parent, Dictionary<string, IParameter> parameters)
        {
            ParameterGroup group = new ParameterGroup((string)groupElement.Attribute("Id"), parent);
            foreach (string parameterId in ((string)groupElement.Attribute("Parameters") ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                IParameter parameter;
                if (!parameters.TryGetValue(parameterId, out parameter))
                {
                    throw new InvalidDataException("Group " + group.Id + " names no parameter " + parameterId);
                }
                group.GetParameters().Add(parameter);
            }
            foreach (XElement subgroupElement in groupElement.Elements("Group"))
            {
                group.GetSubgroups().Add(LoadGroup(subgroupElement, group, parameters));
            }
            return group;
        }
    }
}

namespace ParametersManager.Services
{
    /// <summary>
    /// The parameters services of the host's grid: display text, edit text, steps and the write of an
    /// edit text, each through a protected virtual that a device's services override. OnAttributeValueChanged
    /// runs after each value change in the parameters of the owner's sub-devices.
    /// </summary>
    public abstract class ParametersManagerServices : Service
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParametersManagerServices"/> class.
        /// </summary>
        protected ParametersManagerServices(IServiceOwner serviceOwner)
            : base("ParametersManagerServices", serviceOwner)
        {
            SystemDeviceBrick systemDevice = serviceOwner as SystemDeviceBrick;
            if (systemDevice != null)
            {
                foreach (IDeviceBrick device in systemDevice.SubDevices.Values)
                {
                    device.ParametersManager.AttributeValueChanged += OnAttributeValueChanged;
                }
            }
        }

        /// <summary>
        /// The text that a grid row shows for the attribute.
        /// </summary>
        public string GetDisplayModeValue(IAttribute attribute)
        {
            return GetDisplayModeValueOfAttribute(attribute);
        }

        /// <summary>
        /// The text put in the edit box of the attribute.
        /// </summary>
        public string GetEditModeValue(IAttribute attribute)
        {
            return GetEditModeValueOfAttribute(attribute);
        }

        /// <summary>
        /// The edit text one step up.
        /// </summary>
        public string GetEditModeIncrement(IAttribute attribute, string editModeValue)
        {
            return GetEditModeIncrementedValue(attribute, editModeValue);
        }

        /// <summary>
        /// The edit text one step down.
        /// </summary>
        public string GetEditModeDecrement(IAttribute attribute, string editModeValue)
        {
            return GetEditModeDecrementedValue(attribute, editModeValue);
        }

        /// <summary>
        /// Writes an edit text into the attribute; false when it is refused.
        /// </summary>
        public bool WriteEditModeValue(object sender, IAttribute attribute, string editModeValue)
        {
            return WriteEditModeValueToAttribute(sender, attribute, editModeValue);
        }

        /// <summary>
        /// Default: the displayed value.
        /// </summary>
        protected virtual string GetDisplayModeValueOfAttribute(IAttribute relatedAttribute)
        {
            return relatedAttribute.AsDisplayedValue();
        }

        /// <summary>
        /// Default: the value's text.
        /// </summary>
        protected virtual string GetEditModeValueOfAttribute(IAttribute relatedAttribute)
        {
            return relatedAttribute.AsString();
        }

        /// <summary>
        /// Default: the number plus 1, null when the text is not a number.
        /// </summary>
        protected virtual string GetEditModeIncrementedValue(IAttribute relatedAttribute, string oldEditModeValue)
        {
            return Step(oldEditModeValue, 1);
        }

        /// <summary>
        /// Default: the number minus 1, null when the text is not a number.
        /// </summary>
        protected virtual string GetEditModeDecrementedValue(IAttribute relatedAttribute, string oldEditModeValue)
        {
            return Step(oldEditModeValue, -1);
        }

        /// <summary>
        /// Default: the text into the value, refused while the attribute is read-only.
        /// </summary>
        protected virtual bool WriteEditModeValueToAttribute(object sender, IAttribute relatedAttribute, string newEditModeValue)
        {
            IExtendedAttribute extended = relatedAttribute as IExtendedAttribute;
            if (extended != null && extended.GetProperty("ReadOnly").AsBoolean())
            {
                return false;
            }
            return relatedAttribute.ChangeFromString(sender, newEditModeValue);
        }

        /// <summary>
        /// Runs after each value change in the parameters of the sub-devices.
        /// </summary>
        protected virtual void OnAttributeValueChanged(object sender, IAttribute relatedAttribute)
        {
        }

        private static string Step(string editModeValue, int step)
        {
            decimal number;
            if (!decimal.TryParse(editModeValue, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                return null;
            }
            return (number + step).ToString(CultureInfo.InvariantCulture);
        }
    }
}
