/*
 * Stores any serializable object in PlayerPrefs as text. Save runs the object through one shared
 * BinaryFormatter into memory and encodes the bytes, and the Load methods decode and deserialize
 * them back.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class PlayerPrefsSerializer
{
    public static BinaryFormatter bf = new BinaryFormatter();

    public static void Save(string prefKey, object serializableObject)
    {
        var stream = new MemoryStream();
        bf.Serialize(stream, serializableObject);

        // Base64 turns the binary data into text because PlayerPrefs only holds strings, ints and
        // floats.
        string serializedObj = System.Convert.ToBase64String(stream.ToArray());
        UnityEngine.PlayerPrefs.SetString(prefKey, serializedObj);
    }

    public static object Load(string prefKey)
    {
        string serializedObj = UnityEngine.PlayerPrefs.GetString(prefKey, string.Empty);
        // A missing key and a stored empty string both yield null.
        if (serializedObj == string.Empty)
            return null;

        var stream = new MemoryStream(System.Convert.FromBase64String(serializedObj));

        return bf.Deserialize(stream);
    }

    public static object Load<T>(string prefKey)
    {
        // A missing key returns default(T) boxed as object, so null for classes and 0 for int; a
        // stored object of another type makes the cast throw.
        if (UnityEngine.PlayerPrefs.HasKey(prefKey) == false)
            return default(T);

        string serializedObj = UnityEngine.PlayerPrefs.GetString(prefKey);
        var stream = new MemoryStream(System.Convert.FromBase64String(serializedObj));
        T deserializedObject = (T)bf.Deserialize(stream);
        return deserializedObject;
    }
}
