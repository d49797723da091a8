// Stand-in for the native pop-up plug-in: one shared instance of a plain class, made on first use.
namespace NativeExtensions.Core
{
    public class Singleton<T> where T : class, new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}
