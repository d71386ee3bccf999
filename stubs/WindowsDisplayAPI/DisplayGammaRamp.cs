// Replacement for the WindowsDisplayAPI package (not served here): the gamma ramp that Display.GammaRamp applies.
using System;

namespace WindowsDisplayAPI
{
    public class DisplayGammaRamp
    {
        // Red, green and blue, 256 16-bit entries each, as SetDeviceGammaRamp takes them.
        internal ushort[] Ramp { get; } = new ushort[3 * 256];

        // brightness and contrast 0..1 (0.5 leaves them as they are), gamma 0.1..5 (1 leaves it as it is)
        public DisplayGammaRamp(double brightness, double contrast, double gamma)
        {
            for (var i = 0; i < 256; i++)
            {
                var v = (Math.Pow(i / 255.0, 1 / gamma) - 0.5) * contrast * 2 + brightness;
                Ramp[i] = Ramp[256 + i] = Ramp[512 + i] = (ushort)Math.Round(Math.Clamp(v, 0, 1) * 65535);
            }
        }
    }
}
