/*
 * Gathers application metadata into read-only strings for an About view. The constructor fills
 * them once from ApplicationInfo, and formats the title, version and framework version through
 * localized format strings. After that, only Title raises change notification.
 */
using GalaSoft.MvvmLight;
using System;
using Workstation.Utils;
using Workstation.ViewModel.Services;

namespace Workstation.ViewModel
{
    public class AboutViewModel : WorkstationViewModelBase
    {
        #region Fields

        private ILocalizedConstantsService _localizedConstantsService;
        private String _title;

        #endregion

        #region Constructor
        public AboutViewModel(ILocalizedConstantsService localizedConstantsService)
        {
            _localizedConstantsService = localizedConstantsService;
            // Any failure here is logged and not rethrown, so the view still opens. Properties
            // assigned before the failing step keep their values, and the rest stay null.
            try
            {
                _title = String.Format(_localizedConstantsService.AboutWindowTitleFormat, ApplicationInfo.TitleInfo.Title);
                ProductInfo = ApplicationInfo.ProductInfo.Product;
                VersionInfo = String.Format(_localizedConstantsService.VersionFormat, ApplicationInfo.ApplicationVersion.ToString());
                CopyrightInfo = ApplicationInfo.CopyrightInfo.Copyright.ToString();
                CompanyNameInfo = ApplicationInfo.CompanyInfo.Company;
                ProductDescription = ApplicationInfo.DescriptionInfo.Description;
                FrameworkVersionInfo = String.Format(_localizedConstantsService.FrameworkBuildVersionFormat, ApplicationInfo.FrameworkVersion);
            }
            catch (Exception ex)
            {
                _logger.Error("About window get assembly information failed", ex);
            }
        }
        #endregion

        /// <summary>
        /// Unlike the other info properties, Title can be set from outside and notifies bindings
        /// when it changes.
        /// </summary>
        public String Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }
        /// <summary>
        /// These are set only in the constructor and raise no change notification, so bindings read
        /// them once.
        /// </summary>
        public String ProductInfo { get; private set; }
        public String VersionInfo { get; private set; }
        public String CopyrightInfo { get; private set; }
        public String CompanyNameInfo { get; private set; }
        public String ProductDescription { get; private set; }
        public String FrameworkVersionInfo { get; private set; }
    }
}
