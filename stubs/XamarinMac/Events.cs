// Stand-in for Xamarin.Mac (AppKit): keyboard and mouse events. There is no keyboard or mouse here: a test or the stand-in makes an event with NSEvent.KeyEvent or NSEvent.MouseEvent and hands it to a responder.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	[Flags]
	public enum NSEventModifierMask : ulong
	{
		ShiftKeyMask = 1 << 17, ControlKeyMask = 1 << 18, AlternateKeyMask = 1 << 19, CommandKeyMask = 1 << 20, FunctionKeyMask = 1 << 23,
	}

	public enum NSEventType : ulong
	{
		LeftMouseDown = 1, LeftMouseUp = 2, KeyDown = 10, KeyUp = 11,
	}

	public enum NSKey : ulong
	{
		A = 0x00, S = 0x01, D = 0x02, F = 0x03, H = 0x04, G = 0x05, Z = 0x06, X = 0x07, C = 0x08, V = 0x09, B = 0x0B, Q = 0x0C, W = 0x0D,
		E = 0x0E, R = 0x0F, Y = 0x10, T = 0x11, O = 0x1F, U = 0x20, I = 0x22, P = 0x23, L = 0x25, J = 0x26, K = 0x28, N = 0x2D, M = 0x2E,
		Return = 0x24, Escape = 0x35, Enter = 0x4C, Home = 0x73, PageUp = 0x74, End = 0x77, PageDown = 0x79,
		LeftArrow = 0x7B, RightArrow = 0x7C, DownArrow = 0x7D, UpArrow = 0x7E,
		Left = LeftArrow, Right = RightArrow, Down = DownArrow, Up = UpArrow,
	}

	public class NSEvent : NSObject
	{
		nint windowNumber;

		public CGPoint LocationInWindow { get; private set; }
		public NSEventModifierMask ModifierFlags { get; private set; }
		public string Characters { get; private set; } = "";
		public ushort KeyCode { get; private set; }
		public nint ClickCount { get; private set; }
		public nfloat ScrollingDeltaX { get; private set; }
		public nfloat ScrollingDeltaY { get; private set; }
		public NSWindow Window => NSWindow.all.Find(w => w.WindowNumber == windowNumber);

		/// <summary>
		/// Only the location, modifier flags, window number, characters and key code are kept.
		/// AppKit's factory also records the event type, timestamp and repeat flag, which this stub
		/// drops.
		/// </summary>
		public static NSEvent KeyEvent(NSEventType type, CGPoint location, NSEventModifierMask flags, double time, nint wndNum, NSGraphicsContext context, string characters, string unmodCharacters, bool isARepeat, ushort code)
			=> new NSEvent { LocationInWindow = location, ModifierFlags = flags, windowNumber = wndNum, Characters = characters ?? "", KeyCode = code };

		/// <summary>
		/// The type, timestamp, event number and pressure are dropped here, while AppKit keeps them
		/// on the event.
		/// </summary>
		public static NSEvent MouseEvent(NSEventType type, CGPoint location, NSEventModifierMask flags, double time, nint wndNum, NSGraphicsContext context, nint eventNumber, nint clickCount, float pressure)
			=> new NSEvent { LocationInWindow = location, ModifierFlags = flags, windowNumber = wndNum, ClickCount = clickCount };
	}
}
