// Stand-in for Xamarin.Mac's CoreGraphics and ObjCRuntime namespaces (macOS only; no Cocoa on Linux):
// CGRect as the frames this app passes to controls; ObjCRuntime is only named in a using line (an assembly
// shows a namespace only when it holds a type, hence the one empty class).
namespace CoreGraphics
{
	public struct CGRect
	{
		public double X, Y, Width, Height;
		public CGRect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
	}
}

namespace ObjCRuntime
{
	static class Runtime
	{
	}
}
