using UnityEngine;

namespace Evmera
{
    public abstract class SOSingleton<T, F> : ScriptableObject where T : SOSingleton<T, F> where F : SOFactory<T>, new()
    {
        static T instance;

        public static T Instance => instance ?? (instance = new F().Create());
    }

    public abstract class SOFactory<T> : IFactory<T> where T : Object
    {
        public abstract T Create();

        protected T Load(string path) => Resources.Load<T>(path);
    }
}
