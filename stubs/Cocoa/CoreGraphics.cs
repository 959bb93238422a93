// Stand-in for Xamarin.Mac's CoreGraphics and ObjCRuntime namespaces (macOS only; no Cocoa on Linux):
// CGRect, the frames this app passes to controls (nothing is drawn, so a frame keeps nothing); ObjCRuntime is
// only named in a using line (an assembly shows a namespace only when it holds a type, hence the one empty class).
namespace CoreGraphics
{
	public struct CGRect
	{
		public CGRect(double x, double y, double width, double height) { }
	}
}

namespace ObjCRuntime
{
	static class Runtime
	{
	}
}
