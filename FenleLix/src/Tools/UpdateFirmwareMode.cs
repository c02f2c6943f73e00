/*
 * Two modes, MainMenuItem and ConflictResolution; MainMenuItem is the default value.
 */
namespace FenleLix.Tools
{
    public enum UpdateFirmwareMode
    {
       MainMenuItem, ConflictResolution
    }
}
