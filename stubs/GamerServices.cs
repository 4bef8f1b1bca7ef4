// A stand-in for XNA's Microsoft.Xna.Framework.GamerServices (Xbox Live sign-in, trial mode,
// marketplace and the Guide), written for this port to MonoGame DesktopGL. Only the types and
// members the game calls are here. Nobody is ever signed in, the game always runs as the unpaid
// trial, and nothing can be bought. The Guide message box is an SDL dialog.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The gamer services component. There are no services to run, so it does nothing.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public enum MessageBoxIcon
    {
        Error
    }

    public static class Guide
    {
        /// <summary>
        /// Starts true and nothing in the game sets it, so the game always runs as the unpaid
        /// trial. Only a test may set it.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// True while a message box is open.
        /// </summary>
        public static bool IsVisible { get; private set; }

        /// <summary>
        /// There is no marketplace, so nothing can be bought.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// Shows the box and waits for a button; the result is the index of the button pressed,
        /// or null when the box is closed without one or cannot be shown. The callback runs
        /// before this returns.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            TaskCompletionSource<int?> result = new TaskCompletionSource<int?>(state);
            IsVisible = true;
            try
            {
                result.SetResult(Sdl.ShowMessageBox(title, text, buttons.ToList(), focusButton));
            }
            finally
            {
                IsVisible = false;
            }
            callback(result.Task);
            return result.Task;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }

        /// <summary>
        /// MonoGame's own Microsoft.Xna.Framework.Input.MessageBox is not implemented on
        /// DesktopGL (it throws NotImplementedException), so this calls SDL_ShowMessageBox from
        /// the SDL2 library MonoGame already loads.
        /// </summary>
        private static class Sdl
        {
            private const string NativeLibrary = "libSDL2-2.0.so.0";

            private const uint MessageBoxError = 0x10;
            private const uint ButtonReturnKeyDefault = 0x1;
            private const uint ButtonEscapeKeyDefault = 0x2;

            [StructLayout(LayoutKind.Sequential)]
            private struct MessageBoxButtonData
            {
                public uint Flags;
                public int ButtonId;
                public IntPtr Text;
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct MessageBoxData
            {
                public uint Flags;
                public IntPtr Window;
                public IntPtr Title;
                public IntPtr Message;
                public int NumButtons;
                public IntPtr Buttons;
                public IntPtr ColorScheme;
            }

            [DllImport(NativeLibrary, EntryPoint = "SDL_ShowMessageBox")]
            private static extern int SDL_ShowMessageBox(ref MessageBoxData data, out int buttonId);

            public static int? ShowMessageBox(string title, string text, List<string> buttons, int focusButton)
            {
                List<IntPtr> strings = new List<IntPtr>();
                MessageBoxButtonData[] buttonData = new MessageBoxButtonData[buttons.Count];
                GCHandle pinnedButtons = GCHandle.Alloc(buttonData, GCHandleType.Pinned);
                try
                {
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        buttonData[i].ButtonId = i;
                        buttonData[i].Text = Marshal.StringToCoTaskMemUTF8(buttons[i]);
                        strings.Add(buttonData[i].Text);
                        if (i == focusButton)
                        {
                            buttonData[i].Flags = ButtonReturnKeyDefault | ButtonEscapeKeyDefault;
                        }
                    }

                    MessageBoxData data = new MessageBoxData();
                    data.Flags = MessageBoxError;
                    data.Title = Marshal.StringToCoTaskMemUTF8(title);
                    strings.Add(data.Title);
                    data.Message = Marshal.StringToCoTaskMemUTF8(text);
                    strings.Add(data.Message);
                    data.NumButtons = buttons.Count;
                    data.Buttons = pinnedButtons.AddrOfPinnedObject();

                    int buttonId;
                    if (SDL_ShowMessageBox(ref data, out buttonId) < 0 || buttonId < 0)
                    {
                        return null;
                    }
                    return buttonId;
                }
                finally
                {
                    pinnedButtons.Free();
                    foreach (IntPtr s in strings)
                    {
                        Marshal.FreeCoTaskMem(s);
                    }
                }
            }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; private set; }
    }

    public class GamerProfile
    {
        public Texture2D GamerPicture { get; private set; }
    }

    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        /// <summary>
        /// Nobody is signed in on any controller.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        public string Gamertag { get; private set; }

        /// <summary>
        /// There are no profiles to fetch.
        /// </summary>
        public IAsyncResult BeginGetProfile(AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException("There are no gamer profiles.");
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            throw new NotSupportedException("There are no gamer profiles.");
        }
    }

    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }

    /// <summary>
    /// Never created: nobody signs in, so SignedIn and SignedOut never fire.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        private SignedInGamer()
        {
        }

        public static event EventHandler<SignedInEventArgs> SignedIn
        {
            add { }
            remove { }
        }

        public static event EventHandler<SignedOutEventArgs> SignedOut
        {
            add { }
            remove { }
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public GamerPrivileges Privileges { get; private set; }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }
    }
}
