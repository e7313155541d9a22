/*
 * Reads polymorphic object DTOs. ReadJson buffers each object, picks a concrete class from its
 * subtype through ObjectTypeClassMapping, then populates that instance from the same JSON. The
 * user-or-group converter uses the same factory table.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Newtonsoft.Json.Linq;

namespace Workstation.Model.Services.Converters
{
    public class EVRELORObjectConverter : CustomCreationConverter<EVRELORObjectDTO>
    {
        public override EVRELORObjectDTO Create(Type objectType)
        {
            // Creation from the type alone is not supported; ReadJson goes through Create(JObject)
            // instead.
            throw new NotImplementedException();
        }

        // For Property Specific Object creation.
        public EVRELORObjectDTO Create(JObject jObject)
        {
            JToken subtype = null;
            // The subtype key is matched ignoring case; without it the subtype is Unknown, which
            // has no entry in the mapping and so produces a plain EVRELORObjectDTO.
            ObjectSubtype subObjectType = ObjectSubtype.Unknown;
            if (jObject.TryGetValue("subtype", StringComparison.InvariantCultureIgnoreCase, out subtype))
            {
                subObjectType = (ObjectSubtype)subtype.Value<int>();
            }

            // For example, the Folder subtype yields a new FolderDTO(ObjectSubtype.Folder), and
            // User yields a UserDTO built with two empty strings.
            return ObjectTypeClassMapping.GetInstanceDelegate(subObjectType)();
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(EVRELORObjectDTO) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            JObject jObject = JObject.Load(reader);
            EVRELORObjectDTO target = Create(jObject);
            try
            {
                // Populate fills the chosen instance from a new reader over the buffered JObject;
                // on an error the raw JSON is attached to the exception before it is rethrown.
                serializer.Populate(jObject.CreateReader(), target);
            }
            catch (Exception ex)
            {// Get the object info if there is an exception during deserialization.
                if (!string.IsNullOrEmpty(jObject.ToString()))
                {
                    ex.Data[Exceptions.ExceptionsConstants.OBJECT_DETAILS] = jObject.ToString();
                }
                throw;
            }
            return target;
        }
    }

    /// <summary>
    /// Maps three subtypes to factories, and each call to a factory produces a fresh DTO.
    /// </summary>
    public class ObjectTypeClassMapping
    {
        /// <summary>
        /// Subtypes not listed here are created as plain EVRELORObjectDTO instances.
        /// </summary>
        static Dictionary<ObjectSubtype, Func<EVRELORObjectDTO>> subtypesDelegates = new Dictionary<ObjectSubtype, Func<EVRELORObjectDTO>> {
            {ObjectSubtype.Folder,()=>new FolderDTO(ObjectSubtype.Folder)},
            { ObjectSubtype.User,()=>new UserDTO("","")},
            {ObjectSubtype.Group,()=>new UserGroupDTO("","")}
        };

        static public Func<EVRELORObjectDTO> GetInstanceDelegate(ObjectSubtype subType)
        {
            // Mapped subtypes return the shared delegate from the table; an unmapped subtype gets
            // a new lambda that builds the base EVRELORObjectDTO.
            return (subtypesDelegates.ContainsKey(subType)) ? subtypesDelegates[subType] : () => { return new EVRELORObjectDTO(); };
        }
    }
}
