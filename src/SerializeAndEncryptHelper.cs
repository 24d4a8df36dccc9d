using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using UnityEngine;

/// <summary>
/// XML (de)serialisation, the backend's cipher, and XML files under persistentDataPath, one per
/// key. The cipher is Rijndael with a 256-bit block in CBC mode with PKCS7 padding: the backend's
/// key and IV are 32 bytes each, and a 32-byte IV means a 32-byte block, which AES (16) does not
/// have. Work on one file runs in the order it was asked for, threaded or not.
/// </summary>
public static class SerializeAndEncryptHelper
{
    public static string EncryptionKEY = ApplicationGlobals.BackendInfo.encryptionKey;

    private static Dictionary<string, Task> fileTasks = new Dictionary<string, Task>();

    public static string SerializeXML(object data, Type[] includedTypes = null)
    {
        XmlSerializer serializer = new XmlSerializer(data.GetType(), includedTypes ?? Type.EmptyTypes);
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, data);
            return writer.ToString();
        }
    }

    public static T DeserializeXML<T>(string xml, Type[] includedTypes = null)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T), includedTypes ?? Type.EmptyTypes);
        using (StringReader reader = new StringReader(xml))
        {
            return (T)serializer.Deserialize(reader);
        }
    }

    /// <summary>
    /// Base64 of the encrypted UTF-8 text; null when it cannot be encrypted.
    /// </summary>
    public static string EncryptData(string data, string key)
    {
        try
        {
            return Convert.ToBase64String(Crypt(true, Encoding.UTF8.GetBytes(data), key));
        }
        catch (Exception e)
        {
            Jets.LogError("EncryptData failed: " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// Null when the text is not base64 of data encrypted with this key.
    /// </summary>
    public static string DecryptData(string data, string key)
    {
        try
        {
            return Encoding.UTF8.GetString(Crypt(false, Convert.FromBase64String(data), key));
        }
        catch (Exception e)
        {
            Jets.LogError("DecryptData failed: " + e.Message);
            return null;
        }
    }

    private static byte[] Crypt(bool encrypt, byte[] input, string key)
    {
        PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
        cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(Encoding.UTF8.GetBytes(key)), Encoding.UTF8.GetBytes(ApplicationGlobals.BackendInfo.encryptionIV)));
        return cipher.DoFinal(input);
    }

    public static void SerializeAndSaveXML(object data, string key, Type[] includedTypes, bool encrypt, bool threaded)
    {
        string path = GetFilePath(key);
        RunOnFile(key, threaded, () =>
        {
            string xml = SerializeXML(data, includedTypes);
            File.WriteAllText(path, encrypt ? EncryptData(xml, EncryptionKEY) : xml);
        });
    }

    /// <summary>
    /// Waits for earlier work on the same key. Returns default when there is no such file or it
    /// cannot be read.
    /// </summary>
    public static T LoadAndDeserializeXML<T>(string key, Type[] includedTypes, bool encrypted, bool threaded)
    {
        string path = GetFilePath(key);
        T result = default(T);
        RunOnFile(key, threaded, () =>
        {
            if (!File.Exists(path))
                return;
            string xml = File.ReadAllText(path);
            if (encrypted)
                xml = DecryptData(xml, EncryptionKEY);
            if (xml != null)
                result = DeserializeXML<T>(xml, includedTypes);
        }).Wait();
        return result;
    }

    public static void DeleteFile(string key)
    {
        string path = GetFilePath(key);
        RunOnFile(key, false, () => File.Delete(path));
    }

    private static string GetFilePath(string key)
    {
        return Path.Combine(Application.persistentDataPath, key + ".xml");
    }

    /// <summary>
    /// Chains the work after the key's earlier work; unthreaded work waits for it here.
    /// Exceptions are logged, so one failed save does not stop later ones.
    /// </summary>
    private static Task RunOnFile(string key, bool threaded, Action work)
    {
        Action guarded = () =>
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                Jets.LogError("SerializeAndEncryptHelper '" + key + "': " + e.Message);
            }
        };

        Task task;
        lock (fileTasks)
        {
            Task previous;
            fileTasks.TryGetValue(key, out previous);
            task = previous == null ? Task.Run(guarded) : previous.ContinueWith(t => guarded());
            fileTasks[key] = task;
        }
        if (!threaded)
            task.Wait();
        return task;
    }
}
