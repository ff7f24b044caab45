/*
 * Calls one remote SOAP RPC operation, verifyAuthToken, which takes a token string and returns an
 * authRecord built from the reply. DCIT sends each call to the endpoint set in its constructor,
 * either blocking or through a Begin/End pair, and authRecord holds the reply's fields, including
 * an error flag and message.
 */
namespace cuTokenAuthLib.authservice {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DCITBinding", Namespace="http://dcit.landenor.edu/xsd/")]
    public class DCIT : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public DCIT() {
            this.Url = "https://login.landenor.edu/authdotnet.php";
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://", RequestNamespace="http://dcit.landenor.edu/xsd/", ResponseNamespace="http://dcit.landenor.edu/xsd/")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public authRecord verifyAuthToken(string inputString) {
            // The argument goes by position in the object array, and the reply's return value
            // comes back as the first element.
            object[] results = this.Invoke("verifyAuthToken", new object[] {
                        inputString});
            return ((authRecord)(results[0]));
        }

        public System.IAsyncResult BeginverifyAuthToken(string inputString, System.AsyncCallback callback, object asyncState) {
            // The call starts without blocking, and the returned handle must be passed to
            // EndverifyAuthToken to get the record.
            return this.BeginInvoke("verifyAuthToken", new object[] {
                        inputString}, callback, asyncState);
        }

        public authRecord EndverifyAuthToken(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((authRecord)(results[0]));
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute("authRecord", "http://dcit.landenor.edu/xsd/")]
    public class authRecord {
        public string USERID;
        
        public double TIMESTAMP;
        
        public double AUTHAGE_SECS;
        
        public bool ERROR;
        
        public string ERRORMSG;
    }
}
