/*
 * Small replacement for the FullSerializer JSON library, with the members that the add-on calls.
 * Newtonsoft.Json does the work: public fields go out as indented JSON and come back in.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    public class fsData
    {
        internal readonly JToken token;
        internal readonly string error;

        internal fsData(JToken token, string error = null)
        {
            this.token = token;
            this.error = error;
        }
    }

    public struct fsResult
    {
        readonly string error;

        internal fsResult(string error) => this.error = error;

        public void AssertSuccessWithoutWarnings()
        {
            if (error != null) throw new Exception(error);
        }
    }

    public class fsSerializer
    {
        public fsResult TrySerialize(Type type, object value, out fsData data)
        {
            data = new fsData(JToken.FromObject(value));
            return new fsResult();
        }

        public fsResult TryDeserialize(fsData data, Type type, ref object result)
        {
            try
            {
                result = (data.token ?? throw new Exception(data.error)).ToObject(type);
                return new fsResult();
            }
            catch (Exception e)
            {
                return new fsResult(e.Message);
            }
        }
    }

    public static class fsJsonParser
    {
        public static fsData Parse(string json)
        {
            try
            {
                return new fsData(JToken.Parse(json));
            }
            catch (JsonException e)
            {
                return new fsData(null, e.Message);
            }
        }
    }

    public static class fsJsonPrinter
    {
        public static string PrettyJson(fsData data) => data.token.ToString(Formatting.Indented);
    }
}
