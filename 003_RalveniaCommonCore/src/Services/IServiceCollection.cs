namespace Ralvenia.Common.Core.Services
{
    /// <summary>
    /// Represents a mechanism that allows services to be resolved that allows to register services, retrieve them. Substantially like a dependancy injection
    /// container.
    /// </summary>
    public interface IServiceCollection
    {
        /// <summary>
        /// Registers the specified initialised service.
        /// </summary>
        /// <typeparam name="T">The type of the service to be resolved.</typeparam>
        /// <param name="service">The service to add.</param>
        void Register<T>(T service);

        /// <summary>
        /// Resolves a service of the specified type T. This service must have been added.
        /// </summary>
        /// <typeparam name="T">They type of service.</typeparam>
        /// <returns>The registered service.</returns>
        T Resolve<T>();
    }
}
