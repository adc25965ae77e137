/*
 * Records whether an AppKit print operation succeeded, as reported through an Objective-C
 * callback.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace GalroVex
{
	class ClosePrintWindowObject : NSObject
	{
		public bool Success { get; set;}

		/// <summary>
		/// The Export attribute exposes this method to Objective-C under this selector; the two
		/// nint handles are ignored.
		/// </summary>
		[Export("printOperationDidRun:success:contextInfo:")]
		public void PrintOperationDidRun(nint printOperation, bool success , nint contextInfo)
		{
			this.Success = success;
		}
	}
}
