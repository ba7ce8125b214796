namespace DSLib.com.lanmeno.dslib.util
{
    public class Global
    {
        /// <summary>
        /// These are the characters treated as wildcards in path patterns.
        /// </summary>
        public static readonly char[] WildCharAry = new char[] { '*', '?' };
    }
}
