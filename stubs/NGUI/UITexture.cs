// Stand-in for NGUI 3's UITexture: a widget showing a texture (mainTexture, held by UIWidget).
public class UITexture : UIBasicSprite { }
