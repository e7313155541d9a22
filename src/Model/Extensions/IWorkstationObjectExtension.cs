/*
 * Answers questions about a workstation object: which environment it belongs to and its connection
 * status, which editor opens it, and what its object type allows. That covers dossier insertion,
 * changes, row-level filters, VLDB properties and sharing. Most checks are fixed type lists, and
 * privilege checks are passed to PermissibleActionChecker. GetEnvironment, GetObjectEditorType,
 * CanApplyRowLevelFilter and HasAllPrivileges accept null; the type-list checks read
 * WorkstationObjectType directly.
 */
using System.Windows;
using Workstation.Model.Domain;
using Workstation.Model.Enums;
using Workstation.Utils;

namespace Workstation.Model.Extensions
{
    public static class IWorkstationObjectExtension
    {
        public static ConnectionStatus? GetConnectionStatus(this IWorkstationObject obj)
        {
            // Returns null when obj is null, has no project, or its project has no environment.
            return obj.GetEnvironment()?.Status;
        }
        public static IWorkstationEnvironment GetEnvironment(this IWorkstationObject obj)
        {
            // An environment is its own environment. Null fails the is test and is caught by the
            // next check.
            if (obj is IWorkstationEnvironment)
                return obj as IWorkstationEnvironment;
            if (obj == null)
                return null;
            return obj.Project?.Environment;
        }

        public static ObjectEditorType GetObjectEditorType(this IWorkstationObject obj)
        {
            // A null obj makes the switch value null, which matches no case and gives Invalid.
            switch (obj?.WorkstationObjectType)
            {
                case ClientObjectType.Dossier:
                case ClientObjectType.LocalFile:
                    // Local files open in the dossier editor as well.
                    return ObjectEditorType.Dossier;

                case ClientObjectType.Dataset:
                case ClientObjectType.Cube:
                case ClientObjectType.AppSchemaCube:
                case ClientObjectType.Chart:
                case ClientObjectType.Grid:
                    // AppSchemaCube opens in the dataset editor but is not in the live dossier
                    // insertion list.
                    return ObjectEditorType.Dataset;
            }
            return ObjectEditorType.Invalid;
        }

        public static bool CanBeInsertedToLiveDossier(this IWorkstationObject obj)
        {
            return obj.WorkstationObjectType == ClientObjectType.Dossier
                || obj.WorkstationObjectType == ClientObjectType.Dataset
                || obj.WorkstationObjectType == ClientObjectType.Cube
                || obj.WorkstationObjectType == ClientObjectType.Chart
                || obj.WorkstationObjectType == ClientObjectType.Grid;
        }

        public static bool CanBeInsertedToLocalDossier(this IWorkstationObject obj)
        {
            // Local dossiers accept everything that live dossiers do, plus local files.
            return obj.WorkstationObjectType == ClientObjectType.LocalFile || obj.CanBeInsertedToLiveDossier();
        }

        public static bool AreChangesSupported(this IWorkstationObject obj)
        {
            // Any type not listed below returns false.
            switch (obj.WorkstationObjectType)
            {
                case ClientObjectType.Chart:
                case ClientObjectType.Dossier:
                case ClientObjectType.Dataset:
                case ClientObjectType.Grid:
                case ClientObjectType.Filter:
                case ClientObjectType.Metric:
                case ClientObjectType.CustomGroup:
                case ClientObjectType.Folder:
                case ClientObjectType.ReportServicesDocument:
                case ClientObjectType.Cube:
                case ClientObjectType.AppSchemaCube:
                case ClientObjectType.HyperCard:
                case ClientObjectType.Template:
                case ClientObjectType.DrillMap:
                case ClientObjectType.Consolidation:
                case ClientObjectType.ConsolidationElement:
                case ClientObjectType.TrainingMetric:
                case ClientObjectType.Prompt:
                case ClientObjectType.Subtotal:
                case ClientObjectType.PythonScript:
                case ClientObjectType.JupyterNotebook:
                case ClientObjectType.Fact:
                    return true;
            }

            return false;
        }

        public static bool CanApplyRowLevelFilter(this IWorkstationObject obj)
        {
            if (obj == null)
                return false;
            return obj.WorkstationObjectType == ClientObjectType.Dataset;
        }

        public static bool CanPerformAction(this IWorkstationObject wsObject, PermissibleActions action)
        {
            // The object is passed to the checker without a null check here.
            return ViewModel.Utils.PermissibleActionChecker.IsValidAction(wsObject, action);
        }

        public static bool HasAllPrivileges(this IWorkstationObject wsObject, params UserPrivilegeTypes[] privilegeTypes)
        {
            if (wsObject == null)
                return false;
            // A null object is refused before it reaches the checker.
            return ViewModel.Utils.PermissibleActionChecker.HasAllPrivileges(wsObject, privilegeTypes);
        }

        public static string GetTruncatedEnvironmentName(this IWorkstationObject obj, int envNameLength = 40)
        {
            var environment = obj.GetEnvironment();
            if (environment == null)
                return null;
            var envName = environment.Name;
            if (envName == null)
                return null;
            // Returns null when there is no environment or no name; otherwise the name is limited
            // to envNameLength, 40 by default.
            return envName.TruncateString(envNameLength);
        }

        public static bool SupportsVLDBProperties(this IWorkstationObject obj)
        {
            // The ReportEmmaCubeIRR subtype is excluded even when its type is in the list.
            return (obj.WorkstationObjectType == ClientObjectType.Chart ||
                obj.WorkstationObjectType == ClientObjectType.Dossier ||
                obj.WorkstationObjectType == ClientObjectType.Cube ||
                obj.WorkstationObjectType == ClientObjectType.ReportServicesDocument ||
                obj.WorkstationObjectType == ClientObjectType.Grid) && obj.Subtype != ObjectSubtype.ReportEmmaCubeIRR;
        }

        public static bool CanBeShared(this IWorkstationObject obj)
        {
            // Only dossiers and report services documents can be shared.
            switch (obj.WorkstationObjectType)
            {
                case ClientObjectType.Dossier:
                case ClientObjectType.ReportServicesDocument: 

                    return true;
            }

            return false;
        }
    }
}
