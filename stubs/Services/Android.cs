// Stand-in for the Android bridge (AndroidJavaClass / AndroidJavaObject) on a machine with no
// device: a Java class is answered by the C# class of the same full name below. The activity is a
// plain handle; com.nv.mylibrary.Clazz reads Android-style shared-preferences XML files from
// Application.persistentDataPath/shared_prefs/ (getVar reads the default file, app_preferences.xml).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly Type type;
        internal AndroidJavaObject(Type type) { this.type = type; }

        public T CallStatic<T>(string methodName, params object[] args) =>
            (T)type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);

        public T GetStatic<T>(string fieldName) => (T)type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(typeof(AndroidJavaClass).Assembly.GetType(className, true)) { }
    }
}

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static readonly UnityEngine.AndroidJavaObject currentActivity = new UnityEngine.AndroidJavaObject(typeof(UnityPlayer));
    }
}

namespace com.nv.mylibrary
{
    public static class Clazz
    {
        public static string getVar(UnityEngine.AndroidJavaObject activity, string key) => getPrefs(activity, key, "app_preferences");

        // The value stored under key: a <string> element's text, or another element's value
        // attribute; empty when the file or the key is missing.
        public static string getPrefs(UnityEngine.AndroidJavaObject activity, string key, string prefsName)
        {
            var file = Path.Combine(UnityEngine.Application.persistentDataPath, "shared_prefs", prefsName + ".xml");
            if (!File.Exists(file)) return "";
            var e = XDocument.Load(file).Root.Elements().FirstOrDefault(x => (string)x.Attribute("name") == key);
            return e == null ? "" : e.Name == "string" ? e.Value : (string)e.Attribute("value");
        }
    }
}
