// Stand-in for the licence service that Authorizationservice (src/Authorization.service.cs) calls.
// An HTTP server on 127.0.0.1 at the port given on its command line; it takes the SOAP 1.1 call
// AuthorizeFilePhantom, prints the serial key it was sent, and always refuses: every response
// carries an empty AuthorizeFilePhantomResult.
using System;
using System.Net;
using System.Text;
using System.Xml;

class LicenceService
{
    const string AuthNamespace = "http://www.licensing-host.example/auth/";

    static void Main(string[] args)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("Licence stand-in listening on http://127.0.0.1:" + args[0] + "/");
        byte[] refusal = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>"
            + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
            + "<AuthorizeFilePhantomResponse xmlns=\"" + AuthNamespace + "\"><AuthorizeFilePhantomResult />"
            + "</AuthorizeFilePhantomResponse></soap:Body></soap:Envelope>");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            XmlDocument request = new XmlDocument();
            request.Load(context.Request.InputStream);
            XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
            names.AddNamespace("auth", AuthNamespace);
            XmlNode serialKey = request.SelectSingleNode("//auth:AuthorizeFilePhantom/auth:serialKey", names);
            Console.WriteLine("Refused " + context.Request.Headers["SOAPAction"] + " for key " + (serialKey == null ? "(none)" : serialKey.InnerText));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(refusal, 0, refusal.Length);
            context.Response.Close();
        }
    }
}
