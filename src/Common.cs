using System;


using Nevron.Nov.Dom;
using Nevron.Nov.Presentation;

namespace GalroVex {
	/// <summary>
	/// Genuine Status.
	/// </summary>
	public enum IsGenuineResult : int {
		/// <summary>
		/// No explicit values, so Genuine is 0 and later members count up by one.
		/// </summary>
		Genuine,                	// genuine
		GenuineFeaturesChanged,		// verified and changed book/dictation
		NotGenuine,             	// not genuine
		NotGenuineInVM,         	// not genuine because the os is running under vm
		/// <summary>
		///  Internet Fehler!
		/// </summary>
		InternetError
	};

	/// <summary>
	/// Trusted Authority flags.
	/// </summary>
	[Flags]
	public enum TA_Flags : uint {
		/// <summary>
		/// Each flag is a single bit, so values can be combined with bitwise OR.
		/// </summary>
		TA_SYSTEM               = 0x0001,   // for the hardware
		TA_USER                 = 0x0002,   // for the user
		TA_DISALLOW_VM          = 0x0004,   // disallow running under vm
		/// <summary>
		/// 0x0008 is left unused; the trial flags take the next higher bits.
		/// </summary>
		TA_UNVERIFIED_TRIAL     = 0x0010,   // unverified trial period (no book/dictation)
		TA_VERIFIED_TRIAL       = 0x0020    // verified trial period (book and dictation IDs provided)
	}

	/// <summary>
	/// Trusted Authority date check flags.
	/// </summary>
	[Flags]
	public enum TA_DateCheckFlags : uint {
		TA_HAS_NOT_EXPIRED = 0x00000001
	}
}
