/*
 * Checks two ZentaVio business pieces: DJRCInfoService loading a daily price file over HTTP, and
 * DJTFEOptionsSymbol.DJSetOption reading option combination codes. The service test serves one CSV
 * body from a local HttpListener at the URL in the service's XML config, then looks up prices by
 * exchange and symbol. Each option test parses a code with first argument 1, then passes the
 * parsed legs back with first argument 3 and expects the same code and kind.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using ZentaVio;
using ZentaVio.Business;
using Xunit;

namespace Program.Tests.ZentaVio
{
    public class DJBusinessServiceTests
    {
        [Fact]
        public void RCInfoServiceAnswersFromDailyFile()
        {
            // FreePort from the HTTP tests picks the port. BeginGetContext is called only once, so
            // the listener answers a single request.
            int port = DJWebServiceHttpTests.FreePort();
            string prefix = "http://127.0.0.1:" + port + "/daily/";
            int served = 0;
            using (HttpListener files = new HttpListener())
            {
                files.Prefixes.Add(prefix);
                files.Start();
                // The callback answers with two CSV lines, for 2330 and 2317, then bumps served
                // with Interlocked because it runs on a listener thread.
                files.BeginGetContext(ar =>
                {
                    HttpListenerContext context = files.EndGetContext(ar);
                    byte[] body = Encoding.ASCII.GetBytes("20261211,2330,1,2,3,600.5,25930\r\n20261211,2317,1,2,3,104,13862");
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                    Interlocked.Increment(ref served);
                }, null);

                DJRCInfoService service = new DJRCInfoService();
                // The config's one Daily entry, for exchange TW, points at rc.csv under the local
                // listener's prefix.
                service.Config.SetConfigStr(
                    "<RCInfo><Dailys>" +
                    "<Daily exchId='TW' url='" + prefix + "rc.csv' tryCount='1' tryWaitTime='0' log='0' fileCache='0' />" +
                    "</Dailys></RCInfo>");
                // InitializeService must return a positive value and must have fetched the file
                // exactly once by the time it returns.
                Assert.True(service.InitializeService() > 0);
                Assert.Equal(1, served);

                // For 2330 the sixth CSV field, 600.5, comes back as the close and the first field
                // as its trade date. A symbol absent from the file, or an exchange with no Daily
                // entry, gives an empty string.
                Assert.Equal("600.5", service.GetPriceClose("TW", "2330"));
                Assert.Equal("104", service.GetPriceClose("TW", "2317"));
                Assert.Equal("20261211", service.GetPriceCloseTDate("TW", "2330"));
                Assert.Equal(string.Empty, service.GetPriceClose("TW", "9999"));
                Assert.Equal(string.Empty, service.GetPriceClose("HK", "2330"));
            }
        }

        [Fact]
        public void SellSideConversionCodeParsesAsReversal()
        {
            // "-" code sold: first (call) leg bought, second (put) leg sold.
            DJTFEOptions parsed = DJTFEOptionsSymbol.DJSetOption(1, "TXO17000C5-O5", 0, 0, 0, DJTFEOptionsSymbol.DJOPTIONS_SELL, 0, 0, 0, 0, 1);
            Assert.Equal(DJTFEOptionsSymbol.DJOPTIONS_BUY, parsed.Losh);
            Assert.Equal(DJTFEOptionsSymbol.DJOPTIONS_SELL, parsed.Sels);
            Assert.Equal(DJTFEOptionsSymbol.DJOPTIONS_REVERSAL, parsed.Kind);

            // The composer names the same legs the same kind and code.
            DJTFEOptions built = DJTFEOptionsSymbol.DJSetOption(3, parsed.Symb, parsed.Exdt, parsed.Stpr, parsed.Capu, parsed.Losh,
                parsed.Sesy, parsed.Seed, parsed.Sesp, parsed.Secp, parsed.Sels, 1, 1);
            Assert.Equal(parsed.Kind, built.Kind);
            Assert.Equal("TXO17000C5-O5", built.Agsy);
        }

        [Fact]
        public void BuyPutCalendarSpreadIsComposedAsABuy()
        {
            // "/" code bought: the near (March) put leg sold, the far (April) put leg bought.
            DJTFEOptions parsed = DJTFEOptionsSymbol.DJSetOption(1, "TXO17000O5/P5", 0, 0, 0, DJTFEOptionsSymbol.DJOPTIONS_BUY, 0, 0, 0, 0, 1);
            Assert.Equal(DJTFEOptionsSymbol.DJOPTIONS_HSPREAD, parsed.Kind);
            Assert.Equal(DJTFEOptionsSymbol.DJOPTIONS_SELL, parsed.Losh);
            Assert.Equal(DJTFEOptionsSymbol.DJOPTIONS_BUY, parsed.Sels);

            // The composer gives the same legs back the same code and side.
            DJTFEOptions built = DJTFEOptionsSymbol.DJSetOption(3, parsed.Symb, parsed.Exdt, parsed.Stpr, parsed.Capu, parsed.Losh,
                parsed.Sesy, parsed.Seed, parsed.Sesp, parsed.Secp, parsed.Sels, 1, 1);
            Assert.Equal(DJTFEOptionsSymbol.DJOPTIONS_HSPREAD, built.Kind);
            Assert.Equal("TXO17000O5/P5", built.Agsy);
            Assert.Equal(DJTFEOptionsSymbol.DJOPTIONS_BUY, built.Agls);
        }
    }
}
