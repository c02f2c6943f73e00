// Stand-in for the maker's updater library: a failure to get or read the update list.
using System;

namespace Jalmenex.Updater
{
    public class UpdaterException : Exception
    {
        public UpdaterException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
