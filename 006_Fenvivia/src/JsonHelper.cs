/*
 * Converts objects to and from JSON strings with DataContractJsonSerializer, using UTF-8 through a
 * memory stream.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Microsoft.Win32;
using System.Security.Authentication;
using System.Runtime.Serialization.Json;

namespace Fenvivia
{
    public class JsonHelper
    {
        public static string Serialize<T>(T obj)
        {
            // The serializer is built from the runtime type, so a derived object is written with
            // its own contract.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
            MemoryStream ms = new MemoryStream();
            serializer.WriteObject(ms, obj);
            string retVal = Encoding.UTF8.GetString(ms.ToArray());
            ms.Dispose();
            return retVal;
        }

        public static T Deserialize<T>(string json)
        {
            // The throwaway instance only supplies the type, so T must have a parameterless
            // constructor.
            T obj = Activator.CreateInstance<T>();
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json));
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
            obj = (T)serializer.ReadObject(ms);
            ms.Close();
            ms.Dispose();
            return obj;
        }
    }

}
