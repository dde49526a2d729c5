using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The Win32 calls the program's controls make. Where user32 does not exist (Mono on other
    /// systems) a message is handed straight to the window procedure of the control that owns the
    /// handle, as SendMessage does, and keys are mapped to characters by the US keyboard layout.
    /// </summary>
    internal static class NativeMethods
    {
        public const int WM_SETREDRAW = 0x000B;

        private const uint MAPVK_VK_TO_CHAR = 2;

        private static readonly bool s_bWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr User32SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "MapVirtualKey", CharSet = CharSet.Auto)]
        private static extern uint User32MapVirtualKey(uint uCode, uint uMapType);

        /// <summary>
        /// Sends msg to the window hWnd and returns the window's result.
        /// </summary>
        public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (s_bWindows)
            {
                return User32SendMessage(hWnd, msg, wParam, lParam);
            }

            Control oControl = Control.FromHandle(hWnd);
            if (oControl == null)
            {
                return IntPtr.Zero;
            }
            object[] aoArgs = { Message.Create(hWnd, msg, wParam, lParam) };
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(oControl, aoArgs);
            return ((Message)aoArgs[0]).Result;
        }

        /// <summary>
        /// The character a virtual key code types, or '\0' for a key that types none. Letters come
        /// in the case that Shift and Caps Lock give.
        /// </summary>
        public static char KeyToChar(uint uKey)
        {
            bool bShift = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
            if (s_bWindows)
            {
                char cMapped = (char)(User32MapVirtualKey(uKey, MAPVK_VK_TO_CHAR) & 0x7FFF);
                if (char.IsLetter(cMapped))
                {
                    return bShift ^ Control.IsKeyLocked(Keys.CapsLock) ? char.ToUpper(cMapped) : char.ToLower(cMapped);
                }
                return cMapped;
            }

            Keys eKey = (Keys)uKey;
            if (eKey >= Keys.A && eKey <= Keys.Z)
            {
                char cLetter = (char)('a' + (eKey - Keys.A));
                return bShift ^ Control.IsKeyLocked(Keys.CapsLock) ? char.ToUpper(cLetter) : cLetter;
            }
            if (eKey >= Keys.D0 && eKey <= Keys.D9)
            {
                return bShift ? ")!@#$%^&*("[eKey - Keys.D0] : (char)('0' + (eKey - Keys.D0));
            }
            if (eKey >= Keys.NumPad0 && eKey <= Keys.NumPad9)
            {
                return (char)('0' + (eKey - Keys.NumPad0));
            }
            switch (eKey)
            {
                case Keys.Space: return ' ';
                case Keys.Multiply: return '*';
                case Keys.Add: return '+';
                case Keys.Subtract: return '-';
                case Keys.Decimal: return '.';
                case Keys.Divide: return '/';
                case Keys.OemSemicolon: return bShift ? ':' : ';';
                case Keys.Oemplus: return bShift ? '+' : '=';
                case Keys.Oemcomma: return bShift ? '<' : ',';
                case Keys.OemMinus: return bShift ? '_' : '-';
                case Keys.OemPeriod: return bShift ? '>' : '.';
                case Keys.OemQuestion: return bShift ? '?' : '/';
                case Keys.Oemtilde: return bShift ? '~' : '`';
                case Keys.OemOpenBrackets: return bShift ? '{' : '[';
                case Keys.OemPipe: return bShift ? '|' : '\\';
                case Keys.OemCloseBrackets: return bShift ? '}' : ']';
                case Keys.OemQuotes: return bShift ? '"' : '\'';
                default: return '\0';
            }
        }
    }
}
