using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.IO;
using CloningExtension;
using System.Runtime.Serialization;

public class PlayerPrefsSerializer
{
	public static BinaryFormatter bf = new BinaryFormatter ();
	public static bool handleNonSerializable{
		set{
			bf.SurrogateSelector = new SurrogateSelector(); 
			bf.SurrogateSelector.ChainSelector(new NonSerialiazableTypeSurrogateSelector());
		}
	}
	public static void Save (string prefKey, object serializableObject)
	{
		MemoryStream memoryStream = new MemoryStream ();
		bf.Serialize (memoryStream, serializableObject);
		string en = System.Convert.ToBase64String (memoryStream.ToArray ());
		
		PlayerPrefs.SetString (prefKey, en);
	}

	public static T Load<T> (string prefKey)
	{
		if (PlayerPrefs.HasKey (prefKey)) {
			string st = PlayerPrefs.GetString (prefKey);
			MemoryStream memoryStream = new MemoryStream (System.Convert.FromBase64String (st));
			T val = (T)bf.Deserialize (memoryStream);
			return val;	
		} else {
			return default(T);
		}
	}

	public static string Encode (object serializableObject)
	{
		MemoryStream memoryStream = new MemoryStream ();
		bf.Serialize (memoryStream, serializableObject);
		string en = System.Convert.ToBase64String (memoryStream.ToArray ());
		return en;
	}

	public static T Decode<T> (string serialized)
	{
		MemoryStream memoryStream = new MemoryStream (System.Convert.FromBase64String (serialized));
		T val = (T)bf.Deserialize (memoryStream);		
		return val;
	}


}
