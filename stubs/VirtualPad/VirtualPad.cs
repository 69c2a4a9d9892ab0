// Stand-in for a game pad, a device this machine lacks: an SDL virtual game controller attached in
// the game's own process, through the libSDL2 that MonoGame loads, so that MonoGame's own
// GamePad.GetState reads it as a connected pad. With the real start it comes in as a .NET startup
// hook (DOTNET_STARTUP_HOOKS=<absolute path of VirtualPad.dll>) and presses the buttons named on
// standard input, one XNA Buttons name a line; the tests press buttons through VirtualPad.Pad.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework.Input;

namespace VirtualPad
{
    public static class Pad
    {
        const string Sdl = "libSDL2-2.0.so.0";
        const uint SDL_INIT_GAMECONTROLLER = 0x2000;
        const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;

        /// <summary>
        /// A tap holds the button a little longer than Level select's 200 ms poll, so that the
        /// screen reading it sees it once.
        /// </summary>
        public static readonly TimeSpan TapTime = TimeSpan.FromMilliseconds(220);

        [DllImport(Sdl)]
        static extern uint SDL_WasInit(uint flags);
        [DllImport(Sdl)]
        static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        static IntPtr joystick;

        /// <summary>
        /// Waits until the game has started SDL's game controllers, then attaches a new pad.
        /// </summary>
        public static void Attach()
        {
            while (SDL_WasInit(SDL_INIT_GAMECONTROLLER) == 0)
                Thread.Sleep(10);
            joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, 15, 0));
        }

        public static void Press(Buttons button)
        {
            SDL_JoystickSetVirtualButton(joystick, SdlButton(button), 1);
        }

        public static void Release(Buttons button)
        {
            SDL_JoystickSetVirtualButton(joystick, SdlButton(button), 0);
        }

        public static void Tap(Buttons button)
        {
            Press(button);
            Thread.Sleep(TapTime);
            Release(button);
            Thread.Sleep(TapTime);
        }

        /// <summary>
        /// SDL's game controller button numbers.
        /// </summary>
        static int SdlButton(Buttons button)
        {
            switch (button)
            {
                case Buttons.A: return 0;
                case Buttons.B: return 1;
                case Buttons.X: return 2;
                case Buttons.Y: return 3;
                case Buttons.Back: return 4;
                case Buttons.Start: return 6;
                case Buttons.DPadUp: return 11;
                case Buttons.DPadDown: return 12;
                case Buttons.DPadLeft: return 13;
                case Buttons.DPadRight: return 14;
                default: throw new ArgumentException("The pad has no " + button + " button.");
            }
        }
    }
}

/// <summary>
/// The .NET startup hook: attaches the pad beside the game's own start, then taps each button
/// named on standard input.
/// </summary>
public static class StartupHook
{
    public static void Initialize()
    {
        Thread reader = new Thread(() =>
        {
            VirtualPad.Pad.Attach();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                try
                {
                    VirtualPad.Pad.Tap((Buttons)Enum.Parse(typeof(Buttons), line.Trim(), true));
                }
                catch (ArgumentException e)
                {
                    Console.Error.WriteLine("VirtualPad: " + e.Message);
                }
            }
        });
        reader.IsBackground = true;
        reader.Start();
    }
}
