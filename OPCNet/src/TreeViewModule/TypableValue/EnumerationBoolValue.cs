/*
 * Yes/no value stored as an enumeration key, 1 for true and 0 for false, whose model value
 * converts back to bool.
 */
using System.Collections.Generic;

namespace OPCNet.TreeViewModule.TypableValue
{
    /// <summary>
    /// Да/нет из перечня TypeBool; значение модели - bool.
    /// </summary>
    public class EnumerationBoolValue : EnumerationValue
    {
        public EnumerationBoolValue(bool value, Dictionary<int, string> enumerations)
            : base(value ? 1 : 0, enumerations)
        {
        }

        public override object ModelValue => Key != 0;

        public override object Clone()
        {
            // Cloning normalizes the key, e.g. key 2 clones as key 1, and the same title table is
            // passed on.
            return new EnumerationBoolValue(Key != 0, Enumerations);
        }
    }
}
