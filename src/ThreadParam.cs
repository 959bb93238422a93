using System;

namespace MacMBoxExport
{
	public class ThreadParam
	{
		public int index;

		/// <summary>
		/// Only index is kept. The name and count arguments are discarded.
		/// </summary>
		public ThreadParam(string name, int index, int count)
		{
			this.index = index;
		}
	}
}
