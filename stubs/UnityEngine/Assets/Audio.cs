// Stand-in for Unity's AudioSource: nothing is heard; Play and PlayOneShot log what is played, a volume change logs
// the new volume, and isPlaying holds until the clip's length has passed (game time). A blank clip is 0 s long, so it
// stops being "playing" on the next frame.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        bool _loop, _playOnAwake = true, playing;
        float _volume = 1f, _pitch = 1f, _spatialBlend, _spread;
        int _priority = 128, playFrame = -1;
        float startTime, endTime;

        public AudioClip clip { get => _clip; set => _clip = value; }
        public bool loop { get => _loop; set => _loop = value; }
        public bool playOnAwake { get => _playOnAwake; set => _playOnAwake = value; }
        public float volume
        {
            get => _volume;
            set
            {
                float v = Math.Clamp(value, 0f, 1f);
                if (v != _volume) Debug.Log("[Audio] " + gameObject.name + " volume " + v.ToString(System.Globalization.CultureInfo.InvariantCulture));
                _volume = v;
            }
        }
        public float pitch { get => _pitch; set => _pitch = value; }
        public float spatialBlend { get => _spatialBlend; set => _spatialBlend = value; }
        public float spread { get => _spread; set => _spread = value; }
        public int priority { get => _priority; set => _priority = value; }

        static float Length(AudioClip c) => c == null ? 0f : c.Length;
        /// <summary>
        /// A pitch of 0 counts as normal speed here, while in Unity playback then does not advance.
        /// </summary>
        float Rate => _pitch == 0f ? 1f : Math.Abs(_pitch);

        public bool isPlaying => playing && (Time.frameCount <= playFrame || Time.time < endTime || (_loop && Length(_clip) > 0f));

        public void Play()
        {
            Debug.Log("[Audio] " + gameObject.name + " plays " + (_clip == null ? "nothing" : _clip.name));
            playing = true; playFrame = Time.frameCount; startTime = Time.time;
            endTime = startTime + Length(_clip) / Rate;
        }

        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("[Audio] " + gameObject.name + " plays " + (clip == null ? "nothing" : clip.name));
            if (!isPlaying) { playing = true; startTime = Time.time; endTime = startTime; }
            playFrame = Time.frameCount;
            endTime = Math.Max(endTime, Time.time + Length(clip) / Rate);
        }

        public float time
        {
            get
            {
                float len = Length(_clip);
                if (!isPlaying || len <= 0f) return 0f;
                float t = (Time.time - startTime) * Rate;
                return _loop ? t % len : Math.Min(t, len);
            }
        }

        /// <summary>
        /// Counted at a fixed 44100 samples per second; Unity's counts in the clip's own frequency.
        /// </summary>
        public int timeSamples => (int)(time * 44100f);
    }
}
