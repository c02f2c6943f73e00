// Stand-in for the maker's plug-in library: the value of a tree node, in the form the tree edits it.
using System;
using System.Collections.Generic;

namespace PluginsCommonAccessLibrary
{
    public interface ITypableValue : ICloneable
    {
        object ModelValue { get; }

        /// <summary>
        /// An empty value of the same type.
        /// </summary>
        ITypableValue NullValue { get; }

        bool CompareType(ITypableValue value);
    }

    /// <summary>
    /// A value chosen from numbered titles.
    /// </summary>
    public interface IEnumeration : ITypableValue
    {
        Dictionary<int, string> Enumerations { get; }

        KeyValuePair<int, string> SelectedValue { get; set; }
    }
}
