/*
 * When enabled, scans the children for the one named after the next uncleared level.
 */
using UnityEngine;

public class CenterOnCurrentLevel : MonoBehaviour {
	
	void Start () {
	}
	
	
	void OnEnable() {
		Debug.Log("On Enable Center On Current Level");
		int number = StateManager.Instance.getTopLevelCleared() + 1;
		// For example, a top cleared level of 4 gives 5, which becomes "Level 005".
		string curLevelName = "Level " + number.ToString("000");
		
		foreach(Transform child in gameObject.transform) {
			if(child.name == curLevelName) {
				return;
			}
		}
	}
}
