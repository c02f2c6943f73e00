// Stand-in for the maker's 32-pixel icon set: every icon the parts name, as a blank bitmap.
using System.Drawing;

namespace UIThemes
{
    public static class Icons32Pixel
    {
        private static Bitmap Blank() => new Bitmap(32, 32);

        public static Bitmap AboutBackground => Blank();
        public static Bitmap AddBackground => Blank();
        public static Bitmap ApplicationUpdateBackground => Blank();
        public static Bitmap ArchBackground => Blank();
        public static Bitmap ClockBackground => Blank();
        public static Bitmap CloneBackground => Blank();
        public static Bitmap DeleteBackground => Blank();
        public static Bitmap DeviceInfoBackground => Blank();
        public static Bitmap DeviceMX110 => Blank();
        public static Bitmap DeviceMX110Gray => Blank();
        public static Bitmap DownloadBackground => Blank();
        public static Bitmap HelpBackground => Blank();
        public static Bitmap IPBackground => Blank();
        public static Bitmap MonitoringBackground => Blank();
        public static Bitmap NetSettingBackground => Blank();
        public static Bitmap NewProject => Blank();
        public static Bitmap Open => Blank();
        public static Bitmap PasswordEditBackground => Blank();
        public static Bitmap ProtocolChangeBackground => Blank();
        public static Bitmap Save => Blank();
        public static Bitmap SaveAs => Blank();
        public static Bitmap UpdateDeviceBackground => Blank();
        public static Bitmap UploadBackground => Blank();
    }
}
