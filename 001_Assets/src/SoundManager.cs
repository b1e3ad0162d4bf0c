/*
 * Plays music and sound effects from one persistent object that owns one looping music source,
 * three effect sources and four voice sources. Play picks where a clip comes from by its path: a
 * few listed names come from Resources, and others come from a shared cache. GetAudioClip fills
 * that cache by loading files from persistentDataPath and plays each clip once it is ready. Update
 * copies the SoundVolume settings onto the sources every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	public static SoundManager instance;
	
	AudioSource BGMsource;
	AudioSource[] SEsources = new AudioSource[3];
	AudioSource[] VoiceSources = new AudioSource[4];
	
	public AudioClip[] BGM;
	public AudioClip[] SE;
	public AudioClip[] Voice;
	
	public SoundVolume volume = new SoundVolume();
	
	string[] localFile = new string[] {"STAGE_1", "BOSS_battle"};

  public static double soundAmountSize = 0;
  
  /// <summary>
  /// With isOverWrite set, the Resources list and the cache are both skipped and the file is always
  /// reloaded from disk. A cache entry that is still null (load running) is logged, and then
  /// another load is started as well.
  /// </summary>
  public void Play(string path, bool isLoop, bool isOverWrite = false)
  {
    if (!isOverWrite)
    {
      string fileName = path.Replace("bgm/", string.Empty).Replace("se/", string.Empty).Replace(".mp3", string.Empty);
      foreach (string s in localFile)
      {
        if (s == fileName)
        {
          if (isLoop)
          {
            PlayBGM((AudioClip)Resources.Load("BGM/" + s));
          }
          else
          {
            PlaySE((AudioClip)Resources.Load("SE/" + s));
          }
    
          return;
        }
      }

      if (clips.ContainsKey(path))
      {
        if (clips[path] == null)
        {
          Debug.Log("読み込み中:" + path);
        }
        else
        {
          if (isLoop)
          {
            PlayBGM(clips[path]);
          }
          else
          {
            PlaySE(clips[path]);
          }

          return;
        }
      }
    }
    
    StartCoroutine(GetAudioClip(path, isLoop));
  }
  
  /// <summary>
  /// Static, so loaded clips are shared by every SoundManager and persist across scenes. A null
  /// value marks a path whose load has begun or failed.
  /// </summary>
  private static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
  /// <summary>
  /// The null placeholder is added before the load. On success the bytes are added to
  /// soundAmountSize, and the clip is created as a 2D, streamed clip named after its path, cached
  /// and played.
  /// </summary>
  private IEnumerator GetAudioClip(string path, bool isLoop)
  {
    if (!clips.ContainsKey(path))
    {
      clips.Add(path, null);
    }

    using (WWW www = new WWW("file://" + Application.persistentDataPath + "/" + path))
    {
      yield return www;
      if (www.error != null)
      {
        Debug.Log(www.error);
      }
      else
      {
        soundAmountSize += www.bytesDownloaded;

        AudioClip ac = www.GetAudioClip(false, true);
        ac.name = path;

        clips[path] = ac;

        if (isLoop)
        {
          PlayBGM(clips[path]);
        }
        else
        {
          PlaySE(clips[path]);
        }
      }
    }
  }

  void Awake()
  {
    if (instance != null)
    {
      Destroy(gameObject);
      return;
    }
    instance = this;
    DontDestroyOnLoad(gameObject);

    BGMsource = gameObject.AddComponent<AudioSource>();
    BGMsource.loop = true;
    for (int i = 0; i < SEsources.Length; i++)
    {
      SEsources[i] = gameObject.AddComponent<AudioSource>();
    }
    for (int i = 0; i < VoiceSources.Length; i++)
    {
      VoiceSources[i] = gameObject.AddComponent<AudioSource>();
    }
  }
  
  /// <summary>
  /// Voice sources get the mute flag but not a volume.
  /// </summary>
  void Update()
  {
    if(instance == null)
    {
      instance = this;
    }
    
    BGMsource.mute = volume.Mute;
    foreach (AudioSource s in SEsources)
    {
      s.mute = volume.Mute;
    }
    
    foreach (AudioSource s in VoiceSources)
    {
      s.mute = volume.Mute;
    }
    
    BGMsource.volume = volume.BGM;
    foreach (AudioSource s in SEsources)
    {
      s.volume = volume.SE;
    }
  }
  
  public void PlayBGM(AudioClip ac)
  {
    // Asking for the clip already assigned does not restart it.
    if (BGMsource.clip == ac)
    {
      return;
    }
    BGMsource.Stop();
    BGMsource.clip = ac;
    BGMsource.Play();
  }

  public void StopBGM()
  {
    BGMsource.Stop();
    BGMsource.clip = null;
  }

  /// <summary>
  /// The first idle source of the three is used; when all three are playing, the effect is dropped.
  /// </summary>
  public void PlaySE(AudioClip ac)
  {
    foreach (AudioSource AS in SEsources)
    {
      if (!AS.isPlaying)
      {
        AS.clip = ac;
        AS.Play();
        break;
      }
    }
  }
  public void PlaySE(int id)
  {
    if (id >= SE.Length)
    {
      return;
    }

    foreach (AudioSource AS in SEsources)
    {
      if(!AS.isPlaying)
      {
        AS.clip = SE[id];
        AS.Play();
        break;
      }
    }
  }
  
  public void StopSE()
  {
    foreach (AudioSource AS in SEsources)
    {
      AS.Stop();
      AS.clip = null;
    }
  }
}
/// <summary>
/// Only Mute is kept by Unity serialization. The three volumes are NonSerialized and start from
/// their defaults, which Init also restores.
/// </summary>
[System.Serializable]
public class SoundVolume {
  public bool Mute = false;
  [System.NonSerialized]
  public float BGM = 1f;
  [System.NonSerialized]
  public float Voice = 1f;
  [System.NonSerialized]
  public float SE = 0.2f;

  public void Init()
  {
    BGM = 1f;
    Voice = 1f;
    SE = 0.2f;
    Mute = false;
  }
}
