/*
 * Parses and rebuilds messages made of '|'-separated key=value pairs. SetFields splits a message
 * and stores each pair through the indexer, and ToString joins the stored pairs back into the same
 * form. Fields build up across SetFields calls until Clear is called, and a later value for a key
 * replaces the earlier one.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Fenvivia
{
    public class MessageBuilder
    {
        private Dictionary<string, string> Fields;

        public string LastMessage { get; private set; }

        public MessageBuilder()
        {
            Fields = new Dictionary<string, string>();
        }

        public MessageBuilder(string message)
            : this()
        {
            SetFields(message);
        }

        public string this[string key]
        {
            get 
            {
                string value;
                // A missing key yields null rather than throwing.
                return Fields.TryGetValue(key, out value) ? value : null;
            }
            set 
            {
                // Null or empty keys are dropped silently, so a pair such as "=x" adds nothing.
                if (string.IsNullOrEmpty(key))
                    return;

                if (Fields.ContainsKey(key))
                    Fields[key] = value;
                else
                    Fields.Add(key, value);
            }
        }

        public void SetFields(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;
            // LastMessage changes only for non-empty input, and Clear leaves it as it was.
            LastMessage = message;

            string[] pairs = message.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string pair in pairs)
            {
                // The split happens at the first '=', so "a=b=c" gives key "a" and value "b=c".
                // Pairs with no '=' are skipped.
                int idx = pair.IndexOf('=');
                if (idx == -1)
                    continue;

                string k = pair.Substring(0, idx);
                string v;
                // A pair ending in '=' such as "a=" stores an empty string, not null.
                if (++idx < pair.Length)
                    v = pair.Substring(idx); 
                else
                    v = string.Empty;
                this[k] = v;
            }
        }

        public void Clear()
        {
            Fields.Clear();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // The output order follows the dictionary's enumeration order. The first pair has no
            // leading '|'.
            foreach (KeyValuePair<string, string> pair in Fields)
            {
                if (builder.Length == 0)
                    builder.AppendFormat("{0}={1}", pair.Key, pair.Value);
                else
                    builder.AppendFormat("|{0}={1}", pair.Key, pair.Value);
            }
            return builder.ToString();
        }
    }
}
