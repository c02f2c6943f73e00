/*
 * Wraps a bit mask for the tree editor, exposing it as an int Value and as a ulong ModelValue,
 * with a bit width MaxLength taken from the MaxValue attribute. The public constructor reads the
 * attribute list. The copy constructor and the (int, template) constructor build values that share
 * the template's width and name, and NullValue uses them to build a zero mask flagged IsNull.
 * Equality compares both mask and width, while the hash uses the width alone, so equal objects
 * always hash alike. Only IsNull raises PropertyChanged; setting Value does not.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Properties;
using PluginsCommonAccessLibrary;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace FenleLix.ViewModels.TreeViewModelDataTypes
{
    public class BitMaskViewModel: ITypableValue, INotifyPropertyChanged
    {
        private ulong _bitMask;

        private bool _isNull;

        public string Name { get; }

        public int Value
        {
            get
            {
                // The cast keeps only the low 32 bits of the mask, so masks wider than 32 bits do
                // not round-trip through Value; bit 31 set gives a negative number.
                return (int) _bitMask;
            }
            set
            {
                // The bits of the number are taken as they are, so a negative value from the
                // getter writes bit 31 back.
                _bitMask = (uint) value;
            }
        }

        public int MaxLength { get; }

        public bool IsNull
        {
            get
            {
                return _isNull;
            }
            private set
            {
                if (_isNull == value)
                {
                    return;
                }

                _isNull = value;
                OnPropertyChanged();
            }
        }

        public object ModelValue => _bitMask;

        /// <summary>
        /// Each read builds a new instance with mask 0, the same width and name as this one, and
        /// IsNull set to true.
        /// </summary>
        public ITypableValue NullValue => new BitMaskViewModel(0, this) { IsNull = true };

        public object Clone()
        {
            // The copy constructor does not copy _isNull, so a clone of a null value is not
            // flagged as null.
            return new BitMaskViewModel(this);
        }

        public bool CompareType(ITypableValue value)
        {
            var compareObj = value as BitMaskViewModel;
            // Types match when their widths match; a null or non-bitmask argument gives a null
            // int?, which never equals an int, so the result is false.
            return MaxLength == compareObj?.MaxLength;
        }

        public BitMaskViewModel(ulong bitMask, IEnumerable<Attribute> attributes, string name)
        {
            try
            {
                Name = name;
                _bitMask = bitMask;
                // Value of the first attribute named Descriptor.MaxValue, or null when there is
                // none.
                var maxValueAttribute = attributes.FirstOrDefault(atr => atr.Name == Descriptor.MaxValue)?.Value;
                // A missing attribute gives width 0. Example: a maximum of 255 gives log2 of about
                // 7.99, plus 1 is 8.99, truncated to 8 bits; a maximum of 256 gives 9.
                MaxLength = maxValueAttribute != null ? NumberOfBits(Convert.ToUInt64(maxValueAttribute)) : 0;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                // Conversion failures from Convert.ToUInt64 leave a zero mask and zero width
                // instead of throwing; Name is kept because it was assigned first.
                _bitMask = 0;
                MaxLength = 0;
            }
        }

        protected BitMaskViewModel(BitMaskViewModel bitMaskViewModel)
        {
            _bitMask = bitMaskViewModel._bitMask;
            MaxLength = bitMaskViewModel.MaxLength;
            Name = bitMaskViewModel.Name;
        }

		/// <summary>
		/// Starts from a copy of the template, then writes the mask through Value, so the bit
		/// pattern of intVal fills the low 32 bits and the high 32 bits are zero.
		/// </summary>
		public BitMaskViewModel(int intVal,BitMaskViewModel bitMaskViewModel) : this(bitMaskViewModel)
        {
            Value = intVal;
        }

        /// <summary>
        /// Bits needed to hold i: the floor of log2(i) plus one, so 1 gives 1, 8 gives 4, and 15
        /// gives 4.
        /// </summary>
        private int NumberOfBits(ulong i)
        {
	        return (int)Math.Truncate(Math.Log(i, 2) + 1);
        }

        public override bool Equals(object obj)
        {
            var b = obj as BitMaskViewModel;
            return b != null && Equals(b);
        }

        protected bool Equals(BitMaskViewModel other)
        {
            return _bitMask == other._bitMask && MaxLength == other.MaxLength;
        }

        public override int GetHashCode()
        {
            // Masks are left out of the hash; values with the same width share a bucket.
            return MaxLength;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
