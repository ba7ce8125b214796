namespace DSDeployService.com.lanmeno.deploy.reg
{
    /// <summary>
    /// The service's registry manager. The administrator's registry import runs through the
    /// service's custom command 200 (DSReg.exe); nothing asks this manager for more.
    /// </summary>
    public class RegMgr
    {
        public RegMgr()
        {
        }
    }
}
