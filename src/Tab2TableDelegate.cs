/*
 * Draws each node of an outline view as a row with a tri-state checkbox, an icon and the node's
 * name, and keeps the nodes' State values in step with clicks. A click flips the clicked node's
 * State, copies it down to all descendants through ShowAllNodes and reloads the view, so every row
 * is rebuilt from the updated nodes. ShowAllParent works upward instead, setting a node and then
 * each ancestor to selected, unselected or mixed from its children. Most methods catch their own
 * exceptions and write them to the error log.
 */
using System;
using System.IO;
using AppKit;
using CoreGraphics;
using Foundation;


namespace MacMBoxExport
{
	public class Tab2TableDelegate : NSOutlineViewDelegate
	{
		public Tab2TableDelegate()
		{
		}

		public Tab2TableDelegate(Tab2TableDataSource datasource)
		{
		}

		/// <summary>
		/// A node whose direct children all hold state takes state, otherwise mixed; a root whose
		/// children are all unselected ends unselected. Example: children Selected and Unselected
		/// with state Selected make the node mixed, and the recursion then repeats this for its
		/// parent.
		/// </summary>
		public void ShowAllParent(Node node, int state)
		{
			try
			{
				if(node == null)
				{
					return;
				}

				if (node != null)
				{
					if (CheckChildCheckBoxState(node, state) == 0)
					{
						node.State = state;
					}
					else
					{
						node.State = Constants.CHECKBOX_MIXED;
					}

					if (node.Parent == null && node.HasChildren)
					{
						int count = 0;
						foreach (Node child in node.NodeList)
						{
							if (child.State != Constants.CHECKBOX_UNSELECTED)
							{
								count++;
							}
						}

						if (count == 0)
						{
							node.State = Constants.CHECKBOX_UNSELECTED;
						}
					}

					ShowAllParent(node.Parent, state);
				}

			}
			catch (Exception exp)
			{
			string exceptError = string.Format("{0} exception caught", exp);
			            Log.WriteErrorLog(" " + exceptError + " in T2TD.ShowAllParent");
			}
		}

		/// <summary>
		/// Returns 1 at the first direct child whose state differs, else 0, which includes a
		/// childless node; grandchildren are not looked at.
		/// </summary>
		public int CheckChildCheckBoxState(Node node, int state)
		{
			try
			{
				int flag = 0;
				if (node.HasChildren)
				{
					foreach (Node child in node.NodeList)
					{
						if (state != child.State)
						{
							flag = 1;
							break;
						}
					}
				}

				return flag;
			}
			catch(Exception exp)
			{
				string exceptError = string.Format("{0} exception caught", exp);
				            Log.WriteErrorLog(" " + exceptError + " in T2TD.CheckChildCheckBoxState");
				return 0;
			}
		}

		/// <summary>
		/// Pushes state to every descendant, depth first; the node itself is left for the caller to
		/// set.
		/// </summary>
		public void ShowAllNodes(Node node, int state)
		{
			try
			{
				if (node.HasChildren)
				{
					foreach (Node child in node.NodeList)
					{
						child.State = state;
						ShowAllNodes(child, state);
					}
				}
			}
			catch (Exception exp)
			{
				string exceptError = string.Format("{0} exception caught", exp);
				Log.WriteErrorLog(" " + exceptError + " in T2TD.ShowAllNodes");
			}
		}

