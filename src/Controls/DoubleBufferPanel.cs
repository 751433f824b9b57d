/*
 * A UserControl that paints itself into an off-screen buffer, with all painting done during
 * WM_PAINT, reducing flicker.
 */
namespace DorteRa.Controls {
    using System.Windows.Forms;

    public class DoubleBufferPanel : UserControl {
        public DoubleBufferPanel() {
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint    , true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }
    }
}
