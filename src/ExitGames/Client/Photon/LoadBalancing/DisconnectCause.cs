namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// Lists options for cause of disconnection
    /// </summary> 
    public enum DisconnectCause
    {
        /// <summary>No error was tracked.</summary>
        None,

        /// <summary>Disconnect by server because its user limit was hit.</summary>
        DisconnectByServerUserLimit,

        /// <summary>Network exception on connect.</summary>
        ExceptionOnConnect,

        /// <summary>Disconnect by server because of an error (also raised on timeout).</summary>
        DisconnectByServer,

        /// <summary>Disconnect by server because of timeout</summary>
        TimeoutDisconnect,

        /// <summary>Exception in the network communication code of this client.</summary>
        Exception,

        /// <summary>The authentication values were not accepted.</summary>
        InvalidAuthentication,

        /// <summary>A server-side maximum CCU limit was reached.</summary>
        MaxCcuReached,

        /// <summary>Authentication could not be completed because the provided region code was not available or invalid.</summary>
        InvalidRegion,

        /// <summary>Authentication could not be completed because an operation is not permitted in the client's current state (eg. WebGL protocol mismatch).</summary>
        OperationNotAllowedInCurrentState,

        /// <summary>Something in the custom authentication steps went wrong.</summary>
        CustomAuthenticationFailed,
    }
}
