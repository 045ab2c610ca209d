using System;
using ZentaVio;
using ZentaVio.IO;
using Xunit;

namespace Program.Tests.ZentaVio
{
    public class HttpAndSocketMendTests
    {
        [Fact]
        public void MulticastInitFailsWhenTheRemoteAddressDoesNotParse()
        {
            DJSocketAsyncResourceContent resource = new DJSocketAsyncResourceContent();
            resource.AddResource();
            DJSocketAsyncMulticast peer = new DJSocketAsyncMulticast();
            peer.Resource = resource;
            peer.ConnConfig = new MELVINIXConnConfig { RemoteIP = "not-an-address", RemotePort = 5000 };
            try
            {
                Assert.Equal(0, peer.Init());
            }
            finally
            {
                resource.DelResource();
            }
        }
    }
}
