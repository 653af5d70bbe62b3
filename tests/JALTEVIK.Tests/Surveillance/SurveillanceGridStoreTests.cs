/*
 * Tests SurveillanceGridManager against the database through a DeviceTests.Site. A four-cell grid
 * holding two of the recorder's channels is added, read back, updated in place and deleted, and
 * the manager's list changes are counted along the way. Each read-back goes through a new manager,
 * so it checks what reached the database rather than the first manager's list.
 */
using System.Collections.Specialized;
using System.Linq;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.Data;
using JALTEVIK.Tests.Data;
using JALTEVIK.Tests.Devices;
using Xunit;

namespace JALTEVIK.Tests.Surveillance
{
    [Collection("Database")]
    public class SurveillanceGridStoreTests
    {
        [SqliteFact]
        public void ASavedLayoutIsReadBackWithItsChannelsInTheirCellsAndIsDeleted()
        {
            using (var site = new DeviceTests.Site())
            {
                // The site's recorder is added as a device; its channels fill the grid's cells.
                var recorder = site.AddByHand(site.Recorder, "54321");
                var channels = recorder.Channels.ToList();
                // The stored schemes have 1, 4, 9 and 16 cells and 1 to 4 columns, so the scheme
                // picked below has 2 columns.
                Assert.Equal(new[] { 1, 4, 9, 16 }, new GridSchemeRepository().Entities.Select(s => s.CellListLength));
                Assert.Equal(new[] { 1, 2, 3, 4 }, GridSchemeCollection.Instance.Select(s => s.ColumnList.Count()));
                var grid = new SurveillanceGrid(GridSchemeCollection.Instance.Single(s => s.CellListLength == 4), "Layout");
                grid.AddCell(new SurveillanceCell(0, channels[2]));
                grid.AddCell(new SurveillanceCell(3, channels[0]));
                var manager = new SurveillanceGridManager(site.Perimeter);
                // The counter ends at 2 after add, update and delete, so UpdateGrid raises no list
                // change.
                var listChanges = 0;
                ((INotifyCollectionChanged)manager.GridCollection).CollectionChanged += (sender, e) => listChanges++;

                manager.AddGrid(grid);

                // AddGrid gives the grid a database id above zero.
                Assert.True(grid.Id > 0);
                // Single() requires the added grid to be the only one stored.
                var stored = new SurveillanceGridManager(site.Perimeter).GridCollection.Single();
                Assert.True(stored.Equals(grid));
                // A grid just read back is not marked as changed.
                Assert.False(stored.IsChanged);
                Assert.Equal(new[] { channels[2].Id, channels[0].Id },
                    stored.SurveillanceCellCollection.OrderBy(c => c.GridPosition).Select(c => c.Channel.Id));
                // Positions 0 and 3 come back unchanged.
                Assert.Equal(new long[] { 0, 3 }, stored.SurveillanceCellCollection.Select(c => c.GridPosition).OrderBy(p => p));

                // Overwriting keeps the listed copy the live view holds as its selection.
                var listed = manager.GridCollection.Single();
                grid.AddCell(new SurveillanceCell(1, channels[1]));
                manager.UpdateGrid(grid);
                // Assert.Same shows UpdateGrid changes the listed object in place rather than
                // replacing it.
                Assert.Same(listed, manager.GridCollection.Single());
                Assert.True(listed.IsEqual(grid));
                Assert.True(new SurveillanceGridManager(site.Perimeter).GridCollection.Single().IsEqual(grid));

                // Deleting clears the grid from the list, from a new manager's load and from
                // grid_channel_corespondance.
                manager.DeleteGrid(grid);

                // One change for the add and one for the delete.
                Assert.Equal(2, listChanges);

                Assert.Empty(manager.GridCollection);
                Assert.Empty(new SurveillanceGridManager(site.Perimeter).GridCollection);
                using (var db = new JalteVikEntities())
                    Assert.Empty(db.grid_channel_corespondance);
            }
        }
    }
}
