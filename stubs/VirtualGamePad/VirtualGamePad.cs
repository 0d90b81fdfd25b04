// Stand-in for a real gamepad, which these machines lack: a virtual game controller attached
// inside SDL (the copy MonoGame ships), driven by keys InputState does not read and by tests.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LevelPipelineContent.Stubs
{
    /// <summary>
    /// Attaches a virtual controller that MonoGame reports as the next free PlayerIndex (One when
    /// no pad is connected) from the following frame on. W/A/S/D tilt the left stick fully; J, K,
    /// L, I are A, B, X, Y; Q and E the shoulders; Tab is Start and Backspace is Back. Values
    /// given by Press and SetLeftStick hold until changed and combine with the keys.
    /// </summary>
    public class VirtualGamePad : GameComponent
    {
        #region Native

        private const string Sdl = "libSDL2-2.0.so.0";

        /// <summary>
        /// SDL 2.32's SDL_VirtualJoystickDesc; the callbacks stay null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct VirtualJoystickDesc
        {
            public ushort Version;
            public ushort Type;
            public ushort NAxes;
            public ushort NButtons;
            public ushort NHats;
            public ushort VendorId;
            public ushort ProductId;
            public ushort Padding;
            public uint ButtonMask;
            public uint AxisMask;
            public IntPtr Name;
            public IntPtr UserData;
            public IntPtr Update;
            public IntPtr SetPlayerIndex;
            public IntPtr Rumble;
            public IntPtr RumbleTriggers;
            public IntPtr SetLED;
            public IntPtr SendEffect;
        }

        [DllImport(Sdl)]
        private static extern int SDL_JoystickAttachVirtualEx(ref VirtualJoystickDesc desc);

        [DllImport(Sdl)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        [DllImport(Sdl)]
        private static extern IntPtr SDL_GetError();

        #endregion

        #region Fields

        /// <summary>
        /// The buttons in SDL's game controller order, so a button's index here is its SDL index.
        /// </summary>
        private static readonly Buttons[] SdlButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        private static readonly Keys[] ButtonKeys =
        {
            Keys.J, Keys.K, Keys.L, Keys.I, Keys.Q, Keys.E, Keys.Tab, Keys.Back
        };

        private static readonly Buttons[] KeyButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.Start, Buttons.Back
        };

        private readonly IntPtr joystick;
        private Buttons pressed;
        private Vector2 leftStick;

        #endregion

        #region Initialization

        /// <summary>
        /// Attaches and opens the controller; SDL is already running once the Game exists.
        /// </summary>
        public VirtualGamePad(Game game)
            : base(game)
        {
            VirtualJoystickDesc desc = new VirtualJoystickDesc();
            desc.Version = 1;
            desc.Type = 1;
            desc.NAxes = 6;
            desc.NButtons = 15;
            desc.ButtonMask = 0x7fff;
            desc.AxisMask = 0x3f;
            desc.Name = Marshal.StringToHGlobalAnsi("Virtual Gamepad");

            int index = SDL_JoystickAttachVirtualEx(ref desc);
            Marshal.FreeHGlobal(desc.Name);
            joystick = index < 0 ? IntPtr.Zero : SDL_JoystickOpen(index);
            if (joystick == IntPtr.Zero)
            {
                throw new InvalidOperationException("SDL virtual gamepad: " + Marshal.PtrToStringAnsi(SDL_GetError()));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Holds a button down (or releases it) until the next call for it.
        /// </summary>
        public void Press(Buttons button, bool down)
        {
            pressed = down ? pressed | button : pressed & ~button;
        }

        /// <summary>
        /// Holds the left stick at value (X right, Y up, each -1..1) until the next call.
        /// </summary>
        public void SetLeftStick(Vector2 value)
        {
            leftStick = value;
        }

        /// <summary>
        /// Sends this frame's buttons and left stick to SDL; GamePad.GetState sees them next frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboard = Keyboard.GetState();

            Buttons down = pressed;
            for (int i = 0; i < ButtonKeys.Length; i++)
            {
                if (keyboard.IsKeyDown(ButtonKeys[i]))
                {
                    down |= KeyButtons[i];
                }
            }
            for (int i = 0; i < SdlButtons.Length; i++)
            {
                SDL_JoystickSetVirtualButton(joystick, i, (byte)((down & SdlButtons[i]) != 0 ? 1 : 0));
            }

            Vector2 stick = leftStick;
            if (keyboard.IsKeyDown(Keys.A)) stick.X -= 1;
            if (keyboard.IsKeyDown(Keys.D)) stick.X += 1;
            if (keyboard.IsKeyDown(Keys.W)) stick.Y += 1;
            if (keyboard.IsKeyDown(Keys.S)) stick.Y -= 1;
            stick = Vector2.Clamp(stick, -Vector2.One, Vector2.One);

            // SDL's Y axis points down, MonoGame's up.
            SDL_JoystickSetVirtualAxis(joystick, 0, (short)(stick.X * short.MaxValue));
            SDL_JoystickSetVirtualAxis(joystick, 1, (short)(-stick.Y * short.MaxValue));

            base.Update(gameTime);
        }

        #endregion
    }
}
