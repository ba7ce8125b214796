namespace DSDeployShared.com.lanmeno.dsdeploy.util
{
    /// <summary>
    /// The deploy parts' NativeMethods is DSShared's: the INI profile calls of kernel32.
    /// </summary>
    public class NativeMethods : DSShared.com.lanmeno.dsclient.util.NativeMethods
    {
    }
}
