/*
 * Holds a pair of strings, stored unchanged in public fields the constructor sets.
 */
namespace DSShared.com.lanmeno.dsclient.util
{
    public class ClassName
    {
        public string className;
        public string textName;
        public ClassName(string c, string t)
        {
            className = c;
            textName = t;
        }
    }
}
