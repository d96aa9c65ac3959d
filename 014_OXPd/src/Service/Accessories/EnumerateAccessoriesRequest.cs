namespace OXPd.Service.Accessories {
    
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="EnumerateAccessories", WrapperNamespace="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14", IsWrapped=true)]
    public class EnumerateAccessoriesRequest {
        
        public EnumerateAccessoriesRequest() {
        }
    }
}
