// Stand-in for the Unity engine's built-in components (not the real engine): they keep their state
// and play nothing.
namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1;

        // Stand-in only: the state last played or cross-faded to.
        public string currentState { get; private set; }

        public void Play(string stateName) => currentState = stateName;
        public void CrossFade(string stateName, float normalizedTransitionDuration) => currentState = stateName;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    // Plays for the clip's length (for ever when looping); one-shots count too.
    public class AudioSource : Behaviour
    {
        bool playing;
        double playEnd, oneShotEnd;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;

        public bool isPlaying => playing && clip && (loop || Time.now < playEnd) || Time.now < oneShotEnd;

        public void Play()
        {
            playing = true;
            playEnd = Time.now + (clip ? clip.length : 0);
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1) =>
            oneShotEnd = System.Math.Max(oneShotEnd, Time.now + clip.length);
    }
}
