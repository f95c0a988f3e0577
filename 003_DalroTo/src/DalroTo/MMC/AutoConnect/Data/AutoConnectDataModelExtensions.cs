using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.MMC.AutoConnect.Data.Models;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.AutoConnect.Data.Tools;

namespace DalroTo.MMC.AutoConnect.Data
{
    public static class AutoConnectDataModelExtensions
    {
        // returns the current target, carrying over the id of a matching old target
        private static Target SelectTarget(IEnumerable<Target> oldTargets, Target curTarget)
        {
            // Targets match by SessionPrinterName. A second old target with the same name makes
            // SingleOrDefault throw.
            Target oldTarget = oldTargets.SingleOrDefault(ot => ot.SessionPrinterName == curTarget.SessionPrinterName);
            if (oldTarget != null)
            {
                // Only the id carries over. Every other field comes from the current target.
                curTarget.Id = oldTarget.Id;
            }

            return curTarget;
        }

        /// <summary>
        /// extends the given target group by targets from the given data source
        /// </summary>
        /// <param name="oldTargetGroups"></param>
        /// <param name="curTargetGroup"></param>
        /// <returns></returns>
        private static TargetGroup SelectTargetGroup(IEnumerable<TargetGroup> oldTargetGroups, TargetGroup curTargetGroup)
        {
            // Groups match by Name. Duplicate old names make SingleOrDefault throw.
            var oldTargetGroup = oldTargetGroups.SingleOrDefault(otg => otg.Name == curTargetGroup.Name);
            if (oldTargetGroup != null)
            {
                curTargetGroup.Id = oldTargetGroup?.Id;
                // Targets that are new to the group keep whatever id they arrived with.
                curTargetGroup.Targets = curTargetGroup.Targets.Select(curTarget => SelectTarget(oldTargetGroup.Targets, curTarget)).ToList();
            }

            return curTargetGroup;
        }

        /// <summary>
        /// Updates given target list with updated target groups.
        /// </summary>
        /// <param name="rootEntity"></param>
        /// <param name="curTargetGroups"></param>
        /// <returns></returns>
        public static RootEntity UpdateRootWithTargetGroups(this RootEntity rootEntity, IEnumerable<TargetGroup> curTargetGroups)
        {
            // Current groups come first and take old ids where names match.
            curTargetGroups = curTargetGroups
                // Check if target group already exists. Return the existing with updated targets if so.
                .Select(curTargetGroup => SelectTargetGroup(rootEntity.TargetList, curTargetGroup));

            // append group with all target groups, that have not been merged. (don't exist in the updated list)
            IEnumerable<TargetGroup> nonExistingTargetGroups = rootEntity.TargetList
                .Where(ctg => curTargetGroups.All(tg => tg.Name != ctg.Name));

            // don't return empty target groups, they may cause problems ...
            IEnumerable<TargetGroup> viableTargetGroups =
                Enumerable.Empty<TargetGroup>()
                .Concat(curTargetGroups)
                .Concat(nonExistingTargetGroups)
                .Where(curTargetGroup => curTargetGroup?.Targets != null);

            // ToList materializes the queries before TargetList is replaced, so they still read
            // the old list. Groups whose Targets is null are dropped.
            rootEntity.TargetList = 
                viableTargetGroups.ToList();
            return rootEntity;
        }

        // appends generated values to empty identity objects
        public static RootEntity ResetMissingTargetGroupValues(this RootEntity rootEntity)
        {
            // Order matters: printer details are applied first, then missing ids, then other
            // generated values. A step that returns null drops the group.
            rootEntity.TargetList = rootEntity
                .TargetList
                .Select(TargetValueRetriever.ApplyRetrievableValues)
                .Select(TargetGroupIdentityGenerator.GenerateMissingIdentities)
                .Select(TargetGroupValueGenerator.GenerateMissingValues)
                // only return existing values
                .Where(curTargetGroup => curTargetGroup != null)
                .ToList();
            return rootEntity;
        }

        // updates target groups based on given values -> retains values of the same target group
        public static void UpdateTargetGroups(this AutoConnectDataModel db, IEnumerable<TargetGroup> curTargetGroups)
        {
            try
            {
                // db.Value is read once and the merged result is written back through its setter.
                // Nothing is written if any step throws.
                db.Value =
                    ResetMissingTargetGroupValues(
                        UpdateRootWithTargetGroups(db.Value, 
                                                   curTargetGroups));
            }
            catch (Exception ex)
            {
                // Errors are logged here and then passed on to the caller.
                Log.Fatal("Exception occured while preparing data for persisting or while persisting:");
                Log.Err(ex);
                throw ex;
            }
        }
    }
}
