using System;

namespace GalroVex
{
	/// <summary>
	/// The exception that is thrown when a file is invalid.
	/// </summary>
	public class IniFileReaderNotInitializedException : System.ApplicationException
	{
		/// <summary>
		/// The text is fixed, and the constructor takes no message.
		/// </summary>
		public override string Message
		{
			get
			{
				return "The IniFileReader instance has not been properly initialized.";
			}
		}

		public IniFileReaderNotInitializedException() : base()
		{
		}
	}
}
