#pragma warning disable 1591

using System.Diagnostics;
using System.Web.Services;
using System.ComponentModel;
using System.Web.Services.Protocols;

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "1.0.3705.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="Authorization serviceSoap", Namespace="http://www.licensing-host.example/auth/")]
public class Authorizationservice : System.Web.Services.Protocols.SoapHttpClientProtocol {
    public Authorizationservice() {
        string urlSetting = System.Configuration.ConfigurationManager.AppSettings["AuthorizationServiceUrl"];
        if ((urlSetting != null)) {
            this.Url = urlSetting;
        }
        else {
            this.Url = "https://www.licensing-host.example/webscr/auth.asmx";
        }
    }

    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.licensing-host.example/auth/AuthorizeFilePhantom", RequestNamespace="http://www.licensing-host.example/auth/", ResponseNamespace="http://www.licensing-host.example/auth/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string AuthorizeFilePhantom(string serialKey) {
        object[] results = this.Invoke("AuthorizeFilePhantom", new object[] {
                    serialKey});
        return ((string)(results[0]));
    }

    public System.IAsyncResult BeginAuthorizeFilePhantom(string serialKey, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("AuthorizeFilePhantom", new object[] {
                    serialKey}, callback, asyncState);
    }

    public string EndAuthorizeFilePhantom(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
}

#pragma warning restore 1591
