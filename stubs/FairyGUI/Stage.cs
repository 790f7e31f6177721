// Stand-in for FairyGUI's Stage, UIConfig and event types (FairyGUI): plain state, no input or sound device.
using UnityEngine;

namespace FairyGUI {
    public static class UIConfig {
        public static string defaultFont = "";
    }

    public class Stage {
        static Stage _inst;
        public static Stage inst => _inst ??= new Stage();

        public float soundVolume = 1;
        public AudioClip lastSound;
        public int soundPlayCount;

        /// <summary>
        /// Only records and counts the clip, where FairyGUI's Stage plays it aloud at soundVolume.
        /// </summary>
        public void PlayOneShotSound(AudioClip clip) {
            if (clip == null) return;
            lastSound = clip;
            soundPlayCount++;
        }
    }

    public delegate void EventCallback0();

    public class EventListener {
        EventCallback0 _callback;
        public void Set(EventCallback0 callback) { _callback = callback; }
        public void Call() { _callback?.Invoke(); }
    }

    public class InputEvent {
        public bool isDoubleClick;
    }

    public class EventContext {
        public InputEvent inputEvent = new InputEvent();
    }
}
