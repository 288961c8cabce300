/*
 * Times the whole run under "Game", from Awake until quit (when the results are printed), and a
 * short Start section under "Start".
 */
using UnityEngine;

public class ProfileScript : MonoBehaviour
{
    void Awake(){
		Profile.StartProfile("Game");
    }


    void Start(){
        Profile.StartProfile("Start");
		int result=2+2;
        print("2 + 2 = " + result);
        Profile.EndProfile("Start");
        
    }

  
	
	void OnApplicationQuit(){
		Profile.EndProfile("Game");
		Profile.PrintResults();
	}
}
