// Stand-in for Xamarin.Mac (Foundation): written from what GalroVex calls; it keeps state and draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

namespace Foundation
{
	public class NSObject : IDisposable
	{
		public NSObject() { }
		public NSObject(IntPtr handle) { }
		public NSObject(NSCoder coder) { }
		/// <summary>
		/// Dispose here only suppresses finalization, while Xamarin.Mac's Dispose also releases the
		/// reference to the native object.
		/// </summary>
		public void Dispose() => GC.SuppressFinalize(this);
		public virtual void AwakeFromNib() { }
		public virtual void DidChangeValue(string forKey) { }
		public virtual void DidChange(NSString forKey, NSKeyValueSetMutationKind mutationKind, NSSet objects) { }
		/// <summary>
		/// This is empty in this stub, so the selector is never sent, whereas Xamarin.Mac performs
		/// it on the given thread.
		/// </summary>
		public virtual void PerformSelector(Selector selector, NSThread onThread, NSObject withObject, bool waitUntilDone) { }
		/// <summary>
		/// Any value that is not an NSObject becomes an NSString of its ToString() here, whereas
		/// Xamarin.Mac turns numbers and booleans into NSNumber.
		/// </summary>
		public static NSObject FromObject(object obj) => obj as NSObject ?? (obj == null ? null : new NSString(obj.ToString()));
		public void BeginInvokeOnMainThread(Action action) => RunLoop.Post(action);
	}

	public class NSCoder : NSObject { }
	public class NSThread : NSObject { }
	public class NSSet : NSObject { }

	public class NSString : NSObject
	{
		readonly string value;
		public NSString() { value = ""; }
		public NSString(string str) { value = str ?? ""; }
		public nint Length => value.Length;
		public static implicit operator string(NSString s) => s?.value;
		public static implicit operator NSString(string s) => s == null ? null : new NSString(s);
		public override string ToString() => value;
		public override bool Equals(object o) => o is NSString s && s.value == value;
		public override int GetHashCode() => value.GetHashCode();
		public NSData Encode(NSStringEncoding enc, bool allowLossyConversion = false) => NSData.FromArray(GetEncoding(enc).GetBytes(value));
		public static NSString FromData(NSData data, NSStringEncoding enc) => new NSString(GetEncoding(enc).GetString(data.ToArray()));
		static Encoding GetEncoding(NSStringEncoding enc) => enc switch
		{
			NSStringEncoding.ASCIIStringEncoding => Encoding.ASCII,
			NSStringEncoding.Unicode or NSStringEncoding.UTF16LittleEndian => Encoding.Unicode,
			_ => Encoding.UTF8,
		};
		/// <summary>
		/// The size is estimated, not measured: each character of the longest line counts 0.6 of
		/// the font size and each line counts 1.2, with 12 points when there is no font, so "abc"
		/// at 10 points gives 18 by 12.
		/// </summary>
		public CGSize StringSize(NSStringAttributes attributes) => TextMetric.Size(value, TextMetric.FontSize(attributes));
		/// <summary>
		/// All drawing methods here are empty, whereas AppKit renders the text into the current
		/// graphics context.
		/// </summary>
		public void DrawAtPoint(CGPoint point, NSStringAttributes attributes) { }
		public void DrawAtPoint(CGPoint point, NSDictionary attributes) { }
		public void DrawInRect(CGRect rect, NSStringAttributes attributes) { }
		public void DrawString(CGPoint point, NSDictionary attributes) { }
	}

	static class TextMetric
	{
		public static nfloat FontSize(NSStringAttributes a) => a?.Font != null ? a.Font.PointSize : 12;
		public static CGSize Size(string s, nfloat fontSize)
		{
			string[] lines = (s ?? "").Replace("\r\n", "\n").Split('\n', '\r');
			return new CGSize(0.6 * fontSize * lines.Max(l => l.Length), 1.2 * fontSize * lines.Length);
		}
		public static CGRect Bounds(string s, nfloat fontSize, nfloat width)
		{
			int n = 0;
			double w = 0, cw = 0.6 * fontSize;
			foreach (string l in (s ?? "").Replace("\r\n", "\n").Split('\n', '\r'))
			{
				double lw = cw * l.Length;
				n += width > 0 && lw > width ? (int)Math.Ceiling(lw / width) : 1;
				w = Math.Max(w, width > 0 ? Math.Min(lw, width) : lw);
			}
			return new CGRect(0, 0, w, 1.2 * fontSize * n);
		}
	}

	public enum NSStringDrawingOptions : ulong { UsesLineFragmentOrigin = 1 }

