/*
 * Plays, stops and re-levels sound effects held in AudioSource fields assigned in the Inspector.
 * FindSoundFromType maps an AudioManager type to a field by writing the shared audioToPlay, which
 * PlaySound and StopSound then act on, so calls must not interleave between the lookup and the
 * use. Types for which it returns true are tracked in loopSoundSource, which lets StopAllSounds
 * and UpdateSound reach them later. Volume is AudioManager's SoundVolum scaled per type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundPlay : MonoBehaviour
{
    public AudioSource S_Button;
    public AudioSource S_Page;
    public AudioSource S_Window;
    public AudioSource S_Door;
    public AudioSource S_Boom;
    public AudioSource S_Car;
    public AudioSource S_Machine;
    public AudioSource S_CTStart;
    public AudioSource S_Elevator;
    public AudioSource S_Brake;
    public AudioSource S_Dust;
    public AudioSource S_GameStart;
    public AudioSource S_Knife;
    public AudioSource S_Open;
    public AudioSource S_Heart;
    public AudioSource S_Laser;
    public AudioSource S_Drop;
    public AudioSource S_Electric;
    public AudioSource S_Electric2;
    public AudioSource S_Cash;
    public AudioSource S_Right;
    public AudioSource S_Hammer;
    public AudioSource S_Spray;
    public AudioSource S_ElecSaw;
    public AudioSource S_Saw;
    public AudioSource S_Drill;
    public AudioSource S_Energy;
    public AudioSource S_DropMeat;

    /// <summary>
    /// Holds the sources of tracked types that are playing; StopSound removes an entry and
    /// StopAllSounds empties the list.
    /// </summary>
    List<AudioSource> loopSoundSource;

    /// <summary>
    /// Written by every FindSoundFromType match and read right after by PlaySound or StopSound. A
    /// type with no case leaves the previous value in place.
    /// </summary>
    AudioSource audioToPlay;

    void Awake()
    {
        loopSoundSource = new List<AudioSource>();
    }

    // Use this for initialization
    void Start()
    {
    
    }

    /// <summary>
    /// Returns true only for Car, CTMachine, Lazer, Open, Heart, Electric2, Drill, ElecSaw and Saw,
    /// and false for every other type, matched or not.
    /// </summary>
    public bool FindSoundFromType(AudioManager.AudioType type)
    {
        switch (type)
        {
            case AudioManager.AudioType.S_Button:
                audioToPlay = S_Button;
                break;
            case AudioManager.AudioType.S_Page:
                audioToPlay = S_Page;
                break;
            case AudioManager.AudioType.S_Window:
                audioToPlay = S_Window;
                break;
            case AudioManager.AudioType.S_Door:
                audioToPlay = S_Door;
                break;
            case AudioManager.AudioType.S_Boom:
                audioToPlay = S_Boom;
                break;
            case AudioManager.AudioType.S_Car:
                audioToPlay = S_Car;
                return true;
            case AudioManager.AudioType.S_CTMachine:
                audioToPlay = S_Machine;
                return true;
            case AudioManager.AudioType.S_CTStart:
                audioToPlay = S_CTStart;
                break;
            case AudioManager.AudioType.S_Elevator:
                audioToPlay = S_Elevator;
                break;
            case AudioManager.AudioType.S_Brake:
                audioToPlay = S_Brake;
                break;
            case AudioManager.AudioType.S_Dust:
                audioToPlay = S_Dust;
                break;
            case AudioManager.AudioType.S_GameStart:
                audioToPlay = S_GameStart;
                break;
            case AudioManager.AudioType.S_Lazer:
                audioToPlay = S_Laser;
                return true;
            case AudioManager.AudioType.S_Knife:
                audioToPlay = S_Knife;
                break;
            case AudioManager.AudioType.S_Open:
                audioToPlay = S_Open;
                return true;
            case AudioManager.AudioType.S_Heart:
                audioToPlay = S_Heart;
                return true;
            case AudioManager.AudioType.S_Drop:
                audioToPlay = S_Drop;
                break;
            case AudioManager.AudioType.S_Electric:
                audioToPlay = S_Electric;
                break;
            case AudioManager.AudioType.S_Electric2:
                audioToPlay = S_Electric2;
                return true;
            case AudioManager.AudioType.S_Cash:
                audioToPlay = S_Cash;
                break;
            case AudioManager.AudioType.S_Right:
                audioToPlay = S_Right;
                break;
            case AudioManager.AudioType.S_Hammer:
                audioToPlay = S_Hammer;
                break;
            case AudioManager.AudioType.S_Drill:
                audioToPlay = S_Drill;
                return true;
            case AudioManager.AudioType.S_ElecSaw:
                audioToPlay = S_ElecSaw;
                return true;
            case AudioManager.AudioType.S_Saw:
                audioToPlay = S_Saw;
                return true;
            case AudioManager.AudioType.S_Spray:
                audioToPlay = S_Spray;
                break;
            case AudioManager.AudioType.S_Energy:
                audioToPlay = S_Energy;
                break;
            case AudioManager.AudioType.S_DropMeat:
                audioToPlay = S_DropMeat;
                break;
        }
        return false;
    }

    public void PlaySound(AudioManager.AudioType type)
    {
        if (FindSoundFromType(type))
        {
            // A tracked type that is already playing is neither restarted nor added to the list
            // again.
            if (audioToPlay.isPlaying)
            {
                return;
            }
            loopSoundSource.Add(audioToPlay);
        }


        // Button plays at 0.7 and Car at 0.2 of the global volume; with SoundVolum 0.5, Car plays
        // at 0.1.
        float ceof = 1;
        if (type == AudioManager.AudioType.S_Button)
        {
            ceof = 0.7f;
        }
        if (type == AudioManager.AudioType.S_Car)
        {
            ceof = 0.2f;
        }

        if (type == AudioManager.AudioType.S_Brake)
        {
            // The brake clip starts 0.2 seconds into the audio.
            audioToPlay.time = 0.2f;
        }
        else if (type == AudioManager.AudioType.S_Elevator)
        {
            // The elevator sound is stopped 1.8 seconds later by StopElevatorSound.
            StartCoroutine(StopElevatorSound());
        }


        audioToPlay.volume = AudioManager.Instance.SoundVolum * ceof;
        audioToPlay.Play();
    }

    IEnumerator StopElevatorSound()
    {
        yield return new WaitForSeconds(1.8f);
        StopSound(AudioManager.AudioType.S_Elevator);
    }

    public void StopSound(AudioManager.AudioType type)
    {
        if (FindSoundFromType(type))
        {
            // Tracked types leave the list before stopping, so StopAllSounds and UpdateSound no
            // longer touch them.
            loopSoundSource.Remove(audioToPlay);
        }

        if (audioToPlay != null)
        {
            audioToPlay.Stop();
        }
    }

    public void StopAllSounds()
    {
        for (int i = 0; i < loopSoundSource.Count; i++)
        {
            loopSoundSource[i].Stop();
        }
        loopSoundSource.Clear();
    }

    public void UpdateSound()
    {
        for (int i = 0; i < loopSoundSource.Count; i++)
        {
            // Reapplies the global volume to tracked sources, keeping the car's 0.2 factor so it
            // matches PlaySound.
            loopSoundSource[i].volume = AudioManager.Instance.SoundVolum * (loopSoundSource[i] == S_Car ? 0.2f : 1f);
        }
    }
}
