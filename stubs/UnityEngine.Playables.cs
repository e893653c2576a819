// Stand-in for Unity's Playables and Timeline (director, timeline asset, tracks); not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    public class PlayableAsset : ScriptableObject
    {
    }

    /// <summary>Keeps its asset and play state; a host ends the timeline itself.</summary>
    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset;

        public PlayState state { get; private set; }

        public void Play()
        {
            state = PlayState.Playing;
        }

        public void Stop()
        {
            state = PlayState.Paused;
        }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    public class TrackAsset : PlayableAsset
    {
        public bool muted;
    }

    public class TimelineAsset : PlayableAsset
    {
        private List<TrackAsset> List_Tracks = new List<TrackAsset>();

        /// <summary>Host use: adds a track of that name.</summary>
        public T CreateTrack<T>(string name) where T : TrackAsset, new()
        {
            T track = new T { name = name };
            List_Tracks.Add(track);
            return track;
        }

        public IEnumerable<TrackAsset> GetOutputTracks()
        {
            return List_Tracks;
        }
    }
}
