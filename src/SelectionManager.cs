/*
 * Keeps one static selection and marks it with a single shared point light that is created on
 * first use and then reused. changeSelection clears the old selection, whose light is detached and
 * parked far away rather than destroyed, and then selects the new one by placing the light near a
 * child collider, parenting it to the shape and tweening its colour.
 */
using UnityEngine;

public class SelectionManager : MonoBehaviour {

	public static GameObject tileSelectedPrefab;
	static GameObject lightGameObject;
	private static GameObject currentSelection = null;
	private static Vector3 FARAWAY = new Vector3( 10000 ,10000 , 10000);
	
	public static void changeSelection( GameObject newSelection  ) {
		if( currentSelection != null )
			unselectShape( currentSelection );
		currentSelection = newSelection;
		// A null selection leaves the light parked and nothing lit.
		if( currentSelection == null ) {

			return;
		}
		selectShape( newSelection );
	}

	
	
	private static void unselectShape( GameObject selection ) {
		if( selection != null ) {
			destroySelectionLights( selection ); 
		}
	}

	private static void selectShape( GameObject shape  ) {
		foreach (Transform child in shape.transform) {
				
			if ( child.GetComponent<Collider>() != null ) {
				Color end = Color.white;
				Color start = Color.black;
				// Every collider child moves the same light, so it ends one unit toward negative z
				// from the bounds centre of the last collider child before the first child without
				// a collider, where the loop stops.
				createSelectionLight( shape, child.GetComponent<Collider>().bounds.center + new Vector3( 0,0, -1) , 3 , start , end );
			} else {
				break;

			}
		}
	}

	private static void destroySelectionLights( GameObject shape ) {
		if( shape == null || lightGameObject == null )
			return;
		lightGameObject.transform.parent = null;
		lightGameObject.transform.position = FARAWAY;
	}

	private static void createSelectionLight( GameObject shape , Vector3 position , float intensity , Color initColor , Color endColor ) {
		Light light = null;
		if( lightGameObject == null )
		{
			lightGameObject = new GameObject("The Light");
			light = lightGameObject.AddComponent<Light>();
			light.type = LightType.Point;
			light.range = 2.5f;
			light.intensity = intensity;
			light.bounceIntensity = 0;
			lightGameObject.layer = 13;
		}

		if( light == null )
			light = lightGameObject.GetComponent<Light>();
		// Resetting to black each time makes every selection fade in from dark rather than from
		// the colour left by the previous tween.
		light.color = Color.black;



		lightGameObject.transform.position = position;
		lightGameObject.transform.parent = shape.transform;
		lightGameObject.SetActive(true);

		iTween.ColorTo(lightGameObject, iTween.Hash( "color" ,
		                                            endColor ,
		                                            "time", 0.3f , 
		                                            "easetype" , iTween.EaseType.easeInCubic));

	}
}
