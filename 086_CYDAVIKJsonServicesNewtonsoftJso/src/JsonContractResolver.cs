/*
 * Builds member contracts with snake_case names, drops members carrying the library's own
 * JsonIgnore attribute, and lets its JsonProperty attribute set the JSON name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Linq;
using System.Reflection;

namespace CYDAVIK.JsonServices.Newtonsoft.Json.V1.Core
{
    public class JsonContractResolver : DefaultContractResolver
    {
        public JsonContractResolver()
        {
            // Names set by Newtonsoft's own JsonProperty attribute are left as written.
            NamingStrategy = new SnakeCaseNamingStrategy()
            {
                OverrideSpecifiedNames = false
            };
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            // Attribute types must match exactly, so subclasses are not recognized. Returning null
            // leaves the member out of the contract.
            if (member.GetCustomAttributes(true).Any(a => a.GetType() == typeof(CYDAVIK.JsonServices.V1.Attributes.JsonIgnoreAttribute)))
                return null;

            var property = base.CreateProperty(member, memberSerialization);

            var jsonPropertyAttribute = member
                .GetCustomAttributes(true)
                .FirstOrDefault(a => a.GetType() == typeof(CYDAVIK.JsonServices.V1.Attributes.JsonProperty)) as CYDAVIK.JsonServices.V1.Attributes.JsonProperty;

            // The base call has already applied snake_case, so a non-empty Name replaces it: Name
            // "id" on UserId gives "id".
            if (jsonPropertyAttribute != null && !string.IsNullOrEmpty(jsonPropertyAttribute.Name))
                property.PropertyName = jsonPropertyAttribute.Name;

            return property;
        }
    }
}
