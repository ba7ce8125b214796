namespace DSCorExt
{
    /// <summary>
    /// Adds nothing to the base; only forwards the three strings.
    /// </summary>
    internal class DelegateDebugger : ConsoleDebugger
    {
        public DelegateDebugger(string cmd, string description, string usage) : base(cmd, description, usage)
        {
        }
    }
}
