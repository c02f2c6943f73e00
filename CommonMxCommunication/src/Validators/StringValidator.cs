/*
 * Checks that a value is a string short enough for a fixed-size field, keeping one position
 * reserved. Each call records why it failed in LastErrorMessage, or clears it after success. The
 * limit is the only data contract member, and equality and hashing depend on it alone.
 */
using System;
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.Properties;
using CommonMxCommunication.Properties;

namespace CommonMxCommunication.Validators
{
    [DataContract]
    public class StringValidator : IValidator
    {
        [DataMember]
        private readonly int _stringMaxSize;

        public StringValidator(int valueSize)
        {
            // valueSize 16 allows up to 15 characters. valueSize 0 gives −1, which rejects every
            // string, even an empty one.
            _stringMaxSize = valueSize - 1;
        }

        public bool Validate(object value)
        {
            // A null value fails this test, so it gets the format error.
            if (!(value is string))
            {
                LastErrorMessage = CommonResources.ParamValueWrongFormatError;
                return false;
            }

            // Length counts UTF-16 chars, not encoded bytes.
            if (value.ToString().Length > _stringMaxSize)
            {
                LastErrorMessage = String.Format(Resources.StringMaxLengthError, _stringMaxSize);
                return false;
            }

            LastErrorMessage = String.Empty;
            return true;
        }

        public string LastErrorMessage { get; private set; }

        #region Equality members

        public override bool Equals(object obj)
        {
            var other = obj as StringValidator;

            if (other == null)
                return false;

            return Equals(other);
        }

        protected bool Equals(StringValidator other)
        {
            return _stringMaxSize == other._stringMaxSize;
        }

        public override int GetHashCode()
        {
            // The hash matches Equals, since both use only the limit.
            return _stringMaxSize;
        }

        #endregion
    }
}
