// Stand-in for NGUI's widget classes (UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIScrollView, UIDragScrollView, AnimatedAlpha): they keep their state.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint { public Transform target; public int absolute; }
    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
}

public class UIWidget : UIRect
{
    Color mColor = Color.white;
    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { mColor.a = value; } }
}

public class UILabel : UIWidget
{
    string mText = "";
    public string text { get { return mText; } set { mText = value ?? ""; } }
    public int fontSize { get; set; } = 16;
}

public class UISprite : UIWidget
{
    public string spriteName { get; set; }
}

public class UITexture : UIWidget
{
    public Texture mainTexture { get; set; }
}

public class UIPanel : UIRect
{
    public Vector2 clipOffset { get; set; }
    public float alpha { get; set; } = 1f;
}

public class UIScrollView : MonoBehaviour
{
    // Moves the content by `relative` and the panel's clip window the other way.
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel == null) return;
        Vector2 co = panel.clipOffset;
        co.x -= relative.x;
        co.y -= relative.y;
        panel.clipOffset = co;
    }
}

// A widget's drag (UICamera's OnDrag with the move) moves the scroll view it sits in.
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void OnDrag(Vector2 delta)
    {
        for (Transform t = transform; scrollView == null && t != null; t = t.parent) scrollView = t.GetComponent<UIScrollView>();
        if (scrollView != null) scrollView.MoveRelative(delta);
    }
}

// Applies its alpha to the widget and panel on the same object every frame.
public class AnimatedAlpha : MonoBehaviour
{
    public float alpha = 1f;

    void LateUpdate()
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.alpha = alpha;
        UIPanel p = GetComponent<UIPanel>();
        if (p != null) p.alpha = alpha;
    }
}
