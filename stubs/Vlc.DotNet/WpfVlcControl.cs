// Stand-in for the WPF VLC player control of Vlc.DotNet.Wpf, which no registry here serves and
// whose VLC engine does not run here. It holds no window: it only lets the player's subclass
// override the window teardown.
using System.Runtime.InteropServices;

namespace Vlc.DotNet.Wpf
{
    public class VlcControl
    {
        protected virtual void DestroyWindowCore(HandleRef hwnd)
        {
        }
    }
}
