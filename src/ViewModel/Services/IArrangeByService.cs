/*
 * Returns the arrangement options and the default option for a smart folder and parent node. It
 * also reports whether arranging is enabled for a smart folder, which it decides from the folder
 * alone.
 */
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Services
{
    public interface IArrangeByService
    {
        List<ArrangeBy> GetData(SmartFolder browsingObjectKey,
            IWorkstationObject parentBrowsingNode);

        ArrangeBy GetDefaultArrangeBy(SmartFolder browsingObjectKey,
            IWorkstationObject parentBrowsingNode);

        bool IsEnabled(SmartFolder browsingObjectKey);
    }
}
