/*
 * Delegate receiving an HttpWebRequest, its HttpWebResponse, an Exception, and begin and end
 * ticks; returns int.
 */
namespace ZentaVio.Business
{
    using System;
    using System.Net;

    public delegate int CommHttpResponseErrorCallback(int type, HttpWebRequest request, HttpWebResponse response, Exception e, long beginTick, long endTick);
}
