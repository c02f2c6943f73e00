using DevExpress.Xpf.Core;
using System.Windows.Controls;

namespace FenleLix.AdditionalControls.TimeSync
{
    public partial class TimeSyncView : DXWindow
    {
        /// <summary>
        /// A window with a calendar and a clock gauge with hour, minute and second needles, used
        /// for setting device time.
        /// </summary>
        public TimeSyncView()
        {
            InitializeComponent();
        }

    }
}
