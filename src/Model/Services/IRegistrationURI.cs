namespace Workstation.Model.Services
{
    /// <summary>
    /// Each property holds a URI string for a registration endpoint, not the registration data
    /// itself.
    /// </summary>
    public interface IRegistrationURI
    {
        /// <summary>
        /// Gets the registered nodes.
        /// </summary>
        /// <value>
        /// The registered nodes.
        /// </value>
        string GetRegisteredNodes { get; }
        /// <summary>
        /// Gets the registered node.
        /// </summary>
        /// <value>
        /// The registered node.
        /// </value>
        string GetRegisteredNode { get; }
        /// <summary>
        /// Gets the state of the registered services.
        /// </summary>
        /// <value>
        /// The state of the registered services.
        /// </value>
        string GetRegisteredServices { get; }
        /// <summary>
        /// Gets the state of the registered service.
        /// </summary>
        /// <value>
        /// The state of the registered services.
        /// </value>
        string GetRegisteredService { get; }
        /// <summary>
        /// Metadata endpoint of the registered services.
        /// </summary>
        string GetRegisteredServicesMetadata { get; }
        /// <summary>
        /// Endpoint used to control a registered service.
        /// </summary>
        string ControlRegisteredService { get; }
    }
}
