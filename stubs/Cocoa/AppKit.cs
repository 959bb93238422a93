// Stand-in for Xamarin.Mac's AppKit controls (macOS Cocoa; there is no Cocoa on Linux): plain classes that
// keep the state this app sets and reads (values, titles, items, hidden, enabled, check box state) and draw
// nothing. The window and its main loop live in NSApplication.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSCellStateValue : long { Mixed = -1, Off = 0, On = 1 }
	public enum NSButtonType : ulong { Switch = 3, Radio = 4, MomentaryPushIn = 7 }
	public enum NSAlertStyle : ulong { Warning = 0, Informational = 1, Critical = 2 }
	public enum NSLineBreakMode : ulong { TruncatingTail = 4 }
	public enum NSWindowButton : ulong { CloseButton = 0 }
	public enum NSImageName { Caution, StatusAvailable }

	public static class NSStringAttributeKey
	{
		public static readonly NSString ForegroundColor = new NSString("NSColor");
	}

	public class NSColor : NSObject
	{
		public static NSColor Clear { get; } = new NSColor();
		public static NSColor Blue { get; } = new NSColor();
		/// <summary>
		/// Colors carry no components in this stub, and FromCalibratedRgb ignores its arguments,
		/// unlike AppKit.
		/// </summary>
		public static NSColor FromCalibratedRgb(double red, double green, double blue) { return new NSColor(); }
	}

	public class NSImage : NSObject
	{
		/// <summary>
		/// Any name gives a new empty image in this stub, whereas AppKit returns null when no image
		/// of that name exists.
		/// </summary>
		public static NSImage ImageNamed(string name) { return new NSImage(); }
		public static NSImage ImageNamed(NSImageName name) { return ImageNamed(name.ToString()); }
	}

	public class NSResponder : NSObject
	{
		public NSResponder() { }
		public NSResponder(IntPtr handle) { }
		public virtual bool BecomeFirstResponder() { return true; }
	}

	public class NSView : NSResponder
	{
		internal NSView Superview;
		internal NSWindow window;
		internal readonly List<NSView> Subviews = new List<NSView>();

		public NSView() { }
		public NSView(CGRect frameRect) { }

		public bool Hidden { get; set; }
		public string ToolTip { get; set; }
		public string Identifier { get; set; }
		public NSWindow Window { get { return window ?? Superview?.Window; } }

		public void AddSubview(NSView aView) { aView.Superview = this; Subviews.Add(aView); }
	}

	public class NSCell : NSObject
	{
		public string Title { get; set; } = "";
	}

	public class NSButtonCell : NSCell
	{
		public NSColor BackgroundColor { get; set; }
		public NSAttributedString AttributedTitle { get { return new NSAttributedString(Title); } set { Title = value.Value; } }
	}

	public class NSPopUpButtonCell : NSButtonCell { }

	public class NSTextFieldCell : NSCell
	{
		public NSLineBreakMode LineBreakMode { get; set; }
	}

	public class NSControl : NSView
	{
		internal string ActionSelector;

		public NSControl() { }
		public NSControl(CGRect frameRect) : base(frameRect) { }

		public bool Enabled { get; set; } = true;
		public virtual string StringValue { get; set; } = "";
		public double DoubleValue
		{
			get { double d; return double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; }
			set { StringValue = value.ToString(CultureInfo.InvariantCulture); }
		}
	}

	public class NSTextField : NSControl
	{
		public NSTextField() { }
		public NSTextField(CGRect frameRect) : base(frameRect) { }

		public NSTextFieldCell Cell { get; set; } = new NSTextFieldCell();
		public NSColor BackgroundColor { get; set; }
		public bool Bordered { get; set; }
		public bool Editable { get; set; } = true;
		public bool Selectable { get; set; } = true;
		public string PlaceholderString { get; set; }
	}

	public class NSSecureTextField : NSTextField { }

	public class NSButton : NSControl
	{
		internal NSButtonType ButtonType = NSButtonType.MomentaryPushIn;

		public NSButton() { }
		public NSButton(CGRect frameRect) : base(frameRect) { }

		public event EventHandler Activated;

		public NSButtonCell Cell { get; set; } = new NSButtonCell();
		public string Title { get { return Cell.Title; } set { Cell.Title = value; } }
		public NSCellStateValue State { get; set; }
		public bool Bordered { get; set; } = true;
		public bool AllowsMixedState { get; set; }

		public void SetButtonType(NSButtonType aType) { ButtonType = aType; }
		/// <summary>
		/// SizeToFit does nothing in this stub, while AppKit resizes the button to fit its content.
		/// </summary>
		public void SizeToFit() { }

		// A press as AppKit makes it: a check box steps to its next state (on, off, mixed when allowed),
		// a radio button turns on; then the Activated handlers run (true), or else the action is sent (false).
		internal bool Press()
		{
			if (ButtonType == NSButtonType.Switch)
				State = State == NSCellStateValue.On ? NSCellStateValue.Off
					: State == NSCellStateValue.Off && AllowsMixedState ? NSCellStateValue.Mixed : NSCellStateValue.On;
			else if (ButtonType == NSButtonType.Radio)
				State = NSCellStateValue.On;
			if (Activated == null) return false;
			Activated(this, EventArgs.Empty);
			return true;
		}
	}

	public class NSMenuItem : NSObject
	{
		public NSMenuItem(string title) { Title = title; }
		public string Title { get; set; }
	}

	public class NSPopUpButton : NSButton
	{
		internal readonly List<NSMenuItem> Items = new List<NSMenuItem>();
		NSMenuItem selected;

		public NSPopUpButton() { Cell = new NSPopUpButtonCell(); }

		public NSMenuItem SelectedItem { get { return selected; } }
		public nint IndexOfSelectedItem { get { return Items.IndexOf(selected); } }
		public string TitleOfSelectedItem { get { return selected?.Title; } }

		// As AppKit: an item of the same title is removed first, so the title ends up last.
		public void AddItem(string title)
		{
			int i = Items.FindIndex(m => m.Title == title);
			if (i >= 0) RemoveItem((nint)i);
			Items.Add(new NSMenuItem(title));
			if (selected == null) selected = Items[0];
		}

		public void RemoveItem(string title)
		{
			RemoveItem((nint)Items.FindIndex(m => m.Title == title));
		}

		public void RemoveItem(nint index)
		{
			if (index < 0 || index >= Items.Count) throw new ArgumentOutOfRangeException(nameof(index), "NSRangeException: index " + index + " beyond bounds");
			var item = Items[(int)index];
			Items.RemoveAt((int)index);
			if (item == selected) selected = Items.Count > 0 ? Items[0] : null;
		}

		public void RemoveAllItems() { Items.Clear(); selected = null; }

		public void SelectItem(nint index)
		{
			if (index == -1) { selected = null; return; }
			if (index < 0 || index >= Items.Count) throw new ArgumentOutOfRangeException(nameof(index), "NSRangeException: index " + index + " beyond bounds");
			selected = Items[(int)index];
		}

		public void SelectItem(string title) { selected = Items.Find(m => m.Title == title); }
	}

	public class NSComboBox : NSTextField
	{
		internal readonly List<NSObject> Items = new List<NSObject>();

		public nint Count { get { return Items.Count; } }
		public nint SelectedIndex { get; private set; } = -1;

		public void Add(NSObject value) { Items.Add(value); }
		public NSObject GetItemObject(nint index) { return Items[(int)index]; }

		public void SelectItem(nint index)
		{
			SelectedIndex = index >= 0 && index < Items.Count ? index : -1;
			if (SelectedIndex >= 0) StringValue = Items[(int)index].ToString();
		}

		internal void Type(string text) { StringValue = text; SelectedIndex = -1; }
	}

	public class NSBox : NSView
	{
		public string Title { get; set; } = "";
	}

	public class NSScrollView : NSView { }
	public class NSSplitView : NSView { }

	public class NSImageView : NSControl
	{
		public NSImageView(CGRect frameRect) : base(frameRect) { }
		public NSImage Image { get; set; }
	}

	public class NSTableCellView : NSView
	{
		public NSTextField TextField { get; set; }
		public NSImageView ImageView { get; set; }
	}

	public class NSProgressIndicator : NSView
	{
		public double DoubleValue { get; set; }
		public void StartAnimation(NSObject sender) { }
		public void StopAnimation(NSObject sender) { }
	}

	public class NSDatePicker : NSControl { }

	public class NSTabViewItem : NSObject
	{
		public string Label { get; set; } = "";
		internal NSView View = new NSView();
	}

	public class NSTabView : NSView
	{
		internal readonly List<NSTabViewItem> Items = new List<NSTabViewItem>();
		internal NSTabViewItem Selected;

		public NSTabViewItem Item(nint index) { return Items[(int)index]; }
		public void Select(NSTabViewItem tab) { Selected = tab; }
	}

	public class NSTableColumn : NSObject
	{
		public string Title { get; set; } = "";
	}

	public class NSTableViewDataSource : NSObject
	{
		public virtual nint GetRowCount(NSTableView tableView) { return 0; }
	}

	public class NSTableViewDelegate : NSObject
	{
		public virtual bool ShouldSelectRow(NSTableView tableView, nint row) { return true; }
		public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row) { return null; }
	}

	public class NSOutlineViewDataSource : NSObject
	{
		public virtual nint GetChildrenCount(NSOutlineView outlineView, NSObject item) { return 0; }
		public virtual NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item) { return null; }
		public virtual bool ItemExpandable(NSOutlineView outlineView, NSObject item) { return false; }
	}

	public class NSOutlineViewDelegate : NSObject
	{
		public virtual NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) { return null; }
	}

	public class NSTableView : NSControl
	{
		internal readonly List<NSTableColumn> Columns = new List<NSTableColumn>();

		public NSTableViewDataSource DataSource { get; set; }
		public NSTableViewDelegate Delegate { get; set; }

		/// <summary>
		/// ReloadData does nothing in this stub, while AppKit queries the data source again and
		/// redraws the table.
		/// </summary>
		public void ReloadData() { }
		public void ScrollRowToVisible(nint row) { }
		// No cell views are kept for reuse: the delegate makes a new one each time.
		public NSView MakeView(string identifier, NSObject owner) { return null; }
	}

	public class NSOutlineView : NSTableView
	{
		internal readonly HashSet<NSObject> Expanded = new HashSet<NSObject>(ReferenceEqualityComparer.Instance);

		public new NSOutlineViewDataSource DataSource { get; set; }
		public new NSOutlineViewDelegate Delegate { get; set; }

		public void ExpandItem(NSObject item, bool expandChildren)
		{
			// A null item is ignored in this stub, whereas AppKit expands the items under the root
			// when passed null.
			if (item == null) return;
			Expanded.Add(item);
			if (expandChildren && DataSource != null)
				for (int i = 0; i < DataSource.GetChildrenCount(this, item); i++)
					ExpandItem(DataSource.GetChild(this, i, item), true);
		}

		// The visible rows as AppKit lays them out: the root items, and the children of expanded items.
		internal List<(NSObject item, int level)> Rows()
		{
			var rows = new List<(NSObject, int)>();
			if (DataSource != null) AddRows(rows, null, 0);
			return rows;
		}

		void AddRows(List<(NSObject, int)> rows, NSObject parent, int level)
		{
			nint n = DataSource.GetChildrenCount(this, parent);
			for (nint i = 0; i < n; i++)
			{
				var child = DataSource.GetChild(this, i, parent);
				rows.Add((child, level));
				if (Expanded.Contains(child) && DataSource.ItemExpandable(this, child)) AddRows(rows, child, level + 1);
			}
		}
	}

	public class NSAlert : NSObject
	{
		public NSAlertStyle AlertStyle { get; set; }
		public string MessageText { get; set; } = "";
		public string InformativeText { get; set; } = "";
		public NSImage Icon { get; set; }

		/// <summary>
		/// The new button is not kept by the alert in this stub, unlike AppKit, which adds it to
		/// the alert's buttons.
		/// </summary>
		public NSButton AddButton(string title) { return new NSButton { Title = title }; }

		public nint RunModal() { return NSApplication.RunAlert(this); }
	}

	public class NSOpenPanel : NSObject
	{
		public static NSOpenPanel OpenPanel { get { return new NSOpenPanel(); } }
		public bool CanChooseFiles { get; set; } = true;
		public bool CanChooseDirectories { get; set; }
		public bool AllowsMultipleSelection { get; set; }
		public NSUrl Url { get; private set; }

		public nint RunModal()
		{
			string path = NSApplication.TakeChosenPath();
			if (path == null) return 0;
			Url = new NSUrl(path);
			return 1;
		}
	}

	public class NSWindow : NSResponder
	{
		readonly Dictionary<NSWindowButton, NSButton> buttons = new Dictionary<NSWindowButton, NSButton>();
		public string Title { get; set; } = "";
		public NSViewController ContentViewController { get; set; }

		public NSButton StandardWindowButton(NSWindowButton b)
		{
			if (!buttons.ContainsKey(b)) buttons[b] = new NSButton();
			return buttons[b];
		}
	}

	public class NSViewController : NSResponder
	{
		public NSViewController() { }
		public NSViewController(IntPtr handle) : base(handle) { }

		public NSView View { get; set; }
		public virtual void ViewDidLoad() { }
		public virtual void ViewWillAppear() { }
		/// <summary>
		/// Dismissing does nothing in this stub, while AppKit removes the presented controller's
		/// view.
		/// </summary>
		public void DismissViewController(NSViewController viewController) { }
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching(NSNotification notification) { }
		public virtual void WillTerminate(NSNotification notification) { }
	}
}
