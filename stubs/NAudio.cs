// Stand-in for NAudio's CoreAudioApi, which wraps Windows COM that Mono lacks: one default
// playback device shared in the process, whose master volume can be read and set. It plays nothing.
namespace NAudio.CoreAudioApi
{
    public enum DataFlow { Render, Capture, All }

    public enum Role { Console, Multimedia, Communications }

    public class MMDeviceEnumerator
    {
        private static readonly MMDevice DefaultDevice = new MMDevice();

        public MMDevice GetDefaultAudioEndpoint(DataFlow dataFlow, Role role) => DefaultDevice;
    }

    public class MMDevice
    {
        public AudioEndpointVolume AudioEndpointVolume { get; } = new AudioEndpointVolume();
    }

    public class AudioEndpointVolume
    {
        /// <summary>
        /// The level from 0 to 1.
        /// </summary>
        public float MasterVolumeLevelScalar { get; set; }
    }
}
