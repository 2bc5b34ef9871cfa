/*
 * Runs a paged level-select screen of 64 levels, four per page on pages 0 to 15, using three
 * LevelCell containers for the previous, current and next page. On start it refreshes the Unlock
 * keys from the star total. It then opens on the page holding the first unlocked but never-played
 * level and positions the scroll panel there. A 12-entry array of random label sprites mirrors the
 * three containers and is shifted as the player pages. The page is saved to PlayerPrefs when the
 * panel is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILevelSelect : UIPanelFunc
{
    public UIPanel scrollView;
    public UIGrid levelGrid;
    public List<LevelCell> levelContainerList;
    public GameObject crossBtn;

    public SetScrollViewPos setScrollPos;
    public TweenPosition firstPageFinger;
    
    public int curIndex;
    public UILabel totalStarNumLabel;
    public int[] spriteNameIndexList;
    /// <summary>
    /// Four sprite numbers per container, in container order: entries 0-3 for container 0, 4-7 for
    /// container 1, 8-11 for container 2.
    /// </summary>
    private int[] spriteIndexList = new int[12];

    public int CurIndex
    {
        get
        {
            return curIndex;
        }

        set
        {
            // -1 is one position before page 0 and is used when level 0 is not unlocked; any page
            // of 0 or more marks the change-page tutorial as shown.
            curIndex = Mathf.Clamp(value, -1, 15);
            if (curIndex > -1)
            {
                DataManager.Instance.HasShowChangePageTutorial = true;
            }
        }
    }

    void CanSetPos()
    {
        setScrollPos.canSetPos = true;
    }

    /// <summary>
    /// Layout 0 puts the current page first with the next after it, 1 centers it, and 2 puts it
    /// last after the previous page. For CurIndex 5 and layout 1, the containers get 4, 5 and 6.
    /// </summary>
    public void SetMainContainer(int index)
    {
        switch (index)
        {
            case 0:
                levelContainerList[0].Index = CurIndex;
                levelContainerList[1].Index = CurIndex + 1;
                break;
            case 1:
                levelContainerList[0].Index = CurIndex - 1;
                levelContainerList[1].Index = CurIndex;
                levelContainerList[2].Index = CurIndex + 1;
                break;
            case 2:
                levelContainerList[1].Index = CurIndex - 1;
                levelContainerList[2].Index = CurIndex;
                break;
        }
    }

    /// <summary>
    /// Returns a level index: the first level with an Unlock key but no FirstPlay key. Failing
    /// that, it returns the saved page times four, so a saved -1 gives -4 and divides back to -1.
    /// Failing both, it returns 63, which is page 15.
    /// </summary>
    private int GetFirstPlayLevelIndex()
    {
        for (int index = 0; index < 64; index++)
        {
            if (PlayerPrefs.HasKey("Unlock" + index) && !PlayerPrefs.HasKey("FirstPlay" + index))
            {
                return index;
            }
        }
        
        if (PlayerPrefs.HasKey("LevelCurIndex"))
        {
            return PlayerPrefs.GetInt("LevelCurIndex") *4;
        }

        return 63;
    }

    protected override void PanelStart()
    {
        // Unlock keys must be current before GetFirstPlayLevelIndex reads them below.
        CheckStarNum();
        totalStarNumLabel.text = ":" + DataManager.Instance.TotalStarNum;
        firstPageFinger.gameObject.active = false;
        if (PlayerPrefs.HasKey("LevelCurIndex"))
        {
            // This assignment already runs the setter, so a saved page of 0 or more marks the
            // tutorial as shown before the lines below replace it.
            CurIndex = PlayerPrefs.GetInt("LevelCurIndex");
            if ( !PlayerPrefs.HasKey("Unlock0"))
            {
                CurIndex = -1;
            }
            else
            {
                // If level 9 is the first unlocked unplayed level, this gives page 2, and layout 1
                // fills the containers with pages 1, 2 and 3.
                CurIndex = GetFirstPlayLevelIndex()/4;
            }

            if (curIndex == -1)
            {
                SetMainContainer(0); 
                setScrollPos.SetScrollPanelPos(0);
            }
            else if (curIndex == 15)
            {
                SetMainContainer(2);

                setScrollPos.SetScrollPanelPos(2);
            }
            else
            {
                SetMainContainer(1);
                setScrollPos.SetScrollPanelPos(1);
            }
        }
        else
        {
            CurIndex = -1;
            SetMainContainer(0);
        }
        InitAllButton();
        
        // The scroll helper may not reposition until CanSetPos runs after half a second.
        Invoke("CanSetPos", 0.5f);

        GenerateRandomTextSprite();
    }


    /// <summary>
    /// In each group of four, the last slot gets 1 to 3 and the others 4 to 8, because integer
    /// Random.Range excludes its upper bound.
    /// </summary>
    public void GenerateRandomTextSprite()
    {
        for (int i = 0; i < 3 * 4; i++)
        {
            if (i % 4 != (4 - 1))
            {
                spriteIndexList[i] = Random.Range(4, 8 + 1);
            }
            else
            {
                spriteIndexList[i] = Random.Range(1, 3 + 1);
            }
        }

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                levelContainerList[i].textSpriteList[j].spriteName = "text" + spriteIndexList[i * 4 + j];
            }
        }
    }

    /// <summary>
    /// Rerolls only entries 0-3 and 8-11; the loop steps by 2 so only containers 0 and 2 are
    /// redrawn.
    /// </summary>
    public void GenratePreAndNextIndex()
    {
        for (int i = 0; i < 4; i++)
        {
            if (i % 4 != (4 - 1))
            {
                spriteIndexList[i] = Random.Range(4, 8 + 1);
                spriteIndexList[i + 8] = Random.Range(4, 8 + 1);
            }
            else
            {
                spriteIndexList[i] = Random.Range(1, 3 + 1);
                spriteIndexList[i + 8] = Random.Range(1, 3 + 1);
            }
        }

        for (int i = 0; i < 3; i += 2)
        {
            for (int j = 0; j < 4; j++)
            {
                levelContainerList[i].textSpriteList[j].spriteName = "text" + spriteIndexList[i * 4 + j];
            }
        }
    }

    /// <summary>
    /// The middle and last containers take the groups one place to their left. The array then
    /// shifts up one group, copying 4-7 into 8-11 before 4-7 is overwritten, so 0-3 is left as a
    /// copy of the new 4-7.
    /// </summary>
    public void SetPreviousPageSpriteIndex()
    {
        for (int i = 0; i < 4; i++)
        {
            levelContainerList[1].textSpriteList[i].spriteName = "text" + spriteIndexList[0 + i];
            levelContainerList[2].textSpriteList[i].spriteName = "text" + spriteIndexList[4 + i];
        }

        for (int i = 0; i < 4; i++)
        {
            spriteIndexList[i + 8] = spriteIndexList[i + 4];
            spriteIndexList[i + 4] = spriteIndexList[i];
        }
    }

    /// <summary>
    /// Mirror of the previous-page shift: the array moves down one group, leaving 8-11 as a copy of
    /// the new 4-7.
    /// </summary>
    public void SetNextPageSpriteIndex()
    {
        for (int i = 0; i < 4; i++)
        {
            levelContainerList[1].textSpriteList[i].spriteName = "text" + spriteIndexList[8 + i];
            levelContainerList[0].textSpriteList[i].spriteName = "text" + spriteIndexList[4 + i];
        }

        for (int i = 0; i < 4; i++)
        {
            spriteIndexList[i] = spriteIndexList[i + 4];
            spriteIndexList[i + 4] = spriteIndexList[i + 8];
        }
    }

    void Awake()
    {
        CalculateSpriteNameIndexList();
    }

    /// <summary>
    /// Loops the finger from x 150 to x 80 at y -200 each second; once the tutorial is marked
    /// shown, it stays hidden whatever the argument.
    /// </summary>
    void SetFirstPageFingerState(bool isActive)
    {
        if (DataManager.Instance.HasShowChangePageTutorial)
        {
            firstPageFinger.gameObject.active = false;
            return;
        }

        if (isActive)
        {
            firstPageFinger.gameObject.active = true;
            firstPageFinger.from = new Vector3(150f, -200f, 0);
            firstPageFinger.to = new Vector3(80f, -200f, 0);
            firstPageFinger.duration = 1.0f;
            firstPageFinger.style = UITweener.Style.Loop;
            firstPageFinger.ResetToBeginning();
            firstPageFinger.PlayForward();
        }
        else
        {
            firstPageFinger.gameObject.active = false;
        }
    }

    protected override void InitAllButton()
    {
        ButtonBase tmpButton = UIPanelFunc.InitSingleButton(crossBtn);
        tmpButton.OnClick = OnCrossBtnClick;
        tmpButton.Init(false, true, true);
    }

    void OnCrossBtnClick(ButtonBase btnBase)
    {
        UIManager.Instance.DisableUIPanel(curPanelType);
    }

    protected override void OnPanelDepthSet()
    {
        scrollView.depth = Depth + 1;
    }
    void OnDisable()
    {
        PlayerPrefs.SetInt("LevelCurIndex", CurIndex);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The last level of each page cycles 1, 2, 3 by page. The other levels read levelTypeList at
    /// page * 3 + slot, so level 5 reads entry 4. Type 1 alternates 1 and 2, and types 2 and 3
    /// cycle 1 to 3. Each type's counter runs across pages, and any other type leaves 0.
    /// </summary>
    private void CalculateSpriteNameIndexList()
    {
        int basicIndex = 0;
        int importandIndex = 0;
        int urgentIndex = 0;

        spriteNameIndexList = new int[64];
        for (int i = 0; i < spriteNameIndexList.Length; i++)
        {
            if (i % 4 == (4 - 1))
            {
                spriteNameIndexList[i] = (i / 4) % 3 + 1;
                continue;
            }

            int mapIndex = i / 4 * 3 + i % 4;
            int blockType = DataManager.Instance.levelTypeList[mapIndex];
            if (blockType == 1)
            {
                spriteNameIndexList[i] = (basicIndex) % 2 + 1;
                basicIndex++;
            }
            else if (blockType == 2)
            {
                spriteNameIndexList[i] = (importandIndex) % 3 + 1;
                importandIndex++;
            }
            else if (blockType == 3)
            {
                spriteNameIndexList[i] = (urgentIndex) % 3 + 1;
                urgentIndex++;
            }
        }
    }

    /// <summary>
    /// Slots 0-2 also need a star on the previous level, and slot 0 skips the prior page's last
    /// slot: level 4 checks level 2, and level 0 checks key -2. The key's presence is the flag, and
    /// existing keys are left alone.
    /// </summary>
    private void CheckStarNum()
    {
        int starNum = DataManager.Instance.TotalStarNum;
        for (int i = 0; i < 64; i++)
        {
            bool canPlay = true;
            if (i % 4 != 3)
            {
                int preIndex = i - 1;
                if (i % 4 == 0)
                {
                    preIndex = i - 2;
                }
                
                int preStarNum = PlayerPrefs.GetInt("LevelStar" + preIndex, 0);
                if (preStarNum == 0)
                {
                    canPlay = false;
                }
            }
            if (canPlay && starNum >= DataManager.Instance.unlockStarNumList[i] && !PlayerPrefs.HasKey("Unlock" + i))
            {
                PlayerPrefs.SetInt("Unlock" + i, 0);
            }
        }
        
        PlayerPrefs.Save();
    }
}
