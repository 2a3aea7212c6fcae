/*
 * Stores values under a key in a JSON object, replacing any existing entry, through one lazily
 * created shared instance. Typed overloads wrap primitives directly. The generic and object
 * overloads turn other objects into JsonData by serialising them to JSON text and parsing it back.
 */
using System;



namespace LitJson

{
    public class JsonWriteTool

    {

        private static JsonWriteTool single;



        public static JsonWriteTool Instance

        {

            get

            {

                if (single == null)

                {

                    single = new JsonWriteTool();

                }

                return single;

            }

        }



        /// <summary>
        /// Chosen over the object overload when the argument's static type is not object.
        /// </summary>
        public void WriteValue<T>(JsonData data, string keyName, T value)

        {

            if (value is string || value is ValueType)

            {

                data[keyName] = new JsonData(value);

            }

            else if (value is JsonData)

            {

                // The same JsonData instance is stored, so later changes to it show up in data.
                data[keyName] = value as JsonData;

            }

            else if (value != null)

            {

                // Any other non-null object becomes an independent JSON tree, and a null value
                // leaves data unchanged.
                data[keyName] = JsonMapper.ToObject(JsonMapper.ToJson(value));

            }

        }



        public void WriteValue(JsonData data, string keyName, int value)

        {

            data[keyName] = new JsonData(value);



        }



        public void WriteValue(JsonData data, string keyName, string value)

        {

            data[keyName] = new JsonData(value);



        }



        public void WriteValue(JsonData data, string keyName, double value)

        {

            data[keyName] = new JsonData(value);



        }



        public void WriteValue(JsonData data, string keyName, float value)

        {

            data[keyName] = new JsonData(value);



        }



        public void WriteValue(JsonData data, string keyName, bool value)

        {

            data[keyName] = new JsonData(value);

        }



        public void WriteValue(JsonData data, string keyName, long value)

        {

            data[keyName] = new JsonData(value);

        }



        public void WriteValue(JsonData data, string keyName, JsonData value)

        {

            data[keyName] = value;

        }



        public void WriteValue(JsonData data, string keyName, object value)

        {

            // Unlike the generic overload, this one has no null or primitive branch, so every
            // value goes through a serialise-and-parse round trip.
            data[keyName] = JsonMapper.ToObject(JsonMapper.ToJson(value));

        }

    }

}
