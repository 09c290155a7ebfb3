/*
 * Stores a serializable object under a PlayerPrefs key and reads it back. Save binary-serializes
 * it and Base64-encodes the bytes so they fit a string pref; Load reverses both steps.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

public class FileController : MonoBehaviour
{

	//PlayerPrefs
	public static bool Save<T>(string prefKey, T serializableObject)
	{
		MemoryStream memoryStream = new System.IO.MemoryStream();
		BinaryFormatter binaryFormatter = new BinaryFormatter();

		binaryFormatter.Serialize(memoryStream, serializableObject);
		string s = System.Convert.ToBase64String(memoryStream.ToArray());
		
		try
		{
			PlayerPrefs.SetString(prefKey, s);
		}
		catch (PlayerPrefsException)
		{
			// Only a PlayerPrefs write failure becomes false; serialization errors above still
			// throw.
			return false;
		}
		return true;
	}
	
	public static T Load<T>(string prefKey)
	{
		if (!PlayerPrefs.HasKey(prefKey))
		{
			// A missing key gives default(T), such as null for a class or 0 for int, just as a
			// stored default would.
			return default(T);
		}
		
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		
		string s= PlayerPrefs.GetString(prefKey);
		MemoryStream memoryStream = new MemoryStream(System.Convert.FromBase64String(s));
		
		T deserializedObject = (T)binaryFormatter.Deserialize(memoryStream);
		return deserializedObject;
	}
}
