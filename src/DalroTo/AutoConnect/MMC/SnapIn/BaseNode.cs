/*
 * Base scope node for the snap-in that looks up the globals tied to its parent main node. It
 * pushes edited data into that parent's data retriever by deep-overwriting the retriever's
 * instance with a root entity built from the edited subset, then marks the retriever dirty.
 * Elapsed time is traced.
 */
using System.Diagnostics;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using DalroTo.AutoConnect.MMC.Data;

namespace DalroTo.AutoConnect.MMC.SnapIn
{
    public class BaseNode : ScopeNode
    {
        #region properties

        public SnapInGlobals SnapInGlobals
        {
            get { return SnapInGlobals.InstanceFor(Parent as MainNode); }
        }

        #endregion

        #region construction

        public BaseNode(bool bHideExpand = true) : base(bHideExpand)
        {
        }
        #endregion

        #region methods

        public virtual bool ApplyDataChangesToInternalDataSource(DataEntity data)
        {
            var stopwatch = Stopwatch.StartNew();
            // Only a node whose parent is a MainNode writes anything, but the method returns true
            // either way.
            if (Parent is MainNode)
            {
                ((MainNode) Parent).DataGetter.Instance.DeepOverwriteWith(RootEntity.FromSubset(data), false, false);
                ((MainNode) Parent).DataGetter.Dirty = true;
            }
            Log.Trace($"!!! > ApplyDataChangesToInternalDataSource > {stopwatch.ElapsedMilliseconds} ms");
            return true;
        }

        #endregion
    }
}