		/// <summary>
		/// A new cell is built on every call instead of being reused, so each checkbox's handler
		/// captures the node of its own row.
		/// </summary>
		public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			try
			{
				Node NodeObj = (Node)item;
				NSTableCellView cellView = new NSTableCellView();

				// Checkbox at x 5, icon at 22 and text at 42 lay out the row left to right.
				cellView.TextField = new NSTextField(new CGRect(42, 0, 800, 16));
				cellView.AddSubview(cellView.TextField);

				cellView.TextField.BackgroundColor = NSColor.Clear;
				cellView.TextField.Bordered = false;
				cellView.TextField.Editable = false;
				cellView.TextField.Selectable = false;
				cellView.TextField.StringValue = NodeObj.Name;
				cellView.TextField.ToolTip = NodeObj.Name;

				NSButton checkbox = new NSButton(new CoreGraphics.CGRect(5, 0, 16, 16));
				cellView.AddSubview(checkbox);
				checkbox.SetButtonType(NSButtonType.Switch);
				// Allowing mixed lets the next line show a node whose State is mixed.
				checkbox.AllowsMixedState = true;
				checkbox.State = GetNodeObjState(NodeObj);

				// This catch covers only attaching the handler; the handler's body runs later, on
				// a click, outside it.
				try
				{
					checkbox.Activated += (sender, e) =>
					{
						int checkBoxState = 0;
						// Both branches act alike: unselected becomes selected, and selected or
						// mixed becomes unselected. Example: clicking a mixed folder unselects it
						// and, through ShowAllNodes, all its subfolders.
						if (NodeObj.Parent == null)
						{
							if (NodeObj.State == Constants.CHECKBOX_UNSELECTED)
							{
								NodeObj.State = Constants.CHECKBOX_SELECTED;
								checkBoxState = Constants.CHECKBOX_SELECTED;
							}
							else if (NodeObj.State == Constants.CHECKBOX_SELECTED)
							{
								NodeObj.State = Constants.CHECKBOX_UNSELECTED;
								checkBoxState = Constants.CHECKBOX_UNSELECTED;
							}
							else
							{
								NodeObj.State = Constants.CHECKBOX_UNSELECTED;
								checkBoxState = Constants.CHECKBOX_UNSELECTED;
							}
						}
						else
						{
							if (NodeObj.State == Constants.CHECKBOX_UNSELECTED)
							{
								NodeObj.State = Constants.CHECKBOX_SELECTED;
								checkBoxState = Constants.CHECKBOX_SELECTED;
							}
							else if (NodeObj.State == Constants.CHECKBOX_SELECTED)
							{
								if (NodeObj.HasChildren)
								{
									NodeObj.State = Constants.CHECKBOX_UNSELECTED;
									checkBoxState = Constants.CHECKBOX_UNSELECTED;
								}
								else
								{
									NodeObj.State = Constants.CHECKBOX_UNSELECTED;
									checkBoxState = Constants.CHECKBOX_UNSELECTED;
								}
							}
							else
							{
								NodeObj.State = Constants.CHECKBOX_UNSELECTED;
								checkBoxState = Constants.CHECKBOX_UNSELECTED;
							}
						}

						ShowAllNodes(NodeObj, checkBoxState);

						// Reloading rebuilds every row through GetView, so the new states reach
						// every visible checkbox.
						outlineView.ReloadData();
					};
				}
				catch (Exception exp)
				{
					string exceptError = string.Format("{0} exception caught", exp);
					Log.WriteErrorLog(" " + exceptError + " in T2TD.GetView1");
				}

				cellView.ImageView = new NSImageView(new CGRect(22, 0, 16, 16));
				cellView.AddSubview(cellView.ImageView);

				string ImageName = "Folder.png";
				// Icons are picked only in the Email Folders column, and other columns keep an
				// empty image view. Names are matched lowercased and trimmed with the first hit
				// winning, so a folder named Inbox Contacts gets Contact.png.
				if (tableColumn.Title == "Email Folders")
				{
					if (NodeObj.Name.ToLower().Trim().Contains("address book") || NodeObj.Name.ToLower().Trim().Contains("contacts") || NodeObj.Name.ToLower().Trim().Contains("blacklist") || NodeObj.Name.ToLower().Trim().Contains("whitelist") || NodeObj.Name.ToLower().Trim().Contains("kontakte") || NodeObj.Name.ToLower().Trim().Contains("adressbuch"))
					{
						ImageName = "Contact.png";
					}
					else if (NodeObj.Name.ToLower().Trim().Contains("calendar") || NodeObj.Name.ToLower().Trim().Contains("kalender"))
					{
						ImageName = "Calender.png";
					}
					else if (NodeObj.Name.ToLower().Trim().Contains("deleted items"))
					{
						ImageName = "Deleted.png";
					}
					else if (NodeObj.Name.ToLower().Trim().Contains("drafts"))
					{
						ImageName = "Draft.png";
					}
					else if (NodeObj.Name.ToLower().Trim().Contains("inbox"))
					{
						ImageName = "Inbox.png";
					}
					else if (NodeObj.Name.ToLower().Trim().Contains("sent items"))
					{
						ImageName = "Sent.png";
					}
					else if (NodeObj.Name.ToLower().Trim().Contains("notes"))
					{
						ImageName = "Notes.png";
					}
					else if (NodeObj.Name.ToLower().Trim().Contains("tasks"))
					{
						ImageName = "Task.png";
					}

					cellView.ImageView.Image = NSImage.ImageNamed(ImageName);

					cellView.TextField.StringValue = NodeObj.Name;
				}

				
				return cellView;
			}
			catch (Exception exp)
			{
				string exceptError = string.Format("{0} exception caught", exp);
				Log.WriteErrorLog(" " + exceptError + " in T2TD.GetView2");
				// On failure an empty outline view is returned in place of the cell.
				return new NSOutlineView();
			}
		}

