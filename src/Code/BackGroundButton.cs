/*
 * Keeps a press flag that IsPressing and NotPressing set from outside, and stores the first
 * instance to wake in the static Instance.
 */
using UnityEngine;

public class BackGroundButton : MonoBehaviour
{
    public GameObject thisObject;

    public static BackGroundButton Instance;

    public bool isPressing;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        isPressing = false;
    }

    public void IsPressing()
    {
        isPressing = true;
    }

    public void NotPressing()
    {
        isPressing = false;
    }
}
