// Stand-in for the Unity ad service (UnityEngine.Advertisements): it shows no ad, contacts nothing and
// calls nothing back; each call says so in one console line.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Initialize(string gameId) => Console.WriteLine("[ad] stand-in: nothing contacted");
        public static void Show() => Console.WriteLine("[ad] stand-in: no ad shown");
    }
}
