/*
 * Each frame reads the panel's horizontal clip offset, records which child it falls on by treating
 * each child as 300 units wide, and turns the skybox 360 degrees per 1200 units of scroll.
 */
using UnityEngine;

public class SkinScrollviewOnFinished : MonoBehaviour {

	GameObject[] labels;
	UIPanel scrollview;
	GameObject previousSprite;
	public MoveSkyboxOnDrag skyboxMover;

	void selectSkin(GameObject galaxy){
		if (previousSprite == galaxy) 
			return;
		previousSprite = galaxy;
	}

	
	
	void Start () {
		scrollview = this.GetComponent<UIPanel>();
		labels = new GameObject[transform.childCount];
		for (int i = 0; i < labels.Length; i++)
			labels[i] = transform.GetChild(i).gameObject;
	}
	
	// Update is called once per frame
	void Update () {
		float scrollOffset = scrollview.clipOffset.x;
		for (int i = 0; i < labels.Length; i++) {
			if (labels [i] == null) {
				return;
			}
			// For example, an offset of 450 picks child 1 and an angle of 135.
			if (scrollOffset >= i * 300 && scrollOffset < 300 + i * 300) {
				selectSkin (labels [i]);
				break;
			}
		}
		skyboxMover.moveAngle (scrollOffset * 360f / (300 * 4));
	}
}
