// Stand-in for Xamarin.Mac (AppKit): written from what GalroVex calls; it keeps state and draws nothing.
using System;

namespace AppKit
{
    public class NSResponder : Foundation.NSObject {}
    public class NSView : NSResponder {}
    public class NSControl : NSView {}
    public class NSCell : Foundation.NSObject {}
    public class NSActionCell : NSCell {}
    public class NSButtonCell : NSActionCell {}
    public class NSTextFieldCell : NSActionCell {}
    public class NSButton : NSControl {}
    public class NSTextField : NSControl {}
    public class NSSecureTextField : NSTextField {}
    public class NSComboBox : NSTextField {}
    public class NSComboBoxDataSource : Foundation.NSObject {}
    public class NSComboBoxDelegate : Foundation.NSObject {}
    public class NSTextFieldDelegate : Foundation.NSObject {}
    public class NSSlider : NSControl {}
    public class NSStepper : NSControl {}
    public class NSBox : NSView {}
    public class NSImageView : NSControl {}
    public class NSImage : Foundation.NSObject {}
    public class NSScrollView : NSView {}
    public class NSClipView : NSView {}
    public class NSScroller : NSControl {}
    public class NSTabView : NSView {}
    public class NSTabViewItem : Foundation.NSObject {}
    public class NSTabViewDelegate : Foundation.NSObject {}
    public class NSColorWell : NSControl {}
    public class NSDatePicker : NSControl {}
    public class NSStackView : NSView {}
    public class NSCollectionView : NSView {}
    public class NSTextView : NSView {}
    public class NSTextViewDelegate : Foundation.NSObject {}
    public class NSTextStorage : Foundation.NSMutableAttributedString {}
    public class NSTextContainer : Foundation.NSObject {}
    public class NSLayoutManager : Foundation.NSObject {}
    public class NSAppearance : Foundation.NSObject {}
    public class NSCursor : Foundation.NSObject {}
}
