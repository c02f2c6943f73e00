// Stand-in for the maker's fixed program settings.
using System;

namespace Jalmenex.Configuration
{
    public static class Config
    {
        /// <summary>
        /// Version written into new projects; projects of another major.minor are out of date.
        /// </summary>
        public static Version CurrentProjectVersion { get; } = new Version(1, 0);

        /// <summary>
        /// Characters removed from text read from devices (terminator padding).
        /// </summary>
        public static char[] InvalidCharachters { get; } = { '\0' };
    }
}
