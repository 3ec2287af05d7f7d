// Stand-in for Mirror's NetworkTime: the round trip time a client measures with ping and pong messages
// (0 in host mode, where nothing crosses a network), and the local clock they carry.
using System.Diagnostics;

namespace Mirror
{
    public static class NetworkTime
    {
        static readonly Stopwatch _clock = Stopwatch.StartNew();

        public static double rtt { get; internal set; }
        internal static double localTime => _clock.Elapsed.TotalSeconds;
    }
}