		/// <summary>
		/// Maps the button's Cocoa state to the app's constants, treating any other value as
		/// unselected.
		/// </summary>
		int GetCheckboxState(NSButton checkbox)
		{
			try
			{
				NSCellStateValue buttonStatus = checkbox.State;
				if (buttonStatus == NSCellStateValue.Off)
				{
					return Constants.CHECKBOX_UNSELECTED;
				}
				else if (buttonStatus == NSCellStateValue.On)
				{
					return Constants.CHECKBOX_SELECTED;
				}
				else if (buttonStatus == NSCellStateValue.Mixed)
				{
					return Constants.CHECKBOX_MIXED;
				}
				else
				{
					return Constants.CHECKBOX_UNSELECTED;
				}
			}
			catch (Exception exp)
			{
				string exceptError = string.Format("{0} exception caught", exp);
				Log.WriteErrorLog(" " + exceptError + " in T2TD.GetCheckboxState");
				return Constants.CHECKBOX_UNSELECTED;
			}
		}

		/// <summary>
		/// Inverse of GetCheckboxState; an unrecognized State shows as unchecked.
		/// </summary>
		NSCellStateValue GetNodeObjState(Node NodeObj)
		{
			try
			{
				if (NodeObj.State == Constants.CHECKBOX_SELECTED)
				{
					return NSCellStateValue.On;
				}
				else if (NodeObj.State == Constants.CHECKBOX_UNSELECTED)
				{
					return NSCellStateValue.Off;
				}
				else if (NodeObj.State == Constants.CHECKBOX_MIXED)
				{
					return NSCellStateValue.Mixed;
				}
				else
				{
					return NSCellStateValue.Off;
				}
			}
			catch (Exception exp)
			{
				string exceptError = string.Format("{0} exception caught", exp);
				Log.WriteErrorLog(" " + exceptError + " in T2TD.GetNodeObjState");
				return NSCellStateValue.Off;
			}
		}

		/// <summary>
		/// Appends a raw line to DirInfo.txt directly on the Desktop, returning false on any
		/// exception.
		/// </summary>
		public bool WriteLog(string strMessage)
		{
			try
			{
				FileStream fs = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/DirInfo.txt", FileMode.Append, FileAccess.Write);
				StreamWriter sw = new StreamWriter(fs);
				sw.WriteLine(strMessage);
				sw.Close();
				fs.Close();
				return true;
			}
			catch (Exception)
			{
				return false;
			}

		}
	}
}
