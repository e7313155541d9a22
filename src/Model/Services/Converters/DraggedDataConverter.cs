/*
 * Serializes a list of workstation objects for drag and drop and rebuilds it. Writing records the
 * environment and project of the first object, plus each object's id and type. Reading looks that
 * project up among the connected environments through the environment service. It then recreates
 * each object by its type, attached to that project.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services.RestServer;
using Workstation.ViewModel.Services;
using Workstation.Utils.Extensions;

namespace Workstation.Model.Services.Converters
{
	public class DraggedDataConverter : JsonConverter
	{
		#region Properties

		private IEnvironmentService _environmentService;

		#endregion

		#region Constructors

		public DraggedDataConverter (IEnvironmentService environmentService)
		{
			_environmentService = environmentService;
		}

		#endregion

		#region Override

		public override bool CanConvert (Type objectType)
		{
			return objectType == typeof (List<IWorkstationObject>);
		}

		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// The token is turned back into text and parsed again against an anonymous template,
			// so the names environmentId, projectId, objects, Id and WorkstationObjectType must
			// match.
			var jsonObj = JsonConvert.DeserializeAnonymousType (serializer.Deserialize (reader).ToString (), new { environmentId = string.Empty, projectId = string.Empty, objects = new[] { new { Id = string.Empty, WorkstationObjectType = ClientObjectType.Default } } });

            jsonObj.EnsureObjectNotNull("data");
            RestProject project = null;
            if (!string.IsNullOrWhiteSpace(jsonObj.environmentId) && !string.IsNullOrWhiteSpace(jsonObj.projectId))
            {
                // Blocks on the async lookup through Result; if either id is blank, the objects
                // are created with a null project.
                project = FindProjectInEnvironment(jsonObj.environmentId, jsonObj.projectId)?.Result;
            }
            return jsonObj.objects.Select(s => EVRELORDataObjectHelper.CreateWorkstationObjectByType(s.Id, s.WorkstationObjectType, project)).ToList();
        }

		private async Task<RestProject> FindProjectInEnvironment(string envId, string projectId)
		{
			var environments = await _environmentService.GetEnvironments(ConnectionStatus.Connected);
			// When no environment has the id, FirstOrDefault returns a default pair whose Value is
			// null, so the lookup ends in null.
			var envFromCache = environments?.FirstOrDefault(e => e.Value.Id == envId).Value;
			var restEnv = envFromCache as RestEnvironment;
			// Only children of a RestEnvironment that are RestProject instances with a matching
			// DTO id qualify; otherwise the method returns null.
			var projectFromCache = restEnv?.Children.Where(p => (p as RestProject)?.ProjectDTO.Id == projectId).FirstOrDefault();
			return projectFromCache as RestProject;
		}

		public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
		{
			var list = value as List<IWorkstationObject>;
			// A null or empty list writes nothing at all, not even null.
			if (list != null && list.Count > 0)
			{
				var firstObj = list[0];
				// The environment and project ids come from the first object only; the other
				// objects contribute just their id and type.
				var objs = new { environmentId = firstObj.GetEnvironment ()?.Id, projectId = firstObj.Project?.Id, objects = list.Select(p => new { Id = p.Id, WorkstationObjectType = p.WorkstationObjectType }).ToArray() };
				serializer.Serialize (writer, objs);
			}
		}

		#endregion
	}
}
