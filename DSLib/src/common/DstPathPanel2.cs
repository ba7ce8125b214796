namespace DSLib.com.lanmeno.dslib.form.common
{
    /// <summary>
    /// DstPathPanel for the actions that always write to another folder (exchange, out of vault):
    /// the target folder is always chosen, so the "next to the source" choice is not shown and
    /// checkDecryptJB always checks the folder.
    /// </summary>
    public class DstPathPanel2 : DstPathPanel
    {
        public DstPathPanel2()
        {
            this.isSelectDstJC.Checked = true;
            this.isSelectDstJC.Visible = false;
            this.sourceJC.Parent.Visible = false;
        }
    }
}
