/*
 * Holds one name/value pair, parsed from "name=value" text or given directly, and orders pairs by
 * name so they can be sorted.
 */
using System;

namespace DSShared.com.lanmeno.dsclient.property.config
{
    public class ConfigNameClass : IComparable
    {
        public string name = "";

        public string value = "";

        public ConfigNameClass(string str)
        {
            // Splits only at the first '=', so "a=b=c" gives name "a" and value "b=c"; text
            // without '=' keeps an empty value.
            int num = str.IndexOf('=');
            if (num == -1)
            {
                this.name = str;
                return;
            }
            this.name = str.Substring(0, num);
            this.value = str.Substring(num + 1);
        }

        public ConfigNameClass(string n, string v)
        {
            this.name = n;
            this.value = v;
        }

        public int CompareTo(object obj)
        {
            ConfigNameClass configNameClass = obj as ConfigNameClass;
            // Uses culture-sensitive string comparison of names; values play no part in ordering.
            return this.name.CompareTo(configNameClass.name);
        }
    }
}
