/*
 * Enumeration value holding a selected key and the key-to-title table. The selection changes only
 * through SelectedValue, and equality, hashing and text are all derived from the key.
 */
using System.Collections.Generic;
using System.Linq;
using PluginsCommonAccessLibrary;

namespace OPCNet.TreeViewModule.TypableValue
{
    /// <summary>
    /// Значение из перечня: ключ и его название; значение модели - ключ (для свойства-перечисления - его член).
    /// </summary>
    public class EnumerationValue : IEnumeration
    {
        public EnumerationValue(int key, Dictionary<int, string> enumerations)
        {
            Key = key;
            Enumerations = enumerations;
        }

        public int Key { get; private set; }

        public Dictionary<int, string> Enumerations { get; }

        public KeyValuePair<int, string> SelectedValue
        {
            // A key missing from the table, such as the null value's int.MinValue, gets an empty
            // title instead of an exception.
            get { return new KeyValuePair<int, string>(Key, Enumerations.TryGetValue(Key, out var title) ? title : string.Empty); }
            // Only the key is kept; the title passed with it is ignored and looked up again on the
            // next read.
            set { Key = value.Key; }
        }

        public virtual object ModelValue => Key;

        /// <summary>
        /// int.MinValue is normally absent from the table, so the value shown for differing
        /// selections has an empty title.
        /// </summary>
        public ITypableValue NullValue => new EnumerationValue(int.MinValue, Enumerations);

        public bool CompareType(ITypableValue value)
        {
            // Requires the same runtime type and the same key sequence in dictionary enumeration
            // order; titles are not compared.
            return value?.GetType() == GetType() && ((IEnumeration) value).Enumerations.Keys.SequenceEqual(Enumerations.Keys);
        }

        public virtual object Clone()
        {
            return new EnumerationValue(Key, Enumerations);
        }

        public override bool Equals(object obj)
        {
            // The exact type match keeps a bool value from equalling a plain enumeration value
            // with the same key.
            return obj is EnumerationValue other && other.GetType() == GetType() && other.Key == Key;
        }

        public override int GetHashCode()
        {
            return Key;
        }

        public override string ToString()
        {
            return SelectedValue.Value;
        }
    }
}
