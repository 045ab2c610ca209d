/*
 * Delegate taking a command, parameter, IP and timeout, returning a string.
 */
namespace ZentaVio.Portal
{
    public delegate string DJPortalServiceCallBack(string command, string parameter, string ip, int timeout);
}
