/*
 * Two converters for user and group data. DTOtoIDArrayConverter reads lists of users, groups or
 * both as full objects but writes them back only as an array of their ids. UserOrGroupConverter
 * reads a single element: it picks a concrete instance from the subtype field through
 * ObjectTypeClassMapping, then fills that instance from the same JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Workstation.Model.DTO.UserManagement;
using Newtonsoft.Json.Linq;
using System.Linq;
using System;
using System.Collections.Generic;

namespace Workstation.Model.Services.Converters
{
    public class DTOtoIDArrayConverter : JsonConverter
    {
        #region Override

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<IUserOrUserGroupDTO>) || objectType == typeof(List<UserDTO>) || objectType == typeof(List<UserGroupDTO>);
        }

        /// <summary>
        /// Unlike WriteJson, which emits only ids, this deserializes whole objects; any objectType
        /// other than the first two falls through to the List&lt;UserGroupDTO&gt; branch.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(List<IUserOrUserGroupDTO>))
            {
                return serializer.Deserialize<List<IUserOrUserGroupDTO>>(reader);
            }
            else if (objectType == typeof(List<UserDTO>))
            {
                return serializer.Deserialize<List<UserDTO>>(reader);
            }
            else
            {
                return serializer.Deserialize<List<UserGroupDTO>>(reader);
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A null list is written as JSON null rather than as an empty array.
            if (value == null)
            {
                serializer.Serialize(writer, null);
                return;
            }

            List<string> ids = null;

            if (value is List<IUserOrUserGroupDTO>)
            {
                ids = ExtractIds((value as List<IUserOrUserGroupDTO>));
            }
            else if (value is List<UserDTO>)
            {
                ids = ExtractIds((value as List<UserDTO>));
            }
            else if (value is List<UserGroupDTO>)
            {
                ids = ExtractIds((value as List<UserGroupDTO>));
            }
            // If value matches none of the three list types, ids stays null and JSON null is
            // written.
            serializer.Serialize(writer, ids);
        }

        private List<string> ExtractIds<T>(List<T> list)
        {
            // For two users with ids a and b the output is ["a","b"]; every element is read
            // through IUserOrUserGroupDTO.Id.
            return list.Select(b => (b as IUserOrUserGroupDTO).Id).ToList();
        }

        #endregion
    }

    public class UserOrGroupConverter : CustomCreationConverter<IUserOrUserGroupDTO>
    {
        /// <summary>
        /// The parameterless factory throws, so instances must come from ReadJson, which calls
        /// Create(JObject) instead.
        /// </summary>
        public override IUserOrUserGroupDTO Create(Type objectType)
        {
            throw new NotImplementedException();
        }

        // For Property Specific Object creation.
        public IUserOrUserGroupDTO Create(JObject jObject)
        {
            JToken subtype = null;
            ObjectSubtype subObjectType = ObjectSubtype.User;
            // The subtype key is matched ignoring case; without it the object is treated as a
            // User, and with it the integer is cast to ObjectSubtype.
            if (jObject.TryGetValue("subtype", StringComparison.InvariantCultureIgnoreCase, out subtype))
            {
                subObjectType = (ObjectSubtype)subtype.Value<int>();
            }

            // ObjectTypeClassMapping supplies the factory for the subtype; for example, Group
            // gives a new UserGroupDTO built with two empty strings.
            return (IUserOrUserGroupDTO)ObjectTypeClassMapping.GetInstanceDelegate(subObjectType)();
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(IUserOrUserGroupDTO) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // The object is buffered as a JObject so its subtype can be read before the instance
            // exists. A fresh reader over the buffer then replays the JSON to populate the
            // instance.
            JObject jObject = JObject.Load(reader);
            IUserOrUserGroupDTO target = Create(jObject);
            try
            {
                serializer.Populate(jObject.CreateReader(), target);
            }
            catch (Exception ex)
            {// Get the object info if there is an exception during deserialization.
                // On failure the raw JSON is attached to the exception's Data under
                // OBJECT_DETAILS, and the original exception is rethrown with its stack intact.
                if (!string.IsNullOrEmpty(jObject.ToString()))
                {
                    ex.Data[Exceptions.ExceptionsConstants.OBJECT_DETAILS] = jObject.ToString();
                }
                throw;
            }
            return target;
        }
    }
}
