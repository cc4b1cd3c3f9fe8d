/*
 * Exception type that carries a numeric error code and an Origin tag naming which layer raised it,
 * alongside the message. Constructors without an origin set it to unspecified, and those without a
 * code set it to 0. SetOrigin can retag the exception after it is constructed.
 */
using System;

namespace BrivoMex.CoreAI
{
    public class APIException : Exception
    {

        /// <summary>
        /// Layer that raised the error; unspecified (0) is the value used when a constructor is
        /// given no origin.
        /// </summary>
        public enum Origin
        {
            unspecified = 0,
            engine,
            capi,
            netapi,
        };

        public APIException()
        {
            _Origin = Origin.unspecified;
            _ErrorCode = 0;
        }

        public APIException(string message) : base(message)
        {
            _Origin = Origin.unspecified;
            _ErrorCode = 0;
        }

        public APIException(string message, Exception inner) : base(message, inner)
        {
            _Origin = Origin.unspecified;
            _ErrorCode = 0;
        }

        public APIException(long errorCode, string message)
            : base(message)
        {
            _Origin = Origin.unspecified;
            _ErrorCode = errorCode;
        }

        public APIException(Origin origin, long errorCode, string message)
            : base(message)
        {
            _Origin = origin;
            _ErrorCode = errorCode;

        }

        public void SetOrigin(Origin origin)
        {
            _Origin = origin;
        }

        public long GetErrorCode()
        {
            return _ErrorCode;
        }

        public Origin GetOriginCode()
        {
            return _Origin;
        }

        public string GetMessage()
        {
            return base.Message;
        }

        /// <summary>
        /// Returns the same base exception message as GetMessage; inner exception text is not
        /// appended.
        /// </summary>
        public string GetFullMessage()
        {
            return base.Message;
        }

        private Origin _Origin;
        private long _ErrorCode;
        private string _Message;
    };


}
