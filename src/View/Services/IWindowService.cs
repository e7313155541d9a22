/*
 * Queries open windows: their ids, id-title pairs, and whether a window for a view-model type is
 * open.
 */
using System.Collections.Generic;
using Workstation.ViewModel;

namespace Workstation.View.Services
{
    public interface IWindowService
    {
        List<KeyValuePair<string, string>> GetWindowIdAndTitleList();

        List<string> GetWindowIdList();

        bool IsWindowOpen<VmType>();
    }
}
