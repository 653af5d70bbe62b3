/*
 * Tests check-state propagation in the event-type filter tree. BuildTree makes one general type
 * with two subtypes of two concrete types each. Checking the root checks every item below it.
 * Unchecking one leaf makes its ancestors null, that is indeterminate, while its sibling branch
 * stays checked.
 */
using System.Collections.Generic;
using JALTEVIK.Data;
using JALTEVIK.ViewModels.SystemLog;
using Xunit;

namespace JALTEVIK.Tests.ViewModels
{
    public class EventTypeFilterTests
    {
        // general type -> two subtypes -> two concrete types each, joined as SystemLogVm.GetFilterList joins them
        private static ICheckableItemVm BuildTree(out List<ICheckableItemVm> concrete)
        {
            concrete = new List<ICheckableItemVm>();
            ICheckableItemVm general = new EventGeneralTypeVm(new event_general_type { id = 1, name = "general" });
            for (var s = 1; s <= 2; s++)
            {
                ICheckableItemVm subtype = new EventSubtypeVm(new event_subtype { id = s, name = "sub" + s }) { Parent = general };
                general.Children.Add(subtype);
                for (var c = 1; c <= 2; c++)
                {
                    // Ids 11, 12, 21 and 22 keep the concrete types unique across subtypes.
                    var concreteType = new EventConcreteTypeVm(new event_concrete_type { id = s * 10 + c, name = "concrete" }) { Parent = subtype };
                    subtype.Children.Add(concreteType);
                    // The list follows tree order, so concrete[0] and concrete[1] are siblings
                    // under the first subtype.
                    concrete.Add(concreteType);
                }
            }
            return general;
        }

        [Fact]
        public void CheckingAGeneralTypeChecksEveryConcreteTypeBelowIt()
        {
            List<ICheckableItemVm> concrete;
            var general = BuildTree(out concrete);

            general.IsChecked = true;

            Assert.All(concrete, c => Assert.True(c.IsChecked));
            Assert.All(general.Children, s => Assert.True(s.IsChecked));
        }

        [Fact]
        public void UncheckingOneConcreteTypeLeavesItsParentsIndeterminate()
        {
            List<ICheckableItemVm> concrete;
            var general = BuildTree(out concrete);
            general.IsChecked = true;

            concrete[0].IsChecked = false;

            // The first subtype has one child checked and one unchecked, so it becomes null.
            Assert.Null(concrete[0].Parent.IsChecked);
            Assert.Null(general.IsChecked);
            // The second subtype keeps both children checked and stays true.
            Assert.True(general.Children[1].IsChecked);
            Assert.True(concrete[1].IsChecked);
        }
    }
}
