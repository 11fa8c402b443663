using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SyteFen.BLL.Models
{
    /// <summary>
    /// The kinds of Jet bulk files the listing job uploads.
    /// </summary>
    public enum FileUploadTypes
    {
        SkuUpdates,
        QtyUpdates,
        PriceUpdates
    }

    /// <summary>
    /// Writes a property of the object's type under another name (a Jet bulk file names each SKU's entry by the SKU).
    /// </summary>
    public class CustomDataContractResolver : DefaultContractResolver
    {
        private readonly Type type;
        private readonly string propertyName;
        private readonly string newName;

        public CustomDataContractResolver(object obj, string propertyName, string newName)
        {
            type = obj.GetType();
            this.propertyName = propertyName;
            this.newName = newName;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            if (member.DeclaringType == type && property.PropertyName == propertyName)
                property.PropertyName = newName;
            return property;
        }
    }
}
