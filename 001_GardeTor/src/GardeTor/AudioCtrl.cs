/*
 * Plays XACT sound: cues from one sound bank, one music cue at a time, and 3D cues placed through
 * a listener and an emitter. Update must be called each frame so the engine advances and listener
 * changes take effect.
 */
#region Using Statements
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace GardeTor.AudioCtrl
{
  public class Audio3DCtrl
  {
    AudioEngine audioEngine;
    WaveBank waveBank;
    SoundBank soundBank;
    /// <summary>
    /// Listener and emitter are reused: each 3D call overwrites the emitter, and the listener keeps
    /// the last pose given to Update.
    /// </summary>
    AudioListener listener = new AudioListener();
    AudioEmitter emitter = new AudioEmitter();
    string[] musicList;
    Cue musicCue;

    //xgsと同じ場所・同じ名前の.xwbと.xsbを読む
    public Audio3DCtrl(string xgsPath)
    {
      audioEngine = new AudioEngine(xgsPath);
      waveBank = new WaveBank(audioEngine, Path.ChangeExtension(xgsPath, ".xwb"));
      soundBank = new SoundBank(audioEngine, Path.ChangeExtension(xgsPath, ".xsb"));
    }

    public void SetMusicList(string[] list)
    {
      musicList = list;
    }

    public void MusicPlay(int index)
    {
      if (musicCue != null)
      {
        // The same cue already playing is left running, so calling this every frame does not
        // restart it; a stopped one is fetched again.
        if (musicCue.Name == musicList[index] && musicCue.IsPlaying)
        {
          return;
        }
        // AsAuthored lets the old cue end as set in the sound bank.
        musicCue.Stop(AudioStopOptions.AsAuthored);
      }
      musicCue = soundBank.GetCue(musicList[index]);
      musicCue.Play();
    }

    public void SoundPlay(string cue)
    {
      soundBank.PlayCue(cue);
    }

    public void SoundPlay(string cue, Vector3 position, Vector3 up, Vector3 forward, Vector3 velocity)
    {
      emitter.Position = position;
      emitter.Up = up;
      emitter.Forward = forward;
      emitter.Velocity = velocity;
      soundBank.PlayCue(cue, listener, emitter);
    }

    public void Update()
    {
      audioEngine.Update();
    }

    public void Update(Vector3 position, Vector3 up, Vector3 forward)
    {
      listener.Position = position;
      listener.Up = up;
      listener.Forward = forward;
      audioEngine.Update();
    }

    public void ChangeVolume(float seVolume, float bgmVolume)
    {
      audioEngine.GetCategory("Default").SetVolume(seVolume);
      audioEngine.GetCategory("Music").SetVolume(bgmVolume);
    }
  }
}
