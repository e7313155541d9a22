/*
 * Top-level object type codes; ObjectSubtype values mostly equal these codes times 256, e.g.
 * Folder 8 × 256 = 2048. Generic (-2), Unknown (-1) and Reserved (0) sit below the object kinds.
 */
using System.ComponentModel;
namespace Workstation.Model
{
    /// Describes the type of an EVRELOR Object
    /// <remarks>
    /// // DataDesign/MDObject.h
    /// </remarks>
    public enum ObjectType
    {
        Generic = -2,
        Unknown = -1,
        Reserved = 0,
        /// <summary>
        /// Description texts appear on only some members, and each repeats its member's name.
        /// </summary>
        [Description("Filter")]
        Filter = 1,
        [Description("Template")]
        Template = 2,
        ReportDefinition = 3,
        [Description("Metric")]
        Metric = 4,
        [Description("Style")]
        Style = 6,
        AggMetric = 7,
        [Description("Folder")]
        Folder = 8,
        SubscriptionDevice = 9,
        Prompt = 10,
        Function = 11,
        [Description("Attribute")]
        Attribute = 12,
        [Description("Fact")]
        Fact = 13,
        [Description("Dimension")]
        Dimension = 14,
        Table = 15,
        DatamartReport = 16,
        FactGroup = 17,
        [Description("Shortcut")]
        Shortcut = 18,
        Resolution = 19,
        Monitor = 20,
        [Description("AttributeForm")]
        AttributeForm = 21,
        [Description("Schema")]
        Schema = 22,
        Format = 23,
        [Description("Catalog")]
        Catalog = 24,
        CatalogDefinition = 25,
        Column = 26,
        /// <summary>
        /// No member has 5, 27, 35, 46 or 61 to 75, so casting those numbers yields unnamed values
        /// for which Enum.IsDefined returns false.
        /// </summary>
        PropertySet = 28,
        DBRole = 29,
        DBLogin = 30,
        DBConnection = 31,
        [Description("Project")]
        Project = 32,
        ServerDefiniton = 33,
        [Description("User")]
        User = 34,
        Configuration = 36,
        Request = 37,
        Script = 38,
        [Description("Search")]
        Search = 39,
        SearchFolder = 40,
        [Description("Datamart")]
        Datamart = 41,
        FunctionPackageDefinition = 42,
        Role = 43,
        SecurityRole = 44,
        Locale = 45,
        [Description("Consolidation")]
        Consolidation = 47,
        ConsolidationElement = 48,
        ScheduleEvent = 49,
        ScheduleObject = 50,
        ScheduleTrigger = 51,
        TypeLink = 52,
        DBTable = 53,
        TableSource = 54,
        DocumentDefinition = 55,
        DrillMap = 56,
        DBMS = 57,
        SecurityFilter = 58,
        PromptAnswer = 59,
        PromptAnswers = 60,
        CommandManagerScript = 76,
        /// <summary>
        /// ReservedLastOne (77) is the largest value, one above CommandManagerScript (76).
        /// </summary>
        ReservedLastOne = 77
    }
}
