/*
 * Wraps one shared FullSerializer instance for JSON conversion in both directions, and builds
 * slash-separated scene paths for diagnostics. Both conversions call AssertSuccessWithoutWarnings,
 * so a failed result or one with warnings raises an exception instead of returning partial data.
 */
using FullSerializer;
using System;
using UnityEngine;

namespace MiteVo
{
    static class Utility
    {
        static readonly fsSerializer _serializer = new fsSerializer();

        public static string Serialize(Type type, object value)
        {
            // serialize the data
            fsData data;
            _serializer.TrySerialize(type, value, out data).AssertSuccessWithoutWarnings();

            // emit the data via JSON
            return fsJsonPrinter.PrettyJson(data);
        }

        public static object Deserialize(Type type, string serializedState)
        {
            // step 1: parse the JSON data
            fsData data = fsJsonParser.Parse(serializedState.Trim());

            // step 2: deserialize the data
            object deserialized = null;
            _serializer.TryDeserialize(data, type, ref deserialized).AssertSuccessWithoutWarnings();

            return deserialized;
        }

        /// <summary>
        /// Walks up to the root, prepending each name. For example, Label under Card under Canvas
        /// gives /Canvas/Card/Label.
        /// </summary>
        public static string GetGameObjectPath(GameObject obj)
        {
            string path = "/" + obj.name;
            while (obj.transform.parent != null)
            {
                obj = obj.transform.parent.gameObject;
                path = "/" + obj.name + path;
            }
            return path;
        }
    }
    
}
