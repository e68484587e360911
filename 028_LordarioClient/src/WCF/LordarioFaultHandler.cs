/*
 * Turns exceptions thrown by service operations into typed SOAP faults, and checks when the host
 * opens that every operation declares a matching fault contract. As a behavior extension element
 * it is created from configuration, and CreateBehavior gives WCF a new instance.
 * ApplyDispatchBehavior then registers that instance as the error handler of every channel
 * dispatcher. For each error, WCF calls ProvideFault first, which records in errorHandled whether
 * the exception was recognised, and HandleError later returns that flag.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel;
using System.Collections.ObjectModel;
using Lordario.UserManagement;
using Lordario.LogManagement;

namespace Lordario.Client.WCF
{
    class LordarioFaultHandler : BehaviorExtensionElement, IErrorHandler, IServiceBehavior
    {
        /// <summary>
        /// Written by ProvideFault and read back by HandleError.
        /// </summary>
        private bool errorHandled;

        #region IErrorHandler Members

        /// <summary>
        /// True tells WCF the error has been dealt with, so it need not abort the session and
        /// instance context.
        /// </summary>
        public bool HandleError(Exception error)
        {
            return errorHandled;
        }

        #endregion

        #region IErrorHandler Members

        public void ProvideFault(Exception error, MessageVersion version, ref System.ServiceModel.Channels.Message fault)
        {
            // Reset first, so an unrecognised exception leaves the flag false and the fault
            // untouched, and WCF's default fault goes out.
            errorHandled = false;

            // The other three types derive from LordarioException, so the first test already
            // matches them.
            if (error is LordarioException
                || error is MalformedQueryException
                || error is CassandraConnectionException
                || error is QueryInterruptedException)
            {
                errorHandled = true;
                
                string msg = error.Message;
                // A wrapped cause takes precedence: when an inner exception exists, the client
                // sees only its message, not the outer one.
                if (error.InnerException != null)
                {
                    msg = error.InnerException.Message;
                }

                var lordarioFault = new LordarioExceptionFault(msg);

                var faultException = 
                    new FaultException<LordarioExceptionFault>(
                        lordarioFault,
                        msg);

                MessageFault lordarioMessageFault = faultException.CreateMessageFault();


                // Built for the caller's message version, with an action that names the fault type
                // so clients can tell it apart from user-management faults.
                fault = System.ServiceModel.Channels.Message.CreateMessage(version, lordarioMessageFault, "http://www.vendor.example/LordarioExceptionFault"); 
            }
            else if(error is LordarioUserManagerException
                || error is LordarioUnauthorizedException
                || error is LordarioUnauthenticatedException
                || error is LordarioInvalidCredentialsException
                || error is LordarioUserNotFoundException)
            {
                // User-management errors become LordarioUserManagerFault; unlike the branch above,
                // this branch uses the outer message even when an inner exception exists.
                errorHandled = true;
                LordarioUserManagerFault omf = new LordarioUserManagerFault(error.Message);

               
                var ufe =
                    new FaultException<LordarioUserManagerFault>(omf, error.Message);

                MessageFault umf = ufe.CreateMessageFault();

                fault = System.ServiceModel.Channels.Message.CreateMessage(version, umf, "http://www.vendor.example/LordarioUserManagerFault");
            }
        }

        #endregion

        #region IServiceBehavior Members

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            Console.WriteLine("The LordarioFaultHandler has been applied.");

            // Each dispatcher is cast to ChannelDispatcher. One handler instance serves all of
            // them, so they share errorHandled.
            foreach (ChannelDispatcherBase dispatcher in serviceHostBase.ChannelDispatchers)
            {
                ((ChannelDispatcher)dispatcher).ErrorHandlers.Add(this);
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            Console.WriteLine("Validate is called.");

            foreach (ServiceEndpoint endpoint in serviceDescription.Endpoints)
            {
                //This Host implementaion does not support automatic service discovery with wsdl request
                if (endpoint.Contract.Name.Equals("IMetadataExchange") && endpoint.Contract.Namespace.Equals("http://schemas.microsoft.com/2006/04/mex")) continue;

                foreach (OperationDescription operation in endpoint.Contract.Operations)
                {
                    // An operation with no fault contract stops the host from opening, with a
                    // message that names the operation.
                    if (operation.Faults.Count == 0)
                    {
                        throw new InvalidOperationException(
                            string.Format(
                                "The LordarioService requires a FaultContractAttribute(typeof(LordarioExceptionFault)) or FaultContract(typeof(LordarioUserManagerFault)) or FaultContract(typeof(LordarioLogManagementFault)) in each operation contract.  The \"{0}\" operation contains no FaultContractAttribute.",
                                operation.Name));
                    }

                    // Despite its name, this flag becomes true for any of the three accepted
                    // detail types, and one match among the operation's faults is enough.
                    bool faultISTypeOfLordarioExceptionFault = false;

                    foreach (FaultDescription fault in operation.Faults)
                    {
                        if (fault.DetailType.Equals(typeof(LordarioExceptionFault)))
                        {
                            faultISTypeOfLordarioExceptionFault = true;
                        }
                        else if (fault.DetailType.Equals(typeof(LordarioUserManagerFault)))
                        {
                            faultISTypeOfLordarioExceptionFault = true;
                        }
                        else if (fault.DetailType.Equals(typeof(LordarioLogManagementFault)))
                        {
                            faultISTypeOfLordarioExceptionFault = true;
                        }
                    }

                    if (!faultISTypeOfLordarioExceptionFault)
                    {
                        throw new InvalidOperationException("LordarioFaultHandler requires a FaultContractAttribute(typeof(LordarioExceptionFault)) or FaultContract(typeof(LordarioUserManagerFault)) or FaultContract(typeof(LordarioLogManagementFault)) in an operation contract.");
                    }
                }
            }
        }

        #endregion

        public override Type BehaviorType
        {
            get
            {
                return typeof(IServiceBehavior);
            }
        }

        /// <summary>
        /// Called whenever the configured behavior is built, including through reflection in
        /// WCFHelper.AddBehaviors; each call yields a separate handler with its own flag.
        /// </summary>
        protected override object CreateBehavior()
        {
            return new LordarioFaultHandler();
        }
    }
}
