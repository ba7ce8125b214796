/*
 * Boxes a bool in a class so several holders can share one mutable flag.
 */
namespace DSShared.com.lanmeno.dsclient.util
{
    public class BoolObject
    {
        public BoolObject(bool b)
        {
            value = b;
        }

        public bool value;
    }
}
