// Stand-in for Unity's social API (UnityEngine.SocialPlatforms): the scripts import the namespace but call nothing in it.
namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { }
}
