// Stand-in for NGUI's UIFollowTarget: keeps its UI object over the target's screen point each frame.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;
    public bool disableIfInvisible = true;
    int mVisible = -1;

    void Update()
    {
        if (target == null || gameCamera == null || uiCamera == null) return;
        Vector3 sp = gameCamera.WorldToScreenPoint(target.position);
        Vector3 vp = new Vector3(sp.x / Screen.width, sp.y / Screen.height, sp.z);
        bool visible = (gameCamera.orthographic || vp.z > 0f) &&
            (!disableIfInvisible || (vp.x >= 0f && vp.x <= 1f && vp.y >= 0f && vp.y <= 1f));
        if (mVisible != (visible ? 1 : 0))
        {
            mVisible = visible ? 1 : 0;
            // This stub enables the UIWidget components below it; NGUI's UIFollowTarget activates
            // or deactivates the child GameObjects instead.
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>()) w.enabled = visible;
        }
        if (!visible) return;
        transform.position = uiCamera.ViewportToWorldPoint(vp);
        Vector3 local = transform.localPosition;
        local.z = 0f;
        transform.localPosition = local;
    }
}
