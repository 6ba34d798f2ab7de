/*
 * Stand-in for an Xbox 360 pad (a device these machines lack). Named in DOTNET_STARTUP_HOOKS, it
 * waits until the game has loaded and started SDL, attaches an SDL virtual game controller to that
 * same SDL library (MonoGame sees it as PlayerIndex.One) and sets its buttons, D-pad, left stick
 * and triggers from lines read off the file or FIFO named in VIRTUAL_PAD_INPUT:
 *   press BUTTON | hold BUTTON | release BUTTON   (a b x y back guide start leftstick rightstick
 *                                                  leftshoulder rightshoulder)
 *   dpad up|down|left|right                       (pressed for 100 ms)
 *   stick X Y                                     (left stick, -1..1, Y up)
 *   trigger left|right VALUE                      (0..1)
 *   sleep MS
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

public class StartupHook
{
    static readonly string[] buttons = { "a", "b", "x", "y", "back", "guide", "start", "leftstick", "rightstick",
        "leftshoulder", "rightshoulder", "dpup", "dpdown", "dpleft", "dpright" };
    static IntPtr sdl;
    static IntPtr joystick;
    static readonly ManualResetEvent attached = new ManualResetEvent(false);

    [DllImport("libdl.so.2")]
    static extern IntPtr dlopen(string file, int mode);
    [DllImport("SDL2")]
    static extern uint SDL_WasInit(uint flags);
    [DllImport("SDL2")]
    static extern void SDL_LockJoysticks();
    [DllImport("SDL2")]
    static extern void SDL_UnlockJoysticks();
    [DllImport("SDL2")]
    static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
    [DllImport("SDL2")]
    static extern IntPtr SDL_JoystickOpen(int deviceIndex);
    [DllImport("SDL2")]
    static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
    [DllImport("SDL2")]
    static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

    public static void Initialize()
    {
        Thread thread = new Thread(Run);
        thread.IsBackground = true;
        thread.Start();
    }

    static void Run()
    {
        // Only the copy of SDL that the game itself loaded is used: RTLD_LAZY | RTLD_NOLOAD.
        while ((sdl = dlopen("libSDL2-2.0.so.0", 1 | 4)) == IntPtr.Zero)
        {
            Thread.Sleep(50);
        }
        NativeLibrary.SetDllImportResolver(typeof(StartupHook).Assembly, delegate(string name, Assembly assembly, DllImportSearchPath? path)
        {
            return name == "SDL2" ? sdl : IntPtr.Zero;
        });
        // Joystick and game controller subsystems.
        while ((SDL_WasInit(0x2200) & 0x2200) != 0x2200)
        {
            Thread.Sleep(50);
        }
        SDL_LockJoysticks();
        int index = SDL_JoystickAttachVirtual(1, 6, buttons.Length, 0);
        joystick = SDL_JoystickOpen(index);
        SDL_UnlockJoysticks();
        SDL_JoystickSetVirtualAxis(joystick, 4, short.MinValue);
        SDL_JoystickSetVirtualAxis(joystick, 5, short.MinValue);
        attached.Set();

        string input = Environment.GetEnvironmentVariable("VIRTUAL_PAD_INPUT");
        if (string.IsNullOrEmpty(input))
        {
            return;
        }
        // Opened for reading and writing, a FIFO never reports the end of its input.
        using (StreamReader reader = new StreamReader(new FileStream(input, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite)))
        {
            while (true)
            {
                string line = reader.ReadLine();
                if (line == null)
                {
                    Thread.Sleep(50);
                }
                else if (line.Trim() != "")
                {
                    try
                    {
                        Apply(line);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("virtual pad: " + line + ": " + e.Message);
                    }
                }
            }
        }
    }

    static short axis(string value)
    {
        return (short)Math.Round(Math.Clamp(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture), -1, 1) * 32767);
    }

    static void setButton(string name, bool down)
    {
        int button = Array.IndexOf(buttons, name.ToLowerInvariant());
        if (button < 0)
        {
            throw new ArgumentException("no button " + name);
        }
        SDL_JoystickSetVirtualButton(joystick, button, (byte)(down ? 1 : 0));
    }

    /// <summary>
    /// Applies one line once the pad is attached; press and dpad return after the release.
    /// </summary>
    public static void Apply(string line)
    {
        attached.WaitOne();
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0].ToLowerInvariant())
        {
            case "press":
                setButton(words[1], true);
                Thread.Sleep(100);
                setButton(words[1], false);
                break;
            case "hold":
                setButton(words[1], true);
                break;
            case "release":
                setButton(words[1], false);
                break;
            case "dpad":
                setButton("dp" + words[1], true);
                Thread.Sleep(100);
                setButton("dp" + words[1], false);
                break;
            case "stick":
                SDL_JoystickSetVirtualAxis(joystick, 0, axis(words[1]));
                // SDL's y axis points down, XNA's up.
                SDL_JoystickSetVirtualAxis(joystick, 1, (short)-axis(words[2]));
                break;
            case "trigger":
                SDL_JoystickSetVirtualAxis(joystick, words[1].ToLowerInvariant() == "left" ? 4 : 5,
                    (short)Math.Round(Math.Clamp(double.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture), 0, 1) * 65535 - 32768));
                break;
            case "sleep":
                Thread.Sleep(int.Parse(words[1]));
                break;
            default:
                throw new ArgumentException("unknown line");
        }
    }
}
