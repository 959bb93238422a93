// Stand-in for Xamarin.Mac's Foundation namespace (macOS Cocoa bindings; there is no Cocoa on Linux):
// plain managed classes with the members this app calls. Main-thread calls go to the loop of AppKit.NSApplication.
using System;
using System.Collections.Generic;

namespace Foundation
{
	public class NSObject
	{
		public void BeginInvokeOnMainThread(Action action) { AppKit.NSApplication.Post(action, false); }
		public void InvokeOnMainThread(Action action) { AppKit.NSApplication.Post(action, true); }
	}

	public class NSString : NSObject
	{
		readonly string value;
		public NSString(string str) { value = str; }
		public override string ToString() { return value; }
	}

	public class NSUrl : NSObject
	{
		public NSUrl(string path) { Path = path; }
		public string Path { get; }
	}

	public struct NSRange
	{
		/// <summary>
		/// Location and length are dropped here, unlike Foundation's NSRange, which keeps them.
		/// </summary>
		public NSRange(nint location, nint length) { }
	}

	public class NSAttributedString : NSObject
	{
		public NSAttributedString(string str) { Value = str; }
		public string Value { get; }
	}

	public class NSMutableAttributedString : NSAttributedString
	{
		public NSMutableAttributedString(string str) : base(str) { }
		/// <summary>
		/// Does nothing here, unlike Cocoa, which sets the attribute over the range.
		/// </summary>
		public void AddAttribute(NSString attributeName, NSObject value, NSRange range) { }
	}

	public class NSNotification : NSObject
	{
		internal NSNotification() { }
	}

	// Observers are called at once on the posting thread, as Cocoa's notification center does.
	public class NSNotificationCenter : NSObject
	{
		public static NSNotificationCenter DefaultCenter { get; private set; } = new NSNotificationCenter();
		internal static void Reset() { DefaultCenter = new NSNotificationCenter(); }
		readonly List<(string name, Action<NSNotification> handler)> observers = new List<(string, Action<NSNotification>)>();

		/// <summary>
		/// fromObject is ignored here, unlike Cocoa, which then delivers only the notifications
		/// posted by that object.
		/// </summary>
		public NSObject AddObserver(NSString aName, Action<NSNotification> notify, NSObject fromObject = null)
		{
			lock (observers) observers.Add((aName.ToString(), notify));
			return new NSObject();
		}

		public void PostNotificationName(string aName, NSObject anObject)
		{
			List<Action<NSNotification>> handlers = new List<Action<NSNotification>>();
			lock (observers)
				foreach (var o in observers)
					if (o.name == aName) handlers.Add(o.handler);
			var n = new NSNotification();
			foreach (var h in handlers) h(n);
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class OutletAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ActionAttribute : Attribute
	{
		public ActionAttribute(string selector) { Selector = selector; }
		public string Selector { get; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public string Name { get; }
	}
}
