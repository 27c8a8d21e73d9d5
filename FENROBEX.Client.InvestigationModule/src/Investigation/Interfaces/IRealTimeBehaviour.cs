/*
 * Stops a real-time session or resets the chart with two flags.
 */
namespace FENROBEX.Client.Investigation.Interfaces {
    public interface IRealTimeBehaviour {
        void StopRealTimeSession();
        void ResetChart(bool clearParamsData, bool updateParamsResolution);
    }
}
