/*
 * Picks a cell template for each Column by looking up the resource keyed by its Settings value
 * followed by ColumnTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace JALTEVIK.ViewModels.Utilities
{
    public class ColumnTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var column = (Column)item;
            return (DataTemplate)((Control)container).FindResource(column.Settings + "ColumnTemplate");
        }
    }
}
