using System;
using AppKit;


namespace GalroVex
{
	/// <summary>
	/// Text field that shows only ● characters while the typed text is held in Value.
	/// </summary>
	public class PasswordEntryCell : NSTextField
	{
		private string _value;
		public string Value
		{
			get { return _value; }
			set
			{
				_value = value;
				setStars();
			}	
		}

		private string starFiller(int count)
		{
			string tmp = "";
			while(count > 0)
			{
				count--;
				tmp += "●";
			}
			return tmp;
		}
		private void setStars()
		{
				// Replaces the visible text with one ● per character currently displayed.
				StringValue = starFiller(StringValue.Length);
		}

		public PasswordEntryCell()
		{
			Value = "";
			Changed += PasswordEntryCell_Changed;
		}

		private void PasswordEntryCell_Changed(object sender, EventArgs e)
		{
			int StarLength = StringValue.Length;
			string tmp = StringValue;
			int xLen = Value.Length;
			if (StarLength==0 && xLen==0)
			{
				Value+= tmp.Substring(StarLength - 1);
			}
			else if (StarLength >= xLen)
			{
				// The field grew, so its last character is the newly typed one and is appended to
				// Value.
				Value += tmp.Substring(StarLength - 1);
			}
			else
			{
				// A shorter field means a deletion, so Value is cut to the displayed length.
				Value = Value.Substring(0, StarLength);
			}
			setStars();
		}
	}
}
