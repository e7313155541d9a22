/*
 * Smart folder identifiers with display labels in Description attributes. Values are implicit, so
 * default(SmartFolder) is Applications (0), not None (21).
 */
using System.ComponentModel;

namespace Workstation.ViewModel.Enums
{
    public enum SmartFolder
    {
        [Description("Applications")]
        Applications,
        [Description("Environments")]
        Environments,
        [Description("Dossiers")]
        Dossiers,
        [Description("Reports")]
        Reports,
        [Description("Documents")]
        Documents,
        [Description("Datasets")]
        Datasets,
        /// <summary>
        /// Labels do not always match member names: DataPrep shows Data Prep, HyperCards shows
        /// Hyper, and UserManagement shows Users &amp; Groups.
        /// </summary>
        [Description("Data Prep")]
        DataPrep,
        [Description("Hyper")]
        HyperCards,
        [Description("Filters")]
        Filters,
        [Description("Metrics")]
        Metrics,
        /// <summary>
        /// Reserved sits at 10, between the content folders and Folder (11), and its label is a
        /// single dash, as in ArrangeBy and SortBy.
        /// </summary>
        [Description("-")]
        Reserved,
        [Description("Folder")]
        Folder,
        [Description("My Library")]
        MyLibrary,
        [Description("Getting Started")]
        GettingStarted,
        [Description("Users & Groups")]
        UserManagement,
        [Description("Community")]
        Community,
        [Description("Topology")]
        Topology,
        [Description("Certificates")]
        Certificates,
        [Description("License")]
        License,
        [Description("Plugin Smart Folder Embedded Content")]
        PluginContent,
        [Description("Scripts")]
        Scripts,
        [Description("None")]
        None,
        [Description("Smart View")]
        SmartView
    }
}
