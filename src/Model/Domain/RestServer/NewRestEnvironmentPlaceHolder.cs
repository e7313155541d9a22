/*
 * Supplies one shared environment entry, named by Constants.CONNECT_TO_NEW_ENVIRONMENT and typed
 * RestEnvPlaceHolder, so code can tell it apart from real environments by its object type.
 * Everything else comes from WorkstationEnvironmentPlaceHolderBase.
 */
using Workstation.Model.Enums;
using Workstation.Utils;

namespace Workstation.Model.Domain.RestServer
{
    public sealed class NewRestEnvironmentPlaceHolder : WorkstationEnvironmentPlaceHolderBase
    {
        private static readonly NewRestEnvironmentPlaceHolder _singleInstance = new NewRestEnvironmentPlaceHolder();


        private NewRestEnvironmentPlaceHolder()
        {
        }

        public override string Name => Constants.CONNECT_TO_NEW_ENVIRONMENT;

        public override ClientObjectType WorkstationObjectType => ClientObjectType.RestEnvPlaceHolder;

        public static NewRestEnvironmentPlaceHolder GetInstance()
        {
            return _singleInstance;
        }
    }
}
