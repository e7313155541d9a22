using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Data;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;

namespace Workstation.ViewModel.Widgets.TreeView
{
    /// <summary>
    /// Base tree node. Its children start as one shared dummy child, which keeps an expander
    /// visible until the first expand loads the real children.
    /// </summary>
    public class TreeViewItemViewModel : WorkstationViewModelBase
    {
        /// <summary>
        /// This single instance is shared by all nodes; HasDummyChild checks for it by reference.
        /// </summary>
        private static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();

        /// <summary>
        /// First time children collection is initialized with a dummy child
        /// Loading of the children will only occur on demand. Even if a child is 
        /// empty we still want to create an arrow since it can be expanded in the future.
        /// </summary>
        protected ListCollectionView _children;

        readonly TreeViewItemViewModel _parent;

        bool _isExpanded;
        bool _isSelected;

        private  IWorkstationObject _workstationObject;

        protected TreeViewItemViewModel(TreeViewItemViewModel parent, IWorkstationObject workstationObject)
        {
            if (workstationObject == null)
                 throw new ArgumentNullException("workstationObject");

            _workstationObject = workstationObject;

            _parent = parent;

            _children = new ListCollectionView(new List<TreeViewItemViewModel> { DummyChild });
        }

        // This is used to create the DummyChild instance.
        private TreeViewItemViewModel()
        {
        }

        public ListCollectionView Children
        {
            // Gives an empty list when Children was set to null, so HasChildren never throws.
            get => _children ?? (_children = new ListCollectionView(new List<TreeViewItemViewModel>()));
            set
            {
                _children = value;
                RaisePropertyChanged(nameof(Children));
                RaisePropertyChanged(nameof(HasChildren));
            }
        }

        public bool HasChildren => Children.Count > 0;

        /// <summary>
        /// True only while the node has never been expanded, that is, while the shared placeholder
        /// is the only child.
        /// </summary>
        public bool HasDummyChild => Children.Count == 1 && Children.GetItemAt(0) == DummyChild;

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;

                // Lazy load the child items, if necessary.
                if (HasDummyChild)
                {
                    Children.Remove(DummyChild);
                    LoadChildren();
                }
            }
        }

        public IWorkstationObject WorkstationObject
        {
            get => _workstationObject;
            set
            {
                if (value != _workstationObject)
                {
                    _workstationObject = value;
                    RaisePropertyChanged("WorkstationObject");
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                    // WorkstationObject is raised as well so that bindings on the selected object
                    // refresh when selection changes.
                    RaisePropertyChanged("WorkstationObject");
                }
            }
        }

        protected virtual Task LoadChildren()
        {
            return Task.FromResult<object>(null);
        }

        public TreeViewItemViewModel Parent => _parent;
    }
}
