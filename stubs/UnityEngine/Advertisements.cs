// Stand-in for Unity Ads (UnityEngine.Advertisements): the scripts import the namespace but call nothing in it.
namespace UnityEngine.Advertisements
{
    public static class Advertisement { }
}
