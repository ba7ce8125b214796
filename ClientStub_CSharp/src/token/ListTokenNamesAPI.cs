/*
 * Wraps the ListTokenNames request and builds tokenNames, a Hashtable from integer token id to
 * token name, from a reply of one "id;name" line per token.
 */
using System;
using System.Collections;

namespace ClientStub_CSharp.com.lanmeno.clientstub.token
{
    public class ListTokenNamesAPI: BaseAPI
    {
        public Hashtable tokenNames;

        public ListTokenNamesAPI( String ip_str, int port_int, String webPath_str):base(ip_str, port_int, webPath_str, "ListTokenNames")
        {
        }


        public override void handleResult(ProtocolVerifier resultPV)
        {
            String result = resultPV.GetResultMsg();
            tokenNames = new Hashtable();
            // CRLF is tried first, and a single resulting piece is split again on LF, so LF-only
            // replies also yield one entry per line. Empty lines are dropped.
            String[] lines = result.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            if (lines != null && lines.Length == 1)
            {
                lines = lines[0].Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            }

            // The literal "null" as the only line means no tokens.
            if (lines != null && lines.Length == 1 && lines[0].Equals("null"))
                lines = null;
            if (lines != null)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    // "7;abc" gives id 7 and name "abc"; duplicate ids make Hashtable.Add throw
                    // ArgumentException.
                    int tokenIdEndIndex = lines[i].IndexOf(";");
                    int tokenId = Convert.ToInt32(lines[i].Substring(0, tokenIdEndIndex));
                    String tokenName = lines[i].Substring(tokenIdEndIndex + 1);
                    tokenNames.Add(tokenId,tokenName);
                }
            }
        }
    }
}
