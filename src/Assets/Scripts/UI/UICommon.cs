/*
 * Rescales NGUI sprites and textures against a 480 by 800 reference screen and toggles widget
 * visibility, either on one object or on its whole child hierarchy. The public methods first
 * compute scale factors into shared fields, then hand off to private helpers that read them, so a
 * helper must not run before its public entry point has set them.
 */
using UnityEngine;

public class UICommon
{
    private float widthRate;
    private float heightRate;
    private float heightWidthRate;

    // 根据屏幕高宽比进行宽度适配
    public void WidthAdapting(GameObject obj, bool IsRecrusive)
    {
         widthRate = Screen.width / 480.0f;
         heightRate = Screen.height / 800.0f;
         // heightWidthRate is 1 when the screen's height-to-width ratio equals 800:480; on 1080 by
         // 1920 it is 1.6667 / 1.7778 ≈ 0.94, so widgets get narrower on taller screens.
         heightWidthRate = 1.6667f / ((float)Screen.height / (float)Screen.width);

        if (IsRecrusive == false)
        {
            _WidthAdaptOneObj(obj);
            return;
        }
        _WidthAdaptingRecursive(obj);
    }

    // 根据屏幕宽度进行大小适配
    public void SizeAdapting(GameObject obj, bool IsRecursive)
    {
        // Only widthRate and heightRate are refreshed here; heightWidthRate keeps whatever
        // WidthAdapting last stored.
        widthRate = Screen.width / 480.0f;
        heightRate = Screen.height / 800.0f;
        if(IsRecursive == false)
        {
            _SizeAdaptOneObj(obj);
            return;
        }
        _SizeAdaptingRecursive(obj);
    }

    // 隐藏UI
    public void HideUI(GameObject obj, bool IsRecursive = true)
    {
        if (IsRecursive == false)
        {
            // obj must carry a UIWidget here, since the lookup result is not checked for null as
            // it is on the recursive path.
            obj.GetComponent<UIWidget>().enabled = false;
            return;
        }
        _ShowOrHideUIRecursive(obj, false);
    }

    //显示UI
    public void ShowUI(GameObject obj, bool IsRecursive = true)
    {
        if (IsRecursive == false)
        {
            obj.GetComponent<UIWidget>().enabled = true;
            return;
        }
        _ShowOrHideUIRecursive(obj, true);
    }

    void _ShowOrHideUIRecursive(GameObject obj, bool isShow)
    {
        UIWidget widget = obj.GetComponent<UIWidget>();
        if(widget != null)
        {
            widget.enabled = isShow;
        }

        if(obj.transform.childCount == 0)
        {
            return;
        }
        for(int i = 0; i < obj.transform.childCount; i++)
        {
            _ShowOrHideUIRecursive(obj.transform.GetChild(i).gameObject, isShow);
        }
    }
	
	void _SizeAdaptingRecursive(GameObject obj)
    {
        _SizeAdaptOneObj(obj);

        if(obj.transform.childCount == 0)
        {
            return;
        }
        for(int i = 0; i < obj.transform.childCount; i++)
        {
            _SizeAdaptingRecursive(obj.transform.GetChild(i).gameObject);
        }
    }

    void _SizeAdaptOneObj(GameObject obj)
    {
        UISprite sprite = obj.GetComponent<UISprite>();
        if (sprite == null)
            return;
        // Sizes come from the atlas sprite's original dimensions, so repeated calls give the same
        // result; a 100 by 50 atlas sprite on a 960 by 1600 screen becomes 200 by 100.
        sprite.width = (int)(sprite.GetAtlasSprite().width * widthRate);
        sprite.height = (int)(sprite.GetAtlasSprite().height * heightRate);      
    }

    void _WidthAdaptingRecursive(GameObject obj)
    {
        _WidthAdaptOneObj(obj);

        if (obj.transform.childCount == 0)
        {
            return;
        }
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            _WidthAdaptingRecursive(obj.transform.GetChild(i).gameObject);
        }
    }

    void _WidthAdaptOneObj(GameObject obj)
    {
        UISprite sprite = obj.GetComponent<UISprite>();
        if(sprite != null)
        {
            // This scales the current width, so each further call multiplies again; an object with
            // a UISprite never has its UITexture adjusted.
            sprite.width = (int)(sprite.width * heightWidthRate);
            return;
        }

        UITexture texture = obj.GetComponent<UITexture>();
        if (texture != null)
        {
            texture.width = (int)(texture.width * heightWidthRate);
            return;
        }
    }
}
