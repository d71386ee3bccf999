using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Input;
using System.Windows.Interop;

namespace JTool.Helpers
{
    /// <summary>
    /// A system-wide hotkey (Win32 RegisterHotKey). Its WM_HOTKEY is read from the message loop of the thread that
    /// registered it, which sees thread messages (no window handle) and window messages alike.
    /// </summary>
    public class GlobalHotkeyHelper : IDisposable
    {
        private const int WM_HOTKEY = 0x0312;

        private static int _lastId;

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(nint hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(nint hWnd, int id);

        private readonly int _id = Interlocked.Increment(ref _lastId);
        private readonly ModifierKeys _modifiers;
        private readonly Key _key;
        private nint _hwnd;

        public event EventHandler<HandledEventArgs> Pressed;

        public GlobalHotkeyHelper(ModifierKeys modifiers, Key key)
        {
            _modifiers = modifiers;
            _key = key;
        }

        // ModifierKeys Alt, Control, Shift and Windows have the values of MOD_ALT, MOD_CONTROL, MOD_SHIFT and MOD_WIN.
        public bool Register(nint hwnd)
        {
            if (!RegisterHotKey(hwnd, _id, (uint)_modifiers, (uint)KeyInterop.VirtualKeyFromKey(_key))) return false;

            _hwnd = hwnd;
            ComponentDispatcher.ThreadFilterMessage += ComponentDispatcher_ThreadFilterMessage;
            return true;
        }

        public void Unregister()
        {
            ComponentDispatcher.ThreadFilterMessage -= ComponentDispatcher_ThreadFilterMessage;
            UnregisterHotKey(_hwnd, _id);
        }

        public void Dispose()
        {
            Unregister();
        }

        private void ComponentDispatcher_ThreadFilterMessage(ref MSG msg, ref bool handled)
        {
            if (msg.message != WM_HOTKEY || (int)msg.wParam != _id) return;

            var e = new HandledEventArgs();
            Pressed?.Invoke(this, e);
            handled |= e.Handled;
        }
    }
}
