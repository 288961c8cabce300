/*
 * Provides two singleton bases. The plain one creates its instance lazily on first access. In the
 * MonoBehaviour one, the first Awake claims the instance and keeps its object across scene loads,
 * while any later copy destroys its whole GameObject.
 */
using UnityEngine;
public class Singleton<T> where T:class, new()
{
	private static T instance;

	public static T Instance
	{
		get {
			if (instance == null) {
				instance = new T ();
			}

			return instance;
		}
	}

	public void Idle() {	}
}


public class SingletonMonoBehaviour<T> : MonoBehaviour where T:class
{
	private static T instance;

	public static T Instance
	{
		get {
		// Stays null until some instance's Awake has run.
		return instance;
		}
	}

	protected virtual void Awake()
	{
		Debug.Log (this.GetType ().Name + ".Awake");
		if (instance != null && this as T != instance) {
			Debug.LogWarning("Destory for SingletonMonoBehaviour");
			Destroy (this.gameObject);
		} else {
			instance = this as T;
			DontDestroyOnLoad( this.gameObject );
		}
	}

	public void Idle() {}
}
