/*
 * Maps each type to one registered instance, keyed by the generic argument given at registration.
 */
using System;
using System.Collections.Generic;

namespace Ralvenia.Common.Core.Services
{
    public class ServiceCollection : IServiceCollection
    {
        public ServiceCollection()
        {
        }

        public void Register<T>(T service)
        {
            // The key is typeof(T), not the object's runtime type, so an object registered as an
            // interface resolves only through that interface.
            var type = typeof(T);
            if (services.ContainsKey(type))
            {
                throw new InvalidOperationException("Service of that type already registered");
            }
            services.Add(type, service);
        }

        public T Resolve<T>()
        {
            var type = typeof(T);
            if (!services.ContainsKey(type))
            {
                throw new InvalidOperationException("Type does not exist");
            }
            return (T)services[type];
        }

        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
    }
}
