// Stand-in for the game's MGS server: a request it refuses, with the HTTP status it answers.
using System;

namespace MobileGameServices.Server
{
    public class ServerRefusal : Exception
    {
        public ServerRefusal(int status, string message) : base(message)
        {
            Status = status;
        }

        public int Status { get; private set; }
    }
}
