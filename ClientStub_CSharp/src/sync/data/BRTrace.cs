/*
 * Holds one backup or restore trace record for a table, filled by praceResultStr from a string of
 * seven '|'-separated fields in declaration order.
 */
using System;

namespace ClientStub_CSharp.com.lanmeno.clientstub.sync.data
{
	//Backup and Restore Trace Data
	public class BRTrace 
	{
		public int tableIndex;
		public String tableName;
		public long startTime;
		public long endTime;
		public int updateCount;
		public int totalCount;
		public int result;
		
		public void praceResultStr(String str)
		{
			// Missing or non-numeric fields throw.
			String[] strArr = str.Split('|');
			this.tableIndex = Int32.Parse(strArr[0]);
			this.tableName = strArr[1];
			this.startTime = Int64.Parse(strArr[2]);
			this.endTime = Int64.Parse(strArr[3]);
			this.updateCount = Int32.Parse(strArr[4]);
			this.totalCount = Int32.Parse(strArr[5]);
			this.result = Int32.Parse(strArr[6]);
		}
	}
}
