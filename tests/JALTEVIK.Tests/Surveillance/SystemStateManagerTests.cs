/*
 * Tests that SystemStateManager saves window positions, sizes and types and loads them back in the
 * order they were saved. Two grids are created first, because each window refers to a grid by its
 * id. A new manager does the loading, and the raw window_properties rows are then read to check
 * the stored window state.
 */
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.SystemMaintenance;
using JALTEVIK.BusinessLogic.SystemMaintenance.Enums;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;
using JALTEVIK.Data;
using JALTEVIK.Tests.Data;
using Xunit;

namespace JALTEVIK.Tests.Surveillance
{
    // WindowProperties.WindowState (PresentationFramework) is not named here: Mono has no WPF.
    [Collection("Database")]
    public class SystemStateManagerTests
    {
        [SqliteFact]
        public void TwoSavedWindowsAreLoadedBack()
        {
            using (new TestDatabase())
            {
                var grids = new SurveillanceSystemGridRepository(null);
                var mainGrid = new SurveillanceGrid(GridSchemeCollection.Instance.First(), "Main");
                var newGrid = new SurveillanceGrid(GridSchemeCollection.Instance.First(), "New");
                // Create gives each grid its database id, which the windows below refer to.
                grids.Create(mainGrid);
                grids.Create(newGrid);
                var manager = new SystemStateManager();
                // A new database holds no window states.
                Assert.Empty(manager.LoadWindowsStates());

                manager.SaveWindowsStates(new List<IWindowProperties>
                {
                    new WindowProperties { Left = 10, Top = 20, Width = 800, Height = 600, WindowType = WindowType.MainWindow, SurveillanceGridId = mainGrid.Id },
                    new WindowProperties { Left = 30, Top = 40, Width = 640, Height = 480, WindowType = WindowType.NewWindow, SurveillanceGridId = newGrid.Id }
                });

                // A new manager loads from the database rather than from the first one's memory;
                // the cast fails the test if the loaded states are not WindowProperties.
                var loaded = new SystemStateManager().LoadWindowsStates().Cast<WindowProperties>().ToList();
                Assert.Equal(2, loaded.Count);
                // Save order is kept: the main window first, the new window second.
                Assert.Equal(WindowType.MainWindow, loaded[0].WindowType);
                Assert.Equal(WindowType.NewWindow, loaded[1].WindowType);
                Assert.Equal(new[] { mainGrid.Id, newGrid.Id }, loaded.Select(w => w.SurveillanceGridId));
                Assert.Equal(new[] { 10.0, 30.0 }, loaded.Select(w => w.Left));
                Assert.Equal(new[] { 600.0, 480.0 }, loaded.Select(w => w.Height));
                // Both rows store window_state 0; no window state is set in this test.
                using (var db = new JalteVikEntities())
                    Assert.Equal(new long[] { 0, 0 }, db.window_properties.OrderBy(w => w.id).Select(w => w.window_state).ToList());
            }
        }
    }
}
