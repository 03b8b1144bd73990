using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.CodeDom.Compiler;

namespace Privavel.Factic.SemanticLog
{
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(IsWrapped=false)]
    public partial class HelloWorldRequest
    {
        [MessageBodyMemberAttribute(Name="HelloWorld", Namespace="http://tempuri.org/", Order=0)]
        public Privavel.Factic.SemanticLog.HelloWorldRequestBody Body;
        
        public HelloWorldRequest()
        {
        }
        
        public HelloWorldRequest(Privavel.Factic.SemanticLog.HelloWorldRequestBody Body)
        {
            this.Body = Body;
        }
    }

    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(IsWrapped=false)]
    public partial class HelloWorldResponse
    {
        [MessageBodyMemberAttribute(Name="HelloWorldResponse", Namespace="http://tempuri.org/", Order=0)]
        public Privavel.Factic.SemanticLog.HelloWorldResponseBody Body;
        
        public HelloWorldResponse()
        {
        }
        
        public HelloWorldResponse(Privavel.Factic.SemanticLog.HelloWorldResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="SemanticLog.SemanticLogSoap")]
    public interface SemanticLogSoap
    {
        
        [OperationContractAttribute(Action="http://tempuri.org/HelloWorld", ReplyAction="*")]
        Privavel.Factic.SemanticLog.HelloWorldResponse HelloWorld(Privavel.Factic.SemanticLog.HelloWorldRequest request);
    }

    [DataContractAttribute()]
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public partial class HelloWorldRequestBody
    {
        
        public HelloWorldRequestBody()
        {
        }
    }

    [DataContractAttribute(Namespace="http://tempuri.org/")]
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public partial class HelloWorldResponseBody
    {
        
        [DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string HelloWorldResult;
        
        public HelloWorldResponseBody()
        {
        }
        
        public HelloWorldResponseBody(string HelloWorldResult)
        {
            this.HelloWorldResult = HelloWorldResult;
        }
    }

    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public partial class SemanticLogSoapClient : System.ServiceModel.ClientBase<SemanticLogSoap>, SemanticLogSoap
    {
        
        public SemanticLogSoapClient()
        {
        }
        
        public SemanticLogSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public SemanticLogSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public SemanticLogSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public SemanticLogSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        Privavel.Factic.SemanticLog.HelloWorldResponse SemanticLogSoap.HelloWorld(Privavel.Factic.SemanticLog.HelloWorldRequest request)
        {
            return base.Channel.HelloWorld(request);
        }
        
        public string HelloWorld()
        {
            Privavel.Factic.SemanticLog.HelloWorldRequest inValue = new Privavel.Factic.SemanticLog.HelloWorldRequest();
            inValue.Body = new Privavel.Factic.SemanticLog.HelloWorldRequestBody();
            Privavel.Factic.SemanticLog.HelloWorldResponse retVal = ((SemanticLogSoap)(this)).HelloWorld(inValue);
            return retVal.Body.HelloWorldResult;
        }
    }
}
