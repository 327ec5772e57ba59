// Stand-in for FullSerializer (namespace FullSerializer): fsResult, the outcome of a serializer step
// (success or failure) with the messages gathered on the way.
using System;
using System.Collections.Generic;

namespace FullSerializer
{
    public struct fsResult
    {
        private bool _failed;
        private List<string> _messages;

        /// <summary>A successful result with no messages.</summary>
        public static readonly fsResult Success = new fsResult();

        public static fsResult Fail(string warning)
        {
            fsResult result = new fsResult();
            result._failed = true;
            result._messages = new List<string> { warning };
            return result;
        }

        internal static fsResult Warn(string warning)
        {
            fsResult result = new fsResult();
            result._messages = new List<string> { warning };
            return result;
        }

        public bool Failed
        {
            get { return _failed; }
        }

        public bool Succeeded
        {
            get { return !_failed; }
        }

        /// <summary>Takes over the other result's messages; whether this one failed stays as it is.</summary>
        public void AddMessages(fsResult result)
        {
            if (result._messages == null || result._messages.Count == 0)
            {
                return;
            }
            if (_messages == null)
            {
                _messages = new List<string>();
            }
            _messages.AddRange(result._messages);
        }

        internal IEnumerable<string> RawMessages
        {
            get { return _messages ?? new List<string>(); }
        }

        /// <summary>Throws when this result failed; otherwise gives it back.</summary>
        public fsResult AssertSuccess()
        {
            if (_failed)
            {
                throw new Exception(FormattedMessages);
            }
            return this;
        }

        internal string FormattedMessages
        {
            get { return _messages == null ? string.Empty : string.Join(",\n", _messages); }
        }

        public override string ToString()
        {
            return (_failed ? "Failed: " : "Succeeded: ") + FormattedMessages;
        }
    }
}
