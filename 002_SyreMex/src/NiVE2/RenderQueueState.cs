/*
 * Four render queue entry states; Waiting is the default zero value.
 */
namespace NiVE2
{
    enum RenderQueueState
    {
        Waiting,
        Skip,
        Error,
        Complete
    }
}
