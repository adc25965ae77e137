// Stand-in for Xamarin.Mac (Foundation): written from what GalroVex calls; it keeps state and draws nothing.
using System;

namespace Foundation
{
    public class NSObject : System.IDisposable { public void Dispose() { } }
    public class NSString : NSObject {}
    public class NSAttributedString : NSObject {}
    public class NSMutableAttributedString : NSAttributedString {}
    public struct NSRange {}
    public class NSDate : NSObject {}
    public class NSUrl : NSObject {}
    public class NSData : NSObject {}
    public class NSNotification : NSObject {}
    public class NSNotificationCenter : NSObject {}
    public class NSTimer : NSObject {}
    public class NSThread : NSObject {}
    public class NSRunLoop : NSObject {}
    public class NSBundle : NSObject {}
    public class NSCoder : NSObject {}
    public class NSSet : NSObject {}
    public class NSDictionary : NSObject {}
    public class NSArray : NSObject {}
    public class NSNumber : NSObject {}
    public class NSIndexSet : NSObject {}
    public class NSError : NSObject {}
    public class NSLocale : NSObject {}
    public class NSKeyedArchiver : NSObject {}
    public class NSKeyedUnarchiver : NSObject {}
    public class NSSortDescriptor : NSObject {}
    public enum NSKeyValueSetMutationKind { UnionSet, MinusSet, IntersectSet, SetSet }
    public enum NSStringEncoding : ulong { UTF8 = 4, Unicode = 10 }
    public enum NSSearchPathDirectory { DocumentDirectory = 9, ApplicationSupportDirectory = 14 }
    public enum NSSearchPathDomain { User = 1 }
    public class RegisterAttribute : System.Attribute {}
    public class ExportAttribute : System.Attribute {}
    public class OutletAttribute : System.Attribute {}
    public class ActionAttribute : System.Attribute {}
}
