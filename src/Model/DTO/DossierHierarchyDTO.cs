/*
 * Models a dossier as a tree: the hierarchy holds chapters, each chapter holds pages, and each
 * page holds visualizations. The hierarchy is identified by an id and a name, and each level below
 * it by a key and a name.
 */
namespace Workstation.Model.DTO
{
    public class DossierChapterDTO
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public DossierPageDTO[] Pages { get; set; }
    }

    public class DossierHierarchyDTO
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public DossierChapterDTO[] Chapters { get; set; }
    }

    public class DossierPageDTO
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public DossierVisualizationDTO[] Visualizations { get; set; }
    }

    public class DossierVisualizationDTO
    {
        public string Key { get; set; }

        public string Name { get; set; }
    }
}
