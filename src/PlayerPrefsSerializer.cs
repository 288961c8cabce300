/*
 * Turns objects into base64 strings of BinaryFormatter output, which are either returned directly
 * or stored in PlayerPrefs under a key, and turns such strings back into objects. All methods
 * share one static formatter, so the surrogate setting and the binder set by the last read carry
 * over to later calls.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.IO;
using CloningExtension;
using System.Runtime.Serialization;

public class PlayerPrefsSerializer
{
	/// <summary>
	/// Shared by every method; its SurrogateSelector and Binder are changed in place, so each
	/// setting persists across calls.
	/// </summary>
	public static BinaryFormatter bf = new BinaryFormatter ();
	/// <summary>
	/// Write-only switch: true replaces any earlier selector with a fresh one chained to the
	/// non-serializable surrogate selector, and false leaves no selector at all.
	/// </summary>
	public static bool handleNonSerializable{
		set{
			bf.SurrogateSelector = null;
			if (value) {
				bf.SurrogateSelector = new SurrogateSelector(); 
				bf.SurrogateSelector.ChainSelector(new NonSerialiazableTypeSurrogateSelector());
			}
		}
	}
	public static void Save (string prefKey, object serializableObject)
	{
		MemoryStream memoryStream = new MemoryStream ();
		bf.Serialize (memoryStream, serializableObject);
		string encoded = System.Convert.ToBase64String (memoryStream.ToArray ());
		
		PlayerPrefs.SetString (prefKey, encoded);
	}

	public static T Load<T> (string prefKey)
	{
		if (PlayerPrefs.HasKey (prefKey)) {
			string stored = PlayerPrefs.GetString (prefKey);
			MemoryStream memoryStream = new MemoryStream (System.Convert.FromBase64String (stored));
			// The binder is set before each read, so only the requested type and the two own
			// assemblies can be bound; a missing key skips all this and gives default(T), e.g.
			// null for a class or 0 for an int.
			bf.Binder = new SavedTypesBinder (typeof(T));
			return (T)bf.Deserialize (memoryStream);
		} else {
			return default(T);
		}
	}

	public static string Encode (object serializableObject)
	{
		MemoryStream memoryStream = new MemoryStream ();
		bf.Serialize (memoryStream, serializableObject);
		return System.Convert.ToBase64String (memoryStream.ToArray ());
	}

	public static T Decode<T> (string serialized)
	{
		// Unlike Load there is no missing-data check, and a string that is not valid base64 makes
		// FromBase64String throw a FormatException.
		MemoryStream memoryStream = new MemoryStream (System.Convert.FromBase64String (serialized));
		bf.Binder = new SavedTypesBinder (typeof(T));
		return (T)bf.Deserialize (memoryStream);
	}

	// Reads back only the type asked for and the game's and the engine's own types (those the
	// project saves, through the surrogate selector too); a stored string naming any other is refused.
	class SavedTypesBinder : SerializationBinder
	{
		System.Type loaded;
		public SavedTypesBinder (System.Type loaded) { this.loaded = loaded; }

		public override System.Type BindToType (string assemblyName, string typeName)
		{
			// Only the simple assembly name is compared, so data saved by a build with a different
			// assembly version still matches.
			string name = new System.Reflection.AssemblyName (assemblyName).Name;
			if (name == loaded.Assembly.GetName ().Name && typeName == loaded.FullName)
				return loaded;
			// Covers the types nested inside T's object graph, such as Vector3 fields or the
			// game's own classes, by looking them up by name in these two assemblies.
			foreach (System.Reflection.Assembly own in new System.Reflection.Assembly[] { typeof(PlayerPrefsSerializer).Assembly, typeof(Vector3).Assembly })
				if (name == own.GetName ().Name && own.GetType (typeName) != null)
					return own.GetType (typeName);
			throw new SerializationException ("Saved data holds a type that is not read back: " + typeName);
		}
	}
}
