namespace OXPd.Service.Accessories {
    using OXPd.Common;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOwnedAccessoryRecordsResponse", WrapperNamespace="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14", IsWrapped=true)]
    public class GetOwnedAccessoryRecordsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14", Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public OwnedAccessoryRecord[] GetOwnedAccessoryRecordsResult;
        
        public GetOwnedAccessoryRecordsResponse() {
        }
        
        public GetOwnedAccessoryRecordsResponse(OwnedAccessoryRecord[] GetOwnedAccessoryRecordsResult) {
            this.GetOwnedAccessoryRecordsResult = GetOwnedAccessoryRecordsResult;
        }

        /// <summary>
        /// Generate a string of all defined fields
        /// </summary>
        /// <returns>String of all fields</returns>
        public override System.String ToString()
        {
            OXPdStringBuilder sb = new OXPdStringBuilder();
            sb.AddList<OwnedAccessoryRecord>(this.GetOwnedAccessoryRecordsResult, "GetOwnedAccessoryRecordsResult", false);
            return sb.ToString();
        }

    }
}
