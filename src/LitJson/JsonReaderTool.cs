/*
 * Reads typed values out of a JSON object by key through one shared, lazily created instance.
 * Every getter goes through GetJsonData, which yields null for an absent key. The getter then
 * returns a fallback (empty string, zero, false, default DateTime or a new T) or converts the
 * found node with JsonData's explicit casts. Dates are stored as millisecond counts, and objects
 * are rebuilt by serialising the node and mapping the text to T.
 */
using System;



namespace LitJson

{
    public class JsonReaderTool

    {

        private static JsonReaderTool single;



        /// <summary>
        /// Built on first access and the same instance is returned afterwards.
        /// </summary>
        public static JsonReaderTool Instance

        {

            get

            {

                if (single == null)

                {

                    single = new JsonReaderTool();

                }

                return single;

            }

        }



        /// <summary>
        /// A missing key and a present key holding an empty string both give string.Empty.
        /// </summary>
        public string GetStringData(JsonData data, string key)

        {

            JsonData jsonData = GetJsonData(data, key);



            if (jsonData == null)

                return string.Empty;

            else

                return jsonData.ToString();
        }



        public int GetIntData(JsonData data, string key)

        {

            JsonData jsonData = GetJsonData(data, key);



            if (jsonData == null)

                return 0;

            else

                return (int)jsonData;
        }



        public float GetFloatData(JsonData data, string key)

        {

            JsonData jsonData = GetJsonData(data, key);



            if (jsonData == null)

                return 0f;

            else

                return (float)jsonData;
        }



        public double GetDoubleData(JsonData data, string key)

        {

            JsonData jsonData = GetJsonData(data, key);



            if (jsonData == null)

                return 0;

            else

                return (double)jsonData;
        }



        public bool GetBoolData(JsonData jsonData, string key)

        {

            JsonData data = GetJsonData(jsonData, key);



            if (data == null)

                return false;

            else

                return (bool)data;
        }



        public DateTime GetDateTimeData(JsonData data, string key)

        {

            JsonData jsonData = GetJsonData(data, key);



            if (jsonData == null)

                return default(DateTime);

            else

            {

                // The number counts milliseconds from the Unix epoch, so 86400000 gives one day
                // after it.
                long time = (long)jsonData;

                // An Unspecified-kind value is treated as UTC by ToLocalTime, so the epoch and the
                // result are in local time.
                DateTime dt = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

                return dt.AddMilliseconds(time);

            }

        }



        public T GetObjData<T>(JsonData data, string key)

        {

            JsonData jsonData = GetJsonData(data, key);



            // Activator.CreateInstance<T> needs a public parameterless constructor for reference
            // types, so a missing key with such a T throws.
            if (jsonData == null)

                return Activator.CreateInstance<T>();

            else

                return JsonMapper.ToObject<T>(jsonData.ToJson());

        }



        /// <summary>
        /// data must not be null, because Keys is read from it without a check.
        /// </summary>
        public JsonData GetJsonData(JsonData data, string key)

        {

            if (data.Keys.Contains(key))

            {

                return data[key];

            }



            return null;

        }

    }

}
