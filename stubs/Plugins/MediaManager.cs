// Stand-in for Plugin.MediaManager (namespaces MediaManager, MediaManager.Player), not served: the app
// names these namespaces in usings only, so each holds just the player's state.
namespace MediaManager
{
    public interface IMediaManager
    {
        MediaManager.Player.MediaPlayerState State { get; }
    }
}

namespace MediaManager.Player
{
    public enum MediaPlayerState
    {
        Stopped,
        Loading,
        Buffering,
        Playing,
        Paused,
        Failed
    }
}
