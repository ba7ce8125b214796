// Stand-in for the ObjectListView library (BrightIdeasSoftware): what a list hands to a drag of
// its rows, written from its callers (subclasses override both members).
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>
    /// Set as a list's DragSource: dragging rows starts a drag of CreateDataObject's data with
    /// GetAllowedEffects' effects.
    /// </summary>
    public class SimpleDragSource
    {
        /// <summary>The data of the drag: by default the selected model objects.</summary>
        protected virtual object CreateDataObject(ObjectListView olv)
        {
            return new DataObject(olv.SelectedObjects);
        }

        public virtual DragDropEffects GetAllowedEffects(object data)
        {
            return DragDropEffects.All;
        }

        internal object StartDrag(ObjectListView olv)
        {
            return CreateDataObject(olv);
        }
    }
}
