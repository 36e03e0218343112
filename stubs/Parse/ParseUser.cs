// Stand-in of Parse's account service (ParseUser) for this project: written from its callers, no network.
// No user is signed in until a test's own call to SignIn; SaveAsync keeps a copy of what was saved.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseUser
    {
        public static ParseUser CurrentUser { get; private set; }

        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        public string Username { get; private set; }

        // Stand-in only: what the last SaveAsync stored, and how many saves there were.
        public Dictionary<string, object> Saved { get; private set; }
        public int SaveCount { get; private set; }

        // Stand-in only: signs a user in and returns it.
        public static ParseUser SignIn(string username)
        {
            CurrentUser = new ParseUser { Username = username, Saved = new Dictionary<string, object>() };
            return CurrentUser;
        }

        // Stand-in only.
        public static void LogOut()
        {
            CurrentUser = null;
        }

        public object this[string key]
        {
            get { return _data[key]; }
            set { _data[key] = value; }
        }

        public bool ContainsKey(string key)
        {
            return _data.ContainsKey(key);
        }

        public T Get<T>(string key)
        {
            return (T)Convert.ChangeType(_data[key], typeof(T));
        }

        public void Increment(string key, long amount)
        {
            object value;
            _data[key] = (_data.TryGetValue(key, out value) ? Convert.ToInt64(value) : 0L) + amount;
        }

        public Task SaveAsync()
        {
            Saved = new Dictionary<string, object>(_data);
            ++SaveCount;
            return Task.CompletedTask;
        }
    }
}
