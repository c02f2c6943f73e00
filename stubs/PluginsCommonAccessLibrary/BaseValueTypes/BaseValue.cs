// Stand-in for the maker's plug-in library: common part of the plain typable values (number, text, IP address).
using System;
using System.Collections.Generic;

namespace PluginsCommonAccessLibrary.BaseValueTypes
{
    public abstract class BaseValue<T> : ITypableValue, ITextValue
    {
        protected BaseValue(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public object ModelValue => Value;

        public ITypableValue NullValue => Create(default(T));

        public bool CompareType(ITypableValue value)
        {
            return value?.GetType() == GetType();
        }

        public object Clone()
        {
            return Create(Value);
        }

        ITypableValue ITextValue.FromText(string text)
        {
            return Create(Parse(text));
        }

        protected abstract BaseValue<T> Create(T value);

        protected abstract T Parse(string text);

        public override bool Equals(object obj)
        {
            return obj is BaseValue<T> other && other.GetType() == GetType() && EqualityComparer<T>.Default.Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            return Value == null ? 0 : Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value?.ToString() ?? string.Empty;
        }
    }

    /// <summary>
    /// A value the tree view edits as text: FromText makes a new value of the same type, or throws
    /// when the text does not fit it.
    /// </summary>
    public interface ITextValue
    {
        ITypableValue FromText(string text);
    }
}
