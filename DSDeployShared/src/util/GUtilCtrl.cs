namespace DSDeployShared.com.lanmeno.dsdeploy.util
{
    /// <summary>
    /// The deploy parts' GUtilCtrl is DSShared's: the program and per-user folders.
    /// </summary>
    public class GUtilCtrl : DSShared.com.lanmeno.dsclient.util.GUtilCtrl
    {
    }
}
