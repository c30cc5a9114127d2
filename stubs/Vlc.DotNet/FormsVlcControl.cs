// Stand-in for the VLC player control of Vlc.DotNet.Forms, which no registry here serves and
// whose VLC engine does not run here. It plays nothing: its state is plain properties that a
// caller sets.
namespace Vlc.DotNet.Forms
{
    public class VlcControl
    {
        public bool IsPlaying { get; set; }

        /// <summary>
        /// The play position, in milliseconds.
        /// </summary>
        public long Time { get; set; }

        /// <summary>
        /// The media's length, in milliseconds.
        /// </summary>
        public long Length { get; set; }

        public VlcAudio Audio { get; } = new VlcAudio();
    }

    public class VlcAudio
    {
        public int Volume { get; set; }
    }
}
