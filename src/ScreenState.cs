/*
 * Screen phases: transitioning on, active, transitioning off and hidden.
 */
namespace LevelPipelineContent
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    }
}
