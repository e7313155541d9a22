/*
 * Exposes two bindable dependency properties, ItemsSource and Roles, on a XAML-defined control. A
 * host binds or sets them, and the markup can bind to them in turn. The CLR wrappers only forward
 * to GetValue and SetValue. WPF bindings write the dependency property directly and skip the
 * wrappers, so any logic added to a wrapper would not run for bound values.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Workstation.ViewModel.Classes;
using System.Collections.ObjectModel;
using Workstation.Model.DTO.UserManagement;

namespace Workstation.View.Widgets {
	/// <summary>
	/// Interaction logic for ProjectsRolesUserControl.xaml
	/// </summary>
	public partial class ProjectsRolesUserControl : UserControl {
        public ProjectsRolesUserControl()
        {
            InitializeComponent();
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public ObservableCollection<WidgetCollectionDataItem<SecurityRoleAccessDTO>> Roles
        {
            get { return (ObservableCollection<WidgetCollectionDataItem<SecurityRoleAccessDTO>>)GetValue(RolesProperty); }
            set { SetValue(RolesProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so both properties default to null and run no change
        /// callback. A host that never sets them leaves the inner lists empty of data.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ProjectsRolesUserControl));
        /// <summary>
        /// Holds the role rows as an ObservableCollection, so the XAML can follow items that are
        /// added or removed in place. The property is only typed for this; replacing the whole
        /// collection still goes through SetValue.
        /// </summary>
        public static readonly DependencyProperty RolesProperty = DependencyProperty.Register("Roles", typeof(ObservableCollection<WidgetCollectionDataItem<SecurityRoleAccessDTO>>), typeof(ProjectsRolesUserControl));

	}
}
