/*
 * Fills blank ids on a target group and its targets with fresh GUIDs and leaves ids that are
 * already set untouched. A null group, or a group with no target list, comes back as null so later
 * pipeline steps can drop it.
 */
using DalroTo.MMC.AutoConnect.Data.Models;
using System;

namespace DalroTo.MMC.AutoConnect.Data
{
    /*
    * A class that generates ids for given target groups but won't overwrite the existing
    */
    public static class TargetGroupIdentityGenerator
    {
        public static TargetGroup GenerateMissingIdentities(TargetGroup group)
        {
            if (group?.Targets == null)
                return null;

            if (string.IsNullOrEmpty(group.Id))
            {
                group.Id = GenerateUniqueIdentity();
            }

            foreach (var target in group.Targets)
            {
                if (string.IsNullOrEmpty(target.Id))
                {
                    target.Id = GenerateUniqueIdentity();
                }
            }

            return group;
        }

        private static string GenerateUniqueIdentity()
        {
            // Format "B" wraps the hyphenated hex digits in braces.
            return Guid.NewGuid().ToString("B");
        }
    }
}
