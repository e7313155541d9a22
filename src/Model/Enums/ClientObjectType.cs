/*
 * Client-side classification of tree items, read through IWorkstationObject.WorkstationObjectType.
 * It covers server object kinds, local items, environments, placeholders and topology entries in
 * one flat range from 0 to 42 with no gaps.
 */
namespace Workstation.Model.Enums
{
    public enum ClientObjectType
    {
        /// <summary>
        /// Default (0) is what an uninitialised field holds, so code switching on this type meets
        /// it for any item never given a kind.
        /// </summary>
        Default = 0,
        Chart = 1,
        Dossier = 2,
        Dataset = 3,
        Grid = 4,
        Filter = 5,
        Attribute = 6,
        Metric = 7,
        CustomGroup = 8,
        RestProject = 9,
        RestEnvironment = 10,
        UserGroup = 11,
        User = 12,
        LocalEnvironment = 13,
        CloudEnvironment = 14,
        LocalFile = 15,
        LocalProject = 16,
        Folder = 17,
        RestEnvPlaceHolder = 18,
        CloudEnvPlaceHolder = 19,
        ReportServicesDocument = 20,
        LibraryShortcut = 21,
        Cube = 22,
        SecurityRole = 23,
        ConfigurationProject = 24,
        MyPersonalObjectsFolder = 25,
        ConsulProject = 26,
        AppSchemaCube = 27,
        ClearPAConfigPlaceHolder = 28,
        HyperCard = 29,
        TopologyService = 30,
        ReportWritingDocumentBinaryFile = 31,
        Template = 32,
        DrillMap = 33,
        Consolidation = 34,
        ConsolidationElement = 35,
        TrainingMetric = 36,
        Prompt = 37,
        Subtotal = 38,
        PythonScript = 39,
        JupyterNotebook = 40,
        Fact = 41,
        LocalFolder = 42
    }
}
