/*
 * Fetches the server's table list with "SyncListAllTable"; handleResult splits the reply on '|'
 * and copies as many names as the first field counts into tables, so "2|A|B" yields {"A","B"}.
 */
using System;
using ClientStub_CSharp.com.lanmeno.clientstub.server.data;

namespace ClientStub_CSharp.com.lanmeno.clientstub.sync
{
	public class SyncListAllTableAPI : BaseAPI
	{
	private String[] tables;

	public SyncListAllTableAPI(String ip_str, int port_int, string webPath_str)
					: base(ip_str, port_int, webPath_str, "SyncListAllTable"){}

	
	public override void handleResult(ProtocolVerifier resultPV) 
	{
		//resultPV : tableCount + "|"
		//	+ table_1 + "|"
		//	+ table_2 + "|" ... + table_n				
		String[] strArr = resultPV.GetResultMsg().Split('|');
		int tableCount = Int32.Parse(strArr[0]);
		tables = new String[tableCount];
		for(int i=0; i<tableCount; i++)
		{
			tables[i] = strArr[i+1];
		}
	}

	}
}
