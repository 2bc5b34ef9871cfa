using UnityEngine;

// Diseased-organ script: getCurDarkCtl tells whether a bad organ has taken the darkening control in this level;
// UIPlaying clears it when a level starts.
public class BadOrgan : MonoBehaviour
{
    public static bool getCurDarkCtl;
}
