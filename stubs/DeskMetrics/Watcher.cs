/*
 * Stand-in for DeskMetrics' Watcher, the application usage tracker: starting and stopping it records
 * nothing and sends nothing anywhere.
 */
namespace DeskMetrics
{
    public class Watcher
    {
        public void Start(string applicationId, string applicationVersion)
        {
        }

        public void Stop()
        {
        }
    }
}
