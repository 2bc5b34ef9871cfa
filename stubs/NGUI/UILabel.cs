// Stand-in for NGUI 3's UILabel: holds its text and font size.
public class UILabel : UIWidget
{
    string mText = "";
    int mFontSize = 16;

    public string text { get { return mText; } set { mText = value ?? ""; } }
    public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
}
