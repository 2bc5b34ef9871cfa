/*
 * Drives the game's boot, scene changes and audio through the host's simulated time and checks
 * what each step leaves behind. The tests cover three paths: the first scene's fake loading bar
 * filling and giving way to MainUI, and a level load passing through the Loading scene while the
 * manager object and its data carry over. They also check that music volumes saved in PlayerPrefs
 * come back after a host reset. Each test builds its start state with the scene helpers (Scenes,
 * MainUIScene), advances time with Host.Run, Host.RunUntil or Frames, and then asserts on the
 * scene name and component state.
 */
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void J01_Boot_SliderFillsThenMainUILoads()
    {
        Scenes.Install();
        Host.LoadScene(Scenes.First);
        Frames();
        UISlider slider = (Object.FindObjectOfType(typeof(FirstFakeLoading)) as FirstFakeLoading).slider;

        // After two seconds the bar should stand near 2 × 0.2 = 0.4, and the range leaves 0.05
        // either side for step size; the scene must not have changed yet.
        Host.Run(2f);
        Assert.Equal("FirstScene", Application.loadedLevelName);
        Assert.InRange(slider.value, 0.35f, 0.45f);   // a fifth of the bar a second

        // RunUntil returns false if MainUI is not loaded within three more seconds, so the switch
        // has to come within five seconds of boot; by then the bar should be past 0.8.
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainUI", 3f));
        Assert.True(slider.value > 0.8f);
        // Two more frames give the MainUI scene time to start up before its manager and panels are
        // looked up.
        Frames(2);
        Assert.NotNull(UIManager.Instance);
        Assert.NotNull(MainUIScene.OpenPanel("MainTable"));
        Assert.NotNull(MainUIScene.OpenPanel("Tutorial"));
    }

    [Fact]
    public void J02_LoadScence_GoesThroughLoadingAndKeepsTheManagers()
    {
        // The shop panel type is set up before Boot, so the tap on shopBtn opens exactly one panel
        // (PanelNum 1), which LoadScence must then close.
        MainUIScene.PutBarePanels(UIManager.UIPanelType.Shop);
        UIMainTable table = MainUIScene.Boot();
        GameObject managers = UIManager.Instance.gameObject;
        NGUIHost.Tap(table.shopBtn);
        Assert.Equal(1, UIManager.Instance.PanelNum);
        // Level and disease are set here so that checks after the scene change can show the data
        // carried over.
        DataManager.Instance.curLevelIndex = 6;
        DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Liver_Change;

        UIManager.Instance.LoadScence("OperationScence");
        // Both loadLevel and PanelNum change at once, before any frame has run.
        Assert.Equal(3, UIManager.Instance.loadLevel);
        Assert.Equal(0, UIManager.Instance.PanelNum);
        Frames();
        Assert.Equal("Loading", Application.loadedLevelName);
        UISprite bar = (Object.FindObjectOfType(typeof(Loading)) as Loading).GetComponent<UISprite>();
        // The bar must be seen part-filled while the Loading scene is still current, so the
        // progress is gradual rather than a jump straight to the next scene.
        Assert.True(Host.RunUntil(() => bar.fillAmount > 0f && bar.fillAmount < 0.9f, 2f));   // part-filled
        Assert.Equal("Loading", Application.loadedLevelName);
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "OperationScence", 2f));

        Frames();
        // The same DataManager component on the object captured before the load means the managers
        // were kept, not rebuilt.
        Assert.Same(managers.GetComponent<DataManager>(), DataManager.Instance);
        Assert.Equal(6, DataManager.Instance.curLevelIndex);
        Assert.Equal(DiseaseMgr.DiseaseType.Liver_Change, DiseaseMgr.Instance.curDiseaseType);
        Assert.Equal(UIManager.UIPanelType.Null, UIManager.Instance.TopPanelType);

        // home again: MainUI places the managers once more; the kept ones stay and the copy goes
        UIManager.Instance.LoadScence("MainUI");
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainUI", 2f));
        Frames(3);
        // Three frames let the copy placed by MainUI go away before the managers are counted.
        Assert.Single(Object.FindObjectsOfType(typeof(UIManager)));
        Assert.Single(Object.FindObjectsOfType(typeof(DataManager)));
        Assert.Same(managers.GetComponent<UIManager>(), UIManager.Instance);
        Assert.Equal(6, DataManager.Instance.curLevelIndex);
    }

    [Fact]
    public void J06_Audio_VolumesKeptAndMusicPlaysAndStops()
    {
        MainUIScene.Boot();
        // The music tracks are children of the UIManager object, found by path under the cloned
        // Music object; the first launch starts at volume 0.5, which is also the saved MusicVol.
        AudioSource mainTableMusic = UIManager.Instance.transform.Find("Music(Clone)/M_MainTable").GetComponent<AudioSource>();
        Assert.True(mainTableMusic.isPlaying);
        Assert.Equal(0.5f, mainTableMusic.volume);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVol"));

        // The new music volume shows at once on the track that is already playing (0.2 below),
        // without a restart.
        AudioManager.Instance.MusicVolum = 0.2f;
        AudioManager.Instance.SoundVolum = 0.7f;
        Assert.Equal(0.2f, mainTableMusic.volume);
        // Starting M_Play stops M_MainTable.
        AudioManager.Instance.PlayMusic(AudioManager.AudioType.M_Play);   // one track at a time
        Assert.False(mainTableMusic.isPlaying);
        AudioSource playMusic = UIManager.Instance.transform.Find("Music(Clone)/M_Play").GetComponent<AudioSource>();
        Assert.True(playMusic.isPlaying);
        AudioManager.Instance.StopMusic(AudioManager.AudioType.M_Play);
        Assert.False(playMusic.isPlaying);

        // the next launch plays the main table's music at the kept volume
        Host.ResetKeepPrefs();
        MainUIScene.Boot();
        mainTableMusic = UIManager.Instance.transform.Find("Music(Clone)/M_MainTable").GetComponent<AudioSource>();
        Assert.True(mainTableMusic.isPlaying);
        Assert.Equal(0.2f, mainTableMusic.volume);
        Assert.Equal(0.7f, AudioManager.Instance.SoundVolum);

        // leaving through the loading screen stops the music
        UIManager.Instance.LoadScence("OperationScence");
        // Two frames after LoadScence the main table's track must already be silent.
        Frames(2);
        Assert.False(mainTableMusic.isPlaying);
    }
}
