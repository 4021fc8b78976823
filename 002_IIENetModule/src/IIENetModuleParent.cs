using System;

namespace IIENetModule
{
    /// <summary>
    /// The module's side towards the host: what the editor form hands its requests to.
    /// </summary>
    public interface IIENetModuleParent
    {
        void SendCallback(String request);
    }
}
