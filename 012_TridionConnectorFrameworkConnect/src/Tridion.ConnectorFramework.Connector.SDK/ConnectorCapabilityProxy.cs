/*
 * Wraps a connector capability in a Castle DynamicProxy object that implements one chosen
 * capability interface and hands every call on it to the wrapped object through reflection, so
 * each capability reference exposes that interface.
 */
using System;
using System.Reflection;
using Castle.DynamicProxy;
using Tridion.ConnectorFramework.Contracts.Capabilities;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    internal class ConnectorCapabilityProxy : IInterceptor
    {
        private readonly IConnectorCapability _connectorCapability;

        private ConnectorCapabilityProxy(IConnectorCapability connectorCapability)
        {
            _connectorCapability = connectorCapability;
        }

        /// <summary>
        /// One generator is shared by every proxy this class creates. The proxy gets no target of
        /// its own; the interceptor instance supplies all behaviour.
        /// </summary>
        private static readonly ProxyGenerator _proxyGenerator = new ProxyGenerator();
        public static IConnectorCapability Create(Type capabilityClass, IConnectorCapability connectorCapability)
        {
            return (IConnectorCapability) _proxyGenerator.CreateInterfaceProxyWithTargetInterface(capabilityClass, null, null, ProxyGenerationOptions.Default, new ConnectorCapabilityProxy(connectorCapability));
        }

        public void Intercept(IInvocation invocation)
        {
            try
            {
                invocation.ReturnValue = invocation.Method.Invoke(_connectorCapability, invocation.Arguments);
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps any exception thrown by the capability in
                // TargetInvocationException; rethrowing the inner one lets callers see the
                // capability's own exception type.
                throw ex.InnerException;
            }
        }
    }
}
