namespace DSDeployService.com.lanmeno.deploy.cert
{
    /// <summary>
    /// The service's certificate manager; nothing asks it for more than to stand.
    /// </summary>
    public class CertMgr
    {
        public CertMgr()
        {
        }
    }
}
