using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Hands an operation's own known types (ServiceKnownType on the method, such as object[] in
    /// IAppServerService) to its serializer. Mono's WCF does so only for asynchronous operations,
    /// so without it an object[] sent as object fails to serialize.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        public KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, operation.KnownTypes);
        }

        /// <summary>
        /// Puts this behavior in place of the default serializer behavior of every operation.
        /// </summary>
        public static void Apply(ContractDescription contract)
        {
            foreach (var operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }
    }
}
