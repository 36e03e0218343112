// Stand-in of Parse's analytics service (ParseAnalytics) for this project: written from its callers, no network.
// Events are kept as sent; the app-opened event is recorded under the name "AppOpened".
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public static class ParseAnalytics
    {
        // Stand-in only: the events sent, in order.
        public static readonly List<KeyValuePair<string, IDictionary<string, string>>> Events = new List<KeyValuePair<string, IDictionary<string, string>>>();

        public static Task TrackAppOpenedAsync()
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, string>>("AppOpened", null));
            return Task.CompletedTask;
        }

        public static Task TrackEventAsync(string name, IDictionary<string, string> dimensions)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, string>>(name, dimensions));
            return Task.CompletedTask;
        }

        // Stand-in only: for a fresh test, clears the events and signs the user out.
        public static void Reset()
        {
            Events.Clear();
            ParseUser.LogOut();
        }
    }
}
