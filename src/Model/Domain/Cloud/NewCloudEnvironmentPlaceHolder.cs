/*
 * Provides one shared placeholder entry, reachable only through GetInstance, that stands for
 * creating a new cloud environment. It overrides just the name and object type of the placeholder
 * base.
 */
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Utils;

namespace Workstation.Model.Domain.Cloud
{
    public sealed class NewCloudEnvironmentPlaceHolder : WorkstationEnvironmentPlaceHolderBase
    {
        /// <summary>
        /// The instance is built during static initialization and the constructor is private, so
        /// every caller receives this exact object.
        /// </summary>
        private static readonly NewCloudEnvironmentPlaceHolder _singleInstance = new NewCloudEnvironmentPlaceHolder();

        public static NewCloudEnvironmentPlaceHolder GetInstance()
        {
            return _singleInstance;
        }

        private NewCloudEnvironmentPlaceHolder()
        { }

        public override string Name
        {
            get
            {
                return Constants.CREATE_NEW_CLOUD_ENVIRONMENT;
            }
        }

        public override ClientObjectType WorkstationObjectType
        {
            get
            {
                return ClientObjectType.CloudEnvPlaceHolder;
            }
        }
    }
}
