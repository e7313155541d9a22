/*
 * Provides the single shared placeholder instance reported as a ClearPAConfigPlaceHolder
 * workstation object. The private constructor makes GetInstance the only way to obtain it, and
 * GetInstance always returns the same object.
 */
#region using

using Workstation.Model.Common;
using Workstation.Model.Enums;

#endregion

namespace Workstation.Model.Domain.RestServer
{
    public sealed class ClearPAConfigPlaceHolder : WorkstationEnvironmentPlaceHolderBase
    {
        private static readonly ClearPAConfigPlaceHolder _singleInstance = new ClearPAConfigPlaceHolder();

        public static ClearPAConfigPlaceHolder GetInstance()
        {
            return _singleInstance;
        }

        private ClearPAConfigPlaceHolder()
        {
        }

        public override ClientObjectType WorkstationObjectType => ClientObjectType.ClearPAConfigPlaceHolder;
    }
}
