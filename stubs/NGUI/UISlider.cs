// Stand-in for NGUI 3's UISlider: a progress bar the player drags (tests set value).
public class UISlider : UIProgressBar { }
