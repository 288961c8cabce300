/*
 * Every frame, even in edit mode, sets the alpha of each target renderer's material color, taken
 * from the public alpha field or, when controlled, from a sibling AnimatedAlpha component.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AnimateMeshAlpha : MonoBehaviour {

	public float alpha;
	public bool sharedMaterial = true;
	
	public bool controlledByAnimatedAlpha;
	public List<Renderer> targets;
	public List<Material> meshMaterials;
	private AnimatedAlpha animatedAlpha;
	
	void Start () {
		if (controlledByAnimatedAlpha) {
			animatedAlpha = GetComponent<AnimatedAlpha>();
		}
		
		for (int i = 0; i < targets.Count; i++) {
			// Shared materials change the asset itself, so every renderer using it fades; material
			// gives each renderer its own copy.
			if (sharedMaterial) {
				meshMaterials.Add(targets[i].sharedMaterial);	
			}
			else {
				meshMaterials.Add(targets[i].material);				
			}	
		}
	}
	
	void Update () {
		if (controlledByAnimatedAlpha) {
			alpha = animatedAlpha.alpha;
		}
		
		for (int i = 0; i < meshMaterials.Count; i++) {
			// Only the alpha channel is replaced; the RGB values are read back and kept.
			Color c = meshMaterials[i].color;
			c.a = alpha;
			meshMaterials[i].color = c;
		}
	}
}
