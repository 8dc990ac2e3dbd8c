/*
 * Static program-wide flag recording whether the game is running as a trial.
 */
namespace KubeBallv2
{
    public static class TrialManager
    {
        public static bool isTrial;
    }
}
