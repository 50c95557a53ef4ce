// Stands in for the part of IIS/WCF hosting that Mono's WCF gets wrong: a service class that is its own
// [ServiceContract] and also implements a plain interface gets each operation behaviour attribute ([WebInvoke]...)
// added twice by Mono's contract description (an ArgumentException on the first request). This factory, named by
// the .svc file's Factory attribute, describes such a service from the class alone, as .NET does, with the class's
// own service behaviour attributes (which Mono's description drops).
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Description;

namespace Stubs.Wcf
{
    public class ClassContractServiceHostFactory : ServiceHostFactory
    {
        // Mono leaves the by-name overload unimplemented: find the service class among the application's assemblies.
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            Type serviceType = Type.GetType(constructorString);
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                serviceType = serviceType ?? assembly.GetType(constructorString);
            }
            return CreateServiceHost(serviceType, baseAddresses);
        }

        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            return new ClassContractServiceHost(serviceType, baseAddresses);
        }
    }

    public class ClassContractServiceHost : ServiceHost
    {
        [ThreadStatic]
        private static Type _creating;

        public ClassContractServiceHost(Type serviceType, Uri[] baseAddresses) : base(Remember(serviceType), baseAddresses)
        {
        }

        private static Type Remember(Type serviceType)
        {
            _creating = serviceType;
            return serviceType;
        }

        protected override ServiceDescription CreateDescription(out IDictionary<string, ContractDescription> implementedContracts)
        {
            ServiceDescription description = ServiceDescription.GetService(_creating);
            // as .NET does (Mono keeps only ServiceBehaviorAttribute): the class's own service behaviour attributes, but
            // AspNetCompatibilityRequirements, which Mono does not implement (the aspNetContext behaviour stands in for it)
            foreach (IServiceBehavior behavior in _creating.GetCustomAttributes(true).OfType<IServiceBehavior>().Where(b => !(b is AspNetCompatibilityRequirementsAttribute)))
            {
                if (!description.Behaviors.Contains(behavior.GetType())) description.Behaviors.Add(behavior);
            }
            ContractDescription contract = ContractDescription.GetContract(_creating);
            implementedContracts = new Dictionary<string, ContractDescription> { { contract.ConfigurationName, contract } };
            return description;
        }
    }
}
