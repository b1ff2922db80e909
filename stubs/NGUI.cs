// Stand-in for NGUI: the label, the texture widget and the click listener the HUD uses.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UITexture : MonoBehaviour
{
    public Texture mainTexture;
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
    }
}
