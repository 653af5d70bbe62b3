using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.SystemMaintenance.Enums;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.SystemMaintenance
{
    /// <summary>window_properties: the windows open at shutdown.</summary>
    public class SystemStateManager : ISystemStateManager
    {
        public IEnumerable<IWindowProperties> LoadWindowsStates()
        {
            using (var db = new JalteVikEntities())
            {
                return db.window_properties.OrderBy(w => w.id).ToList()
                    .Select(w => new WindowProperties
                    {
                        Left = w.left, Top = w.top, Width = w.width, Height = w.height,
                        WindowType = (WindowType)w.window_type_id, SurveillanceGridId = w.surv_grid_id,
                        RawWindowState = w.window_state
                    }).ToList();
            }
        }

        public void SaveWindowsStates(List<IWindowProperties> windowsProperties)
        {
            using (var db = new JalteVikEntities())
            {
                db.window_properties.RemoveRange(db.window_properties.ToList());
                foreach (var properties in windowsProperties.Cast<WindowProperties>())
                {
                    db.window_properties.Add(new window_properties
                    {
                        left = (long)Math.Round(properties.Left), top = (long)Math.Round(properties.Top),
                        width = (long)Math.Round(properties.Width), height = (long)Math.Round(properties.Height),
                        surv_grid_id = properties.SurveillanceGridId, window_type_id = (long)properties.WindowType,
                        window_state = properties.RawWindowState
                    });
                }
                db.SaveChanges();
            }
        }
    }
}
