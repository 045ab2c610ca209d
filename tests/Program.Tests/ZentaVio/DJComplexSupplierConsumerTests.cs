using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using ZentaVio;
using ZentaVio.IO;
using Xunit;

namespace Program.Tests.ZentaVio
{
    public class DJComplexSupplierConsumerTests
    {
        /// <summary>
        /// The host's event processor: keeps what the consumer hands it.
        /// </summary>
        private class RecordingProcessor : DJEventProcessor
        {
            public ConcurrentQueue<DJEventHead> Heads = new ConcurrentQueue<DJEventHead>();

            /// <summary>
            /// The item map is ignored. Only heads are kept, and the queue allows adding from the
            /// consumer's threads.
            /// </summary>
            public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
            {
                Heads.Enqueue(head);
            }
        }

        [Fact]
        public void SupplierDeliversSubscribedEventsToConsumerOverTcp()
        {
            int port = DJWebServiceHttpTests.FreePort();
            var supplier = new DJComplexSupplier<DJSocketSupplierConnect, DJSocketSupplierPeer>();
            supplier.Config.SetConfigStr("<Supplier localIP='127.0.0.1' localPort='" + port + "' />");
            Assert.Equal(1, supplier.InitializeService());
            supplier.StartService();

            var processor = new RecordingProcessor();
            processor.Config.SetConfigStr("<Processor />");
            processor.InitializeTask();
            processor.StartTask(1);

            var consumer = new DJComplexConsumer<DJSocketConsumerConnect, DJSocketConsumerPeer>();
            consumer.Processor = processor;
            consumer.Config.SetConfigStr("<Consumer remoteIP='127.0.0.1' remotePort='" + port + "' subscribeMessage='STOCKORDER,STOCKMATCH' />");
            Assert.Equal(1, consumer.InitializeService());
            consumer.StartService();
            try
            {
                // wait until the supplier's peer has the consumer's subscription
                DateTime subscribed = DateTime.Now.AddSeconds(10);
                StringBuilder info = new StringBuilder();
                // Events sent before the peer holds the subscription could be dropped, so this
                // polls GetCommInfo every 50 ms for up to 10 seconds.
                while (!info.ToString().Contains("subscribeMessage='STOCKORDER,STOCKMATCH'") && DateTime.Now < subscribed)
                {
                    Thread.Sleep(50);
                    info.Clear();
                    supplier.GetCommInfo(info, 0);
                }

                Hashtable order = new Hashtable();
                order["symbol"] = "2330";
                order["broker_id"] = "B1";
                // FUTUREORDER is not subscribed, so it must not reach the processor. Assert.Single
                // below checks this.
                supplier.SendMessage(FenroDex.CreateFutureOrderEventContent(order, 0));
                // Sent with the gzip type. The consumer must hand on a head whose Mesg reads as
                // plain text.
                supplier.SendMessage(FenroDex.CreateStockOrderEventContent(order, DJConstant.EVENT_TYPE_GZIP));

                DateTime end = DateTime.Now.AddSeconds(5);
                while (processor.Heads.IsEmpty && DateTime.Now < end)
                {
                    Thread.Sleep(50);
                }
                // The extra half second lets any unexpected second event arrive before the heads
                // are counted.
                Thread.Sleep(500);

                DJEventHead[] heads = processor.Heads.ToArray();
                Assert.Single(heads);
                Assert.Equal("STOCKORDER", heads[0].EventName);
                // The length is compared against the expected text, including its double space.
                Assert.Equal("<STOCKORDER  symbol='2330' broker_id='B1' />".Length, heads[0].Mesg.Length);
                Assert.Contains("symbol='2330'", heads[0].Mesg);
                Assert.StartsWith("B1,", heads[0].Value);
            }
            finally
            {
                // The consumer stops first, then the supplier, then the processor it feeds.
                consumer.FinishService();
                supplier.FinishService();
                processor.FinishTask();
            }
        }
    }
}
