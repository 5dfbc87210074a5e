/*
 * Whether to enable before playing; DoNothing is zero, the default value.
 */
namespace AnimationOrTween
{
    public enum EnableCondition
    {
        DoNothing = 0,
        EnableThenPlay = 1,
    }
}
