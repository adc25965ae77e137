namespace GalroVex
{
	// Mac virtual key codes compared with NSEvent.KeyCode.
	internal enum VKeys : ushort
	{
		SPACE = 49,
		CTRL_RIGHT = 124
	}

	// Kind of a hot spot in the repertorisation chart, kept in RxHyperLink.nIndex (K, C and E marks).
	internal enum RxHyperLinkType
	{
		RxKeynote,
		RxConcomitant,
		RxEtherRx
	}
}
