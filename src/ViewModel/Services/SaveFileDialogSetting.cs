using System.Collections.Generic;
using Newtonsoft.Json;
using Workstation.Model.Domain;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Sort and arrangement of the save dialog are kept in the user settings
    /// (SaveFileDialogBacking, as JSON); the last folder per project is a live object and is kept
    /// for the rest of the session only.
    /// </summary>
    public class SaveFileDialogSetting : ISaveFileDialogSetting
    {
        private readonly Properties.Settings _settings = Properties.Settings.Default;
        private readonly Dictionary<string, IWorkstationContainer> _initialDictionaries = new Dictionary<string, IWorkstationContainer>();
        private SortByOrder _sortBy;
        private ArrangeBy _arrangeBy;

        public SaveFileDialogSetting()
        {
            if (!string.IsNullOrEmpty(_settings.SaveFileDialogBacking))
            {
                var stored = JsonConvert.DeserializeObject<StoredSetting>(_settings.SaveFileDialogBacking);
                _sortBy = stored.SortBy;
                _arrangeBy = stored.ArrangeBy;
            }
        }

        public bool IsInitialized => _sortBy != null;

        public SortByOrder SortBy
        {
            get { return _sortBy; }
            set
            {
                _sortBy = value;
                Store();
            }
        }

        public ArrangeBy ArrangeBy
        {
            get { return _arrangeBy; }
            set
            {
                _arrangeBy = value;
                Store();
            }
        }

        /// <summary>
        /// Null when nothing was stored for the project in this session.
        /// </summary>
        public IWorkstationContainer GetInitialDictionary(string projectUniqueId)
        {
            IWorkstationContainer container = null;
            if (projectUniqueId != null)
            {
                _initialDictionaries.TryGetValue(projectUniqueId, out container);
            }
            return container;
        }

        public void SetInitialDictionary(string projectUniqueId, IWorkstationContainer initialDictionary)
        {
            if (projectUniqueId != null)
            {
                _initialDictionaries[projectUniqueId] = initialDictionary;
            }
        }

        private void Store()
        {
            _settings.SaveFileDialogBacking = JsonConvert.SerializeObject(new StoredSetting { SortBy = _sortBy, ArrangeBy = _arrangeBy });
            _settings.Save();
        }

        private class StoredSetting
        {
            public SortByOrder SortBy { get; set; }

            public ArrangeBy ArrangeBy { get; set; }
        }
    }
}
