// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass): no Java VM here; objects only name what they stand for.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public string javaName;

		public AndroidJavaObject(string name) { javaName = name; }

		/// <summary>A static field of an object type answers a proxy named after the field.</summary>
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			Engine.Print("[android] " + javaName + "." + fieldName);
			if (typeof(FieldType) == typeof(AndroidJavaObject)) return (FieldType)(object)new AndroidJavaObject(javaName + "." + fieldName);
			return default(FieldType);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { Engine.Print("[android] class " + className); }
	}
}
