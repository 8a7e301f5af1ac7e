/*
 * Creates one child AudioSource per sound clip, keyed by clip name, plus one child source that
 * plays the music clips in list order and wraps back to the first. Volumes are read from
 * Locals.Sound and Locals.Music. Start has to build the sources before Play or the volume updates
 * can reach them, and it applies both volumes once at the end.
 */
using Zalletra;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioPlayer : Singleton<AudioPlayer>
{
    public List<AudioClip> SoundClips;
    public List<AudioClip> MusicClips;
    int index;
    public Dictionary<string, AudioSource> SoundsDict = new Dictionary<string, AudioSource>();
    AudioSource musicSource;

    private void Start()
    {
        // 1-) Music Source Control
        musicSource = new GameObject("MusicSource").AddComponent<AudioSource>();
        musicSource.transform.parent = this.transform;
        StartCoroutine(PlayMusicClipAtIndex(musicSource));

        // 2-) SoundClips Control
        foreach (AudioClip sound in SoundClips)
        {
            var source = new GameObject(sound.name).AddComponent<AudioSource>();
            source.transform.parent = this.gameObject.transform;
            source.clip = sound;
            source.playOnAwake = false;
            // A clip whose name repeats an earlier one replaces that entry, so only the later
            // source can be reached by name.
            SoundsDict[sound.name] = source;
        }

        // 3-) Volume Control
        UpdateSoundVolume();
        UpdateMusicVolume();
    }

    public void Play(string name, bool loop = false)
    {
        // Names with no matching clip are ignored and nothing plays.
        if (SoundsDict.ContainsKey(name))
        {
            SoundsDict[name].loop = loop;
            SoundsDict[name].volume = Locals.Sound;
            SoundsDict[name].Play();
        }
    }

    public void UpdateSoundVolume()
    {
        foreach (AudioSource item in SoundsDict.Values)
        {
            item.volume = Locals.Sound;
        }
    }

    public void UpdateMusicVolume()
    {
        musicSource.volume = Locals.Music;
    }

    IEnumerator PlayMusicClipAtIndex(AudioSource musicSource)
    {
        // Wraps past the last clip: with 3 clips, index 3 becomes 0. MusicClips needs at least one
        // clip, because index 0 is read unconditionally.
        if (index > MusicClips.Count - 1)
        {
            index = 0;
        }
        musicSource.PlayOneShot(MusicClips[index]);
        // Waits the clip's length, then starts a fresh coroutine for the next clip instead of
        // looping inside this one.
        yield return new WaitForSeconds(MusicClips[index].length);
        index++;
        StartCoroutine(PlayMusicClipAtIndex(musicSource));
    }
}
