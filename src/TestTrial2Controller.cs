/*
 * Controller for the expired-key window: the parameterless constructor loads the nib named
 * TestTrial2, and Window returns its window typed as TestTrial2.
 */
using Foundation;
using System;
using System.CodeDom.Compiler;

namespace GalroVex
{
	[Register ("TestTrial2Controller")]
	public class TestTrial2Controller : AppKit.NSWindowController
	{
		public TestTrial2Controller (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public TestTrial2Controller (Foundation.NSCoder coder) : base (coder)
		{
		}

		public TestTrial2Controller () : base ("TestTrial2")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
		
		/// <summary>
		/// The cast throws if the nib's window is not a TestTrial2.
		/// </summary>
		public new TestTrial2 Window {
			get { return (TestTrial2)base.Window; }
		}
	}
}
