// Stand-in for LitJson: objects to JSON and back (public fields), and JsonData trees; handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace LitJson
{
    public class JsonData
    {
        private readonly JToken m_token;

        internal JsonData(JToken p_token)
        {
            m_token = p_token;
        }

        public JsonData this[string p_key]
        {
            get
            {
                // A missing key gives null here, while LitJson's lookup throws.
                JToken token = m_token[p_key];
                return token == null || token.Type == JTokenType.Null ? null : new JsonData(token);
            }
        }

        public static explicit operator int(JsonData p_data)
        {
            return p_data.m_token.Value<int>();
        }

        public override string ToString()
        {
            return m_token.ToString(Formatting.None);
        }
    }

    public static class JsonMapper
    {
        private static readonly JsonSerializerSettings m_settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        public static string ToJson(object p_object)
        {
            return p_object is JsonData ? p_object.ToString() : JsonConvert.SerializeObject(p_object, m_settings);
        }

        public static JsonData ToObject(string p_json)
        {
            return new JsonData(JToken.Parse(p_json));
        }

        public static T ToObject<T>(string p_json) where T : ScriptableObject
        {
            T result = ScriptableObject.CreateInstance<T>();
            JsonConvert.PopulateObject(p_json, result, m_settings);
            return result;
        }

        private class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type p_type)
            {
                // Only public instance fields are mapped here; LitJson also maps public
                // properties.
                return new List<MemberInfo>(p_type.GetFields(BindingFlags.Public | BindingFlags.Instance));
            }
        }
    }
}
