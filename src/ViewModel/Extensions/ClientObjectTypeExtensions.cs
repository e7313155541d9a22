/*
 * Maps workstation objects to smart folder categories and decides whether an object may appear
 * under a given smart folder. IsValidType settles a few folder kinds directly and otherwise
 * compares the folder with the type-to-folder mapping from ValidSmartFolder. IsDDACube and
 * IsDatasetOrCube are separate checks on a selected object, and IsDDACube also reads a
 * RestDataset's view-media flags.
 */
using Workstation.Model;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Extensions
{
	public static class ClientObjectTypeExtensions
	{
		/// <summary>
		/// Is the data object valid under the current hierachy container
		/// </summary>
		/// <param name="dataObject"></param>
		/// <param name="smartFolder"></param>
		/// <returns></returns>
		public static bool IsValidType(this IWorkstationObject dataObject, SmartFolder smartFolder)
		{
			// Reserved rejects every object, while Applications and Folder accept every object.
			// DataPrep accepts a Dataset at once and otherwise breaks out to the mapping below, so
			// an AppSchemaCube is also accepted there. Every other folder is decided by the
			// mapping alone.
			switch (smartFolder)
			{
			case SmartFolder.Reserved:
				return false;
			case SmartFolder.Applications:
			case SmartFolder.Folder:
				return true;
			case SmartFolder.DataPrep:
				if (dataObject.WorkstationObjectType == ClientObjectType.Dataset)
                    return true;
                break;
			}
            // For example, a Chart checked against Reports maps to Reports and returns true, while
            // the same Chart checked against Documents returns false.
            return dataObject.ValidSmartFolder() == smartFolder;
		}

		/// <summary>
		/// Based on the current type, return which smart folder may supports this type of object
		/// </summary>
		/// <param name="dataObject"></param>
		/// <returns></returns>
		public static SmartFolder ValidSmartFolder(this IWorkstationObject dataObject)
		{
			// Any type not listed falls to Folder. Because IsValidType already accepts everything
			// under Folder, this default only changes the result for other folders or for direct
			// callers.
			switch (dataObject.WorkstationObjectType)
			{
			case ClientObjectType.Dossier:
			case ClientObjectType.LocalFile:
				return SmartFolder.Dossiers;
			case ClientObjectType.Chart:
			case ClientObjectType.Grid:
				return SmartFolder.Reports;
			case ClientObjectType.ReportServicesDocument:
				return SmartFolder.Documents;
			case ClientObjectType.Dataset:
			case ClientObjectType.Cube:
				return SmartFolder.Datasets;
			case ClientObjectType.AppSchemaCube:
				return SmartFolder.DataPrep;
			case ClientObjectType.HyperCard:
				return SmartFolder.HyperCards;
			case ClientObjectType.Filter:
				return SmartFolder.Filters;
			case ClientObjectType.Metric:
				return SmartFolder.Metrics;
			case ClientObjectType.RestEnvironment:
			case ClientObjectType.LocalEnvironment:
			case ClientObjectType.CloudEnvironment:
			case ClientObjectType.RestEnvPlaceHolder:
			case ClientObjectType.CloudEnvPlaceHolder:
				return SmartFolder.Environments;
			case ClientObjectType.RestProject:
			case ClientObjectType.LocalProject:
				return SmartFolder.Applications;
			case ClientObjectType.LibraryShortcut:
				return SmartFolder.MyLibrary;
            case ClientObjectType.PythonScript:
            case ClientObjectType.JupyterNotebook:
                return SmartFolder.Scripts;
			default:
				return SmartFolder.Folder;
			}
		}

        
        /// <summary>
        /// If the selected object is a valid DDA dataset type
        /// </summary>
        /// <param name="selectedObject">The selected object</param>
        /// <returns></returns>
        public static bool IsDDACube(this IWorkstationObject selectedObject)
        {
            // A null object gives a null subtype, which matches no case and ends in false.
            switch (selectedObject?.Subtype)
            {
                case ObjectSubtype.ReportEmmaCube:
                case ObjectSubtype.ReportEmmaCubeIRR:

                    var castedObject = selectedObject as RestDataset;
                    // If the object is not a RestDataset, the cast gives null and the comparison
                    // with true fails. The result is therefore true only for a RestDataset whose
                    // view media include the serve-as-model flag.
                    if (castedObject?.EVRELORObjectDTO.ViewMedia.HasFlag(ViewMedia.DssXmlViewMediaAvailableServeAsModel) == true)
                    {
                        return true;
                    }

                    return false;
            }

            return false;
        }

        /// <summary>
        /// Is the selected object a dataset of Cube type.
        /// </summary>
        /// <param name="selectedObject">The selected object.</param>
        /// <returns></returns>
        public static bool IsDatasetOrCube(this IWorkstationObject selectedObject)
        {
            // A null object returns false instead of throwing.
            return selectedObject != null &&
                   (selectedObject.WorkstationObjectType == ClientObjectType.Dataset ||
                    selectedObject.WorkstationObjectType == ClientObjectType.Cube);
        }
    }
}
