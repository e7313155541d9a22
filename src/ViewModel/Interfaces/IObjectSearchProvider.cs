/*
 * Asynchronous keyword search returning EVRELORObjectDTO results, cancellable by token, with an
 * IsSearching flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Workstation.Model.DTO;

namespace Workstation.ViewModel.Interfaces
{
    public interface IObjectSearchProvider
    {
        Boolean IsSearching { get;}

        Task<IEnumerable<EVRELORObjectDTO>> Search(String keyword, CancellationToken cancelToken);
    }
}
