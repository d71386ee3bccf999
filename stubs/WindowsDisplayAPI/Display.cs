// Replacement for the WindowsDisplayAPI package (not served here): the display devices attached to the
// desktop (user32 EnumDisplayDevices), and a gamma ramp applied to one of them (gdi32 SetDeviceGammaRamp).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace WindowsDisplayAPI
{
    public class Display
    {
        private const int DISPLAY_DEVICE_ATTACHED_TO_DESKTOP = 0x1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceKey;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplayDevices(string device, uint devNum, ref DISPLAY_DEVICE displayDevice, uint flags);

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        private static extern nint CreateDC(string driver, string device, string output, nint initData);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteDC(nint hdc);

        [DllImport("gdi32.dll")]
        private static extern bool SetDeviceGammaRamp(nint hdc, ushort[] ramp);

        private Display(string name)
        {
            DisplayName = name;
        }

        // The device name, such as \\.\DISPLAY1
        public string DisplayName { get; }

        // Still known to Windows
        public bool IsValid => FindStateFlags().HasValue;

        // Still attached to the desktop
        public bool IsAvailable => (FindStateFlags() & DISPLAY_DEVICE_ATTACHED_TO_DESKTOP) != 0;

        /// <summary>
        /// This stub gives GammaRamp a setter only, unlike WindowsDisplayAPI, where the current
        /// ramp can also be read.
        /// </summary>
        public DisplayGammaRamp GammaRamp
        {
            set
            {
                var hdc = CreateDC(DisplayName, null, null, 0);
                if (hdc == 0) return;

                SetDeviceGammaRamp(hdc, value.Ramp);
                DeleteDC(hdc);
            }
        }

        public static IEnumerable<Display> GetDisplays()
        {
            return EnumerateDevices()
                .Where(static d => (d.StateFlags & DISPLAY_DEVICE_ATTACHED_TO_DESKTOP) != 0)
                .Select(static d => new Display(d.DeviceName))
                .ToArray();
        }

        private int? FindStateFlags()
        {
            foreach (var d in EnumerateDevices())
            {
                if (d.DeviceName == DisplayName) return d.StateFlags;
            }

            return null;
        }

        private static IEnumerable<DISPLAY_DEVICE> EnumerateDevices()
        {
            var d = new DISPLAY_DEVICE { cb = Marshal.SizeOf<DISPLAY_DEVICE>() };
            for (uint i = 0; EnumDisplayDevices(null, i, ref d, 0); i++)
                yield return d;
        }
    }
}
