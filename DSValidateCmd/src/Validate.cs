namespace DSValidateCmd.com.lanmeno.dsvalidate.validate
{
    /// <summary>
    /// One check of the client's installation; validate() returns 0 when it could be made and -1
    /// when it could not be started.
    /// </summary>
    public interface Validate
    {
        int validate();
    }
}
