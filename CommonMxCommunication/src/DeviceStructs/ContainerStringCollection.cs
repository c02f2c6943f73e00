/*
 * Holds a static, process-wide string table and its area size; ParameterFactory looks up unit
 * suffix text in Strings by index.
 */
using System.Collections.Generic;

namespace CommonMxCommunication.DeviceStructs
{
    public static class ContainerStringCollection
    {
        public static int StringAreaSize { get; set; }
        public static List<string> Strings { get; set; }
    }
}
