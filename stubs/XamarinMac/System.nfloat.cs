// Stand-in for Xamarin.Mac: classic Xamarin.Mac puts the native float type nfloat in System.
namespace System
{
    public struct nfloat {}
}
