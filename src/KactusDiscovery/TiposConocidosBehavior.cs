using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Entrega al serializador los KnownTypes de cada operación ([ServiceKnownType]), que Mono no
    /// pasa en las operaciones síncronas; sin ellos un object[] dentro de un object no se serializa.
    /// Lo usan el canal del cliente y el servidor.
    /// </summary>
    public class TiposConocidosBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operacion;

        public TiposConocidosBehavior(OperationDescription operation) : base(operation)
        {
            operacion = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, operacion.KnownTypes);
        }

        /// <summary>
        /// Reemplaza el comportamiento de serialización de cada operación del contrato.
        /// </summary>
        public static void Aplicar(ContractDescription contrato)
        {
            foreach (OperationDescription operation in contrato.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new TiposConocidosBehavior(operation));
            }
        }
    }
}
