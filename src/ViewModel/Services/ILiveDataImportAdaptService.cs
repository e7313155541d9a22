/*
 * Maps a task id string to a DataImportTasks value. It sends a task of a given type for an
 * environment and project, with a JSON request holding a string dictionary, and returns the
 * response as a string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Services
{
    public interface ILiveDataImportAdaptService
    {
        DataImportTasks GetManipulationType(string taskId);
        Task<string> SendTask(DataImportTasks taskType, EnvironmentDTO env, ProjectDTO project,
            JsonDataDTO<Dictionary<string, string>> requestDTO);
    }
}
