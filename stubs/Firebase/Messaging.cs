// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): offline, so no token and no message ever arrives.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        /// <summary>
        /// Never raised here, unlike Firebase.
        /// </summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; }
    }

    public sealed class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; }
    }
}
