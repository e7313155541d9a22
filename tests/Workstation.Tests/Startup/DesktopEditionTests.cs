/*
 * Builds a fresh SimpleIoc with the standard registrations, then applies the Desktop override on
 * top. Each edition-specific service must then resolve to its Desktop form: the application type,
 * the smart-folder, arrange-by and sort-by data, the window title, the help URL and the view
 * factory.
 */
using GalaSoft.MvvmLight.Ioc;
using Workstation.Desktop.ViewModel.ConstantData;
using Workstation.Model.Enums;
using Workstation.ViewModel;
using Workstation.View.Services;
using Workstation.Desktop.View.Services;
using Workstation.ViewModel.Interfaces;
using Workstation.Tests.Support;
using Xunit;

namespace Workstation.Tests.Startup
{
    /// <summary>O1: the Desktop edition swaps the edition's data sets in the program's container.</summary>
    public class DesktopEditionTests
    {
        [WindowsFact("RegisterDesktopOverride creates DesktopViewFactory at once, and it holds the WPF window types Mono cannot load.")]
        public void DesktopOverrideResolvesTheDesktopDataSets()
        {
            var ioc = new SimpleIoc();
            // Order matters: the override is applied over the standard registrations, so the
            // assertions show what it swapped.
            ViewModelLocator.Register(ioc);
            ViewModelLocator.RegisterDesktopOverride(ioc);

            Assert.Equal(ClientApplicationType.DSSApplicationDesktop, ioc.GetInstance<IApplicationData>().ApplicationType);
            Assert.IsType<DesktopSmartFolderData>(ioc.GetInstance<ISmartFolderData>());
            Assert.IsType<DesktopArrangeByData>(ioc.GetInstance<IArrangeByData>());
            Assert.IsType<DesktopSortByData>(ioc.GetInstance<ISortByData>());
            Assert.Equal("CallaVia Desktop", ioc.GetInstance<IDefaultMainViewModelStatusData>().Title);
            Assert.Contains("/Desktop/", ioc.GetInstance<IExternalUrlData>().HelpBaseUrl);
            Assert.IsType<DesktopViewFactory>(ioc.GetInstance<IViewFactory>());
        }
    }
}
