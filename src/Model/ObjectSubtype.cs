/*
 * Fine-grained object subtypes under the ObjectType codes. For most positive members the value
 * divided by 256 equals the matching ObjectType value and the remainder counts a variant, so
 * Metric is 4 × 256 = 1024 and MetricDMX is 1024 + 3 = 1027. Values below 0 fall outside this
 * scheme, and members are not declared in value order.
 */
using System.ComponentModel;
namespace Workstation.Model
{
    public enum ObjectSubtype
    {
        /// <summary>
        /// Most negative members share a name with a ClientObjectType member, e.g. ConsulProject,
        /// LibraryShortcut and LocalProject; Environment and Unknown do not.
        /// </summary>
        [Description("Consul Project")]
        ConsulProject = -15,
        [Description("My Personal Objects Folder")]
        MyPersonalObjectsFolder = -11,
        [Description("Configuration Project")]
        ConfigurationProject = -10,
        [Description("")]
        LibraryShortcut = -9,
        /// <summary>
        /// Its Description reads LocalFile, matching ClientObjectType.LocalFile rather than its own
        /// name.
        /// </summary>
        [Description("LocalFile")]
        ReportWritingDocumentBinaryFile = -8,
        [Description("Project")]
        LocalProject = -4,
        [Description("")]
        LocalEnvironment = -3,
        [Description("")]
        Environment = -2,
        Unknown = -1,
        Reserved = 0,
        Filter = 256,
        CustomGroup = 257,
        FilterPartition = 258,
        Segment = 259,
        Template = 512,
        /// <summary>
        /// Report variants share ObjectType.ReportDefinition (3): 768 is 3 × 256, and ReportGraph
        /// through ReportEmmaCubeIRR count up from 769 to 780.
        /// </summary>
        ReportGrid = 768,
        ReportGraph = 769,
        ReportEngine = 770,
        ReportText = 771,
        ReportDatamart = 772,
        ReportBase = 773,
        ReportGridandGraph = 774,
        ReportNonInteractive = 775,
        ReportCube = 776,
        ReportIncrementRefresh = 777,
        ReportTransaction = 778,
        ReportEmmaCube = 779,
        ReportEmmaCubeIRR = 780,
        Metric = 1024,
        SubtotalDefinition = 1025,
        SystemSubtotal = 1026,
        MetricDMX = 1027,
        MetricTraining = 1028,
        MetricExtreme = 1029,
        MetricReferenceLine = 1030,
        MetricRelationship = 1031,
        Style = 1536,
        AggMetric = 1792,
        Folder = 2048,
        FolderSystem = 2049,
        Device = 2304,
        Prompt = 2560,
        /// <summary>
        /// Prompt variants run from 2561 to 2571, after Prompt at 2560 = 10 × 256.
        /// </summary>
        PromptBoolean = 2561,
        PromptLong = 2562,
        PromptString = 2563,
        PromptDouble = 2564,
        PromptDate = 2565,
        PromptObjects = 2566,
        PromptElements = 2567,
        PromptExpression = 2568,
        PromptExpressionDraft = 2569,
        PromptDimty = 2570,
        PromptBigDecimal = 2571,
        Function = 2816,
        FunctionThirdParty = 2817,
        Attribute = 3072,
        AttributeRole = 3073,
        AttributeTransformation = 3074,
        AttributeAbstract = 3075,
        AttributeRecursive = 3076,
        AttributeDerived = 3077,
        Fact = 3328,
        DimensionSystem = 3584,
        DimensionUser = 3585,
        DimensionOrdered = 3586,
        DimensionUserHierarchy = 3587,
        Table = 3840,
        TablePartitionMD = 3841,
        TablePartitionWH = 3842,
        DatamartReport = 4096,
        FactGroup = 4352,
        Shortcut = 4608,
        ShortcutWeakRef = 4609,
        Resolution = 4864,
        AttributeForm = 5376,
        FormSystem = 5377,
        FormNormal = 5378,
        Schema = 5632,
        Format = 5888,
        Catalog = 6144,
        CatalogDefn = 6400,
        Column = 6656,
        ColumnNormal = 6657,
        ColumnCustom = 6658,
        /// <summary>
        /// PropertyGroup is 6912 = 27 × 256, and ObjectType has no member with value 27.
        /// </summary>
        PropertyGroup = 6912,
        PropertySet = 7168,
        DBRole = 7424,
        DBRoleDataImport = 7425,
        DBRoleDataImportPrimary = 7426,
        DBRoleOAuth = 7427,
        DBRoleRemoteDataSource = 7428,
        DBRoleURLAuth = 7429,
        DBRoleGenericDataConnector = 7430,
        DBRoleDataImportServer = 7431,
        DBRoleCloudElement = 7432,
        DBLogin = 7680,
        DBConnection = 7936,
        Project = 8192,
        ServerDef = 8448,
        User = 8704,
        Group = 8705,
        Transmitter = 8960,
        Configuration = 9216,
        Request = 9472,
        Search = 9984,
        IndexedSearch = 9985,
        RelationshipSearch = 9986,
        SearchFolder = 10240,
        SearchFolderCrossProject = 10241,
        Datamart = 10496,
        FunctionPackageDefinition = 10752,
        Role = 11008,
        RoleTransformation = 11009,
        SecurityRole = 11264,
        Locale = 11520,
        Consolidation = 12032,
        ConsolidationDerived = 12033,
        ConsolidationElement = 12288,
        /// <summary>
        /// At 781, HyperCard is the next report variant after ReportEmmaCubeIRR (780), though it is
        /// declared among much larger values; declaration order does not change a value.
        /// </summary>
        HyperCard = 781,
        /// <summary>
        /// Grid variants of the report type; the code does not show their numbers, so they take the
        /// next free report values (the type fallback maps them to Grid).
        /// </summary>
        Grid2 = 782,
        GridTemplate = 783,
        ScheduleEvent = 12544,
        ScheduleObject = 12800,
        ScheduleTrigger = 13056,
        Link = 13312,
        DBTable = 13568,
        DBTablePMT = 13569,
        TableSource = 13824,
        DocumentDefinition = 14080,
        ReportWritingDocument = 14081,
        DocumentTheme = 14082,
        Dossier = 14083,
        DrillMap = 14336,
        DBMS = 14592,
        MDSecurityFilter = 14848,
        /// <summary>
        /// The Monitor members divide by 256 to 59, the same as PromptAnswer (15232 = 59 × 256 +
        /// 128) and ObjectType.PromptAnswer, not ObjectType.Monitor (20), so the usual
        /// divide-by-256 pairing gives PromptAnswer here.
        /// </summary>
        MonitorPerformance = 15104,
        MonitorJobs = 15105,
        MonitorUserConnections = 15106,
        MonitorDBConnections = 15107,
        /// <summary>
        /// Prompt answer variants start at 15232, the middle of the 59 × 256 block, and run to
        /// 15244; PromptAnswers (15360) is 60 × 256, matching ObjectType.PromptAnswers.
        /// </summary>
        PromptAnswer = 15232,
        PromptAnswerBoolean = 15233,
        PromptAnswerLong = 15234,
        PromptAnswerString = 15235,
        PromptAnswerDouble = 15236,
        PromptAnswerDate = 15237,
        PromptAnswerObjects = 15238,
        PromptAnswerElements = 15239,
        PromptAnswerExpression = 15240,
        PromptAnswerExpressionDraft = 15241,
        PromptAnswerDimty = 15242,
        PromptAnswerBigDecimal = 15243,
        PromptAnswerInt64 = 15244,
        PromptAnswers = 15360,
        GraphStyle = 15616,
        ChangeJournalSearch = 15872,
        BlobUnknown = 16128,
        BlobOther = 16129,
        BlobImage = 16130,
        BlobProjectPackage = 16131,
        BlobExcel = 16132,
        BlobHTMLTemplate = 16133,
        DashboardTemplate = 16384,
        Flag = 16640,
        ChangeJournal = 16896,
        ExternalShortcutUnknown = 17152,
        ExternalShortcutURL = 17153,
        ExternalShortcutSnapshot = 17154,
        ExternalShortcutTarget = 17408,
        Reconciliation = 17664,
        PaletteSystem = 17920,
        PaletteCustom = 17921,
        Thresholds = 18432,
        CommandManagerScript = 19456,
        CommandManagerScriptPython = 19457,
        CommandManagerScriptJupyterNotebook = 19458,
        /// <summary>
        /// Subscription members are 65281 to 65283, that is 255 × 256 + 1 to + 3, above every
        /// ObjectType value.
        /// </summary>
        SubscriptionAddress = 65281,
        SubscriptionContact = 65282,
        SubscriptionInstance = 65283,
    }
}
