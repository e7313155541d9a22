namespace Workstation.Model.Services
{
    /// <summary>
    /// Abstraction for a container used to store and resolve services.
    /// </summary>
    /// <example>
    /// var serviceLocator = new WorkstationServiceLocator();
    /// serviceLocator.RegisterType<IRestService>(() => 
    ///     { 
    ///         return new RestService(); 
    ///     });
    /// IRestService restService = serviceLocator.GetInstance<IRestService>();
    /// </example>
    /// <remarks>To create a test-double, extend this class to return your test service implementation.</remarks>
    public interface IWorkstationServiceLocator
    {
        /// <summary>
        /// Resolves a service instance of the specified type.
        /// </summary>
        /// <typeparam name="TService">The type of service to resolve.</typeparam>
        /// <returns>An instance of the service type.</returns>
        TService GetInstance<TService>();

        /// <summary>
        /// This is the key-aware GetInstance method that Microsoft Unity expects so that we can resolve the service using key
        /// </summary>
        TService GetInstance<TService>(string key);
    }
}
