// Replacement of the HonorCore Erlang key-value message (outside framework): a request, reply or push with named values.
using System.Collections.Generic;

namespace HonorCore.Net.Erl
{
    /// <summary>
    /// A message of the connection: a command (the path of a request, e.g. "/game/user_login",
    /// or the name of a server push) and values by key. A reply carries its data under "msg"
    /// (on an error reply, the error code text). IsErrorTips tells, for an error reply, whether
    /// the error is shown to the player after the request's callback has run (default: yes).
    /// ErlFrame carries it over the connection.
    /// </summary>
    public partial class ErlKVMessage
    {
        private readonly string _cmd;
        private readonly List<KeyValuePair<string, ErlType>> _values = new List<KeyValuePair<string, ErlType>>();

        public bool IsErrorTips = true;

        public ErlKVMessage(string cmd)
        {
            _cmd = cmd ?? string.Empty;
        }

        public string Cmd
        {
            get { return _cmd; }
        }

        /// <summary>The keys and values in the order they were added.</summary>
        internal List<KeyValuePair<string, ErlType>> Values
        {
            get { return _values; }
        }

        /// <summary>
        /// The keys and values as one list in order: key 1 (a string), value 1 (an ErlType),
        /// key 2, value 2, ... So for a reply whose first value is "msg", Value[1] is the msg.
        /// </summary>
        public object Value
        {
            get
            {
                List<object> list = new List<object>(_values.Count * 2);
                for (int i = 0; i < _values.Count; i++)
                {
                    list.Add(_values[i].Key);
                    list.Add(_values[i].Value);
                }
                return list;
            }
        }

        /// <summary>Sets the value of the key (a key added again keeps its place and takes the new value).</summary>
        public void AddValue(string key, ErlType value)
        {
            for (int i = 0; i < _values.Count; i++)
            {
                if (_values[i].Key == key)
                {
                    _values[i] = new KeyValuePair<string, ErlType>(key, value);
                    return;
                }
            }
            _values.Add(new KeyValuePair<string, ErlType>(key, value));
        }

        /// <summary>The value of the key; null when the message has none.</summary>
        public ErlType GetValue(string key)
        {
            for (int i = 0; i < _values.Count; i++)
            {
                if (_values[i].Key == key)
                {
                    return _values[i].Value;
                }
            }
            return null;
        }
    }
}
