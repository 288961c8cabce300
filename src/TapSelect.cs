/*
 * On a tap, passes this game object to the manager's selectMe.
 */
using UnityEngine;

public class TapSelect : MonoBehaviour {
    public PuzzleManagerSystem manager;
    void OnTap()
    {
        manager.selectMe(gameObject);
    }
}
