/*
 * Base node of a three-state check tree. Setting IsChecked pushes true or false down to every
 * child, then asks the parent to work out its state again from its children. A parent becomes null
 * (mixed) when its children disagree, and that change climbs further up the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;

namespace JALTEVIK.ViewModels.SystemLog
{
    public abstract class EventVm : ObservableObject, ICheckableItemVm
    {
        private ICheckableItemVm _parent;
        public abstract long Id { get; }
        public abstract string Name { get; }

        public ICheckableItemVm Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            // Returning on an equal value stops the upward climb and skips a needless
            // notification.
            if (value == _isChecked)
                return;

            _isChecked = value;
            // Children get updateParent false, so the parent is checked once here rather than once
            // per child. A null value is never pushed down.
            if (updateChildren && _isChecked.HasValue)
                Children.ForEach(c => c.SetIsChecked(_isChecked, true, false));

            if (updateParent && _parent != null)
                _parent.VerifyCheckState();

            RaisePropertyChanged("IsChecked");
        }

        public void VerifyCheckState()
        {
            bool? state = null;
            // Example: children true and false give null, all true gives true, and no children
            // give null.
            for (var i = 0; i < Children.Count(); i++)
            {
                var current = Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            SetIsChecked(state, false, true);
        }

        private bool? _isChecked = false;

        public bool? IsChecked
        {
            get { return _isChecked; }
            set { SetIsChecked(value, true, true); }
        }

        private List<ICheckableItemVm> _children = new List<ICheckableItemVm>();

        public List<ICheckableItemVm> Children
        {
            get { return _children; }
            set { _children = value; }
        }
    }
}
