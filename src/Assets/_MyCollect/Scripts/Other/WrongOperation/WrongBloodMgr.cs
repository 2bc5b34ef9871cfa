/*
 * Tracks blood particle children and turns spraying near them into a completion percentage.
 * GetAllScripts must run after Start and before SetSprayPos, filling two lists that are
 * index-aligned with the children. SetSprayPos calls SetCeof on each emitting child's MarkNum
 * within 5 units and shows 1 minus the smallest ceof found. ResetBloodParticle restores emission.
 */
using UnityEngine;
using System.Collections.Generic;

public class WrongBloodMgr : MonoBehaviour 
{
	
	List<MarkNum> markNumList;
	List<ParticleSystem> particleList;
	
	float ceof = 1;
	// Use this for initialization
	void Start () 
	{
		markNumList = new List<MarkNum>();
		particleList = new List<ParticleSystem>();
	}

    public void GetAllScripts()
    {
        markNumList.Clear();
        particleList.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            // Index i in both lists refers to child i, so every child needs a MarkNum and a
            // ParticleSystem.
            markNumList.Add(transform.GetChild(i).GetComponent<MarkNum>());
            particleList.Add(transform.GetChild(i).particleSystem);
        }
    }
	
	public void SetSprayPos(Vector3 pos)
	{
        ceof = 1;
		bool hasParticleHit = false;
		for (int i = 0; i < particleList.Count; i++)
		{
            if (particleList[i].enableEmission && Vector3.Distance(pos, particleList[i].transform.position) < 5)
			{
				hasParticleHit = true;
				markNumList[i].SetCeof();
                // The progress comes from the least-reduced hit child: hits at 0.6 and 0.3 keep
                // 0.3, so 0.7 is shown.
                ceof = Mathf.Min(ceof, markNumList[i].ceof);
			}
		}
		
		if(hasParticleHit)
		{
			UIPlaying.Instance.SetCompletePercentLabel(1 - ceof);
		}

        // On level 1, with the camera in, over 99% progress sets advice 8 and shows tutorial
        // advice when it is present.
        if (DataManager.Instance.curLevelIndex == 1 && OperationCamMov.Instance.isIn && 1 - ceof > 0.99f)
        {
			UIPlaying.Instance.adviceIndex = 8;
            if (UISBTutorial.Instance != null)
                UISBTutorial.Instance.ShowAdvice(0, true, 11, true); 
        }
	}

    public void ResetBloodParticle()
    {
        ceof = 1;
        for (int i = 0; i < particleList.Count; i++)
        {
            if (particleList[i].enableEmission)
            {
                // Only particles still emitting get their rate set back to 10.
                particleList[i].emissionRate = 10f;
            }
        }
    }
}
