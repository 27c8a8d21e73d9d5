/*
 * Short-backed phase choices: each single phase, each pair, all three, or none at 7.
 */
namespace SharedApp.RealTimeData.Enums
{
    public enum WaveformPrmSelectionType : short
    {
        FirstPhaseOnly = 0,
        SecondPhaseOnly = 1,
        ThirdPhaseOnly = 2,
        FirstAndSecondPhase = 3,
        FirstAndThirdPhase = 4,
        SecondAndThirdPhase = 5,
        ThreePhases = 6,
        NoPhase = 7
    }
}
