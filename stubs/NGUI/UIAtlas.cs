// Stand-in for NGUI 3's UIAtlas and UISpriteData: the list of sprites with their sizes (no texture).
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData sd in spriteList) if (sd != null && sd.name == name) return sd;
        return null;
    }
}
