// Stand-in for Unity's AudioSource, AudioClip and Microphone: no sound device, plain state; the
// microphone records a steady tone whose position runs with the frame clock.
using System;

namespace UnityEngine {
    public class AudioClip : Object {
        float[] _data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; }

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };
        }

        public bool GetData(float[] data, int offsetSamples) {
            Array.Copy(_data, offsetSamples, data, 0, Math.Min(data.Length, _data.Length - offsetSamples));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples) {
            Array.Copy(data, 0, _data, offsetSamples, Math.Min(data.Length, _data.Length - offsetSamples));
            return true;
        }

        public bool UnloadAudioData() {
            _data = new float[_data.Length];
            return true;
        }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
    }

    public static class Microphone {
        static AudioClip _clip;
        static float _startTime;
        static int _frequency;
        static bool _loop;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) {
            _frequency = frequency;
            _loop = loop;
            _startTime = Time.time;
            _clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            return _clip;
        }

        static int Position() { return Math.Min((int)((Time.time - _startTime) * _frequency), _clip.samples); }

        // A recording that doesn't loop stops by itself once its clip is full.
        static int Heard() {
            if (_clip != null && !_loop && Position() == _clip.samples) End(null);
            return _clip == null ? 0 : Position();
        }

        public static bool IsRecording(string deviceName) { Heard(); return _clip != null; }

        public static int GetPosition(string deviceName) { return Heard(); }

        /// <summary>Stops recording; what was heard (a 440 Hz tone) is in the clip up to the position.</summary>
        public static void End(string deviceName) {
            if (_clip == null) return;
            float[] heard = new float[Position()];
            for (int i = 0; i < heard.Length; i++) heard[i] = 0.25f * (float)Math.Sin(2 * Math.PI * 440 * i / _frequency);
            _clip.SetData(heard, 0);
            _clip = null;
        }
    }
}
