// Stand-in for Xamarin.Mac (AppKit): controls, cells and their delegates, written from what GalroVex calls; they keep state and draw nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public enum NSTextAlignment : ulong { Left = 0, Right = 1, Center = 2 }
	public enum NSCellStateValue : long { Mixed = -1, Off = 0, On = 1 }
	public enum NSButtonType : ulong { MomentaryChange = 5, OnOff = 6, MomentaryPushIn = 7, Switch = 3, Radio = 4 }
	public enum NSBezelStyle : ulong { Rounded = 1, RegularSquare = 2, ShadowlessSquare = 6, Circular = 7, TexturedRounded = 11, RoundRect = 12, RecessedDisclosure = 16 }
	public enum NSCellImagePosition : ulong { ImageAbove = 5 }
	public enum NSImageScale : ulong { ProportionallyDown = 0, ProportionallyUpOrDown = 3 }
	public enum NSImageAlignment : ulong { Center = 0 }
	public enum NSSliderType : ulong { Linear = 0 }
	public enum NSDatePickerStyle : ulong { TextFieldAndStepper = 0 }
	public enum NSDatePickerMode : ulong { Single = 0 }
	[Flags]
	public enum NSDatePickerElementFlags : ulong { HourMinute = 0x000c, YearMonthDay = 0x00c0, YearMonthDateDay = 0x00e0 }

	public class NSCell : NSObject
	{
		public string Title { get; set; } = "";
		public NSFont Font { get; set; }
		public NSTextAlignment Alignment { get; set; }
	}
	public class NSActionCell : NSCell { }
	public class NSButtonCell : NSActionCell { }
	public class NSTextFieldCell : NSActionCell { }

	public class NSControl : NSView
	{
		string stringValue = "";
		public NSControl() { }
		public NSControl(CGRect frameRect) : base(frameRect) { }
		public NSControl(IntPtr handle) : base(handle) { }
		public NSControl(NSCoder coder) : base(coder) { }
		public event EventHandler Activated;
		/// <summary>
		/// In this stub Action only stores the selector, and a click just raises Activated; in
		/// AppKit an activated control sends its action message to its target.
		/// </summary>
		public Selector Action { get; set; }
		public virtual string StringValue { get => stringValue; set => stringValue = value ?? ""; }
		public virtual double DoubleValue
		{
			get => double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
			set => StringValue = value.ToString(CultureInfo.InvariantCulture);
		}
		public virtual int IntValue { get => (int)DoubleValue; set => DoubleValue = value; }
		public virtual float FloatValue { get => (float)DoubleValue; set => DoubleValue = value; }
		public virtual nint IntegerValue { get => (nint)DoubleValue; set => DoubleValue = value; }
		public nint NIntValue { get => IntegerValue; set => IntegerValue = value; }
		public virtual bool Enabled { get; set; } = true;
		public virtual NSFont Font { get; set; } = NSFont.SystemFontOfSize(13);
		public virtual NSTextAlignment Alignment { get; set; }
		/// <summary>
		/// Does nothing in this stub, whereas AppKit resizes the control to fit its cell's content.
		/// </summary>
		public virtual void SizeToFit() { }
		public virtual void PerformClick(NSObject sender) => OnActivated();
		protected void OnActivated() => Activated?.Invoke(this, EventArgs.Empty);
	}

	public class NSButton : NSControl
	{
		readonly NSButtonCell cell = new NSButtonCell { Title = "Button" };
		NSCellStateValue state;
		public NSButton() { }
		public NSButton(CGRect frameRect) : base(frameRect) { }
		public NSButton(NSCoder coder) : base(coder) { }
		public new NSButtonCell Cell => cell;
		public NSButtonType ButtonType { get; private set; } = NSButtonType.MomentaryPushIn;
		public void SetButtonType(NSButtonType aType) => ButtonType = aType;
		public virtual string Title { get => cell.Title; set => cell.Title = value ?? ""; }
		public virtual NSCellStateValue State
		{
			get => state;
			set
			{
				state = value;
				if (value == NSCellStateValue.On && ButtonType == NSButtonType.Radio && Superview != null)
					foreach (NSView v in Superview.Subviews)
						if (v != this && v is NSButton b && b.ButtonType == NSButtonType.Radio)
							b.state = NSCellStateValue.Off;
			}
		}
		public override string StringValue { get => ((int)State).ToString(); set => DoubleValue = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0; }
		public override double DoubleValue { get => (double)State; set => State = value > 0 ? NSCellStateValue.On : value < 0 && AllowsMixedState ? NSCellStateValue.Mixed : NSCellStateValue.Off; }
		public bool AllowsMixedState { get; set; }
		public NSBezelStyle BezelStyle { get; set; }
		public bool Bordered { get; set; } = true;
		public NSImage Image { get; set; }
		public NSCellImagePosition ImagePosition { get; set; }
		public NSImageScale ImageScaling { get; set; }
		public string KeyEquivalent { get; set; } = "";
		public NSColor ContentTintColor { get; set; }
		/// <summary>
		/// This stub clicks at once on mouse-down, while AppKit tracks the mouse and clicks only
		/// when the button is released inside the button.
		/// </summary>
		public override void MouseDown(NSEvent theEvent) => PerformClick(this);
		public override void PerformClick(NSObject sender)
		{
			if (!Enabled || Hidden)
				return;
			if (ButtonType == NSButtonType.Radio)
				State = NSCellStateValue.On;
			else if (ButtonType == NSButtonType.Switch || ButtonType == NSButtonType.OnOff)
				State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
			OnActivated();
		}
	}

	public class NSTextFieldDelegate : NSObject
	{
		public virtual void Changed(NSNotification notification) { }
	}

	public class NSTextField : NSControl
	{
		public NSTextField() { }
		public NSTextField(CGRect frameRect) : base(frameRect) { }
		public NSTextField(IntPtr handle) : base(handle) { }
		public NSTextField(NSCoder coder) : base(coder) { }
		public event EventHandler Changed;
		public event EventHandler EditingEnded;
		public NSTextFieldDelegate Delegate { get; set; }
		public bool Editable { get; set; } = true;
		public bool Selectable { get; set; } = true;
		public bool Bordered { get; set; } = true;
		public bool DrawsBackground { get; set; } = true;
		public NSColor BackgroundColor { get; set; } = NSColor.White;
		public NSColor TextColor { get; set; } = NSColor.Black;
		public string PlaceholderString { get; set; }
		public NSText CurrentEditor { get; } = new NSText();
		public override void SizeToFit() => SetFrameSize(TextMetric.Size(StringValue, Font?.PointSize ?? 12));
		public virtual void TextDidChange(NSNotification notification) => Changed?.Invoke(this, EventArgs.Empty);
	}

	public class NSSecureTextField : NSTextField
	{
		public NSSecureTextField(IntPtr handle) : base(handle) { }
		public NSSecureTextField(CGRect frameRect) : base(frameRect) { }
	}

	public class NSComboBoxDataSource : NSObject
	{
		public virtual nint ItemCount(NSComboBox comboBox) => 0;
		public virtual NSObject ObjectValueForItem(NSComboBox comboBox, nint index) => null;
		public virtual nint IndexOfItem(NSComboBox comboBox, string value) => -1;
		public virtual string CompletedString(NSComboBox comboBox, string uncompletedString) => null;
	}

	public class NSComboBoxDelegate : NSTextFieldDelegate
	{
		public virtual void SelectionChanged(NSNotification notification) { }
	}

	public class NSComboBox : NSTextField
	{
		readonly List<NSObject> items = new List<NSObject>();
		public NSComboBox() { }
		public NSComboBox(CGRect frameRect) : base(frameRect) { }
		public NSComboBox(NSCoder coder) : base(coder) { }
		public event EventHandler SelectionChanged;
		public bool UsesDataSource { get; set; }
		public NSComboBoxDataSource DataSource { get; set; }
		public new NSComboBoxDelegate Delegate { get => base.Delegate as NSComboBoxDelegate; set => base.Delegate = value; }
		public bool Completes { get; set; }
		public nint VisibleItems { get; set; } = 5;
		public nint SelectedIndex { get; private set; } = -1;
		bool FromSource => UsesDataSource && DataSource != null;
		public nint Count => FromSource ? DataSource.ItemCount(this) : items.Count;
		public NSObject GetItemObject(nint index) => FromSource ? DataSource.ObjectValueForItem(this, index) : items[(int)index];
		public NSObject SelectedValue => SelectedIndex >= 0 && SelectedIndex < Count ? GetItemObject(SelectedIndex) : null;
		public void Add(params NSObject[] items) => this.items.AddRange(items);
		public void RemoveAll() { items.Clear(); SelectedIndex = -1; }
		public nint IndexOf(NSObject obj)
		{
			if (FromSource)
				return DataSource.IndexOfItem(this, obj?.ToString());
			return items.FindIndex(o => o != null && (o.Equals(obj) || o.ToString() == obj?.ToString()));
		}
		public void Select(NSObject obj) => SelectItem(IndexOf(obj));
		public void SelectItem(nint index)
		{
			if (index < 0 || index >= Count)
			{
				SelectedIndex = -1;
				return;
			}
			SelectedIndex = index;
			NSObject o = GetItemObject(index);
			StringValue = o is NSAttributedString a ? a.Value : o?.ToString();
			Delegate?.SelectionChanged(NSNotification.FromName("NSComboBoxSelectionDidChangeNotification", this));
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>
		/// Scrolls nothing in this stub, unlike AppKit, which moves that item to the top of the
		/// combo box's pop-up list.
		/// </summary>
		public void ScrollItemAtIndexToTop(nint index) { }
	}

	public class NSSlider : NSControl
	{
		double value;
		public NSSlider() { }
		public NSSlider(CGRect frameRect) : base(frameRect) { }
		public NSSliderType SliderType { get; set; }
		public double MinValue { get; set; }
		public double MaxValue { get; set; } = 1;
		public override double DoubleValue { get => Math.Max(MinValue, Math.Min(MaxValue, value)); set => this.value = value; }
		public override string StringValue { get => DoubleValue.ToString(CultureInfo.InvariantCulture); set => DoubleValue = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0; }
	}

	public class NSStepper : NSControl
	{
		double value;
		public NSStepper() { }
		public NSStepper(CGRect frameRect) : base(frameRect) { }
		public double MinValue { get; set; }
		public double MaxValue { get; set; } = 59;
		public double Increment { get; set; } = 1;
		public bool ValueWraps { get; set; } = true;
		public override double DoubleValue { get => Math.Max(MinValue, Math.Min(MaxValue, value)); set => this.value = value; }
		public override string StringValue { get => DoubleValue.ToString(CultureInfo.InvariantCulture); set => DoubleValue = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0; }
	}

	public class NSColorWell : NSControl
	{
		public NSColorWell(CGRect frameRect) : base(frameRect) { }
		public NSColor Color { get; set; } = NSColor.White;
	}

	public class NSDatePicker : NSControl
	{
		public NSDatePicker(CGRect frameRect) : base(frameRect) { }
		public NSDate DateValue { get; set; } = NSDate.Now;
		public NSDatePickerStyle DatePickerStyle { get; set; }
		public NSDatePickerMode DatePickerMode { get; set; }
		public NSDatePickerElementFlags DatePickerElements { get; set; }
		public bool Bezeled { get; set; } = true;
		public bool Bordered { get; set; }
		public bool DrawsBackground { get; set; }
		public NSObject WeakDelegate { get; set; }
	}

	public class NSImageView : NSControl
	{
		public NSImageView() { }
		public NSImageView(CGRect frameRect) : base(frameRect) { }
		public NSImage Image { get; set; }
		public NSImageScale ImageScaling { get; set; }
		public NSImageAlignment ImageAlignment { get; set; }
		public override void SizeToFit() { if (Image != null) SetFrameSize(Image.Size); }
	}
}
