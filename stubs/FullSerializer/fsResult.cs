// Stand-in for FullSerializer's fsResult: success flag plus the failure messages collected along the way.
using System;
using System.Collections.Generic;

namespace FullSerializer
{
    public struct fsResult
    {
        bool _success;
        List<string> _messages;

        public static readonly fsResult Success = new fsResult { _success = true };

        public static fsResult Fail(string warning)
        {
            return new fsResult { _messages = new List<string> { warning } };
        }

        public bool Failed
        {
            get { return !_success; }
        }

        public bool Succeeded
        {
            get { return _success; }
        }

        public fsResult AssertSuccess()
        {
            if (Failed) throw new Exception(_messages == null ? "fsResult failed" : string.Join("\n", _messages.ToArray()));
            return this;
        }

        public static fsResult operator +(fsResult a, fsResult b)
        {
            var messages = b._messages == null ? a._messages : a._messages == null ? b._messages : new List<string>(a._messages);
            if (a._messages != null && b._messages != null) messages.AddRange(b._messages);
            return new fsResult { _success = a._success && b._success, _messages = messages };
        }
    }
}
