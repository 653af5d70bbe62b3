/*
 * Builds a fixed design-time grid. It has Id 0, the default 2x2 scheme, no name, and fake channels
 * at positions 0 and 1, leaving places 2 and 3 empty. The internal constructor leaves IsChanged
 * false.
 */
using System.Collections.Generic;
using Entities.DeviceOriented.Fakes;

namespace JALTEVIK.BusinessLogic.Fakes
{
    /// <summary>Design-time data: a 2x2 grid with two cells of placeholder channels.</summary>
    public class FakeSurveillanceGrid : SurveillanceGrid
    {
        public FakeSurveillanceGrid()
            : base(0, BusinessLogic.GridScheme.DefaultGridScheme, null, new List<ISurveillanceCell>
                {
                    new SurveillanceCell(0, new FakeChannel { Name = "Канал 1" }),
                    new SurveillanceCell(1, new FakeChannel { Name = "Канал 2" })
                })
        {
        }
    }
}
