// Stand-in for Unity's WWW and JsonUtility (the engine is not available here): WWW reads file:// and http(s) URLs
// in the background and completes on the engine thread; JsonUtility writes public and [SerializeField] fields.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IEngineWaitable
    {
        static readonly HttpClient client = new HttpClient();
        byte[] data;

        public WWW(string url)
        {
            EngineLoop.Background(() => Fetch(url), result =>
            {
                data = result.Item1;
                error = result.Item2;
                isDone = true;
            });
        }

        static async Task<Tuple<byte[], string>> Fetch(string url)
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile) return Tuple.Create(await File.ReadAllBytesAsync(uri.LocalPath), (string)null);
                using (HttpResponseMessage response = await client.GetAsync(uri))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    string failure = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                    return Tuple.Create(body, failure);
                }
            }
            catch (Exception e)
            {
                return Tuple.Create(new byte[0], e.Message);
            }
        }

        public bool isDone { get; private set; }
        public string error { get; private set; }
        byte[] bytes { get { return data ?? new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        bool IEngineWaitable.IsDone { get { return isDone; } }

        public void Dispose() { data = null; }

        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }
    }

    public static class JsonUtility
    {
        static readonly JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string ToJson(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, options)) WriteObject(w, obj);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            // Only private fields declared on the object's own type are found, so a private
            // [SerializeField] field of a base class is left out here, unlike Unity's JsonUtility,
            // which writes it.
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        /// <summary>
        /// A null list or null nested object is written as null here, unlike Unity's JsonUtility,
        /// which writes an empty array or an object of default values.
        /// </summary>
        static void WriteValue(Utf8JsonWriter w, object v, Type type)
        {
            if (type == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (type.IsPrimitive) w.WriteRawValue(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            else if (v is IList)
            {
                w.WriteStartArray();
                Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                foreach (object o in (IList)v) WriteValue(w, o, item);
                w.WriteEndArray();
            }
            else if (v == null) w.WriteNullValue();
            else WriteObject(w, v);
        }
    }
}
