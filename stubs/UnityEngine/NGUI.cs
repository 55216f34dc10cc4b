// Plain stand-in for the NGUI interface kit's members that the scripts call (global namespace, as in NGUI).
using UnityEngine;

public static class RealTime
{
    /// <summary>
    /// Stays at whatever is assigned, zero by default, unlike NGUI, where it advances with unscaled
    /// real time each frame.
    /// </summary>
    public static float time { get; internal set; }
}

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width;
    public int height;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public static class NGUITools
{
    /// <summary>
    /// Adds a plain BoxCollider without sizing it to the widget, unlike NGUI, which fits the
    /// collider to the widget's bounds.
    /// </summary>
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        Collider existing = go.GetComponent<Collider>();
        return existing != null ? existing as BoxCollider : go.AddComponent<BoxCollider>();
    }

    public static void SetActive(GameObject go, bool state)
    {
        go.SetActive(state);
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}

public static class UICamera
{
    // What NGUI does on a touch: an active object with a collider gets OnClick.
    public static bool Tap(GameObject go)
    {
        if (go == null || !go.activeInHierarchy || go.GetComponent<Collider>() == null)
        {
            return false;
        }
        go.SendMessage("OnClick");
        return true;
    }
}

// Scales from `from` to `to` over `duration` seconds of game time while enabled.
public class TweenScale : MonoBehaviour
{
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.one;
    public float duration = 0.3f;
    float timer;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    public void ResetToBeginning()
    {
        value = from;
        timer = 0;
    }

    public void PlayForward()
    {
        enabled = true;
    }

    void Update()
    {
        timer += Time.deltaTime;
        float t = duration > 0 ? Mathf.Clamp01(timer / duration) : 1;
        value = Vector3.Lerp(from, to, t);
        if (t >= 1)
        {
            enabled = false;
        }
    }
}
