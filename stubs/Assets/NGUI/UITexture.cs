// Stand-in of NGUI (add-on): UITexture, a widget holding the texture it shows.
using UnityEngine;

public class UITexture : UIWidget {
    public Texture mainTexture;
}
