/*
 * Tests DJHttpComm's asynchronous requests against a local HttpListener, and
 * DJSocketAsyncMulticast's Init against a remote address that does not parse. The request test
 * sends two requests through one DJHttpComm and checks that the callback is handed null for an
 * error status and for a timeout.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using ZentaVio;
using ZentaVio.IO;
using Xunit;

namespace Program.Tests.ZentaVio
{
    public class DJHttpCommAndMulticastTests
    {
        [Fact]
        public void AsyncRequestCallbackGetsNullOnErrorStatusAndOnTimeout()
        {
            int port = DJWebServiceHttpTests.FreePort();
            string prefix = "http://127.0.0.1:" + port + "/comm/";
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add(prefix);
                server.Start();
                // The listener accepts only one context and answers that request with status 500,
                // so the second request below is never answered.
                server.BeginGetContext(ar =>
                {
                    HttpListenerContext context = server.EndGetContext(ar);
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }, null);

                DJHttpComm comm = new DJHttpComm();
                // got starts as a non-null document, so Assert.Null can only pass if the callback
                // really ran and passed null.
                XmlDocument got = new XmlDocument();
                ManualResetEvent called = new ManualResetEvent(false);
                DJLookupAsyncResponseCallback<XmlDocument> callback = doc => { got = doc; called.Set(); };

                // The test expects a nonzero return for a request that was accepted, with a 5000
                // ms timeout that the 500 reply arrives well within.
                Assert.NotEqual(0, comm.RequestAsync(new StringBuilder(prefix + "a.xml"), "GET", 0, 5000, callback, null));
                Assert.True(called.WaitOne(10000));
                Assert.Null(got);

                // the second request is never answered, so the timeout aborts it
                got = new XmlDocument();
                // Resetting the event makes the next wait see only the callback for the second
                // request.
                called.Reset();
                // With no reply coming, only the 500 ms timeout can end this request, well inside
                // the 10 s wait.
                Assert.NotEqual(0, comm.RequestAsync(new StringBuilder(prefix + "b.xml"), "GET", 0, 500, callback, null));
                Assert.True(called.WaitOne(10000));
                Assert.Null(got);
            }
        }

        [Fact]
        public void MulticastInitFailsWhenTheRemoteAddressDoesNotParse()
        {
            DJSocketAsyncResourceContent resource = new DJSocketAsyncResourceContent();
            // AddResource is matched by DelResource in the finally block, so the resource is
            // released even when the assertion fails.
            resource.AddResource();
            DJSocketAsyncMulticast peer = new DJSocketAsyncMulticast();
            peer.Resource = resource;
            peer.ConnConfig = new MELVINIXConnConfig { RemoteIP = "not-an-address", RemotePort = 5000 };
            try
            {
                // The test expects Init to return 0 when RemoteIP is not an address.
                Assert.Equal(0, peer.Init());
            }
            finally
            {
                resource.DelResource();
            }
        }
    }
}
