using AppKit;
using CoreGraphics;
using Nevron.Nov.Mac;
using Nevron.Nov.Text;

namespace GalroVex
{
	// The quick-repertory panel (chapter 1701) and the note a tile's "i" button shows.
	public class QRepView : NSView
	{
		internal NRichTextView rtf = new NRichTextView();
		internal NNovWidgetHost nhMyNote;
		internal int nTag;

		public QRepView(CGRect rect) : base(rect)
		{
			nhMyNote = new NNovWidgetHost(rtf) { Hidden = true };
		}

		public override void ViewDidEndLiveResize()
		{
			nhMyNote.Hidden = true;
			if (ModDeclare.qItem != null && ModDeclare.qItem.Length > 0)
				ModMain.ReCalculateQRep();
			SetNeedsDisplayInRect(Frame);
		}
	}
}
