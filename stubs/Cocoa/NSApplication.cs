// Stand-in for Xamarin.Mac's NSApplication (macOS Cocoa; there is no Cocoa on Linux): loads the plain
// Main.storyboard beside the program, makes the window and the view controller, sets its outlets and wires
// the actions by selector as Xamarin.Mac does, then runs a main loop that runs the queued main-thread work
// and reads user actions one a line from Input (commands in README.md), printing to Output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
	public class NSApplication : NSResponder
	{
		public static TextReader Input { get; set; } = Console.In;
		public static TextWriter Output { get; set; } = Console.Out;
		public static NSApplication SharedApplication { get; private set; } = new NSApplication();

		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly object outLock = new object();
		static volatile Loop current;
		static Dictionary<string, Type> classes;

		// One run of Main: its window, controls, queues and the answers given for panels and alerts.
		class Loop
		{
			public readonly object Lock = new object();
			public readonly Queue<Action> Work = new Queue<Action>();
			public readonly Queue<string> Lines = new Queue<string>();
			public bool Eof, Ended;
			public Thread MainThread;
			public NSWindow Window;
			public NSViewController Controller;
			public readonly Dictionary<string, NSObject> Outlets = new Dictionary<string, NSObject>();
			public readonly List<NSTabView> TabViews = new List<NSTabView>();
			public readonly Queue<string> Chosen = new Queue<string>();
			public readonly Queue<nint> Answers = new Queue<nint>();
		}

		// Xamarin.Mac's launcher changes the current directory to the bundle's Resources before Main: here the
		// program's folder, where its resources (Main.storyboard, message.dat) are copied.
		public static void Init() { Directory.SetCurrentDirectory(AppContext.BaseDirectory); }

		/// <summary>
		/// The body is empty here, whereas AppKit's ActivateIgnoringOtherApps brings the
		/// application to the front and makes it the active one; this stub ignores the flag.
		/// </summary>
		public void ActivateIgnoringOtherApps(bool flag) { }

		// The window of the running Main (null when none runs).
		public NSWindow MainWindow { get { return current?.Window; } }

		/// <summary>
		/// Unlike Cocoa's NSApplication.Main, which never returns, this one returns after a "quit"
		/// line or the end of Input, once WillTerminate has run. The finally block clears the
		/// running loop, and each call starts with a fresh SharedApplication, so Main can be run
		/// again in the same process.
		/// </summary>
		public static void Main(string[] args)
		{
			var loop = new Loop { MainThread = Thread.CurrentThread };
			SharedApplication = new NSApplication();
			current = loop;
			classes = null;
			NSNotificationCenter.Reset();
			try
			{
				var doc = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Main.storyboard"));
				var root = doc.Root;
				var appDelegate = (NSApplicationDelegate)Create(root.Attribute("delegate").Value);
				var win = root.Element("window");
				loop.Window = new NSWindow { Title = (string)win.Attribute("title") ?? "" };
				var vcx = win.Element("viewController");
				loop.Controller = (NSViewController)Create((string)vcx.Attribute("class"));
				loop.Window.ContentViewController = loop.Controller;
				var view = new NSView { window = loop.Window };
				loop.Controller.View = view;
				foreach (var e in vcx.Elements()) Build(loop, e, view);
				foreach (var kv in loop.Outlets) SetOutlet(loop.Controller, kv.Key, kv.Value);

				appDelegate.DidFinishLaunching(new NSNotification());
				loop.Controller.ViewDidLoad();
				StartReader(loop, Input);
				string line;
				while ((line = NextLine(loop)) != null)
				{
					line = line.Trim();
					if (line.Length == 0) continue;
					if (line == "quit") break;
					try { Command(loop, line); }
					catch (Exception ex) { Print("ERROR: " + line + ": " + ex.Message); }
				}
				appDelegate.WillTerminate(new NSNotification());
			}
			finally
			{
				lock (loop.Lock) { loop.Ended = true; Monitor.PulseAll(loop.Lock); }
				if (current == loop) current = null;
			}
		}

		// A class named in the storyboard: by its [Register] name, else by its type name.
		static object Create(string name)
		{
			if (classes == null)
			{
				var map = new Dictionary<string, Type>();
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (var t in types.Where(t => !t.IsAbstract && typeof(NSObject).IsAssignableFrom(t)))
					{
						var reg = t.GetCustomAttribute<RegisterAttribute>(false);
						if (reg != null) map[reg.Name] = t;
						if (!map.ContainsKey(t.Name)) map[t.Name] = t;
					}
				}
				classes = map;
			}
			Type found;
			if (!classes.TryGetValue(name, out found)) throw new InvalidOperationException("Main.storyboard names an unknown class " + name);
			// Objects from a storyboard are made through their (IntPtr handle) constructor when they have one.
			var withHandle = found.GetConstructor(All, null, new[] { typeof(IntPtr) }, null);
			return withHandle != null ? withHandle.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance(found, true);
		}

		static void SetOutlet(NSViewController vc, string name, NSObject value)
		{
			for (var t = vc.GetType(); t != null; t = t.BaseType)
			{
				var p = t.GetProperty(name, All | BindingFlags.DeclaredOnly);
				if (p != null && p.GetCustomAttribute<OutletAttribute>() != null) { p.SetValue(vc, value); return; }
			}
			Print("NO OUTLET: " + name);
		}

		// One storyboard element: a view (class, outlet, attributes, nested views), a tab item, a column.
		static void Build(Loop loop, XElement e, NSView parent)
		{
			string[] outlets = ((string)e.Attribute("outlet") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (e.Name == "tabViewItem")
			{
				var tab = new NSTabViewItem { Label = (string)e.Attribute("label") ?? "" };
				var tv = (NSTabView)parent;
				tv.Items.Add(tab);
				if (tv.Selected == null) tv.Selected = tab;
				tab.View.Superview = tv;
				foreach (var o in outlets) loop.Outlets[o] = tab;
				foreach (var c in e.Elements()) Build(loop, c, tab.View);
				return;
			}
			if (e.Name == "tableColumn")
			{
				var col = new NSTableColumn { Title = (string)e.Attribute("title") ?? "" };
				((NSTableView)parent).Columns.Add(col);
				foreach (var o in outlets) loop.Outlets[o] = col;
				return;
			}
			var obj = (NSObject)Create((string)e.Attribute("class"));
			foreach (var o in outlets) loop.Outlets[o] = obj;
			var v = obj as NSView;
			if (v == null) return;
			parent.AddSubview(v);
			v.Hidden = (string)e.Attribute("hidden") == "true";
			if (v is NSTabView) loop.TabViews.Add((NSTabView)v);
			var control = v as NSControl;
			if (control != null)
			{
				control.Enabled = (string)e.Attribute("enabled") != "false";
				control.ActionSelector = (string)e.Attribute("action");
			}
			string title = (string)e.Attribute("title");
			string items = (string)e.Attribute("items");
			if (v is NSPopUpButton)
			{
				var pop = (NSPopUpButton)v;
				if (items != null) foreach (var i in items.Split('|')) pop.AddItem(i);
				if (e.Attribute("selected") != null) pop.SelectItem((string)e.Attribute("selected"));
				if (e.Attribute("cellOutlet") != null) loop.Outlets[(string)e.Attribute("cellOutlet")] = pop.Cell;
			}
			else if (v is NSButton)
			{
				var b = (NSButton)v;
				b.Title = title ?? "";
				if (e.Attribute("type") != null) b.SetButtonType((NSButtonType)Enum.Parse(typeof(NSButtonType), (string)e.Attribute("type")));
				if ((string)e.Attribute("state") == "on") b.State = NSCellStateValue.On;
			}
			if (v is NSTextField) ((NSTextField)v).StringValue = title ?? "";
			if (v is NSBox) ((NSBox)v).Title = title ?? "";
			foreach (var c in e.Elements()) Build(loop, c, v);
		}

		// ---- the main loop ----

		static void StartReader(Loop loop, TextReader input)
		{
			var t = new Thread(() =>
			{
				string line;
				do
				{
					try { line = input.ReadLine(); } catch (Exception) { line = null; }
					lock (loop.Lock)
					{
						if (line == null) loop.Eof = true; else loop.Lines.Enqueue(line);
						Monitor.PulseAll(loop.Lock);
					}
				} while (line != null && line.Trim() != "quit" && !loop.Ended);
			});
			t.IsBackground = true;
			t.Start();
		}

		internal static void Post(Action action, bool wait)
		{
			var loop = current;
			if (loop == null) return;
			if (wait && Thread.CurrentThread == loop.MainThread) { action(); return; }
			var done = new ManualResetEventSlim();
			lock (loop.Lock)
			{
				if (loop.Ended) return;
				loop.Work.Enqueue(() => { try { action(); } finally { done.Set(); } });
				Monitor.PulseAll(loop.Lock);
			}
			if (wait)
				while (!done.Wait(200))
					lock (loop.Lock) if (loop.Ended) return;
		}

		static void RunWork(Loop loop)
		{
			while (true)
			{
				Action a;
				lock (loop.Lock)
				{
					if (loop.Work.Count == 0) return;
					a = loop.Work.Dequeue();
				}
				try { a(); }
				catch (Exception ex) { Print("EXCEPTION: " + ex); }
			}
		}

		static string NextLine(Loop loop)
		{
			while (true)
			{
				RunWork(loop);
				lock (loop.Lock)
				{
					if (loop.Work.Count > 0) continue;
					if (loop.Lines.Count > 0) return loop.Lines.Dequeue();
					if (loop.Eof) return null;
					Monitor.Wait(loop.Lock);
				}
			}
		}

		/// <summary>
		/// AppKit's NSAlert.RunModal shows a modal dialog and returns the code of the button
		/// pressed. Here the alert is only printed, and the result is the next value queued by an
		/// "answer" command, else 1000, which is AppKit's code for the first button
		/// (NSAlertFirstButtonReturn).
		/// </summary>
		internal static nint RunAlert(NSAlert alert)
		{
			Print("ALERT: " + alert.MessageText + " | " + alert.InformativeText);
			var loop = current;
			if (loop != null) lock (loop.Lock) if (loop.Answers.Count > 0) return loop.Answers.Dequeue();
			return 1000;
		}

		/// <summary>
		/// An AppKit open or save panel waits for the user to pick a path. Here the path is the
		/// next one queued by a "choose" command, and null when none is queued, so a panel never
		/// blocks.
		/// </summary>
		internal static string TakeChosenPath()
		{
			var loop = current;
			if (loop != null) lock (loop.Lock) if (loop.Chosen.Count > 0) return loop.Chosen.Dequeue();
			return null;
		}

		static void Print(string s)
		{
			lock (outLock) { Output.WriteLine(s); Output.Flush(); }
		}

		// ---- the commands ----

		static void Command(Loop loop, string line)
		{
			string[] w = line.Split(new[] { ' ' }, 3);
			string cmd = w[0], name = w.Length > 1 ? w[1] : "", rest = w.Length > 2 ? w[2] : "";
			if (cmd == "set" || cmd == "pick" || cmd == "click" || cmd == "row")
			{
				// As on screen: hidden controls (or those on another tab) and disabled ones take no input.
				var target = Get(loop, name) as NSView;
				if (target != null && !Visible(loop, target)) { Print("NOT VISIBLE: " + name); return; }
				if (target is NSControl && !((NSControl)target).Enabled) { Print("DISABLED: " + name); return; }
			}
			switch (cmd)
			{
				case "set":
					var field = (NSTextField)Get(loop, name);
					if (field is NSComboBox) ((NSComboBox)field).Type(rest); else field.StringValue = rest;
					break;
				case "pick":
					var o = Get(loop, name);
					if (o is NSPopUpButton)
					{
						var pop = (NSPopUpButton)o;
						if (!pop.Items.Any(m => m.Title == rest)) { Print("NO ITEM: " + name + " " + rest); return; }
						pop.SelectItem(rest);
					}
					else
					{
						var combo = (NSComboBox)o;
						int i = combo.Items.FindIndex(x => x.ToString() == rest);
						if (i < 0) { Print("NO ITEM: " + name + " " + rest); return; }
						combo.SelectItem(i);
					}
					SendAction(loop, (NSControl)o);
					break;
				case "click":
					var c = (NSControl)Get(loop, name);
					if (!(c is NSButton) || !((NSButton)c).Press()) SendAction(loop, c);
					break;
				case "row":
					var ov = (NSOutlineView)Get(loop, name);
					var rows = ov.Rows();
					int n = int.Parse(w[2].Trim());
					if (n < 0 || n >= rows.Count) { Print("NO ROW: " + name + " " + n); return; }
					var cell = ov.Delegate.GetView(ov, ov.Columns.FirstOrDefault() ?? new NSTableColumn(), rows[n].item);
					var box = cell?.Subviews.OfType<NSButton>().FirstOrDefault();
					if (box == null) { Print("NO CHECK BOX: " + name + " " + n); return; }
					if (!box.Press()) SendAction(loop, box);
					break;
				case "choose":
					lock (loop.Lock) loop.Chosen.Enqueue(line.Substring(7).Trim());
					break;
				case "answer":
					lock (loop.Lock) loop.Answers.Enqueue((nint)long.Parse(name));
					break;
				case "wait":
					Wait(loop, name, rest);
					break;
				case "show":
					Show(loop);
					break;
				default:
					Print("UNKNOWN COMMAND: " + line);
					break;
			}
		}

		static NSObject Get(Loop loop, string name)
		{
			NSObject o;
			if (!loop.Outlets.TryGetValue(name, out o)) throw new ArgumentException("no outlet " + name);
			return o;
		}

		static void SendAction(Loop loop, NSControl sender)
		{
			if (sender.ActionSelector == null) return;
			for (var t = loop.Controller.GetType(); t != null; t = t.BaseType)
				foreach (var m in t.GetMethods(All | BindingFlags.DeclaredOnly))
				{
					var ex = m.GetCustomAttribute<ActionAttribute>();
					if (ex == null || ex.Selector != sender.ActionSelector) continue;
					try { m.Invoke(loop.Controller, new object[] { sender }); }
					catch (TargetInvocationException e) { Print("EXCEPTION: " + e.InnerException); }
					return;
				}
			Print("NO ACTION: " + sender.ActionSelector);
		}

		// wait OUTLET TEXT [SECONDS]: pumps the main-thread work until the outlet's value contains TEXT.
		static void Wait(Loop loop, string name, string rest)
		{
			double seconds = 60;
			int sp = rest.LastIndexOf(' ');
			double s;
			if (sp > 0 && double.TryParse(rest.Substring(sp + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out s))
			{
				seconds = s;
				rest = rest.Substring(0, sp);
			}
			var o = Get(loop, name);
			var end = DateTime.UtcNow.AddSeconds(seconds);
			while (true)
			{
				RunWork(loop);
				if (Shown(o).Contains(rest)) return;
				var left = end - DateTime.UtcNow;
				if (left <= TimeSpan.Zero) break;
				lock (loop.Lock)
					if (loop.Work.Count == 0) Monitor.Wait(loop.Lock, left < TimeSpan.FromMilliseconds(100) ? left : TimeSpan.FromMilliseconds(100));
			}
			Print("TIMEOUT: wait " + name + " " + rest + " (value: " + Value(o) + ")");
		}

		// An outlet as show prints it: its class, whether it is disabled, and its value.
		static string Shown(NSObject o)
		{
			var c = o as NSControl;
			return "(" + o.GetType().Name + (c != null && !c.Enabled ? ", disabled" : "") + "): " + Value(o);
		}

		// What an outlet shows, one line (tables and outline views: their rows, one a line).
		static string Value(NSObject o)
		{
			if (o is NSOutlineView) return Rows((NSOutlineView)o);
			if (o is NSTableView) return Rows((NSTableView)o);
			if (o is NSPopUpButton) return ((NSPopUpButton)o).TitleOfSelectedItem ?? "";
			if (o is NSButton)
			{
				var b = (NSButton)o;
				return (b.ButtonType == NSButtonType.MomentaryPushIn ? "" : Mark(b)) + b.Title;
			}
			if (o is NSSecureTextField) return new string('*', ((NSTextField)o).StringValue.Length);
			if (o is NSControl) return ((NSControl)o).StringValue;
			if (o is NSProgressIndicator) return ((NSProgressIndicator)o).DoubleValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
			if (o is NSBox) return ((NSBox)o).Title;
			return "";
		}

		static string Rows(NSTableView t)
		{
			var sb = new StringBuilder();
			sb.Append(string.Join(" | ", t.Columns.Select(c => c.Title)));
			if (t.DataSource == null || t.Delegate == null) return sb.ToString();
			nint n = t.DataSource.GetRowCount(t);
			for (nint r = 0; r < n; r++)
			{
				sb.Append("\n    " + r + ": ");
				sb.Append(string.Join(" | ", t.Columns.Select(c => CellText(t.Delegate.GetViewForItem(t, c, r)))));
			}
			return sb.ToString();
		}

		static string Rows(NSOutlineView t)
		{
			var sb = new StringBuilder();
			if (t.DataSource == null || t.Delegate == null) return "";
			var rows = t.Rows();
			var col = t.Columns.FirstOrDefault() ?? new NSTableColumn();
			for (int r = 0; r < rows.Count; r++)
			{
				var v = t.Delegate.GetView(t, col, rows[r].item);
				var box = v?.Subviews.OfType<NSButton>().FirstOrDefault();
				sb.Append("\n    " + r + ": " + new string(' ', 2 * rows[r].level) + (box != null ? Mark(box) : "") + CellText(v));
			}
			return sb.ToString();
		}

		static string Mark(NSButton b)
		{
			return b.State == NSCellStateValue.On ? "[x] " : b.State == NSCellStateValue.Mixed ? "[-] " : "[ ] ";
		}

		static string CellText(NSView v)
		{
			if (v is NSTableCellView) return ((NSTableCellView)v).TextField?.StringValue ?? "";
			if (v is NSControl) return ((NSControl)v).StringValue;
			return "";
		}

		// show: the window title, the selected tab, and the visible outlets with their values.
		static void Show(Loop loop)
		{
			var sb = new StringBuilder();
			sb.Append("WINDOW: " + loop.Window.Title);
			foreach (var tv in loop.TabViews)
				if (Visible(loop, tv)) sb.Append("\nTAB: " + tv.Selected?.Label);
			foreach (var g in loop.Outlets.GroupBy(kv => kv.Value))
			{
				var v = g.Key as NSView;
				if (v == null || !Visible(loop, v) || v is NSTabView || v is NSScrollView || v is NSSplitView) continue;
				if (v.GetType() == typeof(NSView)) continue;
				sb.Append("\n" + string.Join("/", g.Select(kv => kv.Key)) + " " + Shown(v));
			}
			Print(sb.ToString());
		}

		static bool Visible(Loop loop, NSView v)
		{
			for (; v != null; v = v.Superview)
			{
				if (v.Hidden) return false;
				var tv = v.Superview as NSTabView;
				if (tv != null && (tv.Selected == null || tv.Selected.View != v)) return false;
			}
			return true;
		}
	}
}
