// Stand-in for Xamarin.Mac: classic Xamarin.Mac puts the native float type nfloat in System.
using System.Globalization;

namespace System
{
	public struct nfloat : IComparable, IComparable<nfloat>, IEquatable<nfloat>, IFormattable
	{
		readonly double v;
		public nfloat(double value) { v = value; }
		public nfloat(float value) { v = value; }
		public static readonly nfloat MaxValue = new nfloat(double.MaxValue);
		public static implicit operator nfloat(int x) => new nfloat(x);
		public static implicit operator nfloat(nint x) => new nfloat((double)x);
		public static implicit operator nfloat(float x) => new nfloat(x);
		public static explicit operator nfloat(double x) => new nfloat(x);
		public static implicit operator double(nfloat x) => x.v;
		public static explicit operator float(nfloat x) => (float)x.v;
		public static explicit operator int(nfloat x) => (int)x.v;
		public static explicit operator nint(nfloat x) => (nint)x.v;
		public static nfloat operator -(nfloat a) => new nfloat(-a.v);
		public static nfloat operator +(nfloat a, nfloat b) => new nfloat(a.v + b.v);
		public static nfloat operator -(nfloat a, nfloat b) => new nfloat(a.v - b.v);
		public static nfloat operator *(nfloat a, nfloat b) => new nfloat(a.v * b.v);
		public static nfloat operator /(nfloat a, nfloat b) => new nfloat(a.v / b.v);
		public static bool operator ==(nfloat a, nfloat b) => a.v == b.v;
		public static bool operator !=(nfloat a, nfloat b) => a.v != b.v;
		public static bool operator <(nfloat a, nfloat b) => a.v < b.v;
		public static bool operator >(nfloat a, nfloat b) => a.v > b.v;
		public static bool operator <=(nfloat a, nfloat b) => a.v <= b.v;
		public static bool operator >=(nfloat a, nfloat b) => a.v >= b.v;
		public static nfloat Parse(string s) => new nfloat(double.Parse(s, CultureInfo.CurrentCulture));
		public int CompareTo(object o) => o is nfloat f ? v.CompareTo(f.v) : v.CompareTo(o);
		public int CompareTo(nfloat o) => v.CompareTo(o.v);
		public bool Equals(nfloat o) => v.Equals(o.v);
		public override bool Equals(object o) => o is nfloat f && v.Equals(f.v);
		public override int GetHashCode() => v.GetHashCode();
		public override string ToString() => v.ToString();
		public string ToString(string format, IFormatProvider p) => v.ToString(format, p);
	}
}
