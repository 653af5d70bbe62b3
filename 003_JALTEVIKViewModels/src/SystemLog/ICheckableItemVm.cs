/*
 * Declares a tri-state checkable tree item: nullable IsChecked, id, name, children and a settable
 * parent, plus SetIsChecked with separate flags for updating children and parent.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace JALTEVIK.ViewModels.SystemLog
{
    public interface ICheckableItemVm : INotifyPropertyChanged
    {
        bool? IsChecked { get; set; }

        long Id { get; }

        string Name { get; }

        List<ICheckableItemVm> Children { get; }

        ICheckableItemVm Parent { get; set; }
        void SetIsChecked(bool? value, bool updateChildren, bool updateParent);
        void VerifyCheckState();
    }
}
