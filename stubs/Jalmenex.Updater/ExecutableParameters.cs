// Stand-in for the maker's updater library: one program file of a release and its version.
using System;

namespace Jalmenex.Updater
{
    public class ExecutableParameters
    {
        public ExecutableParameters(string fileName, Version version)
        {
            FileName = fileName;
            Version = version;
        }

        /// <summary>
        /// Path of the file relative to the install folder.
        /// </summary>
        public string FileName { get; }

        public Version Version { get; }
    }
}
