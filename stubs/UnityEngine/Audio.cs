// Stand-in for the Unity engine: audio (sound plays nothing).
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool bypassEffects { get; set; }
        public void Play() { }
    }
}
