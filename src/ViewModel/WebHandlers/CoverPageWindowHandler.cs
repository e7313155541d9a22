/*
 * Forwards calls from the cover-page page to the ICoverPageWindowServiceProvider given at
 * construction, returning its URLs and passing on save and cancel requests.
 */
using Workstation.Model.Domain;
using Workstation.Model.Infrastructures;
using Workstation.Model.DTO;
using Workstation.ViewModel.WebBrowserBridges;
using System.Runtime.CompilerServices;

namespace Workstation.ViewModel.WebHandlers
{
    public class CoverPageWindowHandler : WebBrowserHandlerBase, ICoverPageWindowHandler
    {
        private ICoverPageWindowServiceProvider _dataContext = null;
        public CoverPageWindowHandler(ICoverPageWindowServiceProvider dataContext)
        {
            _dataContext = dataContext;
        }

        public override string HandlerRegisterName { get { return "coverPageWindowHandler"; } }


        public string GetOriginalUrl()
        {
            return _dataContext.GetOriginalUrl();
        }

        public string GetBaseUrl()
        {
            return _dataContext.GetBaseUrl();
        }

        /// <summary>
        /// Because this is async void, it returns to its caller once the save starts, and no
        /// completion or error is reported back through it.
        /// </summary>
        public async void SaveChanges(string coverPageUrl)
        {
            await _dataContext.SaveChanges(coverPageUrl);
        }

        public void CancelWindow()
        {
            _dataContext.CancelWindow();
        }
    }
}
