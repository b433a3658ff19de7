// Stand-in for two classes of the Pangle ad SDK (ByteDance.Union): only what AdDislike uses.
namespace ByteDance.Union
{
    /// <summary>
    /// What the game hands in to hear of the dislike dialog.
    /// </summary>
    public interface IDislikeInteractionListener
    {
    }

    /// <summary>
    /// The callback that AdDislike hands to the Java ad object; it wraps the game's listener.
    /// </summary>
    public sealed class DislikeInteractionCallback
    {
        public readonly IDislikeInteractionListener listener;

        public DislikeInteractionCallback(IDislikeInteractionListener listener)
        {
            this.listener = listener;
        }
    }
}
