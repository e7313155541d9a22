/*
 * Exposes VLDB editor operations to the page as "vldbEditorHandler". Each method is a synchronous
 * pass-through to the IVLDBEditorServiceProvider given at construction.
 */
using Workstation.Model.Infrastructures;
using Workstation.ViewModel.Widgets;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public class VLDBEditorHandler : WebBrowserHandlerBase, IVLDBEditorHandler
    {
        private IVLDBEditorServiceProvider _dataContext;

        public override string HandlerRegisterName => "vldbEditorHandler";

        public VLDBEditorHandler(IVLDBEditorServiceProvider dataContext)
        {
            _dataContext = dataContext;            
        }

        public bool CloseWindow()
        {
            return _dataContext.CloseWindow();
        }

        /// <summary>
        /// Both strings go to the provider unchanged, and its success flag is returned to the page.
        /// </summary>
        public bool SaveConfiguration(string lookUpTable, string putDataList)
        {
            return _dataContext.SaveConfiguration(lookUpTable, putDataList);
        }

        public string GenerateParameters()
        {
            return _dataContext.GenerateParameters();
        }

        /// <summary>
        /// The key is read from the provider at call time, so the page always sees the current
        /// selection.
        /// </summary>
        public string GetSelectedPropertyKey()
        {
            return _dataContext.SelectedPropertyKey;
        }
    }
}
