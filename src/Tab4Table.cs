/*
 * Feeds a five-column table view: Tab4Table holds one row's text, Tab4TableDataSource reports how
 * many rows its list holds, and Tab4TableDelegate fills each cell with the row's property that
 * matches the column title. The delegate must be given the same data source the table uses, so
 * that row indexes line up with the counted list.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;


namespace MacMBoxExport
{
	public class Tab4Table
	{
		/// <summary>
		/// Columns default to empty text, so a row built with the parameterless constructor shows
		/// blank cells.
		/// </summary>
		public string FirstColumn { get; set; } = "";
		public string SecondColumn { get; set; } = "";
		public string ThirdColumn { get; set; } = "";
		public string FourthColumn { get; set; } = "";
		public string FifthColumn { get; set; } = "";

		public Tab4Table() { }
		public Tab4Table(string FirstColumn,string SecondColumn,string ThirdColumn,string FourthColumn,string FifthColumn)
		{
			this.FirstColumn = FirstColumn;
			this.SecondColumn = SecondColumn;
			this.ThirdColumn = ThirdColumn;
			this.FourthColumn = FourthColumn;
			this.FifthColumn = FifthColumn;
		}
	}
	public class Tab4TableDataSource : NSTableViewDataSource
	{
		public List<Tab4Table> Tab4TableList = new List<Tab4Table>();

		public Tab4TableDataSource() { }
		public override nint GetRowCount(NSTableView tableView)
		{
			return Tab4TableList.Count;
		}
	}
	public class Tab4TableDelegate : NSTableViewDelegate
	{
		
		private const string CellIdentifier = "ProdCell";
		Tab4TableDataSource DataSource;

		public Tab4TableDelegate() { }
		public Tab4TableDelegate(Tab4TableDataSource datasource)
		{
			this.DataSource = datasource;
		}

		public override bool ShouldSelectRow(NSTableView tableView, nint row)
		{
			return true;
		}

		/// <summary>
		/// Reuses a text field registered under ProdCell when the table has one and otherwise
		/// creates it; row must be below the list's count.
		/// </summary>
		public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			NSTextField cellControl = (NSTextField)tableView.MakeView(CellIdentifier, this);
			if (cellControl == null)
			{
				cellControl = new NSTextField();
				cellControl.Identifier = CellIdentifier;
				cellControl.BackgroundColor = NSColor.Clear;
				cellControl.Bordered = false;
				cellControl.Selectable = false;
				cellControl.Editable = false;
				cellControl.Cell.LineBreakMode = NSLineBreakMode.TruncatingTail;
			}
			// The tooltip is cleared first because a reused field may still carry one from a
			// Folders cell; only Folders sets it again, showing the full name that tail truncation
			// can cut off.
			cellControl.ToolTip = null;
			switch (tableColumn.Title)
			{
				case "Folders":
					cellControl.StringValue = DataSource.Tab4TableList[(int)row].FirstColumn;
					cellControl.ToolTip= DataSource.Tab4TableList[(int)row].FirstColumn;
					break;
				case "Total Counts":
					cellControl.StringValue = DataSource.Tab4TableList[(int)row].SecondColumn;
					break;
				case "Converted Counts":
					cellControl.StringValue = DataSource.Tab4TableList[(int)row].ThirdColumn;
					break;
				case "Failed Counts":
					cellControl.StringValue = DataSource.Tab4TableList[(int)row].FourthColumn;
					break;
				case "Status":
					cellControl.StringValue = DataSource.Tab4TableList[(int)row].FifthColumn;
					break;
				default:
					break;
			}
			return cellControl;
		}
	}
}
