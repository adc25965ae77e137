/*
 * Password field that keeps the real text in Value and shows one ● per character; each edit
 * compares the shown bullets with Value to rebuild it, then masks the field again.
 */
using System;
using AppKit;


namespace GalroVex
{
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
				StringValue = starFiller(Value.Length);
		}

		/// <summary>
		/// Keeps the old characters under the leading and trailing bullets and takes the typed text
		/// between them; for example, old "abc" and shown "●●x●" give head 2 and tail 1, so the
		/// result is "abxc".
		/// </summary>
		private string mergeTyped(string shown, string old)
		{
			int head = 0;
			while (head < shown.Length && head < old.Length && shown[head] == '●')
				head++;
			int tail = 0;
			while (tail < shown.Length - head && tail < old.Length - head && shown[shown.Length - 1 - tail] == '●')
				tail++;
			return old.Substring(0, head) + shown.Substring(head, shown.Length - head - tail) + old.Substring(old.Length - tail);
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
				Value+= tmp;
			}
			else if (StarLength >= xLen)
			{
				Value = mergeTyped(tmp, Value);
			}
			else
			{
				// When the shown text gets shorter, only the first StarLength stored characters
				// are kept.
				Value = Value.Substring(0, StarLength);
			}
			setStars();
		}
	}
}
