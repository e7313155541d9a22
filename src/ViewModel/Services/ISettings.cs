/*
 * Declares the settings store: read-write values such as the first-run flag, default folder,
 * recent environments and files and cloud settings; read-only values such as the timeout and
 * endpoints; and the calls Save, Upgrade, Reset and Reload.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Cloud;
using Workstation.ViewModel.Enums;
namespace Workstation.ViewModel.Services	
{
    public interface ISettings
    {
        bool IsFirstRun {get; set;}
        string DefaultFolder {get; set;}
        List<EnvironmentDTO> RecentEnvironments {get; set;}
        List<ILocalFileInfo> RecentFiles {get; set;}
        string DBConnectionName {get;}
        CloudManagementSettingsDTO CloudManager {get; set;}
        Dictionary<MessageCategory, bool> MessageManageDictionary {get;}
        TimeSpan ClientTimeout {get;}
        string TinyUrlApi {get;}
        string SendDiagnosticsUrl {get;}
        void Save();
        void Upgrade();
        void Reset();
        void Reload();
        bool IsDeveloperMode {get;}
    }
}
