// Stand-in for the ProgressBar asset's namespace: the game only has `using ProgressBar;`, and a namespace
// without any type is not emitted, so one placeholder type keeps that using valid.
namespace ProgressBar
{
    internal static class ProgressBarPlaceholder
    {
    }
}
