/*
 * Tracks one of four assigned music sources as the current track. PlayMusic stops the previous
 * track when another type is asked for and applies AudioManager's music volume. StopMusic and
 * StopAllMusics stop sources and clear the current track. UpdateMusic re-applies the volume after
 * it changes.
 */
using UnityEngine;

public class MusicPlay : MonoBehaviour
{
    public AudioSource M_MainTable;
    public AudioSource M_Play;
    public AudioSource M_Lose;
    public AudioSource M_Win;

    AudioSource curMusic;

    AudioSource FindMusicFromType(AudioManager.AudioType type)
    {
        switch (type)
        {
            case AudioManager.AudioType.M_MainTable:
                return M_MainTable;
            case AudioManager.AudioType.M_Play:
                return M_Play;
            case AudioManager.AudioType.M_Lose:
                return M_Lose;
            case AudioManager.AudioType.M_Win:
                return M_Win;
        }
        // Other types, and types whose source is unassigned, give null, so PlayMusic and StopMusic
        // ignore them.
        return null;
    }

    public void PlayMusic(AudioManager.AudioType type)
    {
        AudioSource music = FindMusicFromType(type);
        if (music == null)
        {
            return;
        }

        if (curMusic != null && curMusic != music)
        {
            curMusic.Stop();
        }
        curMusic = music;
        curMusic.volume = AudioManager.Instance.MusicVolum;
        // Asking again for the track already playing only refreshes its volume; it does not
        // restart it.
        if (!curMusic.isPlaying)
        {
            curMusic.Play();
        }
    }

    public void StopMusic(AudioManager.AudioType type)
    {
        AudioSource music = FindMusicFromType(type);
        if (music == null)
        {
            return;
        }

        music.Stop();
        if (music == curMusic)
        {
            curMusic = null;
        }
    }

    public void StopAllMusics()
    {
        AudioSource[] musics = new AudioSource[] { M_MainTable, M_Play, M_Lose, M_Win };
        for (int i = 0; i < musics.Length; i++)
        {
            if (musics[i] != null)
            {
                musics[i].Stop();
            }
        }
        curMusic = null;
    }

    public void UpdateMusic()
    {
        if (curMusic != null)
        {
            curMusic.volume = AudioManager.Instance.MusicVolum;
        }
    }
}
