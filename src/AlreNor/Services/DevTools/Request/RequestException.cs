using System;

namespace AlreNor.Services.DevTools.Request
{
    // The server answered a request with an error.
    public class RequestException : Exception
    {
        public RequestException(string route, string error) : base(route + ": " + error)
        {
        }
    }
}
