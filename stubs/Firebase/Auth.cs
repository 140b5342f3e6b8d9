// Stand-in for Firebase Auth (Firebase.Auth): offline, so there is no user and an anonymous sign-in fails.
using System;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public sealed class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        public FirebaseUser CurrentUser { get { return null; } }

        // Completed and faulted: a ContinueWith on it runs on a thread-pool thread.
        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            return Task.FromException<FirebaseUser>(new Exception("A network error has occurred (offline)."));
        }
    }

    public sealed class FirebaseUser
    {
        FirebaseUser() { }

        public string DisplayName { get; }
        public string UserId { get; }

        public Task<string> TokenAsync(bool forceRefresh)
        {
            return Task.FromException<string>(new Exception("A network error has occurred (offline)."));
        }
    }
}
