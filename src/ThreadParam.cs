using System;

namespace MacMBoxExport
{
	public class ThreadParam
	{
		public string name;
		public int index;
		public int count;

		public ThreadParam(string name, int index, int count)
		{
			this.name = name;
			this.index = index;
			this.count = count;
		}
	}
}