	public class NSAttributedString : NSObject
	{
		protected string text;
		internal NSStringAttributes attributes;
		public NSAttributedString(string str) { text = str ?? ""; }
		public NSAttributedString(string str, NSStringAttributes attributes) : this(str) { this.attributes = attributes; }
		public string Value => text;
		public nint Length => text.Length;
		/// <summary>
		/// Text wraps by width alone, not at word breaks: 20 characters at 10 points are 120 wide,
		/// so a width of 50 gives 3 lines in a 50 by 36 rectangle.
		/// </summary>
		public CGRect BoundingRectWithSize(CGSize size, NSStringDrawingOptions options) => TextMetric.Bounds(text, TextMetric.FontSize(attributes), size.Width);
		public override string ToString() => text;
	}

	public class NSMutableAttributedString : NSAttributedString
	{
		public NSMutableAttributedString() : base("") { }
		public NSMutableAttributedString(string str) : base(str) { }
		public NSMutableAttributedString(NSAttributedString other) : base(other.Value) { attributes = other.attributes; }
		/// <summary>
		/// Only one attribute set is kept for the whole text, the first one given, whereas AppKit
		/// keeps attributes per range.
		/// </summary>
		public void Append(NSAttributedString s) { text += s.Value; attributes ??= s.attributes; }
		public void BeginEditing() { }
		public void EndEditing() { }
		public void ApplyFontTraits(NSFontTraitMask traitMask, NSRange range) { }
	}

	public struct NSRange
	{
		public nint Location, Length;
		public NSRange(nint start, nint len) { Location = start; Length = len; }
	}

	public class NSDate : NSObject
	{
		readonly DateTime utc;
		NSDate(DateTime dt) { utc = dt.Kind == DateTimeKind.Utc ? dt : dt.ToUniversalTime(); }
		public static NSDate Now => new NSDate(DateTime.UtcNow);
		public static explicit operator NSDate(DateTime dt) => new NSDate(dt);
		public static explicit operator DateTime(NSDate d) => d.utc;
		public override string ToString() => utc.ToString("yyyy-MM-dd HH:mm:ss +0000", System.Globalization.CultureInfo.InvariantCulture);
	}

	public class NSUrl : NSObject
	{
		readonly string url;
		public NSUrl(string urlString) { url = urlString; }
		public NSUrl(string path, bool isDir) { url = new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri; }
		public static NSUrl FromFilename(string path) => new NSUrl(path, false);
		public string Path => Uri.TryCreate(url, UriKind.Absolute, out Uri u) && u.IsFile ? u.LocalPath : url;
		public override string ToString() => url;
	}

	public class NSData : NSObject
	{
		byte[] bytes = Array.Empty<byte>();
		public static NSData FromArray(byte[] b) => new NSData { bytes = (byte[])b.Clone() };
		public byte[] ToArray() => (byte[])bytes.Clone();
	}

	public class NSNotification : NSObject
	{
		public NSObject Object { get; private set; }
		public static NSNotification FromName(string name, NSObject obj) => new NSNotification { Object = obj };
	}

	public class NSDictionary : NSObject
	{
		internal readonly Dictionary<NSObject, NSObject> items = new Dictionary<NSObject, NSObject>();
		public NSDictionary() { }
		public static NSDictionary FromObjectsAndKeys(NSObject[] objects, NSObject[] keys)
		{
			var d = new NSDictionary();
			for (int i = 0; i < keys.Length; i++) d.items[keys[i]] = objects[i];
			return d;
		}
		public NSObject this[NSObject key] => key != null && items.TryGetValue(key, out NSObject v) ? v : null;
		public NSObject this[string key] => this[(NSObject)new NSString(key)];
	}

