/*
 * Tints four side materials of a tile between black and white according to its parent's z
 * rotation, so each side's shade follows the rotation.
 */
using UnityEngine;

public class TileShadowSim : MonoBehaviour
{

    Material top;
    Material bottom;
    Material left;
    Material right;
    Transform shape;




    void Start()
    {

    }

    /// <summary>
    /// Maps an angle, wrapped once into 0 to 360, to grey: black up to 90, a ramp up to white at
    /// 180, white to 270, then a ramp down. For example, 135 gives 0.5.
    /// </summary>
    Color calculateShadowColor(float rot)
    {
        Color result = Color.white;
        if (rot < 0)
        {
            rot += 360;
        }
        if (rot > 360)
        {
            rot -= 360;
        }
        float fraction;
        if (rot <= 90)
        {
            fraction = 0;
            result = Color.black;
        }
        else if (rot <= 180)
        {
            fraction = (rot - 90) / 90;
            result = new Color(fraction, fraction, fraction);
        }
        else if (rot <= 270)
        {
            fraction = 1;
            result = Color.white;
        }
        else if (rot <= 360)
        {
            fraction = (rot - 270) / 90;
            result = new Color(1-fraction, 1 - fraction, 1 - fraction);
        }
        return result;
    }



    void Update()
    {
        if (transform.parent != null)
            shape = transform.parent;

        if (shape == null || top == null)
        {
            // Materials are cached only once the renderer has exactly five slots and a parent
            // exists. Slot 0 is never tinted.
            if (GetComponent<Renderer>().materials.Length == 5 && shape != null)
            {
                left = GetComponent<Renderer>().materials[1];
                top = GetComponent<Renderer>().materials[2];
                right = GetComponent<Renderer>().materials[3];
                bottom = GetComponent<Renderer>().materials[4];
            }
            else
                return;


        }

        // Each side's angle is offset by 90 degrees from the next, so the four shades shift
        // together as the parent spins.
        float rot = shape.eulerAngles.z;
        top.color = calculateShadowColor(rot);
        left.color = calculateShadowColor(rot + 90);
        right.color = calculateShadowColor(rot - 90);
        bottom.color = calculateShadowColor(rot - 180);
    }

}
