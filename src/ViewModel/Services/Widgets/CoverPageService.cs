/*
 * Supplies the fixed set of default cover page previews. The service builds its list once, when
 * the instance is created, from 32 PreviewObject entries. Each entry wraps a CoverPageDTO built
 * from an image address and passes null as its second constructor argument. GetCoverPages hands
 * that same list to every caller.
 */
using Workstation.Model.Domain;
using Workstation.Model.Domain.Common;
using Workstation.Model.DTO;
using System.Collections.Generic;

namespace Workstation.ViewModel.Services.Widgets
{
    /// <summary>
    /// Holds no dependencies; the cover page list is its only state.
    /// </summary>
    public class CoverPageService : ICoverPageService
    {
        #region Data

        /// <summary>
        /// Created once per service instance. The entries keep the order of the initializer, which
        /// is the order callers receive them in.
        /// </summary>
        private readonly List<IPreviewObject> defaultCoverPages = new List<IPreviewObject>
        {
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/22.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/23.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/24.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/25.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/26.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/27.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/28.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/29.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/30.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/31.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/32.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/33.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/34.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/35.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/36.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/37.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/38.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/39.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/40.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/41.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/42.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/43.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/44.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/45.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/46.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/47.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/48.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/49.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/50.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/51.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/52.jpg"), null),
            new PreviewObject(new CoverPageDTO(@"https://covers.example/images/Coverpages/16-9/53.jpg"), null),
        };

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the field itself, not a copy, so all callers of one instance share a single
        /// list, and an Add, Remove or reorder by one caller is seen by the next.
        /// </summary>
        public List<IPreviewObject> GetCoverPages()
        {
            return defaultCoverPages;
        }
        #endregion
    }
}
