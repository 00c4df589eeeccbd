// Stand-in for Unity's Android JNI bridge (UnityEngine): there is no Java side; calls answer defaults
// (an empty string, or a further stand-in object for object results).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
        public T Get<T>(string fieldName) { return Answer<T>(); }

        internal static T Answer<T>()
        {
            if (typeof(T) == typeof(string)) return (T)(object)"";
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(typeof(T).Name);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T GetStatic<T>(string fieldName) { return Answer<T>(); }
    }
}
