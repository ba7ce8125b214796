/*
 * Wraps the ListSecuLvlNames request and turns its line-based reply into a Hashtable keyed by
 * integer id, with the name text as value.
 */
using System;
using System.Collections;

namespace ClientStub_CSharp.com.lanmeno.clientstub.token
{
    public class ListSecuLvlNamesAPI: BaseAPI
    {
        public Hashtable secuLvlNames;

        public ListSecuLvlNamesAPI( String ip_str, int port_int, String webPath_str):base(ip_str, port_int, webPath_str, "ListSecuLvlNames")
        {
        }


        public override void handleResult(ProtocolVerifier resultPV)
        {
            String result = resultPV.GetResultMsg();
            secuLvlNames = new Hashtable();
            // The reply is split on CRLF first; when that yields a single piece, the piece is
            // split again on LF, so "1;A" and "2;B" joined by a bare LF still become two lines.
            String[] lines = result.Split(new String[] { "\r\n" },  StringSplitOptions.RemoveEmptyEntries );
            
            if (lines != null && lines.Length == 1)
            {
                lines = lines[0].Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            }

            // A sole line reading "null", or an empty reply, leaves the table empty but non-null.
            if (lines != null && lines.Length == 1 && lines[0].Equals("null"))
                lines = null;
            if (lines != null)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    // The id is the text before the first ';' and the name is everything after it,
                    // so "3;a;b" maps 3 to "a;b". A line without ';' throws, and a repeated id
                    // makes Hashtable.Add throw ArgumentException.
                    int tokenIdEndIndex = lines[i].IndexOf(";");
                    int tokenId = Convert.ToInt32(lines[i].Substring(0, tokenIdEndIndex));
                    String tokenName = lines[i].Substring(tokenIdEndIndex + 1);
                    secuLvlNames.Add(tokenId,tokenName);
                }
            }
        }
    }
}
