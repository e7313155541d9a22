/*
 * Base class for view models that carry a window id fixed on its first assignment and that release
 * the container entry kept under that id when unregistered, with overridable hooks after the id is
 * set and after unregistering.
 */
using GalaSoft.MvvmLight;
using Common.Logging;
using GalaSoft.MvvmLight.Ioc;

namespace Workstation.ViewModel
{
    /// <summary>
    /// This defines a workstation view model base which takes care of editable view models, contains ID for a view model, and so on
    /// </summary>
    public class WorkstationViewModelBase : ViewModelBase, IWorkstationViewModelBase
    {
        /// <summary>
        /// Static, so all instances of every subclass share one logger, which each constructor
        /// replaces with one named after its own runtime type.
        /// </summary>
        protected static ILog _logger { get; private set; }

        #region Properties

        protected string _windowId = string.Empty;

        public string WindowId
        {
            get { return _windowId; }
            set 
            {
                // Set-once: from empty, "w1" is stored and OnWindowIdSet runs; setting "w1" again
                // returns early, while "w2" then throws.
                if (_windowId == value)
                {
                    return;
                }

                if (string.IsNullOrEmpty(_windowId))
                {
                    _windowId = value;
                    OnWindowIdSet();
                }
                else
                {
                    throw new System.ArgumentOutOfRangeException("WindowId", "Window Id cannot be changed once its set");
                }
            }
        }

        #endregion

        #region Constructor

        public WorkstationViewModelBase()
        {
            _logger = LogManager.GetLogger(this.GetType().FullName);
        }

        #endregion

        #region Methods

        protected virtual void OnWindowIdSet()
        {
        }

        #endregion

        #region IWorkstationViewModelBase
        public void Unregister<TViewModel>(ISimpleIoc ioc = null) where TViewModel : class
        {
            // Removes the container entry under WindowId, then Cleanup unregisters this view model
            // from its messenger, then subclasses get the id.
            ViewModelLocator.Unregister<TViewModel>(WindowId, ioc);
            Cleanup();
            OnViewModelUnregistered(WindowId);
        }

        protected virtual void OnViewModelUnregistered(string windowId)
        {
        }

        #endregion
    }
}
