// Stand-in for Firebase Realtime Database (Firebase.Database): keeps what is written in an in-memory JSON tree.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        internal readonly JsonObject mRoot = new JsonObject();

        public DatabaseReference RootReference { get { return new DatabaseReference(this, new string[0]); } }

        public DatabaseReference GetReference(string path)
        {
            return new DatabaseReference(this, path.Split('/', StringSplitOptions.RemoveEmptyEntries));
        }
    }

    public class Query
    {
        internal readonly FirebaseDatabase mDatabase;
        internal readonly string[] mPath;

        internal Query(FirebaseDatabase database, string[] path) { mDatabase = database; mPath = path; }

        public Task<DataSnapshot> GetValueAsync()
        {
            JsonNode node = mDatabase.mRoot;
            foreach (string key in mPath)
            {
                node = (node as JsonObject)?[key];
            }
            return Task.FromResult(new DataSnapshot(node?.ToJsonString()));
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase database, string[] path) : base(database, path) { }

        public DatabaseReference Child(string pathString)
        {
            List<string> path = new List<string>(mPath);
            path.AddRange(pathString.Split('/', StringSplitOptions.RemoveEmptyEntries));
            return new DatabaseReference(mDatabase, path.ToArray());
        }

        /// <summary>
        /// A ServerValue.Timestamp value is stored as its placeholder map here, while Firebase
        /// stores the server's time in milliseconds in its place.
        /// </summary>
        public Task SetValueAsync(object value) { return Store(JsonSerializer.SerializeToNode(value)); }

        public Task SetRawJsonValueAsync(string jsonValue) { return Store(JsonNode.Parse(jsonValue)); }

        Task Store(JsonNode value)
        {
            JsonObject parent = mDatabase.mRoot;
            for (int i = 0; i < mPath.Length - 1; i++)
            {
                JsonObject next = parent[mPath[i]] as JsonObject;
                if (next == null)
                {
                    next = new JsonObject();
                    parent[mPath[i]] = next;
                }
                parent = next;
            }
            parent[mPath[mPath.Length - 1]] = value;
            return Task.CompletedTask;
        }
    }

    public sealed class DataSnapshot
    {
        readonly string mJson;

        internal DataSnapshot(string json) { mJson = json; }

        public string GetRawJsonValue() { return mJson; }
    }

    public static class ServerValue
    {
        // The placeholder the server would replace by its time.
        public static object Timestamp { get; } = new Dictionary<string, object> { { ".sv", "timestamp" } };
    }
}
