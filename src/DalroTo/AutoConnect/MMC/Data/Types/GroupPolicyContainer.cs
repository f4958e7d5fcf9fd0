/*
 * Holds group policy entries together with their help control and apply and validate callbacks,
 * plus a list of such entries that can replace one by policy UID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DalroTo.AutoConnect.MMC.Data.Types
{
    public class GroupPolicyContainer : DataEntity, ICloneable
    {
        public GroupPolicyEntity GroupPolicy { get; set; }
        public Control Help { get; set; }
        public Action<GroupPolicyContainer> ApplyAction { get; set; }
        public Func<GroupPolicyContainer, bool> ValidateAction { get; set; }

        /// <summary>
        /// Makes a shallow copy, except that GroupPolicy is cloned; Help and the delegates stay
        /// shared with the original. GroupPolicy must not be null here.
        /// </summary>
        public new object Clone()
        {
            var copiedEntry = MemberwiseClone() as GroupPolicyContainer;
            copiedEntry.GroupPolicy = GroupPolicy.Clone() as GroupPolicyEntity;
            return copiedEntry;
        }
    }

    public class GroupPolicyContainerList : DataEntity, ICloneable
    {
        public GroupPolicyContainerList()
        {
            PolicyContainer = new List<GroupPolicyContainer>();
        }

        /// <summary>
        /// With overwrite, the first entry whose policy UID equals the new one is removed before
        /// adding; without it, duplicates are kept. Every entry needs a non-null GroupPolicy.
        /// </summary>
        public void Add(GroupPolicyContainer policy, bool overwrite)
        {
            if (overwrite)
                PolicyContainer.Remove(PolicyContainer.Find(gpo => gpo.GroupPolicy.UID == policy.GroupPolicy.UID));
            PolicyContainer.Add(policy);
        }

        public new object Clone()
        {
            // Each container is cloned, so the copy's policies are independent of this list.
            var copiedEntry = MemberwiseClone() as GroupPolicyContainerList;
            copiedEntry.PolicyContainer =
                new List<GroupPolicyContainer>(PolicyContainer.Select(p => p.Clone() as GroupPolicyContainer).ToList());
            return copiedEntry;
        }

        public List<GroupPolicyContainer> PolicyContainer { get; set; }
        /// <summary>
        /// Builds a new list on every read, so changes to it do not reach PolicyContainer.
        /// </summary>
        public List<GroupPolicyEntity> GroupPolicyEntities => PolicyContainer.Select(pc => pc.GroupPolicy).ToList();
    }
}
