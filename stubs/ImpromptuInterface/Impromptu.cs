// Replacement for ImpromptuInterface (Impromptu.ActLike, not served here): lets an object act like an interface it
// does not declare, by handing the work to Castle.Core's DynamicProxy. Each call on the interface runs the
// target's public member of the same name and parameter types.
using System;
using System.Linq;
using System.Reflection;
using Castle.DynamicProxy;

namespace ImpromptuInterface
{
    public static class Impromptu
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();

        public static TInterface ActLike<TInterface>(object originalDynamic) where TInterface : class
        {
            if (originalDynamic == null) throw new ArgumentNullException("originalDynamic");
            return (TInterface)Generator.CreateInterfaceProxyWithoutTarget(typeof(TInterface), new ForwardingInterceptor(originalDynamic));
        }

        private class ForwardingInterceptor : IInterceptor
        {
            private readonly object _target;

            public ForwardingInterceptor(object target)
            {
                _target = target;
            }

            public void Intercept(IInvocation invocation)
            {
                MethodInfo called = invocation.Method;
                Type[] types = called.GetParameters().Select(p => p.ParameterType).ToArray();
                MethodInfo method = _target.GetType().GetMethod(called.Name, BindingFlags.Public | BindingFlags.Instance, null, types, null);
                if (method == null)
                {
                    throw new MissingMethodException(_target.GetType().FullName, called.Name);
                }
                try
                {
                    invocation.ReturnValue = method.Invoke(_target, invocation.Arguments);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }
        }
    }
}
