/*
 * Writes a list of environments as a JSON array of EnvironmentInfoDTO summaries, keeping only
 * RestEnvironment entries and dropping every other environment type. The converter is write-only:
 * CanConvert accepts exactly List<IWorkstationEnvironment>, and reading that type through it
 * throws NotImplementedException.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Model.DTO.Plugin.Serialization;
using Workstation.Utils;

namespace Workstation.Model.Services.Converters
{
    public class EnvInfoSerializationConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Exact type match, so a derived list or another collection type holding environments
            // is not picked up by this converter.
            return objectType == typeof(List<IWorkstationEnvironment>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException("Should never get here.");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var servers = value as List<IWorkstationEnvironment>;
            // With [rest, other, rest] two items are written; a null list leaves restServers null
            // through the ?. operator.
            var restServers = servers
                ?.Where(x => x is Domain.RestServer.RestEnvironment).ToList();

            // When the list is null, null is written; when it has no RestEnvironment, an empty
            // array is written, so the property name always gets a value.
            if (!restServers.IsEmpty())
            {
                // Select is lazy, so the DTOs are built while Serialize enumerates them.
                var information = restServers.Select(x =>
                {
                    var restServer = x as Domain.RestServer.RestEnvironment;

                    return new EnvironmentInfoDTO()
                    {
                        Id = restServer.Id,
                        Name = restServer.Name,
                        Url = restServer.EnvironmentDTO.DossierServerURL,
                        LibraryVersion = restServer.ApiStatus?.WebVersion,
                        Status = restServer.Status
                    };
                });

                // Passing the outer serializer on keeps its settings for the DTOs.
                serializer.Serialize(writer, information);
            }
            else if (servers == null)
            {
                writer.WriteNull();
            }
            else
            {
                writer.WriteStartArray();
                writer.WriteEndArray();
            }
        }
    }
}
