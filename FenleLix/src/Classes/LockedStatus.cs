/*
 * A fixed IStatus named Locked, with priority 50 and the lock icon from the 16-pixel icon set.
 */
using Configurer.CommonObjects.Interfaces;
using System.Drawing;
using UIThemes;

namespace FenleLix.Classes
{
    public class LockedStatus : IStatus
    {
        public string Name => "Locked";

        public string Description => "Locked description";

        public int Priority => 50;

        public Bitmap Image => Icons16Pixel.LockStatus;
    }
}
