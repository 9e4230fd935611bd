using Newtonsoft.Json;
using ZentaNor.Client.Common.Interfaces;
using System;

namespace ZentaNor.Client.Dal
{
    /// <summary>
    /// Helps to work with json serializion/deserialization.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Get the json representation of the given object.
        /// </summary>
        /// <typeparam name="T">The type of the optionss</typeparam>
        /// <param name="options"><see cref="System.Object"/> The object itself to serialize.</param>
        public static string OptionsToJson<T> (T options)
        {
            try
            {
                // Serializing null yields the string "null"; any serializer failure yields null
                // instead of throwing.
                return JsonConvert.SerializeObject(options);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Get the object from the given json representation.
        /// </summary>
        /// <typeparam name="T">The type of the optionss</typeparam>
        /// <param name="options"><see cref="System.String"/>The json representation of the given object.</param>
        public static T JsonToOptions<T>(string options)
        {
            try
            {
                // Null input and invalid JSON both give default(T), so callers cannot tell them
                // apart.
                return options.NullCheck(jsonOpt => JsonConvert.DeserializeObject<T>(jsonOpt), default(T));
            }
            catch
            {
                return default(T);
            }
        }
    }
}