	public class NSBundle : NSObject
	{
		public static NSBundle MainBundle { get; } = new NSBundle();
		public string BundlePath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("GALROVEX_BUNDLE");
				if (!string.IsNullOrEmpty(env)) return env.TrimEnd('/');
				string dir = System.IO.Path.GetDirectoryName(typeof(NSBundle).Assembly.Location).TrimEnd('/');
				if (dir.EndsWith("Contents/MonoBundle")) return System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(dir));
				return System.IO.Path.Combine(AppContext.BaseDirectory, "GalroVex.app");
			}
		}
		public string ResourcePath => BundlePath + "/Contents/Resources";
		public NSDictionary InfoDictionary
		{
			get
			{
				var d = new NSDictionary();
				string plist = BundlePath + "/Contents/Info.plist";
				if (File.Exists(plist))
				{
					var keys = System.Xml.Linq.XDocument.Load(plist).Descendants("key");
					foreach (var k in keys)
						if (k.NextNode is System.Xml.Linq.XElement v && v.Name == "string") d.items[new NSString(k.Value)] = new NSString(v.Value);
				}
				else d.items[new NSString("CFBundleShortVersionString")] = new NSString(System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0");
				return d;
			}
		}
		public static bool LoadNib(string nibName, NSObject owner) => NibLoader.Load(nibName, owner) != null;
	}

	public class NSSortDescriptor : NSObject
	{
		public string Key { get; }
		public bool Ascending { get; }
		public NSSortDescriptor(string key, bool ascending) { Key = key; Ascending = ascending; }
	}

	public class NSLocale : NSObject
	{
		public static NSLocale CurrentLocale => new NSLocale();
		public string LanguageCode => System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
		public string CountryCode
		{
			get { try { return new System.Globalization.RegionInfo(System.Globalization.CultureInfo.CurrentCulture.Name).TwoLetterISORegionName; } catch (ArgumentException) { return "US"; } }
		}
	}

	public static class NSSearchPath
	{
		public static string[] GetDirectories(NSSearchPathDirectory directory, NSSearchPathDomain domain, bool expandTilde = true)
		{
			string home = Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			string sub = directory switch
			{
				NSSearchPathDirectory.LibraryDirectory => "Library",
				NSSearchPathDirectory.DocumentDirectory => "Documents",
				NSSearchPathDirectory.ApplicationSupportDirectory => "Library/Application Support",
				_ => "",
			};
			return new[] { System.IO.Path.Combine(home, sub) };
		}
	}

	public class NSKeyedArchiver : NSObject
	{
		public static NSData ArchivedDataWithRootObject(NSObject root)
		{
			var sb = new StringBuilder("NSKeyedArchive\n" + root.GetType().AssemblyQualifiedName + "\n");
			// This writes a text list of the primitive, enum, string and nfloat fields instead of
			// calling the object's NSCoding methods as Cocoa does, and fields of any other type
			// are lost.
			foreach (FieldInfo f in NSKeyedUnarchiver.Fields(root.GetType()))
				sb.Append(f.Name).Append('=').Append(Convert.ToString(f.GetValue(root), System.Globalization.CultureInfo.InvariantCulture)).Append('\n');
			return NSData.FromArray(Encoding.UTF8.GetBytes(sb.ToString()));
		}
	}

	public class NSKeyedUnarchiver : NSObject
	{
		internal static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (; t != null && t != typeof(NSObject); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string) || f.FieldType == typeof(nfloat)) yield return f;
		}
		public static NSObject UnarchiveObject(NSData data)
		{
			string[] lines = Encoding.UTF8.GetString(data.ToArray()).Split('\n');
			if (lines.Length < 2 || lines[0] != "NSKeyedArchive") throw new ArgumentException("not a keyed archive");
			Type t = Type.GetType(lines[1], true);
			var obj = (NSObject)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			var fields = Fields(t).ToList();
			foreach (string line in lines.Skip(2))
			{
				int eq = line.IndexOf('=');
				FieldInfo f = eq < 0 ? null : fields.FirstOrDefault(x => x.Name == line.Substring(0, eq));
				if (f == null) continue;
				string v = line.Substring(eq + 1);
				var ci = System.Globalization.CultureInfo.InvariantCulture;
				f.SetValue(obj, f.FieldType == typeof(nfloat) ? (object)(nfloat)double.Parse(v, ci) : f.FieldType.IsEnum ? Enum.Parse(f.FieldType, v) : Convert.ChangeType(v, f.FieldType, ci));
			}
			return obj;
		}
	}

	public class NSIndexSet : NSObject
	{
		nuint[] items;
		public static NSIndexSet FromArray(nint[] indexes) => new NSIndexSet { items = indexes.Select(i => (nuint)i).Distinct().OrderBy(i => i).ToArray() };
		public nuint Count => (nuint)items.Length;
		public nuint[] ToArray() => (nuint[])items.Clone();
	}
	public enum NSKeyValueSetMutationKind { }
	public enum NSStringEncoding : ulong { ASCIIStringEncoding = 1, UTF8 = 4, Unicode = 10, UTF16LittleEndian = 2483028224 }
	public enum NSSearchPathDirectory : ulong { LibraryDirectory = 5, DocumentDirectory = 9, ApplicationSupportDirectory = 14 }
	public enum NSSearchPathDomain : ulong { User = 1 }

	[AttributeUsage(AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public string Name { get; }
		public RegisterAttribute(string name) { Name = name; }
	}

	public class ExportAttribute : Attribute
	{
		public string Selector { get; }
		public ExportAttribute(string selector) { Selector = selector; }
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class OutletAttribute : Attribute
	{
		public string Name { get; }
		public OutletAttribute() { }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ActionAttribute : Attribute
	{
		public ActionAttribute(string selector) { }
	}
}
