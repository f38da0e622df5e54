// Stand-in for Stan's Assets common code (results, singletons, ids) shared by Android Native and iOS Native.
namespace SA.Common.Models
{
    public class Error { public int Code; public string Message; }

    public class Result
    {
        public bool IsSucceeded;
        public Error Error;
    }
}

namespace SA.Common.Pattern
{
    public static class Singleton<T> where T : new()
    {
        public static T Instance { get; } = new T();
    }
}

namespace SA.Common.Util
{
    public static class IdFactory
    {
        static int last;
        static IdFactory() { UnityEngine.Host.Resetting += () => last = 0; }
        public static int NextId => ++last;
    }
}
